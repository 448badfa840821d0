// Stand-in for the document markers and highlighting registration the runtime-analysis core uses
// (JetBrains.DocumentModel, JetBrains.ReSharper.Feature.Services.Daemon): a marker keeps a range of
// a document and stays valid while the document has the text it was made on; the attribute
// declares a highlighting's severity.
using System;
using System.Security.Cryptography;
using System.Text;
using JetBrains.Util;

namespace JetBrains.DocumentModel
{
  /// <summary>A checksum of a document's text and the algorithm that computed it.</summary>
  public readonly struct DocumentChecksumPair : IEquatable<DocumentChecksumPair>
  {
    public DocumentChecksumPair(string algorithm, string checksum)
    {
      Algorithm = algorithm;
      Checksum = checksum;
    }

    public string Algorithm { get; }
    public string Checksum { get; }

    public static DocumentChecksumPair Compute(Document document)
    {
      using var sha = SHA256.Create();
      return new DocumentChecksumPair("SHA256", BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(document.Text))).Replace("-", ""));
    }

    public bool Equals(DocumentChecksumPair other) => Algorithm == other.Algorithm && Checksum == other.Checksum;
    public override bool Equals(object obj) => obj is DocumentChecksumPair other && Equals(other);
    public override int GetHashCode() => (Checksum ?? "").GetHashCode();
    public override string ToString() => $"{Algorithm}:{Checksum}";
  }

  public interface IRangeMarker
  {
    bool IsValid { get; }
    DocumentRange DocumentRange { get; }
    TextRange Range { get; }
  }

  public class RangeMarker : IRangeMarker
  {
    private readonly DocumentChecksumPair myChecksum;

    public RangeMarker(DocumentRange range)
    {
      DocumentRange = range;
      myChecksum = DocumentChecksumPair.Compute(range.StartOffset.Document);
    }

    public DocumentRange DocumentRange { get; }
    public TextRange Range => new TextRange(DocumentRange.StartOffset.Offset, DocumentRange.EndOffset.Offset);
    public bool IsValid => DocumentChecksumPair.Compute(DocumentRange.StartOffset.Document).Equals(myChecksum);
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
