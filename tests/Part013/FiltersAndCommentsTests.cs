/*
 * Builds solutions on disk for the coverage tests and checks filter handling. The tests cover
 * startup project include filters, round trips of a filter string through the dialog data, and the
 * warning on coverage comments in projects without the package.
 */
using System.IO;
using System.Linq;
using JetBrains.dotCover.Ide.Core.FilterManagement.Options;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.Feature.Services.Daemon;
using Xunit;

namespace Tests.Part013
{
  public class FiltersAndCommentsTests
  {
    /// <summary>
    /// Writes each project as folder/Name/Name.csproj, wrapping the given XML in an SDK Project
    /// element, plus Code.cs with the given code, and returns the folder.
    /// </summary>
    internal static string Solution(params (string Project, string ProjectXml, string Code)[] projects)
    {
      var folder = Directory.CreateTempSubdirectory().FullName;
      foreach (var (project, xml, code) in projects)
      {
        Directory.CreateDirectory(Path.Combine(folder, project));
        File.WriteAllText(Path.Combine(folder, project, project + ".csproj"), $"<Project Sdk=\"Microsoft.NET.Sdk\">{xml}</Project>");
        File.WriteAllText(Path.Combine(folder, project, "Code.cs"), code);
      }
      return folder;
    }

    [Fact]
    public void StartupProjectFiltersIncludeOnlyTheSolutionAssembliesWhenAsked()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Solution(("App", "<PropertyGroup><AssemblyName>Calc</AssemblyName></PropertyGroup>", ""), ("Lib", "", "")));
      var output = new StringWriter();
      var commands = new Host.HostCommands(shell, solution, output);
      // Keeps only the mask before the first ';' of each include line.
      string[] Includes() => CoverUnitTestsTests.Lines(output, "Startup project filter +").Select(l => l.Split(';')[0]).ToArray();

      commands.Run("startup");
      Assert.Equal(new[] { "Startup project filter +:module=*" }, Includes());
      Assert.Contains("Startup project filter -:module=System.*;", output.ToString());
      output.GetStringBuilder().Clear();
      commands.Run("set FilteringSettings.ExcludeNonSolutionAssemblies true");
      commands.Run("startup");
      // With the setting on, the includes name each solution assembly by its assembly name, so App
      // appears as Calc.
      Assert.Equal(new[] { "Startup project filter +:module=Calc", "Startup project filter +:module=Lib" }, Includes().OrderBy(m => m));
    }

    [Fact]
    public void FilterDialogDataRoundTripsTheMasksAndStartsEmptyOnABadString()
    {
      using var definition = Lifetime.Define();
      var data = FilterOptionPageHelper.CreateDialogData(definition.Lifetime, "-:module=App;process=App.exe;class=App.Calc;function=Add");
      Assert.Equal(("App", "App.Calc", "Add"), (data.AssemblyName.Value, data.ClassName.Value, data.MethodName.Value));
      // The rebuilt string is an include with process '*', so the input's exclude sign and process
      // mask are not kept.
      Assert.Equal("+:module=App;process=*;class=App.Calc;function=Add", data.GetStringFromFilterData());
      // A string lacking the leading sign and colon gives empty dialog data.
      Assert.Equal("", FilterOptionPageHelper.CreateDialogData(definition.Lifetime, "module=App").AssemblyName.Value);
    }

    [Fact]
    public void CoverageCommentIsFlaggedOnlyWhereTheProjectLacksThePackage()
    {
      const string code = "class C\n{\n  // dotCover disable\n  void M() { } /* dotCover enable */ // dotcover disable\n  /// dotCover disable\n  // not dotCover disable\n}\n";
      using var definition = Lifetime.Define();
      var folder = Solution(("App", "", code), ("Lib", "<ItemGroup><PackageReference Include=\"JetBrains.dotCover.MSBuild\" Version=\"1.0\" /></ItemGroup>", code));
      var solution = Host.Program.StartShell(definition.Lifetime).OpenSolution(definition.Lifetime, folder);
      var daemon = solution.GetComponent<CSharpDaemon>();

      var lines = daemon.Highlight(Path.Combine(folder, "App", "Code.cs")).Select(h => h.Range.StartOffset.ToDocumentCoords().Line.Value);
      Assert.Equal(new[] { 2, 3 }, lines);
      // Lib references the package, so its identical code gets no highlight, and neither does App
      // under the global warnings pass.
      Assert.Empty(daemon.Highlight(Path.Combine(folder, "Lib", "Code.cs")));
      Assert.Empty(daemon.Highlight(Path.Combine(folder, "App", "Code.cs"), DaemonProcessKind.GLOBAL_WARNINGS));
    }
  }
}
