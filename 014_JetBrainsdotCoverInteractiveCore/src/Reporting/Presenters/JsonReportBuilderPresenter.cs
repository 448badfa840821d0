/*
 * Offers the JSON coverage report format to the shared report-building flow, supplying its display
 * name and default file extension. Build gives the injected strategy a delegate that forwards the
 * chosen file name, report features and progress id to the JSON builder, reordered to match the
 * builder's signature. The strategy handles the file dialog, the progress display and error
 * reporting.
 */
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.dotCover.Interactive.Core.Reporting.Actions;
using JetBrains.dotCover.Interactive.Core.Reporting.Presenters.Interface;
using JetBrains.dotCover.Interactive.Core.Resources;
using JetBrains.dotCover.Interactive.Core.SnapshotCore.WorkspacePresentation;
using JetBrains.dotCover.Workspace.Contract.Reporting;

namespace JetBrains.dotCover.Interactive.Core.Reporting.Presenters
{
    [SnapshotPresentationComponent]
    internal class JsonReportBuilderPresenter : IJsonReportBuilderPresenter
    {
        private readonly IJsonReportBuilder myBuilder;
        private readonly IReportBuilderPresenterStrategy myStrategy;

        public JsonReportBuilderPresenter([NotNull] IJsonReportBuilder builder, [NotNull] IReportBuilderPresenterStrategy strategy)
        {
            myBuilder = builder.NotNull("builder");
            myStrategy = strategy.NotNull("strategy");
        }

        public string PresentableFormatName
        {
            get { return Strings.Report_Json; }
        }

        public string DefaultExtension
        {
            get { return Strings.FileExtension_Json; }
        }

        public void Build()
        {
            myStrategy.PerformBuild(this, (fileName, progressId, reportFeatures) => myBuilder.BuildReport(fileName, reportFeatures, progressId));
        }
    }
}
