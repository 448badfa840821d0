using System;
using System.Threading.Tasks;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.dotCover.Workspace.Contract.Reporting;

namespace JetBrains.dotCover.Interactive.Core.Reporting.Presenters.Interface
{
  /// <summary>
  /// One report format of the open snapshot: its name and file extension for the export dialog,
  /// and the export itself.
  /// </summary>
  public interface IReportBuilderPresenter
  {
    string PresentableFormatName { get; }
    string DefaultExtension { get; }
    void Build();
  }

  public interface IHtmlReportBuilderPresenter : IReportBuilderPresenter {}
  public interface IXmlReportBuilderPresenter : IReportBuilderPresenter {}
  public interface IDetailedXmlReportBuilderPresenter : IReportBuilderPresenter {}
  public interface IJsonReportBuilderPresenter : IReportBuilderPresenter {}
  public interface INDependReportBuilderPresenter : IReportBuilderPresenter {}

  public interface IReportBuilderPresenterStrategy
  {
    void PerformBuild(IReportBuilderPresenter presenter, Func<string, ProgressId, ReportFeatures, Task> buildAction);
  }

  public interface IReportDialogsPresenter
  {
    /// <summary>The path of the report file, or null when the dialog is cancelled.</summary>
    string ShowExportDialog(string formatName, string presentableName, string initialDirectory, string defaultExtension);
    bool ShowYesNoDialog(string text);
    void ShowErrorDialog(string text);
  }
}
