// The IDE's part in a run under the runtime analysis: "run NAME [debug]" tells the mediator of a
// process the IDE starts (which loads the solution folder's assemblies that have their symbols),
// "collect ..." plays that process's runtime to the collector, and "run exit [CODE]" reports its
// exit; what the front end receives is printed, and the editor shows the issues' highlightings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl;
using DPA.Core.SolutionComponents;
using JetBrains.DPA.Ide.Core.IdeEvents;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.Etw;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.SolutionStructure.SolutionConfigurations;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;

namespace Host
{
  public partial class HostCommands
  {
    private ProcessListenerEvents myRunListener;
    private int myRunProcessId;
    private DateTime myLastReceived;

    /// <summary>"run NAME [debug]" starts the process NAME under the mediator and reports its start;
    /// "run exit [CODE]" reports its exit and waits until the front end has heard the end of it.</summary>
    private void RunProcess(string[] words)
    {
      if (words[1] == "exit")
      {
        if (myRunListener == null) throw new InvalidOperationException("No process is running");
        ((IProcessListener) myRunListener).ProcessTerminated(words.Length > 2 ? int.Parse(words[2]) : 0);
        myOut.WriteLine($"Process {myRunProcessId} exited");
        var deadline = DateTime.Now.AddSeconds(30);
        while (DateTime.Now < deadline && (Collector.Session(myRunProcessId) != null || DateTime.Now - myLastReceived < TimeSpan.FromSeconds(2)))
          Thread.Sleep(100);
        return;
      }
      var mediator = Mediator(mySolution);
      if (mediator == null)
      {
        myOut.WriteLine($"Process {words[1]} started without analysis");
        return;
      }
      FrontendModel(typeof(DpaModel));
      FrontendModel(typeof(MonitoringToolModel));
      if (myRunListener == null)
        myShell.Container.GetComponent<ProtocolHost>().Frontend.Received += (_, _) => myLastReceived = DateTime.Now;
      var configuration = mySolution.GetComponent<IActiveConfigurationManager>().ActiveConfigurationAndPlatform.Value;
      var buildConfiguration = new BuildConfigurationInfo { Identity = new BuildConfigurationId(configuration.Uid), Name = configuration.CreateName() };
      myRunListener = new ProcessListenerEvents();
      mediator.OnProcessStarting(buildConfiguration, words.Length > 2 && words[2] == "debug", $"{words[1]}.exe", new StartingEnvironmentVars(), myRunListener).Wait();
      myRunProcessId = Random.Shared.Next(100_000, 1_000_000);
      ((IProcessListener) myRunListener).StartNotified(myRunProcessId);
      SpinWait.SpinUntil(() => Collector.Session(myRunProcessId) != null, TimeSpan.FromSeconds(10));
      Collector.Session(myRunProcessId)?.Assemblies.AddRange(Directory.EnumerateFiles(mySolution.SolutionDirectory, "*.dll", new EnumerationOptions { RecurseSubdirectories = true })
        .Where(assembly => File.Exists(Path.ChangeExtension(assembly, ".pdb"))));
      myOut.WriteLine($"Process {words[1]} started as {myRunProcessId}, {(Collector.Session(myRunProcessId) == null ? "nothing collected" : "collecting")}");
    }

    /// <summary>The solution's mediator once its collector is connected; null while the analysis is off.
    /// The analysis, when on, builds its scopes in the background once the solution has loaded.</summary>
    public static IRiderMediator Mediator(SolutionImpl solution)
    {
      var scopes = solution.GetComponent<SolutionScopeComponent>();
      if (solution.GetComponent<IsIdeDpaEnabledComponent>().IsEnabled.Value)
        SpinWait.SpinUntil(() => scopes.ControllerScope?.Builder.Build<ICollectorControllerProvider>().CollectorController.Value.IsAvailable.Value == true,
          TimeSpan.FromSeconds(10));
      return scopes.Mediator;
    }

    /// <summary>The highlightings of the runtime analysis's issues at their sequence points in the file.</summary>
    private IEnumerable<HighlightingInfo> IssueHighlightings(string path) =>
      mySolution.GetComponent<SolutionScopeComponent>().SolutionScope?.PresentationScope?.Builder.Build<HighlightingService>().Highlightings.Values
        .Where(highlighting => highlighting.SequencePoints.Any(point => point.SequencePoint.Document?.Path == path))
        .Select(highlighting => new HighlightingInfo(highlighting.CalculateRange(), highlighting)) ?? Enumerable.Empty<HighlightingInfo>();

    /// <summary>Plays the runtime of the process started last: "collect sql METHOD RECORDS TEXT",
    /// "collect connection METHOD COUNT" or "collect alloc METHOD TYPE BYTES".</summary>
    private void Collect(string[] words)
    {
      var session = Collector.Session(myRunProcessId) ?? throw new InvalidOperationException("No process is collected");
      var written = words[1] switch
      {
        "sql" => session.SqlCommand(words[2], int.Parse(words[3]), words[4]),
        "connection" => session.SqlConnections(words[2], int.Parse(words[3])),
        "alloc" => session.Allocation(words[2], words[3], long.Parse(words[4])),
        _ => throw new ArgumentException($"Unknown runtime event '{words[1]}': sql, connection or alloc")
      };
      myOut.WriteLine(written ? "Collected" : "Not asked for by the analysis");
    }
  }
}
