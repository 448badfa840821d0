using System.Collections.Generic;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface;
using JetBrains.dotCover.Ide.Core.DocumentsMarkup.Model.Interface.UnitTesting;
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.SimpleCoverage
{
  public interface ISimpleCoverageMarkerTooltipBuilder
  {
    RichTextBlock BuildTooltip(int coveredStatements, int uncoveredStatements, bool allRangesAreNormal);
  }
}

namespace JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface.MarkerTooltipBuilders.UnitTesting
{
  public interface IUnitTestsCoverageMarkerTooltipBuilder
  {
    RichTextBlock BuildTooltip(IReadOnlyList<StatementCoverageInfo<IUnitTestsCoverageDetails>> statementsCoverageInfo);
  }
}

namespace JetBrains.dotCover.Ide.Core.Highlighting.Model
{
  public static class TooltipTextEx
  {
    /// <summary>
    /// Appends the singular text for a count of one, the plural one formatted with the count for
    /// more, and nothing for none; texts after the first are separated by a comma.
    /// </summary>
    public static RichText AddIfNeedPlural(this RichText text, int count, string one, string some)
    {
      if (count <= 0)
        return text;
      if (!text.IsEmpty)
        text.Append(", ");
      return text.Append(count == 1 ? one : some.FromMarkdown(count));
    }
  }
}
