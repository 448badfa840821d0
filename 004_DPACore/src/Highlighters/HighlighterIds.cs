/*
 * Registers an editor highlighter group and two highlighters under it, an issue-frame background
 * and a gutter mark, and exposes their string ids.
 */
using DPA.Core.Resources;
using JetBrains.TextControl.DocumentMarkup;

namespace DPA.Core.Highlighters
{
  /// <summary>
  /// Attribute arguments must be compile-time constants, so the ids and colours they use are
  /// declared as const strings.
  /// </summary>
  [RegisterHighlighterGroup("DPA", "DPA", HighlighterGroupPriority.EDITOR_HIGHLIGHTER,
    RiderNamesProviderType = typeof(DpaSettingsNamesProvider))]
  [RegisterHighlighter(IssueFrame, BackgroundColor = HighlighterColorsLight.IssueFrame,
    DarkBackgroundColor = HighlighterColorsDark.IssueFrame,
    EffectType = EffectType.SOLID_BACKGROUND, TransmitUpdates = true,
    RiderPresentableNameResourceType = typeof(Strings), RiderPresentableNameResourceName = nameof(Strings.DynamicProgramAnalysisHighlighterIssue_Text))]
  [RegisterHighlighter(Gutter, EffectType = EffectType.GUTTER_MARK, GutterMarkType = typeof(DpaGutterMarkType), TransmitUpdates = true)]
  public static class HighlighterIds {
    public const string GroupPrefix = "Dynamic Program Analysis";
    private const string BaseCodeHighlighterId = "Dynamic Program Analysis Highlighter";

    /// <summary>
    /// Evaluates to "Dynamic Program Analysis Highlighter (Issue frame)"; the gutter id differs
    /// only in its suffix.
    /// </summary>
    public const string IssueFrame = BaseCodeHighlighterId + " (Issue frame)";
    public const string Gutter = BaseCodeHighlighterId + " (Gutter)";
  }
}
