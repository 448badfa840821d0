/*
 * Exposes each user-facing text of this assembly as a static property that looks up its text in
 * the embedded resources through one shared resource manager. The property name is the resource
 * key, so a property and its resource entry must keep the same name. Nothing is cached here, and
 * every read of a property runs a fresh lookup.
 */
namespace JetBrains.dotCover.Ide.Core.Resources
{
  using JetBrains.Application.I18n;

  /// <summary>
  /// Resource accessor of this assembly: each text is looked up by its own name in the resources of
  /// the current culture, falling back to the name.
  /// </summary>
  public static class Strings
  {
    /// <summary>
    /// Created once, when the class is first used. The base name must equal the manifest name of
    /// the string resources embedded in this assembly, or no lookup finds its entry.
    /// </summary>
    private static readonly JetResourceManager ourResourceManager = new JetResourceManager("JetBrains.dotCover.Ide.Core.Resources.Strings", typeof(Strings).Assembly);

    /// <summary>
    /// Passing null as the culture leaves the choice of culture to the resource manager. Because
    /// this runs on every read, a text fetched twice may differ if that choice changes in between.
    /// </summary>
    private static string Get(string name) => ourResourceManager.GetString(name, null);

    /// <summary>
    /// These are two distinct keys that differ only in the number of underscores. nameof binds each
    /// property to exactly its own key, so renaming either property silently points it at another
    /// resource entry.
    /// </summary>
    public static string Cover_Text => Get(nameof(Cover_Text));
    public static string Cover__Text => Get(nameof(Cover__Text));
    /// <summary>
    /// The filter dialog texts are a field label and a matching Error text for each of assembly,
    /// class and method, plus the two choices for whether code is analyzed.
    /// </summary>
    public static string EditFilterDialogs_AnalyzeCode => Get(nameof(EditFilterDialogs_AnalyzeCode));
    public static string EditFilterDialogs_Assembly => Get(nameof(EditFilterDialogs_Assembly));
    public static string EditFilterDialogs_AssemblyError => Get(nameof(EditFilterDialogs_AssemblyError));
    public static string EditFilterDialogs_Class => Get(nameof(EditFilterDialogs_Class));
    public static string EditFilterDialogs_ClassError => Get(nameof(EditFilterDialogs_ClassError));
    public static string EditFilterDialogs_DontAnalyzeCode => Get(nameof(EditFilterDialogs_DontAnalyzeCode));
    public static string EditFilterDialogs_Method => Get(nameof(EditFilterDialogs_Method));
    public static string EditFilterDialogs_MethodError => Get(nameof(EditFilterDialogs_MethodError));
    /// <summary>
    /// Line marker tooltip texts, several of which come as One and Some pairs.
    /// </summary>
    public static string LineMarkerTooltip_ClickToSeeTheTests => Get(nameof(LineMarkerTooltip_ClickToSeeTheTests));
    public static string LineMarkerTooltip_CodeChangedSinceBuild => Get(nameof(LineMarkerTooltip_CodeChangedSinceBuild));
    public static string LineMarkerTooltip_CodeHasBeenAdded => Get(nameof(LineMarkerTooltip_CodeHasBeenAdded));
    public static string LineMarkerTooltip_DocumentChangedSinceBuild => Get(nameof(LineMarkerTooltip_DocumentChangedSinceBuild));
    public static string LineMarkerTooltip_DocumentChangedSinceCoverageAnalysis => Get(nameof(LineMarkerTooltip_DocumentChangedSinceCoverageAnalysis));
    public static string LineMarkerTooltip_MethodChangedSinceCoverageAnalysis => Get(nameof(LineMarkerTooltip_MethodChangedSinceCoverageAnalysis));
    /// <summary>
    /// Such a pair fits TooltipTextEx.AddIfNeedPlural. For a count of 1 it appends the One text as
    /// is. For 3 it appends the Some text formatted with 3, so that text needs a slot for the
    /// count. For 0 it appends neither.
    /// </summary>
    public static string LineMarkerTooltip_OneStatementCovered => Get(nameof(LineMarkerTooltip_OneStatementCovered));
    public static string LineMarkerTooltip_OneStatementCoveredByTests => Get(nameof(LineMarkerTooltip_OneStatementCoveredByTests));
    public static string LineMarkerTooltip_OneStatementUncovered => Get(nameof(LineMarkerTooltip_OneStatementUncovered));
    public static string LineMarkerTooltip_OneStatementUncoveredByTests => Get(nameof(LineMarkerTooltip_OneStatementUncoveredByTests));
    public static string LineMarkerTooltip_OneTestFailed => Get(nameof(LineMarkerTooltip_OneTestFailed));
    public static string LineMarkerTooltip_OneTestOutdated => Get(nameof(LineMarkerTooltip_OneTestOutdated));
    public static string LineMarkerTooltip_OneTestPassed => Get(nameof(LineMarkerTooltip_OneTestPassed));
    public static string LineMarkerTooltip_PreviousState => Get(nameof(LineMarkerTooltip_PreviousState));
    public static string LineMarkerTooltip_SomeStatementsCovered => Get(nameof(LineMarkerTooltip_SomeStatementsCovered));
    public static string LineMarkerTooltip_SomeStatementsCoveredByTests => Get(nameof(LineMarkerTooltip_SomeStatementsCoveredByTests));
    public static string LineMarkerTooltip_SomeStatementsPartlyCovered => Get(nameof(LineMarkerTooltip_SomeStatementsPartlyCovered));
    public static string LineMarkerTooltip_SomeStatementsUncovered => Get(nameof(LineMarkerTooltip_SomeStatementsUncovered));
    public static string LineMarkerTooltip_SomeStatementsUncoveredByTests => Get(nameof(LineMarkerTooltip_SomeStatementsUncoveredByTests));
    public static string LineMarkerTooltip_SomeTestsFailed => Get(nameof(LineMarkerTooltip_SomeTestsFailed));
    public static string LineMarkerTooltip_SomeTestsOutdated => Get(nameof(LineMarkerTooltip_SomeTestsOutdated));
    public static string LineMarkerTooltip_SomeTestsPassed => Get(nameof(LineMarkerTooltip_SomeTestsPassed));
    public static string LineMarkerTooltip_StatementAdded => Get(nameof(LineMarkerTooltip_StatementAdded));
    public static string LineMarkerTooltip_StatementChanged_Covered => Get(nameof(LineMarkerTooltip_StatementChanged_Covered));
    public static string LineMarkerTooltip_StatementChanged_Uncovered => Get(nameof(LineMarkerTooltip_StatementChanged_Uncovered));
    public static string LineMarkerTooltip_StatementCovered => Get(nameof(LineMarkerTooltip_StatementCovered));
    public static string LineMarkerTooltip_StatementICovered => Get(nameof(LineMarkerTooltip_StatementICovered));
    public static string LineMarkerTooltip_StatementIUncovered => Get(nameof(LineMarkerTooltip_StatementIUncovered));
    public static string LineMarkerTooltip_StatementUncovered => Get(nameof(LineMarkerTooltip_StatementUncovered));
    /// <summary>
    /// Status bar indicator tooltips, with singular and plural forms for the test outcomes.
    /// </summary>
    public static string StatusBarIndicator_Tooltip_BuildFailed => Get(nameof(StatusBarIndicator_Tooltip_BuildFailed));
    public static string StatusBarIndicator_Tooltip_TestFailed => Get(nameof(StatusBarIndicator_Tooltip_TestFailed));
    public static string StatusBarIndicator_Tooltip_TestPassed => Get(nameof(StatusBarIndicator_Tooltip_TestPassed));
    public static string StatusBarIndicator_Tooltip_TestsFailed => Get(nameof(StatusBarIndicator_Tooltip_TestsFailed));
    public static string StatusBarIndicator_Tooltip_TestsPassed => Get(nameof(StatusBarIndicator_Tooltip_TestsPassed));
    public static string ToggleCodeHighlightingActionText => Get(nameof(ToggleCodeHighlightingActionText));
  }
}
