/*
 * Editor highlighting that pairs a range marker with a list of sequence points and the actions,
 * filter and suppress-actions generator that go with them. Its validity and range both come from
 * the marker, and everything else is stored as passed in.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Presentation.Impl;
using DPA.Core.Presentation.Impl.Highlightings;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.DocumentModel;
using JetBrains.Util;

namespace DPA.Core.PsiComponents
{
  /// <summary>
  /// Registered with error severity; where it overlaps other highlightings, the overlap is resolved
  /// as a warning.
  /// </summary>
  [StaticSeverityHighlighting(
    Severity.ERROR, typeof(DpaErrors),
    OverlapResolve = OverlapResolveKind.WARNING,
    ToolTipFormatString = "ToolTipFormatString")]
  public class SequencePointsHighlighting : IHighlighting
  {
    public IRangeMarker Marker { get; }
    public SuppressActionsGenerator ActionsGenerator { get; }
    public Action ReanalyzeAction { get; }
    public Action TurnHighlightingsOff { get; }
    public FilterBySequencePoint FilterBySequencePoint { get; }
    public List<SequencePointInfo> SequencePoints { get; }

    public SequencePointsHighlighting(
      List<SequencePointInfo> sequencePoints,
      IRangeMarker marker,
      Action reanalyzeAction,
      Action turnHighlightingsOff,
      FilterBySequencePoint filterBySequencePoint,
      SuppressActionsGenerator suppressActionsGenerator)
    {
      FilterBySequencePoint = filterBySequencePoint;
      Marker = marker;
      SequencePoints = sequencePoints;
      ActionsGenerator = suppressActionsGenerator;
      ReanalyzeAction = reanalyzeAction;
      TurnHighlightingsOff = turnHighlightingsOff;
    }

    /// <summary>
    /// Always returns the same fixed text, whatever the sequence points are.
    /// </summary>
    public string ToolTip
    {
      get { return "Tooltip"; }
    }

    public string ErrorStripeToolTip
    {
      get { return "ErrorStripeToolTip"; }
    }

    /// <summary>
    /// Validity is whatever the marker reports; the sequence points are not checked.
    /// </summary>
    public bool IsValid()
    {
      return Marker.IsValid;
    }

    /// <summary>
    /// The range is read from the marker each time, so it follows any change the marker reports.
    /// </summary>
    public DocumentRange CalculateRange()
    {
      return Marker.DocumentRange;
    }

    /// <summary>
    /// Lists the marker's range and the sequence points joined with ", ", for logging and
    /// debugging.
    /// </summary>
    public override string ToString()
    {
      return String.Format("Marker {0}, SPs ({1})",
        Marker.DocumentRange,
        SequencePoints.AggregateString(", "));
    }
  }
}
