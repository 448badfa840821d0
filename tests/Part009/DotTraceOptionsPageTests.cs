/*
 * Checks that the host's options command lists the root options page and the general page nested
 * beneath it, by starting a shell on an empty temporary solution and reading the command's text
 * output.
 */
using System.IO;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part009
{
  public class DotTraceOptionsPageTests
  {
    [Fact]
    public void OptionsDialogShowsTheRootPageAndTheGeneralPageUnderIt()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var output = new StringWriter();
      new Host.HostCommands(shell, solution, output).Run("options");
      Assert.Contains("Options page 'dotTrace' (dotTrace)", output.ToString());
      Assert.Contains("Options page 'DotTraceIdeGeneralOptionsPage' (General) under 'dotTrace'", output.ToString());
    }
  }
}
