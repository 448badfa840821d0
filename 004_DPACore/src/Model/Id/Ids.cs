/*
 * Typed int ids, one per stored entity kind, so that passing an id of one kind where another is
 * expected fails to compile. Each kind has the same shape: a single Value, an Empty that is the
 * default with Value 0, an IsEmpty test and a ToString that prints the bare number. Record struct
 * equality compares Value only, and only within one kind.
 */
namespace DPA.Core.Model.Id
{
  // Every id is a positive int handed out by the storage's id generator; zero is the empty id.
  public readonly record struct IssueId(int Value) : IId
  {
    /// <summary>
    /// default sets Value to 0, so new IssueId(0) == Empty and Empty.IsEmpty is true.
    /// </summary>
    public static readonly IssueId Empty = default;
    /// <summary>
    /// Only zero counts as empty; a negative Value reports false here.
    /// </summary>
    public bool IsEmpty => Value == 0;
    /// <summary>
    /// Prints only the number, e.g. new IssueId(42) gives "42", which is the same text a SessionId
    /// of 42 prints.
    /// </summary>
    public override string ToString() => Value.ToString();
  }

  public readonly record struct SessionId(int Value) : IId
  {
    /// <summary>
    /// SessionInfo built by its public constructor holds this Empty id until WithId gives it a real
    /// one.
    /// </summary>
    public static readonly SessionId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  public readonly record struct OccurrenceId(int Value) : IId
  {
    public static readonly OccurrenceId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  public readonly record struct StringId(int Value) : IId
  {
    public static readonly StringId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  public readonly record struct ModuleId(int Value) : IId
  {
    public static readonly ModuleId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  public readonly record struct MethodId(int Value) : IId
  {
    public static readonly MethodId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  public readonly record struct DocumentId(int Value) : IId
  {
    public static readonly DocumentId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  public readonly record struct MethodNamePartsId(int Value) : IId
  {
    public static readonly MethodNamePartsId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  public readonly record struct SequencePointId(int Value) : IId
  {
    public static readonly SequencePointId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  /// <summary>
  /// Equality of two stack frame ids says nothing about the StackFrame objects, which carry no id
  /// field.
  /// </summary>
  public readonly record struct StackFrameId(int Value) : IId
  {
    public static readonly StackFrameId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  /// <summary>
  /// StackTrace keeps this id, and the frames it identifies are held alongside it.
  /// </summary>
  public readonly record struct StackTraceId(int Value) : IId
  {
    public static readonly StackTraceId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  public readonly record struct ModuleInstanceId(int Value) : IId
  {
    public static readonly ModuleInstanceId Empty = default;
    public bool IsEmpty => Value == 0;
    public override string ToString() => Value.ToString();
  }

  public readonly record struct MethodInstanceId(int Value) : IId
  {
    public static readonly MethodInstanceId Empty = default;
    public bool IsEmpty => Value == 0;
    /// <summary>
    /// Adding a kind means copying this same shape, Empty included, so that IsEmpty checks keep
    /// working.
    /// </summary>
    public override string ToString() => Value.ToString();
  }
}
