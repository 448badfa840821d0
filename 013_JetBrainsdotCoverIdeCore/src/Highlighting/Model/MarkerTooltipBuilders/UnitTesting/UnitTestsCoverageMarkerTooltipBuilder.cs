/*
 * Builds the tooltip for a line marker whose statements carry per-test coverage details. If every
 * statement is new, only an added-code notice is returned. Otherwise it picks a heading for
 * whether the document, the code or the method changed, and summarises coverage over the
 * statements that existed before the change. Unless no statement has any tests, it then lists test
 * results for the single statement, or for up to five statements line by line, and ends with a
 * prompt to click for the tests.
 */
using System.Collections.Generic;
using System.Linq;
using JetBrains.Diagnostics;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.UnitTesting;
using JetBrains.dotCover.Ide.Core.Resources;
using JetBrains.ProjectModel;
using JetBrains.UI.RichText;
using JetBrains.Util;

namespace JetBrains.dotCover.Ide.Core.Highlighting.Model.MarkerTooltipBuilders.UnitTesting
{
    // ReSharper disable once ClassNeverInstantiated.Global
    [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
    internal class UnitTestsCoverageMarkerTooltipBuilder : IUnitTestsCoverageMarkerTooltipBuilder
    {
        /// <summary>
        /// This caps the per-statement list: the sixth statement becomes "..." and the loop stops.
        /// </summary>
        private const int MaxStatementsInTooltip = 5;

        public RichTextBlock BuildTooltip(IReadOnlyList<StatementCoverageInfo<IUnitTestsCoverageDetails>> statementsCoverageInfo)
        {
            var tooltip = new RichTextBlock();

            // New statements have no earlier coverage to report. All is true on an empty list, so
            // empty input also returns only this notice.
            if (statementsCoverageInfo.All(statementInfo => statementInfo.StatementInfo.RangeStatus == StatementRangeStatus.New))
            {
                tooltip.Add(Strings.LineMarkerTooltip_CodeHasBeenAdded);
                return tooltip;
            }

            var documentChanged = statementsCoverageInfo.Any(statementInfo => statementInfo.StatementInfo.RangeStatus == StatementRangeStatus.Outdated);
            var methodChanged = statementsCoverageInfo.Any(statementInfo => statementInfo.CoverageDetails.Outdated);
            var hasChangedStatements =
                statementsCoverageInfo.Any(statementInfo => statementInfo.StatementInfo.RangeStatus == StatementRangeStatus.Modified
                                                            || statementInfo.StatementInfo.RangeStatus == StatementRangeStatus.New);

            // Heading priority: an Outdated range means the document changed; otherwise a Modified
            // or New range means the code changed; otherwise outdated coverage details mean the
            // method changed. For example, one Modified statement with outdated details gets the
            // code-changed title.
            if (documentChanged || hasChangedStatements || methodChanged)
            {
                var title = documentChanged
                    ? Strings.LineMarkerTooltip_DocumentChangedSinceBuild
                    : hasChangedStatements
                        ? Strings.LineMarkerTooltip_CodeChangedSinceBuild
                        : Strings.LineMarkerTooltip_MethodChangedSinceCoverageAnalysis;
                tooltip.Add(title);
                tooltip.AddEmptyLine();

                // New statements are left out of the previous-state summary. The list cannot be
                // empty here, because the all-New case returned earlier.
                var statementsBeforeChanges = statementsCoverageInfo.Where(statementInfo => statementInfo.StatementInfo.RangeStatus != StatementRangeStatus.New).AsList();
                tooltip.Add(Strings.LineMarkerTooltip_PreviousState.FromMarkdown().With(CreateCoverageSummaryText(statementsBeforeChanges), " "));
            }
            else
            {
                tooltip.Add(CreateCoverageSummaryText(statementsCoverageInfo));
            }

            // When no statement has tests, the tooltip ends at the summary, with no test lines and
            // no click prompt.
            if (statementsCoverageInfo.All(statementInfo => statementInfo.CoverageDetails.TotalTestsCount == 0))
                return tooltip;

            tooltip.AddEmptyLine();
            // A single statement gets only its test counts, with no numbered line.
            if (statementsCoverageInfo.Count == 1)
                tooltip.Add(CreateTestDescription(statementsCoverageInfo[0].CoverageDetails));
            else
            {
                var currentLine = 0;
                foreach (var statementCoverageInfo in statementsCoverageInfo)
                {
                    // currentLine starts at 1 and serves both as the cap counter and as the format
                    // argument of each line's text. With 7 statements, items 1 to 5 are listed and
                    // then "...".
                    currentLine++;
                    if (currentLine > MaxStatementsInTooltip)
                    {
                        tooltip.Add("...");
                        break;
                    }

                    RichText description;
                    switch (statementCoverageInfo.StatementInfo.RangeStatus)
                    {
                        case StatementRangeStatus.New:
                            description = Strings.LineMarkerTooltip_StatementAdded.FormatEx(currentLine);
                            break;
                        default:
                            // An existing statement picks the covered or uncovered text, using the
                            // changed variant when its range is Modified. Covered statements
                            // append their test counts after a space.
                            if (statementCoverageInfo.CoverageDetails.TotalTestsCount > 0)
                            {
                                description = (statementCoverageInfo.StatementInfo.RangeStatus == StatementRangeStatus.Modified
                                        ? Strings.LineMarkerTooltip_StatementChanged_Covered
                                        : Strings.LineMarkerTooltip_StatementICovered).FromMarkdown(currentLine)
                                    .With(CreateTestDescription(statementCoverageInfo.CoverageDetails), " ");
                            }
                            else
                            {
                                description = (statementCoverageInfo.StatementInfo.RangeStatus == StatementRangeStatus.Modified
                                    ? Strings.LineMarkerTooltip_StatementChanged_Uncovered
                                    : Strings.LineMarkerTooltip_StatementIUncovered).FromMarkdown(currentLine);
                            }
                            break;
                    }
                    tooltip.Add(description);
                }
            }

            tooltip.AddEmptyLine();
            tooltip.Add(Strings.LineMarkerTooltip_ClickToSeeTheTests);

            return tooltip;
        }

        private static RichText CreateCoverageSummaryText(IReadOnlyList<StatementCoverageInfo<IUnitTestsCoverageDetails>> statements)
        {
            var coverageSummary = new RichText();

            // One statement gets a sentence based on whether any test covers it. For several
            // statements, having both covered and uncovered ones, or neither, gives the
            // partly-covered text, and the statement count goes into the markdown.
            if (statements.Count == 1)
            {
                coverageSummary.Append(statements[0].CoverageDetails.TotalTestsCount > 0
                    ? Strings.LineMarkerTooltip_OneStatementCoveredByTests
                    : Strings.LineMarkerTooltip_OneStatementUncoveredByTests);
            }
            else
            {
                var hasCoveredStatements = statements.HasCoveredStatements();
                var hasUncoveredStatements = statements.HasUncoveredStatements();
                var description = hasCoveredStatements && !hasUncoveredStatements
                    ? Strings.LineMarkerTooltip_SomeStatementsCoveredByTests
                    : !hasCoveredStatements && hasUncoveredStatements
                        ? Strings.LineMarkerTooltip_SomeStatementsUncoveredByTests
                        : Strings.LineMarkerTooltip_SomeStatementsPartlyCovered;
                coverageSummary.Append(description.FromMarkdown(statements.Count));
            }

            return coverageSummary;
        }

        /// <summary>
        /// Passes the passed, failed and outdated test counts, each with its singular and plural
        /// strings, to AddIfNeedPlural in that order. The passed count comes from
        /// GetSucceedTestsCount.
        /// </summary>
        private static RichText CreateTestDescription(IUnitTestsCoverageDetails coverageDetails)
        {
            return new RichText()
                .AddIfNeedPlural(
                    coverageDetails.GetSucceedTestsCount(),
                    Strings.LineMarkerTooltip_OneTestPassed,
                    Strings.LineMarkerTooltip_SomeTestsPassed)
                .AddIfNeedPlural(
                    coverageDetails.FailedTestsCount,
                    Strings.LineMarkerTooltip_OneTestFailed,
                    Strings.LineMarkerTooltip_SomeTestsFailed)
                .AddIfNeedPlural(
                    coverageDetails.OutdatedTestsCount,
                    Strings.LineMarkerTooltip_OneTestOutdated,
                    Strings.LineMarkerTooltip_SomeTestsOutdated);
        }
    }
}
