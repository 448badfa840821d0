// The IDE host's part: starts the shell over the part assemblies, opens the solution folder given
// on the command line, and reads lines from standard input that play the user and the front end.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.Application.UI.Options;
using JetBrains.IDE.UI.Options;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Windows.Info;
using JetBrains.ProjectModel;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Util;
using JetBrains.ReSharper.Feature.Services.Protocol;
using JetBrains.Rider.Model;
using JetBrains.RdBackend.Common.Features.ProjectModel.View;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.References;
using JetBrains.ReSharper.Daemon;
using JetBrains.Rider.Backend.Env;
using JetBrains.Rider.Frontend;
using JetBrains.Roslyn.Host.Models;

namespace Host
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      using var definition = Lifetime.Define("Host");
      var shell = StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
      Console.WriteLine($"Solution '{solution.Name}' opened");
      var commands = new HostCommands(shell, solution, Console.Out);
      string line;
      while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        commands.Run(line);
      return 0;
    }

    /// <summary>The shell over every part library and stand-in assembly beside the host.</summary>
    public static Shell StartShell(Lifetime lifetime)
    {
      var directory = Path.GetDirectoryName(typeof(Program).Assembly.Location);
      var assemblies = Directory.GetFiles(directory, "*.dll")
        .Where(path => char.IsDigit(Path.GetFileName(path)[0]) || path.EndsWith(".Stub.dll"))
        .Select(path => Assembly.Load(AssemblyName.GetAssemblyName(path)))
        .Where(assembly => assembly.EntryPoint == null); // programs of their own (007, 020) compose their own shell
      return new Shell(lifetime, assemblies);
    }
  }

  public partial class HostCommands
  {
    private readonly Shell myShell;
    private readonly SolutionImpl mySolution;
    private readonly TextWriter myOut;
    private readonly TimelineInfo myTimelineInfo = new TimelineInfo();
    private readonly Dictionary<Type, object> myModels = new Dictionary<Type, object>();

    public HostCommands(Shell shell, SolutionImpl solution, TextWriter output)
    {
      myShell = shell;
      mySolution = solution;
      myOut = output;
    }

    public void Run(string line)
    {
      var words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length == 0) return;
      var allWords = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      try
      {
        switch (words[0])
        {
          case "set" or "get" when words[1].EndsWith("]"):
            IndexedSetting(words);
            break;
          case "set":
            SettingsEntry(words[1], out var store, out var entry);
            store.SetValue(entry, words.Length > 2 ? words[2] : "");
            myOut.WriteLine($"{words[1]} = {store.GetValue(entry)}");
            break;
          case "get":
            SettingsEntry(words[1], out store, out entry);
            myOut.WriteLine($"{words[1]} = {store.GetValue(entry)}");
            break;
          case "config":
            ShowConfiguration(words[1], words.Length > 2 ? words[2] : null);
            break;
          case "options":
            ShowOptionsPages();
            break;
          case "action":
            var executed = myShell.Container.GetComponent<ActionManager>().Execute(words[1], mySolution);
            myOut.WriteLine($"Action {words[1]} {(executed ? "executed" : "is not available")}");
            break;
          case "model":
            RunModel(line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries));
            break;
          case "worker":
            RunWorker(allWords);
            break;
          case "run":
            RunProcess(allWords);
            break;
          case "collect":
            Collect(line.Split(new[] { ' ' }, 5, StringSplitOptions.RemoveEmptyEntries));
            break;
          case "dotmemory":
            RunDotMemory(words.Length > 1 ? words[1] : null);
            break;
          case "test":
            AddTest(allWords);
            break;
          case "launch":
            Launch(allWords);
            break;
          case "continuous":
            Continuous(words[1]);
            break;
          case "build":
            Build(allWords);
            break;
          case "daemon":
            Daemon(words[1]);
            break;
          case "exclude":
            Exclude(allWords);
            break;
          case "coverage":
            ShowCoverage();
            break;
          case "indicator":
            ShowIndicator();
            break;
          case "startup":
            ShowStartupProjectFilters();
            break;
          default:
            myOut.WriteLine($"Unknown command '{words[0]}'");
            break;
        }
      }
      catch (Exception e)
      {
        myOut.WriteLine($"Error: {e.GetBaseException().Message}");
      }
    }

    /// <summary>Walks a profiler configuration tree over the host's timeline options; a value given
    /// is written to its on/off nodes.</summary>
    private void ShowConfiguration(string name, string value)
    {
      var type = myShell.Assemblies.SelectMany(a => a.GetTypes()).First(t => t.Name == name && typeof(Node).IsAssignableFrom(t));
      ShowNode((Node) Activator.CreateInstance(type, true), value, 0);
    }

    private void ShowNode(Node node, string value, int depth)
    {
      var line = new string(' ', depth * 2) + node.GetType().Name;
      if (node is BooleanValueNode option)
      {
        if (value != null) option.SetValue(myTimelineInfo, bool.Parse(value));
        line += $" = {option.GetValue(myTimelineInfo)}{(option.IsEnabled(myTimelineInfo) ? "" : " (disabled)")}";
      }
      myOut.WriteLine(line);
      foreach (var child in node.Children) ShowNode(child, value, depth + 1);
    }

    /// <summary>Opens the options dialog: creates every options page of the part assemblies.</summary>
    private void ShowOptionsPages()
    {
      using var dialog = Lifetime.Define(myShell.Lifetime, "Options dialog");
      var pages = new ComponentContainer(dialog.Lifetime, "Options", mySolution.Container)
        .RegisterValue(new OptionsDialog.OptionsPageContext())
        .RegisterValue(new OptionsSettingsSmartContext())
        .RegisterParts<OptionsPageAttribute>(myShell.Assemblies);
      pages.ComposeAll();
      foreach (var page in pages.PartTypes.Select(t => t.GetCustomAttribute<OptionsPageAttribute>()).OrderBy(a => a.ParentId).ThenBy(a => a.Sequence))
        myOut.WriteLine($"Options page '{page.Id}' ({page.Name}){(page.ParentId == null ? "" : " under '" + page.ParentId + "'")}");
    }

    /// <summary>Plays the front end of the IDE protocol: "model set|fire|call|print Model.member value"
    /// sets a property, fires a signal, calls a call or prints a member of the model bound on the
    /// front end; every value the backend sends to it is printed as "&lt; location = value".</summary>
    private void RunModel(string[] words)
    {
      var path = words[2].Split('.');
      var member = path.Skip(1).Aggregate(FrontendModel(myShell.Assemblies.SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.Name == path[0] && typeof(RdBindableBase).IsAssignableFrom(t)) ?? throw new ArgumentException($"No model '{path[0]}'")),
        (parent, name) => ((RdBindableBase) parent).FindChild(name) ?? throw new ArgumentException($"No member '{name}' in {parent}"));
      var type = member.GetType();
      var argument = type.IsGenericType && words[1] != "print" ? Parse(type.GetGenericArguments()[0], words.Length > 3 ? words[3] : "") : null;
      switch (words[1])
      {
        case "set": type.GetProperty("Value").SetValue(member, argument); break;
        case "fire": type.GetMethod("Fire").Invoke(member, new[] { argument }); break;
        case "call":
          var result = type.GetMethod("Sync").Invoke(member, new[] { argument, null });
          if (result is RdBindableBase) myModels[result.GetType()] = result; // an answered model is reached by its type name
          myOut.WriteLine($"{words[2]} -> {Show(result)}");
          break;
        default: myOut.WriteLine(((IPrintable) member).PrintToString()); break;
      }
    }

    /// <summary>The model on the front end: a root model is bound there, an extension is taken from
    /// its owner's front-end model.</summary>
    private object FrontendModel(Type type)
    {
      var host = myShell.Container.GetComponent<ProtocolHost>();
      if (myModels.Count == 0)
      {
        host.Frontend.Received += (location, value) => myOut.WriteLine($"< {location} = {Show(value)}");
        myModels[typeof(SolutionModel)] = host.FrontendSolutionModel;
        myModels[typeof(Solution)] = host.FrontendSolutionModel.GetCurrentSolution();
      }
      if (myModels.TryGetValue(type, out var model)) return model;
      var constructor = type.GetConstructor(new[] { typeof(Lifetime), typeof(IProtocol) });
      if (constructor != null) return myModels[type] = constructor.Invoke(new object[] { myShell.Lifetime, host.Frontend });
      var accessor = myShell.Assemblies.SelectMany(a => a.GetTypes()).SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
        .First(m => m.ReturnType == type && m.GetParameters().Length == 1 && typeof(RdExtBase).IsAssignableFrom(m.GetParameters()[0].ParameterType));
      return myModels[type] = accessor.Invoke(null, new[] { FrontendModel(accessor.GetParameters()[0].ParameterType) });
    }

    /// <summary>A value from its text: an enum member, a primitive, or the constructor arguments
    /// separated by commas.</summary>
    private static object Parse(Type type, string text)
    {
      if (type == typeof(Unit)) return Unit.Instance;
      if (type == typeof(string)) return text;
      if (text == "null") return null;
      type = Nullable.GetUnderlyingType(type) ?? type;
      if (type.IsEnum) return Enum.Parse(type, text, true);
      if (typeof(IConvertible).IsAssignableFrom(type)) return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
      var parts = text.Split(',');
      var constructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == parts.Length) ?? throw new ArgumentException($"No {type.Name} of '{text}'");
      return constructor.Invoke(constructor.GetParameters().Select((p, i) => Parse(p.ParameterType, parts[i].Trim())).ToArray());
    }

    /// <summary>Plays the code-analysis worker: "worker session" has the solution read its projects
    /// again (announcing the analyzer references changed) and opens a session of them, "worker state
    /// Ready|Scheduled" reports readiness, "worker analyzer add|remove Id Assembly" changes its
    /// analyzer map, "worker profile" offers self-profiling, "worker exit" ends it; then prints the
    /// analysis state and the analyzer diagnostics in the project tree.</summary>
    private void RunWorker(string[] words)
    {
      var workerHost = mySolution.GetComponent<RiderWorkerHost>();
      if (workerHost.WorkerModel == null) throw new InvalidOperationException("No worker is connected");
      var session = workerHost.WorkerModel.Session.Value;
      switch (words[1])
      {
        case "session":
          mySolution.GetComponent<SolutionProjects>().Reload();
          workerHost.WorkerModel.Session.Value = session = new RoslynProjectSession();
          foreach (var project in mySolution.GetAllProjects())
          {
            var projectModel = new RoslynProjectModel(project.Guid);
            session.Projects.Add(project.Name, projectModel);
            foreach (var framework in project.GetAllTargetFrameworks())
              projectModel.Content.Add(framework.FrameworkId.ToString(), new RoslynProjectContentModel { LoadComplete = { Value = true } });
          }
          break;
        case "state":
          session.ChangeState.Value = Enum.Parse<ChangeState>(words[2]);
          session.ApplyingChangeState.Value = Enum.Parse<ApplyingChangeState>(words[2]);
          break;
        case "analyzer" when words[2] == "add":
          var analyzer = new RoslynAnalyzer(words[3], words[4], words[3], "", "");
          foreach (var project in mySolution.GetAllProjects())
            foreach (var framework in project.GetAllTargetFrameworks())
              analyzer.Projects.Add(new RoslynProjectToTargetFramework(project.Guid, project.Name, framework.FrameworkId.ToString()));
          session.Analyzers.Add($"{words[4]}:{words[3]}", analyzer);
          break;
        case "analyzer":
          session.Analyzers.Remove($"{words[4]}:{words[3]}");
          break;
        case "profile":
          OfferSelfProfiling(workerHost.WorkerModel);
          break;
        case "exit":
          workerHost.KillWorker();
          break;
      }
      var view = mySolution.GetComponent<ProjectModelViewHost>();
      myOut.WriteLine($"Solution analysis {(mySolution.GetComponent<SolutionAnalysisConfiguration>().Paused.Value ? "paused" : "running")}");
      foreach (var reference in mySolution.GetAllProjects().SelectMany(p => p.GetAnalyzerReferences()))
        foreach (var diagnostic in view.GetChildrenItems(reference).OfType<IRoslynAnalyzerDiagnostic>())
          myOut.WriteLine($"{reference.GetProject().Name}/{reference.TargetFrameworkId}/{reference.Name}: {diagnostic.Name}");
    }

    /// <summary>Plays the IDE front end for the memory profiler's UI process: starts the process
    /// against the front end's loopback ports, prints the windows it reports ready, selects the
    /// theme given (printing the errors the process logs to the front end), and asks the process to
    /// terminate, ending it whatever happened.</summary>
    private void RunDotMemory(string theme)
    {
      var selected = theme == null ? (ExternalAppTheme?) null : Enum.Parse<ExternalAppTheme>(theme, true);
      using var definition = Lifetime.Define(myShell.Lifetime);
      var frontend = DotMemoryFrontend(definition.Lifetime, mySolution);
      var directory = Path.GetDirectoryName(typeof(Program).Assembly.Location);
      var arguments = frontend.Arguments;
      using var process = System.Diagnostics.Process.Start("dotnet", $"exec --runtimeconfig \"{Path.Combine(directory, "Host.runtimeconfig.json")}\" " +
        $"\"{Path.Combine(directory, "007_JetBrainsProfilersRider.dll")}\" --AppName={arguments.AppName} --BackendProtocolPort={arguments.BackendProtocolPort} " +
        $"--RiderProtocolPort={arguments.RiderProtocolPort} --RenderProtocolPort={arguments.RenderProtocolPort}");
      try
      {
        var ready = new System.Threading.ManualResetEventSlim();
        frontend.Ready.Advise(definition.Lifetime, value => { if (value != null) ready.Set(); });
        if (!ready.Wait(TimeSpan.FromSeconds(60))) throw new TimeoutException("The memory profiler did not report ready");
        foreach (var window in frontend.Ready.Value.Windows)
          myOut.WriteLine($"Window '{window.Id}' ready: input {window.InputProtocolLink}, render {window.ServerProtocolLink}");
        if (selected != null)
        {
          frontend.WindowManagement.CurrentTheme.Value = selected.Value;
          // A theme the IDE has none of is answered by the process's error entry.
          if (!Enum.IsDefined(selected.Value))
            System.Threading.SpinWait.SpinUntil(() => { lock (frontend.LogEntries) return frontend.LogEntries.Any(e => e.Type == ExternalLogEntryType.Error); }, TimeSpan.FromSeconds(60));
          lock (frontend.LogEntries)
            foreach (var entry in frontend.LogEntries.Where(e => e.Type == ExternalLogEntryType.Error))
              myOut.WriteLine($"[log] {entry.Message.Split('\n')[0]}");
        }
      }
      finally
      {
        frontend.Readiness.TerminateLifetime.Fire(Unit.Instance);
        if (process.WaitForExit(30000)) myOut.WriteLine($"The memory profiler exited with {process.ExitCode}");
        else
        {
          process.Kill();
          myOut.WriteLine("The memory profiler did not exit and was ended");
        }
      }
    }

    /// <summary>The front end the memory profiler's UI process connects to: the IDE backend's model
    /// carries the solution's projects, which the IDE can run.</summary>
    public static ExternalAppFrontend DotMemoryFrontend(Lifetime lifetime, ISolution solution)
    {
      var frontend = new ExternalAppFrontend(lifetime, "dotMemory");
      frontend.BackendApp.RunnableProjects.Value = solution.GetAllProjects().Select(project => project.Name).ToList();
      return frontend;
    }

    private static string Show(object value)
    {
      var printer = new SingleLinePrettyPrinter();
      value.PrintEx(printer);
      return printer.ToString();
    }

    /// <summary>Finds "Key.Entry" among the settings keys of the part assemblies.</summary>
    private void SettingsEntry(string name, out IContextBoundSettingsStore store, out MemberInfo entry)
    {
      var dot = name.LastIndexOf('.');
      var key = myShell.Assemblies.SelectMany(a => a.GetTypes())
        .First(t => t.Name == name.Substring(0, dot) && t.GetCustomAttribute<SettingsKeyAttribute>() != null);
      entry = key.GetMember(name.Substring(dot + 1)).Single();
      store = mySolution.GetComponent<ISettingsStore>().BindToContextTransient(ContextRange.ApplicationWide);
    }

    /// <summary>"set Key.Entry[Index] value" writes an indexed entry's value at the index, "get Key.Entry[Index]" prints it.</summary>
    private void IndexedSetting(string[] words)
    {
      var bracket = words[1].IndexOf('[');
      SettingsEntry(words[1].Substring(0, bracket), out var store, out var entry);
      var types = SettingsStore.EntryType(entry).GetGenericArguments();
      var index = Parse(types[0], words[1].Substring(bracket + 1).TrimEnd(']'));
      var indexed = new SettingsIndexedEntry(entry);
      if (words[0] == "set")
        store.SetIndexedValue(indexed, index, Parse(types[1], words.Length > 2 ? words[2] : ""));
      myOut.WriteLine($"{words[1]} = {store.EnumIndexedValues(indexed, null).FirstOrDefault(pair => Equals(pair.Key, index)).Value}");
    }
  }
}
