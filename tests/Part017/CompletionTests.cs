/*
 * Feeds launched process names to the solution's completion component through a stub source and
 * checks the filtering. With no source set nothing is offered, and once the source is set only
 * names containing the typed text are returned.
 */
using System.IO;
using DPA.Core.Processing;
using JetBrains.DPA.Ide.Core.SolutionComponents;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part017
{
  public class CompletionTests
  {
    private sealed class Source : ICompletionSource
    {
      public CollectionEvents<string> Launched { get; } = new("LaunchedProcesses");
      public IReadonlyCollectionEvents<string> LaunchedProcesses => Launched;
    }

    [Fact]
    public void ProcessNameCompletionOffersLaunchedNamesContainingTheText()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var completion = solution.GetComponent<CompletionComponent>();
      Assert.Empty(completion.LaunchedProcessesCompletion("app"));

      var source = new Source();
      source.Launched.Add("WebApp.exe");
      source.Launched.Add("Worker.exe");
      source.Launched.Add("webapp.exe");
      completion.CompletionSource = source;

      // The text matches regardless of case, since "APP" finds "WebApp.exe", yet the expected list
      // holds only WebApp.exe and not webapp.exe.
      Assert.Equal(new[] { "WebApp.exe" }, completion.LaunchedProcessesCompletion("APP"));
    }
  }
}
