/*
 * Offers the HTML coverage report format to the shared report-building flow. Build passes the
 * strategy a method that calls the HTML builder once the strategy has chosen a file and prepared
 * progress and report features. Unlike the other formats, it adds two inputs: the current
 * path-mapping root and the custom web proxy settings. Both are read at build time, not at
 * construction.
 */
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.dotCover.Interactive.Core.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.Interactive.Core.Infrastructure.Model.Interface;
using JetBrains.dotCover.Interactive.Core.Reporting.Actions;
using JetBrains.dotCover.Interactive.Core.Reporting.Presenters.Interface;
using JetBrains.dotCover.Interactive.Core.Resources;
using JetBrains.dotCover.Interactive.Core.SnapshotCore.WorkspacePresentation;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.dotCover.Workspace.Contract.Reporting;
using JetBrains.Util;

namespace JetBrains.dotCover.Interactive.Core.Reporting.Presenters
{
    [SnapshotPresentationComponent]
    internal class HtmlReportBuilderPresenter : IHtmlReportBuilderPresenter
    {
        private readonly IHtmlReportBuilder myBuilder;
        private readonly IReportBuilderPresenterStrategy myStrategy;
        private readonly IPathMappingRootProvider myPathMappingRootProvider;
        private readonly ICustomWebProxySettingsProvider myCustomWebProxySettingsProvider;

        public HtmlReportBuilderPresenter([NotNull] IHtmlReportBuilder builder,
            [NotNull] IReportBuilderPresenterStrategy strategy,
            [NotNull] IPathMappingRootProvider pathMappingRootProvider,
            [NotNull] ICustomWebProxySettingsProvider customWebProxySettingsProvider)
        {
            myBuilder = builder.NotNull("builder");
            myStrategy = strategy.NotNull("strategy");
            myPathMappingRootProvider = pathMappingRootProvider.NotNull("pathMappingRootProvider");
            myCustomWebProxySettingsProvider = customWebProxySettingsProvider.NotNull("customWebProxySettingsProvider");
        }

        public string PresentableFormatName
        {
            get { return Strings.Report_Html; }
        }

        public string DefaultExtension
        {
            get { return Strings.FileExtension_Html; }
        }

        public void Build()
        {
            myStrategy.PerformBuild(this, BuildReport);
        }

        private System.Threading.Tasks.Task BuildReport(string fileName, ProgressId progressId, ReportFeatures reportFeatures)
        {
            // The root is read when the report is built, and an unset root value leaves this null.
            var pathMappingRoot = myPathMappingRootProvider.RootPath.Value?.FullPath;
            // A set root is sent as a one-element array and an unset one as an empty array, so the
            // builder never receives a null array. Only the environment-specific flag is taken
            // from the report features; the other arguments come from this class.
            return myBuilder.BuildReport(fileName, reportFeatures.IncludeEnvironmentSpecificInfo, false, pathMappingRoot != null ? new[] {pathMappingRoot} : EmptyArray<string>.Instance, myCustomWebProxySettingsProvider.GetSettings(),
                progressId);
        }
    }
}
