/*
 * Runs the memory profiler's entry point on a background thread against a front end simulated by
 * the test host, then drives that front end and checks each service the process connects to it. In
 * order, the first test checks window registration, file dialogs, the snapshot filter, task
 * progress, theme changes and error logging, and then ends the process through the front end's
 * terminate signal, expecting exit code 0. The second test runs the same process through host text
 * commands and compares the printed lines. The last test checks which build-step files and
 * launchers are made for a subplatform built from sources compared with one taken prebuilt.
 */
using System;
using System.Linq;
using System.Threading;
using JetBrains.Application.Progress;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.AvaloniaExternal.Host.Theming;
using Avalonia.Styling;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Core;
using JetBrains.dotMemory.Model.Interface;
using JetBrains.DotMemory.Rider.GUI.Assembling;
using JetBrains.Lifetimes;
using JetBrains.Profilers.Rider;
using JetBrains.Rider.Frontend;
using JetBrains.Rider.Model;
using JetBrains.UI.Avalonia.OldTheming;
using JetBrains.Util;
using JetBrains.Util.Logging;
using Xunit;

namespace Tests.Part007
{
  public class DotMemoryProcessTests
  {
    /// <summary>
    /// Polls the condition every 20 ms for up to 30 seconds; Assert.True fails the test once the
    /// deadline passes, so a condition that never holds ends in a failure instead of a hang.
    /// </summary>
    private static void WaitFor(Func<bool> condition)
    {
      var deadline = DateTime.UtcNow.AddSeconds(30);
      while (!condition())
      {
        Assert.True(DateTime.UtcNow < deadline, "timed out");
        Thread.Sleep(20);
      }
    }

    [Fact]
    public void ProcessRunsAgainstTheFrontEndUntilItIsTerminated()
    {
      using var definition = Lifetime.Define();
      // Opens a solution holding a single project named "App"; the snapshot filter later accepts
      // this name once filtering by solution is on.
      var solution = Host.Program.StartShell(definition.Lifetime).OpenSolution(definition.Lifetime, Part013.FiltersAndCommentsTests.Solution(("App", "", "")));
      // The simulated front end supplies the ports and app name that are passed to Main as
      // command-line arguments.
      var frontend = Host.HostCommands.DotMemoryFrontend(definition.Lifetime, solution);
      var a = frontend.Arguments;
      // Starts at -1, so the final check for 0 also shows that Main really returned.
      var exitCode = -1;
      // Main runs on its own thread so the test can keep driving the front end meanwhile;
      // IsBackground keeps a thread that never returns from holding the test process open.
      var process = new Thread(() => exitCode = Program.Main(new[]
      {
        $"--AppName={a.AppName}", $"--BackendProtocolPort={a.BackendProtocolPort}", $"--RiderProtocolPort={a.RiderProtocolPort}",
        $"--RenderProtocolPort={a.RenderProtocolPort}"
      })) { IsBackground = true };
      process.Start();

      // Ready stays null until the process has registered its windows with the front end.
      WaitFor(() => frontend.Ready.Value != null);
      // Exactly one window is expected, along with its input and render protocol names.
      Assert.Equal(new BackendStartupWindow("dotMemory", "dotMemory.dotMemory.Input", "dotMemory.dotMemory.Render"), frontend.Ready.Value.Windows.Single());

      // A file dialog goes to the front end and its answer comes back.
      var scope = Program.Shell.GetComponent<RiderGlobalScope>();
      // The front end answers each dialog request with the value this delegate returns.
      frontend.AnswerDialog = request => "/snapshots/app.dmw";
      var dialogs = scope.Factory.Create<ICommonFileDialogs>();
      Assert.Equal("/snapshots/app.dmw", dialogs.BrowseForOpenFile("Open snapshot", ChooseFileType.AllFilesOnly).FullPath);
      // The dialog's title reaches the front end unchanged as part of the request.
      Assert.Equal("Open snapshot", frontend.DialogRequests.Single().Title);
      // A cancelled folder dialog gives no folder.
      frontend.AnswerDialog = request => null;
      Assert.Null(dialogs.BrowseForFolder());
      // The snapshot filter lists every snapshot while filtering by solution is off, then only those
      // of the solution's projects, which the IDE passed.
      var filter = scope.Factory.Create<ISnapshotFilterFactory>().CreateFilter();
      Assert.True(filter("Other"));
      // Setting this controller to true turns filtering by solution on; the wait on "App" gives
      // the change time to reach the filter before "Other" is checked.
      scope.Factory.Create<IDataController<bool>>().Value = true;
      WaitFor(() => filter("App"));
      Assert.False(filter("Other"));

      // A task's progress reaches the background tasks model, and the task leaves it when done.
      var executed = scope.Factory.Create<ITaskExecutor>().ExecuteTask("Collect", TaskCancelable.Yes, progress =>
      {
        progress.Fraction = 0.5;
        // The task body waits until the front end shows the progress value of 0.5, so the check is
        // made while the task is still registered; SingleOrDefault expects no more than one task
        // in the model.
        WaitFor(() => frontend.BackgroundTasks.Tasks.Values.SingleOrDefault()?.Progress.Value == 0.5);
      });
      Assert.True(executed);
      // Once the task has ended, the front end's model must become empty again.
      WaitFor(() => frontend.BackgroundTasks.Tasks.Count == 0);

      // A theme change from the front end reaches the theme loader.
      frontend.WindowManagement.CurrentTheme.Value = ExternalAppTheme.Darcula;
      var themeLoader = Program.Shell.GetComponent<IThemeLoader>();
      // Both the selected theme and the dark flag must follow the value set on the front end.
      WaitFor(() => themeLoader.ThemeSelected.Value == SupportedThemes.Darcula && themeLoader.IsDark);
      // App.xaml's styles keep a theme that has the dark variant's resources.
      Assert.True(Avalonia.Application.Current.Styles.TryGetResource("SystemAccentColor", ThemeVariant.Dark, out _));
      // An unknown theme is logged to the front end and leaves the current one.
      frontend.WindowManagement.CurrentTheme.Value = (ExternalAppTheme) 42;
      // LogEntries is always read under its own lock, because entries are added while the process
      // runs.
      WaitFor(() => { lock (frontend.LogEntries) return frontend.LogEntries.Any(e => e.Message.Contains("Not supported theme: 42")); });
      // After the unknown theme, the previously selected theme stays in use.
      Assert.Equal(SupportedThemes.Darcula, themeLoader.ThemeSelected.Value);

      // Errors are forwarded to the front end's log, warnings are not.
      Logger.GetLogger("Part007").Warn("just a warning");
      Logger.GetLogger("Part007").Error("snapshot failed");
      WaitFor(() => { lock (frontend.LogEntries) return frontend.LogEntries.Any(e => e.Message.Contains("snapshot failed")); });
      // The warning is logged before the error, so once the error has arrived, the missing warning
      // shows that warnings are not forwarded.
      lock (frontend.LogEntries) Assert.DoesNotContain(frontend.LogEntries, e => e.Message.Contains("just a warning"));

      // Firing the terminate signal asks the process to end; it must return from Main within 30
      // seconds with exit code 0.
      frontend.Readiness.TerminateLifetime.Fire(Unit.Instance);
      Assert.True(process.Join(TimeSpan.FromSeconds(30)));
      Assert.Equal(0, exitCode);
    }

