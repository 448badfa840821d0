/*
 * Offers the detailed XML coverage report format to the shared report-building flow, supplying the
 * format's display name and default file extension. Build gives the injected strategy a delegate
 * that forwards the chosen file name, report features and progress id to the detailed XML builder.
 * The delegate reorders these arguments to match the builder's signature. The strategy itself
 * handles the dialog, the progress and any errors.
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
    internal class DetailedXmlReportBuilderPresenter : IDetailedXmlReportBuilderPresenter
    {
        private readonly IDetailedXmlReportBuilder myBuilder;
        private readonly IReportBuilderPresenterStrategy myStrategy;

        public DetailedXmlReportBuilderPresenter([NotNull] IDetailedXmlReportBuilder builder, [NotNull] IReportBuilderPresenterStrategy strategy)
        {
            myBuilder = builder.NotNull("builder");
            myStrategy = strategy.NotNull("strategy");
        }

        public string PresentableFormatName
        {
            get { return Strings.Report_DetailedXml; }
        }

        public string DefaultExtension
        {
            get { return Strings.FileExtension_Xml; }
        }

        public void Build()
        {
            myStrategy.PerformBuild(this, (fileName, progressId, reportFeatures) => myBuilder.BuildReport(fileName, reportFeatures, progressId));
        }
    }
}
