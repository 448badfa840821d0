/*
 * Mirrors the aggregator's map of sequence points to issues as a dictionary of highlightings. Each
 * added point gets a highlighting with a range marker over its source text, and each removed point
 * loses its highlighting. Every highlighting shares the codebase filter's Reanalyze, a callback
 * that turns the highlighting filter off, the sequence point filter and a new suppress action
 * generator. The processing state is the highlighting filter's.
 */
using System.Collections.Generic;
using System.IO;
using DPA.Core.Model;
using DPA.Core.Presentation.Impl.Highlightings;
using DPA.Core.Processing;
using DPA.Core.PsiComponents;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace DPA.Core.Presentation.Impl
{
  /// <summary>
  /// The highlightings of the presentation: one for each sequence point of the issues the highlighting
  /// filter lets through, marking its source range; they are complete when those issues are processed.
  /// </summary>
  public class HighlightingService
  {
    public HighlightingService(Lifetime lifetime, IHighlightingFilterService highlightingFilter, ICodebaseFilterService codebaseFilter,
      SequencePointAggregator sequencePointAggregator, FilterBySequencePoint filterBySequencePoint)
    {
      State = highlightingFilter.State;
      // Keys are compared with SequencePoint.IdComparer, so a point added again under an equal id
      // replaces its highlighting through the indexer rather than adding a second one.
      Highlightings = new DictionaryEvents<SequencePoint, SequencePointsHighlighting>(lifetime,
        new PropertyId<KeyValuePair<SequencePoint, SequencePointsHighlighting>>(nameof(Highlightings)),
        new Dictionary<SequencePoint, SequencePointsHighlighting>(SequencePoint.IdComparer));
      sequencePointAggregator.SequencePointToIssues.AddRemove.Advise(lifetime, args =>
      {
        var sequencePoint = args.Value.Key;
        if (args.IsRemoving)
        {
          Highlightings.Remove(sequencePoint);
          return;
        }
        // The marker is built when the point is added, from the file's text as read at that
        // moment. The same marker serves both the highlighting and its only SequencePointInfo.
        var marker = CreateMarker(sequencePoint);
        Highlightings[sequencePoint] = new SequencePointsHighlighting(
          new List<SequencePointInfo> { new SequencePointInfo(sequencePoint, default, marker) }, marker,
          codebaseFilter.Reanalyze, () => highlightingFilter.HighlightingsEnabled.Value = false,
          filterBySequencePoint, new SuppressActionsGenerator());
      });
    }

    public IDataProvider<ProcessingState> State { get; }

    public IDictionaryEvents<SequencePoint, SequencePointsHighlighting> Highlightings { get; }

    /// <summary>
    /// Lines and columns count from 1; a point outside its document's text gets a marker that is not valid.
    /// </summary>
    private static IRangeMarker CreateMarker(SequencePoint sequencePoint)
    {
      var path = sequencePoint.Document?.Path;
      var document = new global::JetBrains.DocumentModel.Document(path != null && File.Exists(path) ? File.ReadAllText(path) : "");
      return new RangeMarker(document, new TextRange(
        Offset(document.Text, sequencePoint.StartLine, sequencePoint.StartColumn),
        Offset(document.Text, sequencePoint.EndLine, sequencePoint.EndColumn)));
    }

    private static int Offset(string text, int line, int column)
    {
      var lineStart = 0;
      for (var i = 1; i < line; i++)
      {
        var lineEnd = text.IndexOf('\n', lineStart);
        if (lineEnd < 0) return text.Length + 1;
        lineStart = lineEnd + 1;
      }
      return lineStart + column - 1;
    }
  }
}
