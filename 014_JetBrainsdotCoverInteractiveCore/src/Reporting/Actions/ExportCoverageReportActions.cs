/*
 * Five menu actions, one per report format. Each is an empty subclass whose behaviour comes from
 * ExportCoverageReportActionBase, with the format's presenter interface as its type argument, and
 * the Action attribute gives its menu text. A new format needs one more subclass with its own
 * presenter interface.
 */
using JetBrains.Application.UI.ActionsRevised.Menu;
using JetBrains.dotCover.Interactive.Core.Reporting.Presenters.Interface;

namespace JetBrains.dotCover.Interactive.Core.Reporting.Actions
{
  /// <summary>
  /// The export actions, one per report format; each runs the format's presenter of the focused
  /// workspace.
  /// </summary>
  [Action("Export Coverage Report to HTML")]
  public class ExportHtmlReportAction : ExportCoverageReportActionBase<IHtmlReportBuilderPresenter> {}

  [Action("Export Coverage Report to XML")]
  public class ExportXmlReportAction : ExportCoverageReportActionBase<IXmlReportBuilderPresenter> {}

  [Action("Export Coverage Report to Detailed XML")]
  public class ExportDetailedXmlReportAction : ExportCoverageReportActionBase<IDetailedXmlReportBuilderPresenter> {}

  [Action("Export Coverage Report to JSON")]
  public class ExportJsonReportAction : ExportCoverageReportActionBase<IJsonReportBuilderPresenter> {}

  /// <summary>
  /// The same pattern, with the NDepend presenter interface.
  /// </summary>
  [Action("Export Coverage Report to NDepend XML")]
  public class ExportNDependReportAction : ExportCoverageReportActionBase<INDependReportBuilderPresenter> {}
}
