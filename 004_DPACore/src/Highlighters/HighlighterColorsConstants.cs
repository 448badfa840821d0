/*
 * Holds the issue frame background colour as hex strings, one for the light theme and one for the
 * dark.
 */
namespace DPA.Core.Highlighters {
  public static class HighlighterColorsLight {
    public const string IssueFrame = "#F2DDC4";
  }

  public static class HighlighterColorsDark {
    public const string IssueFrame = "#493927";
  }
}
