using JetBrains.Application.Icons.CompiledIconsCs;
using JetBrains.UI.Icons;

namespace JetBrains.dotCover.Interactive.Core.Resources
{
  public sealed partial class DotCoverThemedIcons
  {
    /// <summary>
    /// Named by the coverage host provider, but its images are not here: a blank icon.
    /// </summary>
    [CompiledIconCs]
    public sealed class UnitTestingCover : CompiledIconCsClass
    {
      public static IconId Id = new CompiledIconCsId(typeof (DotCoverThemedIcons.UnitTestingCover));
    }
  }
}
