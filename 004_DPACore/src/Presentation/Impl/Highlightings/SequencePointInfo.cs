/*
 * Pairs a sequence point with the document checksum recorded for it and a range marker that tracks
 * its text; ToString shows the point's id and the marker's current range.
 */
using DPA.Core.Model;
using JetBrains.DocumentModel;

namespace DPA.Core.Presentation.Impl.Highlightings
{
  public class SequencePointInfo
  {
    public SequencePoint SequencePoint { get; }
    public DocumentChecksumPair InitialChecksum { get; }
    public IRangeMarker Marker { get; }

    public SequencePointInfo(SequencePoint sequencePoint, DocumentChecksumPair initialChecksum, IRangeMarker marker)
    {
      SequencePoint = sequencePoint;
      InitialChecksum = initialChecksum;
      Marker = marker;
    }

    public override string ToString()
    {
      return $"SP.Id {SequencePoint.Id}, Marker {Marker.Range}";
    }
  }
}
