/*
 * Tests the profile option tree. Its Mono group holds a single boolean node bound to
 * TimelineInfo.LoadPdb, and that node's enabled state follows ProfileNative. The host's config
 * command prints the tree with indentation by depth.
 */
using System.Linq;
using JetBrains.Profiler.Configurations;
using JetBrains.Profiler.Configurations.Unix;
using JetBrains.Profiler.Windows.Info;
using JetBrains.Rider.Model;
using Xunit;

namespace Tests.Part011
{
  public class ProfileTests
  {
    [Fact]
    public void MonoLoadPdbUnderTheMonoGroupWritesTimelineInfoAndFollowsProfileNative()
    {
      var mono = new Profile().ChildrenDict[Runtime.Mono];
      var loadPdb = (BooleanValueNode) mono.Children.Single();
      var info = new TimelineInfo();

      loadPdb.SetValue(info, true);
      Assert.True(info.LoadPdb);
      Assert.True(loadPdb.GetValue(info));
      // The node reports disabled while ProfileNative is false and enabled after it is set to
      // true.
      Assert.False(loadPdb.IsEnabled(info));
      info.ProfileNative = true;
      Assert.True(loadPdb.IsEnabled(info));
    }

    [Fact]
    public void HostWalksTheProfileTreeAndWritesTheOption()
    {
      using var definition = JetBrains.Lifetimes.Lifetime.Define();
      var shell = Host.Program.StartShell(definition.Lifetime);
      var output = new System.IO.StringWriter();
      var commands = new Host.HostCommands(shell, shell.OpenSolution(definition.Lifetime, System.IO.Directory.CreateTempSubdirectory().FullName), output);
      commands.Run("config Profile true");
      // Each level is indented by two more spaces, and a disabled node is still printed with its
      // value.
      Assert.Equal(new[] { "Profile", "  NetProfile", "  Mono", "    MonoLoadPdb = True (disabled)", "  Unity" },
        output.ToString().TrimEnd().Split(System.Environment.NewLine));
    }

    [Fact]
    public void EachRuntimeHasItsOwnGroupAndABooleanNodeRejectsUnboundOptions()
    {
      Assert.Equal(new[] { Runtime.NetCore, Runtime.Mono, Runtime.Unity }, new Profile().ChildrenDict.Keys);
      // GetValue on an object that is not a TimelineInfo throws ArgumentException.
      Assert.Throws<System.ArgumentException>(() => new MonoLoadPdb().GetValue(new object()));
    }
  }
}
