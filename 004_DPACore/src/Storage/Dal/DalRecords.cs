using System;
using System.Runtime.InteropServices;
using DPA.Core.Model;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A stored occurrence payload; its metric is the one the occurrence is ranked by.
  /// </summary>
  public interface IDalOccurrencePayload
  {
    long Metric { get; }
  }

  /// <summary>
  /// A stored issue: its type, the hash it is matched by and the references that
  /// IIssueStorage.UpdateIssueOccurrence replaces together.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public readonly struct DalIssue
  {
    public readonly IssueType IssueType;
    public readonly int MatcherHash;
    public readonly OccurrenceId LastOccurrenceId;
    public readonly OccurrenceId MaxOccurrenceId;
    public readonly OccurrenceId LastOccurrenceOverThresholdId;
    public readonly StackTraceId StackTraceId;

    public DalIssue(IssueType issueType, int matcherHash, OccurrenceId lastOccurrenceId, OccurrenceId maxOccurrenceId, OccurrenceId lastOccurrenceOverThresholdId, StackTraceId stackTraceId)
    {
      IssueType = issueType;
      MatcherHash = matcherHash;
      LastOccurrenceId = lastOccurrenceId;
      MaxOccurrenceId = maxOccurrenceId;
      LastOccurrenceOverThresholdId = lastOccurrenceOverThresholdId;
      StackTraceId = stackTraceId;
    }
  }

  [StructLayout(LayoutKind.Sequential)]
  public readonly struct DalOccurrence
  {
    public readonly IssueId IssueId;
    public readonly SessionId SessionId;
    public readonly StackTraceId StackTraceId;

    public DalOccurrence(IssueId issueId, SessionId sessionId, StackTraceId stackTraceId)
    {
      IssueId = issueId;
      SessionId = sessionId;
      StackTraceId = stackTraceId;
    }
  }

  [StructLayout(LayoutKind.Sequential)]
  public readonly struct DalModule
  {
    public readonly StringId Path;
    public readonly Guid Mvid;

    public DalModule(StringId path, Guid mvid)
    {
      Path = path;
      Mvid = mvid;
    }
  }

  [StructLayout(LayoutKind.Sequential)]
  public readonly struct DalMethodNameParts
  {
    public readonly StringId NamespaceAndType;
    public readonly StringId Name;
    public readonly StringId Signature;

    public DalMethodNameParts(StringId namespaceAndType, StringId name, StringId signature)
    {
      NamespaceAndType = namespaceAndType;
      Name = name;
      Signature = signature;
    }
  }

  [StructLayout(LayoutKind.Sequential)]
  public readonly struct DalMethod
  {
    public readonly ModuleId Module;
    public readonly MethodNamePartsId NameParts;
    public readonly int MetadataToken;
    public readonly MethodId OwnerMethod;

    public DalMethod(ModuleId module, MethodNamePartsId nameParts, int metadataToken, MethodId ownerMethod)
    {
      Module = module;
      NameParts = nameParts;
      MetadataToken = metadataToken;
      OwnerMethod = ownerMethod;
    }
  }

  [StructLayout(LayoutKind.Sequential)]
  public readonly struct DalDocument
  {
    public readonly StringId Path;

    public DalDocument(StringId path) => Path = path;
  }

  [StructLayout(LayoutKind.Sequential)]
  public readonly struct DalSequencePoint
  {
    public readonly DocumentId Document;
    public readonly int StartLine;
    public readonly int StartColumn;
    public readonly int EndLine;
    public readonly int EndColumn;

    public DalSequencePoint(DocumentId document, int startLine, int startColumn, int endLine, int endColumn)
    {
      Document = document;
      StartLine = startLine;
      StartColumn = startColumn;
      EndLine = endLine;
      EndColumn = endColumn;
    }
  }
}

namespace DPA.Core.Storage.Dal
{
  /// <summary>
  /// A hash of a method's IL, by which an issue notices that the method it points at has changed.
  /// </summary>
  public readonly struct MethodBodyHash : System.IEquatable<MethodBodyHash>
  {
    public readonly long Value;

    public MethodBodyHash(long value) => Value = value;

    public bool Equals(MethodBodyHash other) => Value == other.Value;
    public override bool Equals(object obj) => obj is MethodBodyHash other && Equals(other);
    public override int GetHashCode() => Value.GetHashCode();
    public override string ToString() => Value.ToString("X16");
  }
}
