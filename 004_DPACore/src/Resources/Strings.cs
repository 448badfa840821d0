/*
 * Each text is looked up by its property name through one resource manager, and the lookup runs
 * again on every access. Choice differs from the other members: it only formats a template with
 * its arguments and looks nothing up.
 */
using JetBrains.Application.I18n;

namespace DPA.Core.Resources
{
  /// <summary>
  /// The analysis texts; with no resource file present each text is its key name.
  /// </summary>
  public static class Strings
  {
    /// <summary>
    /// Shared by every property; lookups find texts only if this base name matches the name of the
    /// embedded resource in this assembly.
    /// </summary>
    private static readonly JetResourceManager ourResourceManager = new JetResourceManager("DPA.Core.Resources.Strings", typeof(Strings).Assembly);

    /// <summary>
    /// Passing null as the culture leaves the choice of culture to the resource manager.
    /// </summary>
    private static string Get(string key) => ourResourceManager.GetString(key, null);

    /// <summary>
    /// nameof keeps each key equal to its property name, so renaming a property changes the key it
    /// looks up.
    /// </summary>
    public static string DynamicProgramAnalysis => Get(nameof(DynamicProgramAnalysis));
    public static string DynamicProgramAnalysisHighlighterIssue_Text => Get(nameof(DynamicProgramAnalysisHighlighterIssue_Text));
    public static string DpaStatus_FoundIssues_Template => Get(nameof(DpaStatus_FoundIssues_Template));
    public static string DpaStatus_InProgress_Template => Get(nameof(DpaStatus_InProgress_Template));
    public static string DpaStatus_InactiveEtw_Template => Get(nameof(DpaStatus_InactiveEtw_Template));
    public static string DpaStatus_Inactive_Template => Get(nameof(DpaStatus_Inactive_Template));
    public static string DpaStatus_IsDisabled_Template => Get(nameof(DpaStatus_IsDisabled_Template));
    public static string DpaStatus_IsReady_Template => Get(nameof(DpaStatus_IsReady_Template));
    public static string Issue_Plural => Get(nameof(Issue_Plural));
    /// <summary>
    /// Uses string.Format, so placeholders like {0} index into the arguments, and an index past the
    /// last argument throws FormatException; for example, Choice("{0} of {1}", 3, 5) gives "3 of
    /// 5".
    /// </summary>
    public static string Choice(string format, params object[] args) => string.Format(format, args);
    public static string IssueTypeDescription_ClosureAllocation => Get(nameof(IssueTypeDescription_ClosureAllocation));
    public static string IssueTypeDescription_LohAllocation => Get(nameof(IssueTypeDescription_LohAllocation));
    public static string IssueTypeDescription_SohAllocation => Get(nameof(IssueTypeDescription_SohAllocation));
    public static string IssueTypeDescription_SqlCommandCount => Get(nameof(IssueTypeDescription_SqlCommandCount));
    public static string IssueTypeDescription_SqlRecordCount => Get(nameof(IssueTypeDescription_SqlRecordCount));
    public static string IssueTypeDescription_SqlConnectionCount => Get(nameof(IssueTypeDescription_SqlConnectionCount));
    public static string IssueTypeDescription_SqlCommandDuration => Get(nameof(IssueTypeDescription_SqlCommandDuration));
    public static string IssueTypeDescription_AspControllerActionDuration => Get(nameof(IssueTypeDescription_AspControllerActionDuration));
    public static string IssueTypeDescription_AspHandlerDuration => Get(nameof(IssueTypeDescription_AspHandlerDuration));
    public static string IssueTypeDescription_AspViewComponentDuration => Get(nameof(IssueTypeDescription_AspViewComponentDuration));
  }
}
