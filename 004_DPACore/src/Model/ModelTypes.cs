using System;
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;

namespace DPA.Core.Model
{
  /// <summary>
  /// The identity of a build configuration of the solution.
  /// </summary>
  public readonly record struct BuildConfigurationId(string Uid)
  {
    public override string ToString() => Uid;
  }

  public class BuildConfigurationInfo
  {
    public BuildConfigurationId Identity { get; set; }
    public string Name { get; set; }

    public override string ToString() => Name;
  }

  /// <summary>
  /// A monitored run of a program; the session cache gives it its id when it is persisted.
  /// </summary>
  public class SessionInfo
  {
    public SessionInfo(string exePath, DateTime startTime)
    {
      ExePath = exePath;
      StartTime = startTime;
    }

    private SessionInfo(SessionId id, string exePath, DateTime startTime) : this(exePath, startTime) => Id = id;

    public SessionId Id { get; }
    public string ExePath { get; }
    public DateTime StartTime { get; }

    public SessionInfo WithId(SessionId id) => new SessionInfo(id, ExePath, StartTime);

    public override string ToString() => $"{Id} {ExePath}";
  }

  /// <summary>
  /// A loaded assembly, by its file and module version id.
  /// </summary>
  public class Module
  {
    public Module(ModuleId id, string path, Guid mvid)
    {
      Id = id;
      Path = path;
      Mvid = mvid;
    }

    public ModuleId Id { get; }
    public string Path { get; }
    public Guid Mvid { get; }

    /// <summary>
    /// Code of the program, not of the runtime or of a package: the file lies neither in a shared
    /// framework directory nor in a package cache.
    /// </summary>
    public bool IsUserCode
    {
      get
      {
        var path = (Path ?? "").Replace('\\', '/');
        return path.Length > 0 && !path.Contains("/shared/Microsoft.") && !path.Contains("/.nuget/packages/") && !path.Contains("/Microsoft.NET/Framework");
      }
    }

    public override string ToString() => System.IO.Path.GetFileName(Path);
  }

  public class MethodNameParts
  {
    public MethodNameParts(string namespaceAndType, string name, string signature)
    {
      NamespaceAndType = namespaceAndType;
      Name = name;
      Signature = signature;
    }

    public string NamespaceAndType { get; }
    public string Name { get; }
    public string Signature { get; }

    public override string ToString() => $"{NamespaceAndType}.{Name}{Signature}";
  }

  /// <summary>
  /// A method of a module; the MoveNext of an async state machine gets the method it runs for as its
  /// owner.
  /// </summary>
  public class Method
  {
    public Method(MethodId id, Module module, MethodNameParts nameParts, Method ownerMethod = null)
    {
      Id = id;
      Module = module;
      NameParts = nameParts;
      OwnerMethod = ownerMethod;
    }

    public MethodId Id { get; }
    public Module Module { get; }
    public MethodNameParts NameParts { get; }
    public Method OwnerMethod { get; }

    public override string ToString() => OwnerMethod?.ToString() ?? NameParts.ToString();
  }

  public class Document
  {
    public Document(DocumentId id, string path)
    {
      Id = id;
      Path = path;
    }

    public DocumentId Id { get; }
    public string Path { get; }
  }

  /// <summary>
  /// A source range of a method; sequence points with the same id are the same point.
  /// </summary>
  public class SequencePoint
  {
    public static readonly IEqualityComparer<SequencePoint> IdComparer = new KeyComparer<SequencePoint, SequencePointId>(point => point.Id);

    public SequencePoint(SequencePointId id, Document document, int startLine, int startColumn, int endLine, int endColumn)
    {
      Id = id;
      Document = document;
      StartLine = startLine;
      StartColumn = startColumn;
      EndLine = endLine;
      EndColumn = endColumn;
    }

    public SequencePointId Id { get; }
    public Document Document { get; }
    public int StartLine { get; }
    public int StartColumn { get; }
    public int EndLine { get; }
    public int EndColumn { get; }

    public override string ToString() => $"{Document?.Path}({StartLine},{StartColumn})";
  }

  public class StackFrame
  {
    public StackFrame(Method method, SequencePoint sequencePoint)
    {
      Method = method;
      SequencePoint = sequencePoint;
    }

    public Method Method { get; }
    public SequencePoint SequencePoint { get; }
  }

  public class StackTrace
  {
    public StackTrace(StackTraceId id, IReadOnlyList<StackFrame> stackFrames)
    {
      Id = id;
      StackFrames = stackFrames;
    }

    public StackTraceId Id { get; }
    public IReadOnlyList<StackFrame> StackFrames { get; }
  }

  /// <summary>
  /// A problem found in the program: its type, the stack it was found at and what identifies it
  /// among the issues of that type. Issues with the same id are the same issue.
  /// </summary>
  public class Issue
  {
    public static readonly IEqualityComparer<Issue> IdComparer = new KeyComparer<Issue, IssueId>(issue => issue.Id);

    public Issue(IssueId id, IssueType type, StackTrace stackTrace, IIssuePayload payload, long metric)
    {
      Id = id;
      Type = type;
      StackTrace = stackTrace;
      Payload = payload;
      Metric = metric;
    }

    public IssueId Id { get; }
    public IssueType Type { get; }
    public StackTrace StackTrace { get; }
    public IIssuePayload Payload { get; }
    public long Metric { get; }

    public override string ToString() => $"{Type} {Id} ({Metric}) at {StackTrace.StackFrames.FirstOrDefault()?.Method}";
  }

  internal sealed class KeyComparer<T, TKey> : IEqualityComparer<T>
  {
    private readonly Func<T, TKey> myKey;

    public KeyComparer(Func<T, TKey> key) => myKey = key;

    public bool Equals(T x, T y) => ReferenceEquals(x, y) || x != null && y != null && EqualityComparer<TKey>.Default.Equals(myKey(x), myKey(y));
    public int GetHashCode(T obj) => EqualityComparer<TKey>.Default.GetHashCode(myKey(obj));
  }
}
