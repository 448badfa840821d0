using DPA.Core.resources.DpaCore.ThemedIcons;
using JetBrains.UI.Icons;

namespace DPA.Core.Highlighters
{
  /// <summary>
  /// The gutter mark of the lines with issues: the analysis icon.
  /// </summary>
  public class DpaGutterMarkType
  {
    public IconId Icon => DpaCoreThemedIcons.Highlighting.Id;
  }

  /// <summary>
  /// Names the analysis highlighters in the settings by what follows the group prefix, "Issue frame"
  /// for the issue frame highlighter.
  /// </summary>
  public class DpaSettingsNamesProvider
  {
    public string GetPresentableName(string highlighterId)
    {
      var name = highlighterId.StartsWith(HighlighterIds.GroupPrefix) ? highlighterId.Substring(HighlighterIds.GroupPrefix.Length) : highlighterId;
      var open = name.IndexOf('(');
      return open >= 0 ? name.Substring(open + 1).TrimEnd(')') : name.Trim();
    }
  }
}
