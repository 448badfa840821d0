/*
 * Starts a shell with a temporary solution open, then checks that a resource text reads back as
 * its own name and that the compiled icons are found in the dotCover assembly and give SVG images.
 */
using System.IO;
using System.Linq;
using JetBrains.Application.Icons.CompiledIconsCs;
using JetBrains.dotCover.Interactive.Core.Resources;
using JetBrains.Lifetimes;
using Xunit;

namespace Tests.Part015
{
  public class ResourcesTests
  {
    [Fact]
    public void TextsFallBackToTheirNamesAndIconsAreFoundByTheirAttribute()
    {
      using var definition = Lifetime.Define();
      Host.Program.StartShell(definition.Lifetime).OpenSolution(definition.Lifetime, Directory.CreateTempSubdirectory().FullName);
      Assert.Equal("DummyText", JetBrains.dotCover.Model.Interface.Resources.Strings.DummyText);

      var icons = CompiledIconCsId.FindIcons(typeof(DotCoverThemedIcons).Assembly).ToList();
      Assert.Equal(9, icons.Count);
      Assert.StartsWith("<svg", ((CompiledIconCsId) DotCoverThemedIcons.FilterEditorCreate.Id).GetImage("GrayDark"));
      // The test expects an empty image, not an exception, when this icon is asked for the Color
      // theme.
      Assert.Equal("", ((CompiledIconCsId) DotCoverThemedIcons.UnitTestingCover.Id).GetImage("Color"));
    }
  }
}
