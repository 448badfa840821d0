/*
 * Builds the tooltip for a simple coverage line marker from counts of covered and uncovered
 * statements. The summary wording is chosen first. allRangesAreNormal then decides whether the
 * summary is shown alone or below a notice that the document changed since analysis, framed as the
 * previous state.
 */
using JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.SimpleCoverage;
using JetBrains.dotCover.Ide.Core.Resources;
using JetBrains.ProjectModel;
using JetBrains.UI.RichText;
using JetBrains.Util;

namespace JetBrains.dotCover.Ide.Core.Highlighting.Model.MarkerTooltipBuilders.SimpleCoverage
{
    // ReSharper disable once ClassNeverInstantiated.Global
    [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
    internal class SimpleCoverageMarkerTooltipBuilder : ISimpleCoverageMarkerTooltipBuilder
    {
        public RichTextBlock BuildTooltip(int coveredStatements, int uncoveredStatements, bool allRangesAreNormal)
        {
            var coverageSummary = new RichText();
            // A total of exactly one gets its own covered or uncovered sentence; for example, 1
            // covered and 0 uncovered gives the covered text. Any other total, including zero,
            // passes each count with its singular and plural strings to AddIfNeedPlural.
            if (coveredStatements + uncoveredStatements == 1)
                coverageSummary.Append(coveredStatements > 0 ? Strings.LineMarkerTooltip_StatementCovered : Strings.LineMarkerTooltip_StatementUncovered);
            else
            {
                coverageSummary
                    .AddIfNeedPlural(coveredStatements, Strings.LineMarkerTooltip_OneStatementCovered, Strings.LineMarkerTooltip_SomeStatementsCovered)
                    .AddIfNeedPlural(uncoveredStatements, Strings.LineMarkerTooltip_OneStatementUncovered, Strings.LineMarkerTooltip_SomeStatementsUncovered);
            }
            
            var tooltip = new RichTextBlock();

            if (allRangesAreNormal)
            {
                tooltip.Add(coverageSummary);
            }
            else
            {
                tooltip.Add(Strings.LineMarkerTooltip_DocumentChangedSinceCoverageAnalysis);
                tooltip.AddEmptyLine();
                // The summary is placed into the previous-state markdown template, joined by a
                // space.
                tooltip.Add(Strings.LineMarkerTooltip_PreviousState.FromMarkdown().With(coverageSummary, " "));
            }

            return tooltip;
        }
    }
}
