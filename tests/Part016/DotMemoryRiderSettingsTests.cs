/*
 * Opens a temporary solution and binds the application-wide settings layer live to watch the GPU
 * renderer flag of the dotMemory Rider settings. The flag must start true, and a "set" command run
 * through the host's command runner must flip the live property and echo the new value to the
 * supplied writer.
 */
using System.IO;
using JetBrains.Application.Settings;
using JetBrains.DotMemory.Ide.Rider.Options;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part016
{
  public class DotMemoryRiderSettingsTests
  {
    [Fact]
    public void GpuRendererDefaultsToOnAndReadsBackAChange()
    {
      using var definition = Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var solution = shell.OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      var store = solution.GetComponent<ISettingsStore>().BindToContextLive(definition.Lifetime, ContextRange.ApplicationWide);
      var property = store.GetValueProperty(definition.Lifetime, (DotMemoryRiderSettings s) => s.UseGpuRenderer);
      Assert.True(property.Value);

      var output = new StringWriter();
      new Host.HostCommands(shell, solution, output).Run("set DotMemoryRiderSettings.UseGpuRenderer false");
      Assert.False(property.Value);
      Assert.Contains("UseGpuRenderer = False", output.ToString());
    }
  }
}