    [Fact]
    public void HostStartsNoProcessForANameThatIsNoThemeAndPrintsTheErrorLoggedForAnUnknownTheme()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var output = new System.IO.StringWriter();
      // The host writes each reply line to the StringWriter, and the solution is opened in an
      // empty temporary directory.
      var host = new Host.HostCommands(shell, shell.OpenSolution(definition.Lifetime, System.IO.Directory.CreateTempSubdirectory().FullName), output);
      // "Purple" cannot be parsed as a theme, so only an error line is printed and no process
      // starts; "42" parses, so the profiler starts, logs the unknown theme and exits with 0,
      // giving the last three expected lines.
      host.Run("dotmemory Purple");
      host.Run("dotmemory 42");
      Assert.Equal(new[] { "Error: Requested value 'Purple' was not found.", "Window 'dotMemory' ready: input dotMemory.dotMemory.Input, render dotMemory.dotMemory.Render",
        "[log] Not supported theme: 42", "The memory profiler exited with 0" }, output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
    }
  }
}

namespace Tests.Part007
{
  using System.IO;
  using System.Threading.Tasks;
  using JetBrains.Application.BuildScript;
  using JetBrains.Application.BuildScript.Compile;
  using JetBrains.Application.BuildScript.Install.Launcher;
  using JetBrains.Application.BuildScript.Solution;
  using JetBrains.Profilers.Rider.BuildScript;
  using JetBrains.Profilers.Rider.BuildScript.DepsJson;
  using JetBrains.Util;

  public class BuildStepTests
  {
    [Fact]
    public async Task BuildStepsMakeTheFilesOfASubplatformBuiltFromSources()
    {
      // A temporary directory acts as the source tree that the build steps read from.
      var home = FileSystemPath.Parse(Directory.CreateTempSubdirectory().FullName);
      var name = new SubplatformName("Profilers/Rider");
      var scripts = home / "Profilers/Rider/Avalonia/Scripts";
      Directory.CreateDirectory(scripts.FullPath);
      // The two runtime config files are placed in the scripts folder, where CopyRuntimeConfig is
      // expected to find them.
      File.WriteAllText((scripts / "JetBrains.Profilers.Rider.runtimeconfig.json").FullPath, "{}");
      File.WriteAllText((scripts / "JetBrains.Profilers.Rider.windows.runtimeconfig.json").FullPath, "{}");
      var assemblies = new[] { typeof(CopyRuntimeConfig).Assembly.GetName().Name };
      // SubplatformOnSources marks the subplatform as built from sources, which is the case that
      // gets files and launchers below.
      var all = new AllAssembliesOnEverything(new[] { new SubplatformOnSources(name, assemblies) });

      Assert.Equal(new[] { "JetBrains.Profilers.Rider.runtimeconfig.json", "JetBrains.Profilers.Rider.windows.runtimeconfig.json" },
        CopyRuntimeConfig.ToSubplatformPackage(new AllAssembliesOnSources(home), all).Select(file => file.File.Source.Name));
      Assert.Equal(name, GenerateDepsJson.Get(all).Single().Subplatform);
      var launchers = await DotMemoryRiderExecutableBuilder.CreateNetCoreLaunchers(Lifetime.Eternal, all, new LauncherInstallHelper(home / "out"), Logger.GetLogger("Part007"));
      // Six launchers are expected for a subplatform built from sources.
      Assert.Equal(6, launchers.Count);

      // A subplatform taken prebuilt gets none of them.
      var prebuilt = new AllAssembliesOnEverything(new[] { new Subplatform(name, assemblies) });
      Assert.Empty(CopyRuntimeConfig.ToSubplatformPackage(new AllAssembliesOnSources(home), prebuilt));
      Assert.Empty(GenerateDepsJson.Get(prebuilt));
      Assert.Empty(await DotMemoryRiderExecutableBuilder.CreateNetCoreLaunchers(Lifetime.Eternal, prebuilt, new LauncherInstallHelper(home / "out"), Logger.GetLogger("Part007")));
    }
  }
}
