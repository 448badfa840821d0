/*
 * Declares the indicator's icon classes and exposes an IconId for each of them as a static field.
 * The four progress frames are grouped into one array, in frame order, for the animation; the
 * other states each have a single image.
 */
using JetBrains.Application.Icons.CompiledIconsCs;
using JetBrains.UI.Icons;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  /// <summary>
  /// The status bar indicator's images: the round progress animation frames and the finished,
  /// not running and off states. Blank placeholders until the images are drawn.
  /// </summary>
  public static class DpaIndicatorRoundImages
  {
    /// <summary>
    /// Each empty class is needed because CompiledIconCsId identifies an icon by its type. Removing
    /// a class breaks the IconId built from it below.
    /// </summary>
    [CompiledIconCs] public sealed class Progress1 : CompiledIconCsClass { }
    [CompiledIconCs] public sealed class Progress2 : CompiledIconCsClass { }
    [CompiledIconCs] public sealed class Progress3 : CompiledIconCsClass { }
    [CompiledIconCs] public sealed class Progress4 : CompiledIconCsClass { }
    [CompiledIconCs] public sealed class EtwHostNotRunning : CompiledIconCsClass { }
    [CompiledIconCs] public sealed class FinishedErrors : CompiledIconCsClass { }
    [CompiledIconCs] public sealed class FinishedNoErrors : CompiledIconCsClass { }
    [CompiledIconCs] public sealed class Off : CompiledIconCsClass { }

    /// <summary>
    /// Frames play in array order: index 0 is Progress1 and index 3 is Progress4.
    /// </summary>
    public static readonly IconId[] ourProgressAnimationImages =
    {
      new CompiledIconCsId(typeof(Progress1)), new CompiledIconCsId(typeof(Progress2)),
      new CompiledIconCsId(typeof(Progress3)), new CompiledIconCsId(typeof(Progress4))
    };

    /// <summary>
    /// Shown when the collector host is not running.
    /// </summary>
    public static readonly IconId ourEtwHostNotRunningImage = new CompiledIconCsId(typeof(EtwHostNotRunning));
    /// <summary>
    /// The two finished states differ only by whether errors were found.
    /// </summary>
    public static readonly IconId ourFinsihedErrorsImage = new CompiledIconCsId(typeof(FinishedErrors));
    public static readonly IconId ourFinsihedNoErrorsImage = new CompiledIconCsId(typeof(FinishedNoErrors));
    /// <summary>
    /// The image for the off state.
    /// </summary>
    public static readonly IconId ourOffImage = new CompiledIconCsId(typeof(Off));
  }
}
