/*
 * Tests report export from a workspace opened on a hand-built snapshot of two App.Calc.Add
 * statements, one hit three times and one never. Dialog answers come from a scripted reader, and
 * prompts go to the shared output. Each test therefore sets Input before running an export action,
 * then inspects the files and settings.
 */
using System.IO;
using JetBrains.Application.UI.Controls;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part014
{
  public class ExportCoverageReportTests
  {
    private static (Host.HostCommands Commands, FrontEndDialogs Dialogs, StringWriter Output) Start(Lifetime lifetime, string folder)
    {
      var shell = Host.Program.StartShell(lifetime);
      var solution = shell.OpenSolution(lifetime, folder);
      var snapshot = new CoverageSnapshot();
      // Statement 0 has 3 hits and statement 1 has none, so the report shows 1 of 2 covered, which
      // is 50 percent.
      snapshot.Add("App", "App.Calc", "Add", 0, 3, new string[0]);
      snapshot.Add("App", "App.Calc", "Add", 1, 0, new string[0]);
      shell.Container.GetComponent<IWorkspaceFactory>().CreateWorkspace(lifetime, new WorkspaceContext("Test", "calc"), solution).OpenSnapshot(snapshot);
      var output = new StringWriter();
      var dialogs = shell.Container.GetComponent<FrontEndDialogs>();
      dialogs.Output = output;
      return (new Host.HostCommands(shell, solution, output), dialogs, output);
    }

    [Fact]
    public void HtmlExportWritesTheReportWhereTheDialogSaysAndOffersThatFolderNextTime()
    {
      using var definition = Lifetime.Define();
      var folder = Directory.CreateTempSubdirectory().FullName;
      var (commands, dialogs, output) = Start(definition.Lifetime, folder);
      var report = Path.Combine(folder, "calc.html");
      // Answers for two exports: a full path and 'n', then a bare file name and 'n'; the second
      // report lands in the folder remembered from the first.
      dialogs.Input = new StringReader(report + "\nn\nagain.html\nn\n");

      commands.Run("action ExportHtmlReportAction");
      Assert.True(File.Exists(report), output.ToString());
      Assert.Contains("<td>Add</td><td>1</td><td>2</td><td>50</td>", File.ReadAllText(report));
      commands.Run("action ExportHtmlReportAction");
      // The second prompt offers the folder of the first report.
      Assert.Contains($"in '{folder}'", output.ToString());
      Assert.True(File.Exists(Path.Combine(folder, "again.html")));
    }

    [Fact]
    public void CancelledDialogWritesNothingAndRemembersNoFolder()
    {
      using var definition = Lifetime.Define();
      var folder = Directory.CreateTempSubdirectory().FullName;
      var (commands, dialogs, output) = Start(definition.Lifetime, folder);
      // An empty reader ends the dialog at once, which counts as cancelling.
      dialogs.Input = new StringReader("");

      commands.Run("action ExportJsonReportAction");
      commands.Run("get ReportingFeatureSettings.InitialDirectory");
      Assert.Empty(Directory.GetFiles(folder));
      // The initial directory setting stays empty after a cancelled export.
      Assert.Contains("ReportingFeatureSettings.InitialDirectory = \n", output.ToString().Replace("\r", ""));
    }

    [Fact]
    public void GeneralSettingsAreRegisteredWithTheirDefaults()
    {
      using var definition = Lifetime.Define();
      var (commands, _, output) = Start(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      commands.Run("get GeneralSettingsKey.WorkspaceHostInitializationTimeout");
      commands.Run("set GeneralSettingsKey.UseNGenImages false");
      // Reading and setting these keys through the host shows the GeneralSettingsKey entries
      // exist, with 16000 as the timeout default.
      Assert.Contains("GeneralSettingsKey.WorkspaceHostInitializationTimeout = 16000", output.ToString());
      Assert.Contains("GeneralSettingsKey.UseNGenImages = False", output.ToString());
    }
  }
}
