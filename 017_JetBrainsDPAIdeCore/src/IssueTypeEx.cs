/*
 * Maps each IssueType to its presentation data: a localized description string, a help keyword and
 * a themed icon id. All three switches list the same ten issue types in the same order. Any other
 * value throws ArgumentOutOfRangeException, so a new enum member must be added to all three
 * methods or callers will throw at runtime.
 */
using System;
using DPA.Core.Model;
using DPA.Core.Resources;
using DPA.Core.resources.DpaCore.ThemedIcons;
using JetBrains.Application.Help;
using JetBrains.UI.Icons;

namespace JetBrains.DPA.Ide.Core
{
  public static class IssueTypeEx
  {
    /// <summary>
    /// Returns the localized description resource for the issue type; each allocation, SQL and ASP
    /// issue kind has its own string.
    /// </summary>
    public static string PresentDescription(this IssueType type) {
      switch (type) {
        case IssueType.AllocationClosure:
          return Strings.IssueTypeDescription_ClosureAllocation;
        case IssueType.AllocationLoh:
          return Strings.IssueTypeDescription_LohAllocation;
        case IssueType.AllocationTopSoh:
          return Strings.IssueTypeDescription_SohAllocation;
        case IssueType.SqlCommandCount:
          return Strings.IssueTypeDescription_SqlCommandCount;
        case IssueType.SqlRecordCount:
          return Strings.IssueTypeDescription_SqlRecordCount;
        case IssueType.SqlConnectionCount:
          return Strings.IssueTypeDescription_SqlConnectionCount;
        case IssueType.SqlCommandDuration:
          return Strings.IssueTypeDescription_SqlCommandDuration;
        case IssueType.AspControllerActionDuration:
          return Strings.IssueTypeDescription_AspControllerActionDuration;
        case IssueType.AspHandlerDuration:
          return Strings.IssueTypeDescription_AspHandlerDuration;
        case IssueType.AspViewComponentDuration:
          return Strings.IssueTypeDescription_AspViewComponentDuration;
        default:
          // Reached for any value without a case, including an undefined value cast to the enum;
          // the offending value is passed to the exception.
          throw new ArgumentOutOfRangeException(nameof (type), type, null);
      }
    }

    /// <summary>
    /// Returns the HelpId for the issue type, with cases matching PresentDescription one for one;
    /// for example, SqlRecordCount gives DpaHelp_SqlRecordCount.
    /// </summary>
    public static HelpId HelpKeyword(this IssueType type) {
      switch (type) {
        case IssueType.AllocationClosure:
          return HelpId.DpaHelp_ClosureAllocation;
        case IssueType.AllocationLoh:
          return HelpId.DpaHelp_LohAllocation;
        case IssueType.AllocationTopSoh:
          return HelpId.DpaHelp_SohAllocation;
        case IssueType.SqlCommandCount:
          return HelpId.DpaHelp_SqlCommandCount;
        case IssueType.SqlRecordCount:
          return HelpId.DpaHelp_SqlRecordCount;
        case IssueType.SqlConnectionCount:
          return HelpId.DpaHelp_SqlConnectionCount;
        case IssueType.SqlCommandDuration:
          return HelpId.DpaHelp_SqlCommandDuration;
        case IssueType.AspControllerActionDuration:
          return HelpId.DpaHelp_AspControllerActionDuration;
        case IssueType.AspHandlerDuration:
          return HelpId.DpaHelp_AspHandlerDuration;
        case IssueType.AspViewComponentDuration:
          return HelpId.DpaHelp_AspViewComponentDuration;
        default:
          throw new ArgumentOutOfRangeException(nameof (type), type, null);
      }
    }

    /// <summary>
    /// Returns the Id of the themed icon for the issue type: the three allocation kinds use the
    /// Closure, Loh and Soh icons, and the others use icons named after their enum member.
    /// </summary>
    public static IconId IconId(this IssueType type) {
      switch (type) {
        case IssueType.AllocationClosure:
          return DpaCoreThemedIcons.Closure.Id;
        case IssueType.AllocationLoh:
          return DpaCoreThemedIcons.Loh.Id;
        case IssueType.AllocationTopSoh:
          return DpaCoreThemedIcons.Soh.Id;
        case IssueType.SqlCommandCount:
          return DpaCoreThemedIcons.SqlCommandCount.Id;
        case IssueType.SqlRecordCount:
          return DpaCoreThemedIcons.SqlRecordCount.Id;
        case IssueType.SqlConnectionCount:
          return DpaCoreThemedIcons.SqlConnectionCount.Id;
        case IssueType.SqlCommandDuration:
          return DpaCoreThemedIcons.SqlCommandDuration.Id;
        case IssueType.AspControllerActionDuration:
          return DpaCoreThemedIcons.AspControllerActionDuration.Id;
        case IssueType.AspHandlerDuration:
          return DpaCoreThemedIcons.AspHandlerDuration.Id;
        case IssueType.AspViewComponentDuration:
          return DpaCoreThemedIcons.AspViewComponentDuration.Id;
        default:
          // Same fallback as the other two mappings, so an unmapped type fails here instead of
          // producing no icon.
          throw new ArgumentOutOfRangeException(nameof (type), type, null);
      }
    }
  }
}
