namespace DPA.Core.Highlighters
{
  /// <summary>
  /// The gutter mark of the lines with issues; the registration names only its type.
  /// </summary>
  public class DpaGutterMarkType
  {
  }

  /// <summary>
  /// Names the analysis highlighters in the settings; the registration names only its type.
  /// </summary>
  public class DpaSettingsNamesProvider
  {
  }
}
