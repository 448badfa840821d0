// Stand-in for the document markers and highlighting registration the runtime-analysis core uses
// (JetBrains.DocumentModel, JetBrains.ReSharper.Feature.Services.Daemon): a marker keeps a range of
// a document; the attribute declares a highlighting's severity.
using System;
using JetBrains.Util;

namespace JetBrains.DocumentModel
{
  /// <summary>A checksum of a document's text; the runtime-analysis core only keeps it.</summary>
  public readonly struct DocumentChecksumPair
  {
  }

  public interface IRangeMarker
  {
    bool IsValid { get; }
    DocumentRange DocumentRange { get; }
    TextRange Range { get; }
  }

  /// <summary>Marks a range of a document's text: valid while the range lies in the text.</summary>
  public class RangeMarker : IRangeMarker
  {
    private readonly Document myDocument;

    public RangeMarker(Document document, TextRange range)
    {
      myDocument = document;
      Range = range;
    }

    public bool IsValid => Range.StartOffset >= 0 && Range.EndOffset <= myDocument.Text.Length;
    public DocumentRange DocumentRange => new DocumentRange(new DocumentOffset(myDocument, Range.StartOffset), new DocumentOffset(myDocument, Range.EndOffset));
    public TextRange Range { get; }
  }
}

namespace JetBrains.ReSharper.Feature.Services.Daemon
{
  public enum Severity { DO_NOT_SHOW, HINT, SUGGESTION, WARNING, ERROR, INFO }

  public enum OverlapResolveKind { NONE, WARNING, ERROR, DEADCODE, UNRESOLVED_ERROR }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class StaticSeverityHighlightingAttribute : Attribute
  {
    public StaticSeverityHighlightingAttribute(Severity severity, Type groupType)
    {
      Severity = severity;
      GroupType = groupType;
    }

    public Severity Severity { get; }
    public Type GroupType { get; }
    public OverlapResolveKind OverlapResolve { get; set; }
    public string ToolTipFormatString { get; set; }
  }
}
