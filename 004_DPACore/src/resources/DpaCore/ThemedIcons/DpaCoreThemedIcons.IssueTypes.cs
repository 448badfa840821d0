/*
 * Declares one compiled icon type for each issue kind (closures, Loh, Soh, SQL command, record and
 * connection counts, SQL command duration, and ASP controller action, handler and view-component
 * durations). Every type is nested in the partial DpaCoreThemedIcons class and carries a static Id
 * built from its own type, so callers pass that Id wherever an icon is wanted.
 */
using JetBrains.Application.Icons.CompiledIconsCs;
using JetBrains.UI.Icons;

// The icons of the issue kinds: blank placeholders until their images are drawn.
namespace DPA.Core.resources.DpaCore.ThemedIcons {
  public sealed partial class DpaCoreThemedIcons {
    /// <summary>
    /// The attribute and the CompiledIconCsClass base make the type a compiled icon, and the Id
    /// wraps typeof of the class itself, so a copied line must have both typeof and the class name
    /// changed together.
    /// </summary>
    [CompiledIconCs] public sealed class Closure : CompiledIconCsClass { public static IconId Id = new CompiledIconCsId(typeof(Closure)); }
    [CompiledIconCs] public sealed class Loh : CompiledIconCsClass { public static IconId Id = new CompiledIconCsId(typeof(Loh)); }
    [CompiledIconCs] public sealed class Soh : CompiledIconCsClass { public static IconId Id = new CompiledIconCsId(typeof(Soh)); }
    [CompiledIconCs] public sealed class SqlCommandCount : CompiledIconCsClass { public static IconId Id = new CompiledIconCsId(typeof(SqlCommandCount)); }
    [CompiledIconCs] public sealed class SqlRecordCount : CompiledIconCsClass { public static IconId Id = new CompiledIconCsId(typeof(SqlRecordCount)); }
    [CompiledIconCs] public sealed class SqlConnectionCount : CompiledIconCsClass { public static IconId Id = new CompiledIconCsId(typeof(SqlConnectionCount)); }
    [CompiledIconCs] public sealed class SqlCommandDuration : CompiledIconCsClass { public static IconId Id = new CompiledIconCsId(typeof(SqlCommandDuration)); }
    [CompiledIconCs] public sealed class AspControllerActionDuration : CompiledIconCsClass { public static IconId Id = new CompiledIconCsId(typeof(AspControllerActionDuration)); }
    [CompiledIconCs] public sealed class AspHandlerDuration : CompiledIconCsClass { public static IconId Id = new CompiledIconCsId(typeof(AspHandlerDuration)); }
    [CompiledIconCs] public sealed class AspViewComponentDuration : CompiledIconCsClass { public static IconId Id = new CompiledIconCsId(typeof(AspViewComponentDuration)); }
  }
}
