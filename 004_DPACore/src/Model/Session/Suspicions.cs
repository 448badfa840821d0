using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model.Id;
using JetBrains.Metadata.Access;
using JetBrains.Util;

namespace DPA.Core.Model.Session
{
  /// <summary>
  /// What tells apart the issues of one type found at one stack; payloads equal by content are the
  /// same issue.
  /// </summary>
  public interface IIssuePayload<T> : IEquatable<T> where T : IIssuePayload<T>
  {
  }

  /// <summary>
  /// A candidate issue an inspection found in a session, before it is matched with the issues
  /// already known.
  /// </summary>
  public abstract class Suspicion
  {
    protected Suspicion(IssueType type, RuntimeStackTrace runtimeStackTrace)
    {
      Type = type;
      RuntimeStackTrace = runtimeStackTrace;
    }

    public IssueType Type { get; }
    public RuntimeStackTrace RuntimeStackTrace { get; }
    public abstract long Metric { get; }
  }

  public class Suspicion<TIssuePayload, TOccurrencePayload> : Suspicion
    where TIssuePayload : IIssuePayload<TIssuePayload>
    where TOccurrencePayload : IOccurrencePayload
  {
    public Suspicion(IssueType type, RuntimeStackTrace runtimeStackTrace, TIssuePayload issuePayload, TOccurrencePayload occurrencePayload)
      : base(type, runtimeStackTrace)
    {
      IssuePayload = issuePayload;
      OccurrencePayload = occurrencePayload;
    }

    public TIssuePayload IssuePayload { get; }
    public TOccurrencePayload OccurrencePayload { get; }
    public override long Metric => OccurrencePayload.Metric;

    public override string ToString() => $"{Type} {IssuePayload} ({Metric}) at {RuntimeStackTrace.FirstUserFrame?.Method.Method}";
  }

  public class RuntimeStackTrace
  {
    /// <summary>
    /// Innermost frame first.
    /// </summary>
    public RuntimeStackFrame[] StackFrames { get; set; } = EmptyArray<RuntimeStackFrame>.Instance;

    /// <summary>
    /// The innermost frame in the program's own code, or null when the stack runs only through the
    /// runtime and packages.
    /// </summary>
    public RuntimeStackFrame FirstUserFrame => StackFrames.FirstOrDefault(frame => frame?.Method?.Method?.Module?.IsUserCode == true);
  }

  public class RuntimeStackFrame
  {
    public RuntimeStackFrame(MetadataMethod method, int ilOffset)
    {
      Method = method;
      IlOffset = ilOffset;
    }

    public MetadataMethod Method { get; }

    /// <summary>
    /// -1 when the native offset maps to no IL offset.
    /// </summary>
    public int IlOffset { get; }

    public override string ToString() => $"{Method.Method}+IL_{IlOffset:X4}";
  }

  /// <summary>
  /// A module as the runtime of one session loaded it, with the methods it compiled.
  /// </summary>
  public class MetadataModule
  {
    public MetadataModule(ulong runtimeId, Module module)
    {
      RuntimeId = runtimeId;
      Module = module;
      Path = FileSystemPath.TryParse(module.Path);
    }

    public ulong RuntimeId { get; }
    public Module Module { get; }
    public FileSystemPath Path { get; }

    /// <summary>
    /// Keyed by the runtime's id of the method.
    /// </summary>
    public IDictionary<ulong, MetadataMethod> Methods { get; } = new Dictionary<ulong, MetadataMethod>();

    public override string ToString() => Path.ToString();
  }

  /// <summary>
  /// A method compiled in one session: its native code range and the map of native to IL offsets.
  /// </summary>
  public class MetadataMethod
  {
    public MetadataMethod(ulong runtimeId, MetadataModule metadataModule, MetadataToken metadataToken, Method method, ulong startAddress, uint size)
    {
      RuntimeId = runtimeId;
      MetadataModule = metadataModule;
      MetadataToken = metadataToken;
      Method = method;
      StartAddress = startAddress;
      Size = size;
    }

    public ulong RuntimeId { get; }
    public MetadataModule MetadataModule { get; }
    public MetadataToken MetadataToken { get; }
    public Method Method { get; set; }
    public ulong StartAddress { get; }
    public uint Size { get; }
    public int[] IlOffsets { get; set; } = EmptyArray<int>.Instance;
    public int[] NativeOffsets { get; set; } = EmptyArray<int>.Instance;

    /// <summary>
    /// Set once the async method owner resolver has looked at the method.
    /// </summary>
    public bool OwnerMethodResolverMarker { get; set; }

    public bool Contains(ulong instructionPointer) => instructionPointer >= StartAddress && instructionPointer < StartAddress + Size;

    /// <summary>
    /// The IL offset of the last mapped native offset at or before the given one.
    /// </summary>
    public int GetIlOffset(ulong instructionPointer)
    {
      var nativeOffset = (long) (instructionPointer - StartAddress);
      var ilOffset = -1;
      for (var i = 0; i < NativeOffsets.Length; i++)
        if (NativeOffsets[i] <= nativeOffset)
          ilOffset = IlOffsets[i];
      return ilOffset;
    }

    public override string ToString() => Method.ToString();
  }
}
