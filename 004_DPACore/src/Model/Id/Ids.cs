using System;

namespace DPA.Core.Model.Id
{
  // Every id is a positive int handed out by the storage's id generator; zero is the empty id.
  public readonly struct IssueId : IId, IEquatable<IssueId>
  {
    public static readonly IssueId Empty = default;
    public readonly int Value;
    public IssueId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(IssueId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is IssueId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(IssueId a, IssueId b) => a.Value == b.Value;
    public static bool operator !=(IssueId a, IssueId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct SessionId : IId, IEquatable<SessionId>
  {
    public static readonly SessionId Empty = default;
    public readonly int Value;
    public SessionId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(SessionId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is SessionId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(SessionId a, SessionId b) => a.Value == b.Value;
    public static bool operator !=(SessionId a, SessionId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct OccurrenceId : IId, IEquatable<OccurrenceId>
  {
    public static readonly OccurrenceId Empty = default;
    public readonly int Value;
    public OccurrenceId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(OccurrenceId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is OccurrenceId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(OccurrenceId a, OccurrenceId b) => a.Value == b.Value;
    public static bool operator !=(OccurrenceId a, OccurrenceId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct StringId : IId, IEquatable<StringId>
  {
    public static readonly StringId Empty = default;
    public readonly int Value;
    public StringId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(StringId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is StringId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(StringId a, StringId b) => a.Value == b.Value;
    public static bool operator !=(StringId a, StringId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct ModuleId : IId, IEquatable<ModuleId>
  {
    public static readonly ModuleId Empty = default;
    public readonly int Value;
    public ModuleId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(ModuleId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is ModuleId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(ModuleId a, ModuleId b) => a.Value == b.Value;
    public static bool operator !=(ModuleId a, ModuleId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct MethodId : IId, IEquatable<MethodId>
  {
    public static readonly MethodId Empty = default;
    public readonly int Value;
    public MethodId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(MethodId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is MethodId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(MethodId a, MethodId b) => a.Value == b.Value;
    public static bool operator !=(MethodId a, MethodId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct DocumentId : IId, IEquatable<DocumentId>
  {
    public static readonly DocumentId Empty = default;
    public readonly int Value;
    public DocumentId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(DocumentId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is DocumentId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(DocumentId a, DocumentId b) => a.Value == b.Value;
    public static bool operator !=(DocumentId a, DocumentId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct MethodNamePartsId : IId, IEquatable<MethodNamePartsId>
  {
    public static readonly MethodNamePartsId Empty = default;
    public readonly int Value;
    public MethodNamePartsId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(MethodNamePartsId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is MethodNamePartsId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(MethodNamePartsId a, MethodNamePartsId b) => a.Value == b.Value;
    public static bool operator !=(MethodNamePartsId a, MethodNamePartsId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct SequencePointId : IId, IEquatable<SequencePointId>
  {
    public static readonly SequencePointId Empty = default;
    public readonly int Value;
    public SequencePointId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(SequencePointId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is SequencePointId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(SequencePointId a, SequencePointId b) => a.Value == b.Value;
    public static bool operator !=(SequencePointId a, SequencePointId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct StackFrameId : IId, IEquatable<StackFrameId>
  {
    public static readonly StackFrameId Empty = default;
    public readonly int Value;
    public StackFrameId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(StackFrameId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is StackFrameId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(StackFrameId a, StackFrameId b) => a.Value == b.Value;
    public static bool operator !=(StackFrameId a, StackFrameId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct StackTraceId : IId, IEquatable<StackTraceId>
  {
    public static readonly StackTraceId Empty = default;
    public readonly int Value;
    public StackTraceId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(StackTraceId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is StackTraceId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(StackTraceId a, StackTraceId b) => a.Value == b.Value;
    public static bool operator !=(StackTraceId a, StackTraceId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct ModuleInstanceId : IId, IEquatable<ModuleInstanceId>
  {
    public static readonly ModuleInstanceId Empty = default;
    public readonly int Value;
    public ModuleInstanceId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(ModuleInstanceId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is ModuleInstanceId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(ModuleInstanceId a, ModuleInstanceId b) => a.Value == b.Value;
    public static bool operator !=(ModuleInstanceId a, ModuleInstanceId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }

  public readonly struct MethodInstanceId : IId, IEquatable<MethodInstanceId>
  {
    public static readonly MethodInstanceId Empty = default;
    public readonly int Value;
    public MethodInstanceId(int value) => Value = value;
    public bool IsEmpty => Value == 0;
    public bool Equals(MethodInstanceId other) => Value == other.Value;
    public override bool Equals(object obj) => obj is MethodInstanceId other && Equals(other);
    public override int GetHashCode() => Value;
    public static bool operator ==(MethodInstanceId a, MethodInstanceId b) => a.Value == b.Value;
    public static bool operator !=(MethodInstanceId a, MethodInstanceId b) => a.Value != b.Value;
    public override string ToString() => Value.ToString();
  }
}
