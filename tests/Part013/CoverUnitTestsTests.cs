using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Criteria;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using Xunit;

namespace Tests.Part013
{
  public class CoverUnitTestsTests
  {
    [Fact]
    public async Task CoverLaunchMergesTheSnapshotsOfEachProcessAndDeletesThem()
    {
      using var definition = Lifetime.Define();
      var folder = Directory.CreateTempSubdirectory().FullName;
      foreach (var project in new[] { "Tests1", "Tests2" })
      {
        Directory.CreateDirectory(Path.Combine(folder, project));
        File.WriteAllText(Path.Combine(folder, project, project + ".csproj"), "<Project />");
      }
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, folder);
      var projects = solution.GetAllProjects().ToList();
      var provider = new UnitTestProvider("xunit");
      var first = new UnitTestElement(1, "AddsTwo", provider, project: projects[0]) { Executes = { "App|App.Calc|Add|0", "App|App.Calc|Add|1", "System.Runtime|System.Math|Max|0" } };
      var second = new UnitTestElement(2, "AddsZero", provider, project: projects[1]) { Executes = { "App|App.Calc|Add|0" }, Fails = true };
      var session = new UnitTestSession(Guid.NewGuid(), definition.Lifetime, criterion => new[] { first, second }.Where(criterion.Matches), TestElementCriterion.From(new[] { first, second }));
      var rawFiles = new RawSnapshotFiles(Path.Combine(Path.GetTempPath(), "JetBrainsHost", "Snapshots"));

      var launch = new UnitTestLaunch(definition.Lifetime, solution, session, session.Elements, shell.Container.GetComponent<UnitTestHost>().GetProvider("Cover"));
      await launch.RunAsync();

      CoverageSnapshot snapshot = null;
      solution.GetComponent<ISolutionCoverageWorkspaceController>().TryExecuteWithWorkspace(w => snapshot = w.SnapshotContainer.Value.GetComponent<CoverageSnapshot>());
      Assert.Equal(new[] { "Add 0 2 1,2", "Add 1 1 1" }, snapshot.Statements.Select(s => $"{s.Method} {s.Index} {s.Hits} {string.Join(",", s.Tests)}"));
      Assert.True(SpinWait.SpinUntil(() => rawFiles.New().Length == 0, 20000));
      Assert.Contains((first, JetBrains.ReSharper.UnitTestFramework.Execution.UnitTestResultOutcome.Success), launch.Results);
    }

    [Fact]
    public void CoverHostIsNotAvailableForOldDotNetCoreOutsideWindows()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var cover = shell.Container.GetComponent<UnitTestHost>().GetProvider("Cover");
      var provider = new UnitTestProvider("xunit");
      HostProviderAvailability For(string framework) =>
        cover.GetAvailability(new UnitTestElement(1, "T", provider, targetFrameworkId: JetBrains.Util.Dotnet.TargetFrameworkIds.TargetFrameworkId.Create(framework)));

      Assert.Equal(HostProviderAvailability.Available, For("net8.0"));
      Assert.Equal(HostProviderAvailability.Available, For("netcoreapp2.1"));
      Assert.Equal(OperatingSystem.IsWindows() ? HostProviderAvailability.Available : HostProviderAvailability.NotAvailable, For("netcoreapp1.1"));
    }

    private class RawSnapshotFiles
    {
      private readonly string myFolder;
      private readonly string[] myOld;
      public RawSnapshotFiles(string folder) { myFolder = folder; myOld = Files(); }
      private string[] Files() => Directory.Exists(myFolder) ? Directory.GetFiles(myFolder, "*.raw") : new string[0];
      public string[] New() => Files().Except(myOld).ToArray();
    }
  }
}
