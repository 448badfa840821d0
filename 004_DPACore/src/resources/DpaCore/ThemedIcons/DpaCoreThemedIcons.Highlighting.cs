/*
 * Declares the compiled Highlighting icon as a nested partial class, with a static IconId created
 * from that class's type.
 */
using JetBrains.Application.Icons.CompiledIconsCs;
using JetBrains.UI.Icons;

namespace DPA.Core.resources.DpaCore.ThemedIcons {
  public sealed partial class DpaCoreThemedIcons {
    public sealed partial class Highlighting : CompiledIconCsClass {
      public Highlighting() {
      }

      public static IconId Id = new CompiledIconCsId(typeof(Highlighting));
    }
  }
}
