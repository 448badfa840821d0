/*
 * Adapts soft-debugger mirrors to the evaluator's abstractions: frames and threads as call stacks,
 * types as lite metadata wrappers, loaded assembly files as compiler references, and primitive and
 * string values created in a frame's domain. Every adapter reaches the runtime through the
 * SoftStackFrame it is given, so callers must pass frames created by this session; any other
 * IStackFrame fails the cast. SoftReifiedType bridges the two views: it selects a method from the
 * assembly file's metadata, then runs the runtime method with the same token.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Mono.Debugger.Soft;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.HotReload;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Soft.MetadataLite;

namespace Mono.Debugging.Soft.MetadataLite
{
  /// <summary>A type of the soft debugger's runtime, as a key to its runtime type.</summary>
  public class SoftMetadataTypeLite
  {
    public SoftMetadataTypeLite(TypeMirror type)
    {
      Type = type;
    }

    public TypeMirror Type { get; }
    /// <summary>
    /// Read from the mirror on each access.
    /// </summary>
    public string FullName => Type.FullName;
  }

  public static class SoftMetadataLiteEx
  {
    /// <summary>
    /// Creates a new wrapper on each call.
    /// </summary>
    public static SoftMetadataTypeLite ToLite(this TypeMirror type) => new SoftMetadataTypeLite(type);
  }
}

namespace Mono.Debugging.MetadataLite.Services
{
  public static class MetadataTypeLiteServices
  {
    /// <summary>
    /// These checks compare only the full name, ordinally, so any type named "System.Int32" or
    /// "System.String" matches.
    /// </summary>
    public static bool IsInt32(this IMetadataTypeLite type) => type.FullName == "System.Int32";
    public static bool IsString(this IMetadataTypeLite type) => type.FullName == "System.String";
  }
}

namespace Mono.Debugging.Soft
{
  /// <summary>A frame of a thread of the soft debugger's runtime.</summary>
  public class SoftStackFrame : IStackFrame
  {
    public SoftStackFrame(StackFrame frame, SoftDebuggerSession session)
    {
      Frame = frame;
      DebuggerSession = session;
    }

    public StackFrame Frame { get; }
    public IDebuggerSession DebuggerSession { get; }
    /// <summary>
    /// The runtime's domain id is widened to the ulong that frames expose.
    /// </summary>
    public ulong GetAppDomainId() => (ulong) Frame.Domain.Id;
  }

  public class SoftThread : ICallStack
  {
    public SoftThread(ThreadMirror thread, SoftDebuggerSession session)
    {
      Thread = thread;
      // Frames are read once, at construction, so this object is a snapshot; index 0 is the top
      // frame.
      Frames = thread.GetFrames().Select(frame => (IStackFrame) new SoftStackFrame(frame, session)).ToList();
    }

    public ThreadMirror Thread { get; }
    public ICallStack CallStack => this;
    public IReadOnlyList<IStackFrame> Frames { get; }
    /// <summary>
    /// Null for a thread that had no frames.
    /// </summary>
    public IStackFrame TopFrame => Frames.FirstOrDefault();
  }

  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftThreadsManager
  {
    private readonly SoftDebuggerSession mySession;

    public SoftThreadsManager(SoftDebuggerSession session)
    {
      mySession = session;
    }

    /// <summary>The thread as it is now: its frames are read on each call.</summary>
    public SoftThread GetThread(ThreadMirror thread) => thread == null ? null : new SoftThread(thread, mySession);
  }

  /// <summary>A type of the debuggee, loaded in an app domain, whose static methods can be run there.</summary>
  public class SoftReifiedType
  {
    public SoftReifiedType(TypeMirror type)
    {
      Type = type;
    }

    public TypeMirror Type { get; }

    /// <summary>
    /// Runs the first static method the selector picks, by the metadata of the type's assembly file,
    /// on the frame's thread; null when there is none.
    /// </summary>
    public Value CallStaticMethod(IStackFrame frame, IEvaluationOptions options, Func<IMetadataMethodLite, bool> selector, params Value[] args)
    {
      // The loader has no search paths and is disposed when the call ends; the assembly file is
      // read anew on each call.
      using (var loader = new MetadataLoader(new VirtualFileSystemPath[0]))
      {
        // Reads the assembly file at the mirror's location and looks the type up by full name. If
        // either step fails, typeInfo is null.
        var typeInfo = loader.TryLoadFrom(new VirtualFileSystemPath(Type.Assembly.Location), _ => false, false, null)?.GetTypeInfoFromQualifiedName(Type.FullName, true);
        var selected = typeInfo?.GetMethods().FirstOrDefault(m => selector(m.ToLite()));
        // Metadata and runtime methods are matched by token. For example, a selected method with
        // token 0x06000012 picks the runtime method whose MetadataToken is that same value.
        var method = selected == null ? null : Type.GetMethods().FirstOrDefault(m => m.MetadataToken == (int) selected.Token.Value);
        // Runs on the frame's thread with the caller's arguments as given.
        return method == null ? null : Type.InvokeMethod(((SoftStackFrame) frame).Frame.Thread, method, args);
      }
    }
  }

  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftTypeUniverse
  {
    /// <summary>
    /// Wraps the lite type's own mirror, so the method runs against the domain that mirror belongs
    /// to.
    /// </summary>
    public SoftReifiedType GetReifiedType(ulong appDomainId, SoftMetadataTypeLite type) => new SoftReifiedType(type.Type);
  }

  /// <summary>The files of the assemblies loaded in the frame's app domain, as compiler references.</summary>
  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftRoslynReferencesProvider : IRoslynReferencesProvider
  {
    /// <summary>
    /// Keeps only assemblies whose file exists on the debugger's file system, and queries the
    /// domain again on each call.
    /// </summary>
    private static IEnumerable<AssemblyMirror> Assemblies(IStackFrame frame) =>
      ((SoftStackFrame) frame).Frame.Domain.GetAssemblies().Where(a => File.Exists(a.Location));

    private static MetadataReferenceForRoslyn Reference(AssemblyMirror assembly) => new MetadataReferenceForRoslyn(MetadataReference.CreateFromFile(assembly.Location));

    public bool HasReferences(IStackFrame frame) => Assemblies(frame).Any();

    public IReadOnlyCollection<MetadataReferenceForRoslyn> GetReferences(IStackFrame frame) => Assemblies(frame).Select(Reference).ToList();

    public IReadOnlyCollection<MetadataReferenceForRoslyn> GetStaticReferences(IStackFrame frame, out MetadataReferenceForRoslyn currentAssembly)
    {
      // The current assembly is the one that declares the frame's method.
      var current = ((SoftStackFrame) frame).Frame.Method.DeclaringType.Assembly;
      // Null when that assembly's file is missing from disk.
      currentAssembly = Assemblies(frame).Where(a => a == current).Select(Reference).FirstOrDefault();
      // Every other assembly of the domain whose file exists becomes a static reference.
      return Assemblies(frame).Where(a => a != current).Select(Reference).ToList();
    }
  }

  [DebuggerSessionComponent(typeof(SoftDebuggerType))]
  public class SoftValueFactory : IValueFactory<Value>
  {
    /// <summary>
    /// Values are created in the frame's app domain.
    /// </summary>
    public Value CreatePrimitive(IStackFrame frame, IEvaluationOptions options, object value) => new PrimitiveValue(((SoftStackFrame) frame).Frame.Domain, value);
    public Value CreateString(IStackFrame frame, IEvaluationOptions options, string value) => new StringMirror(((SoftStackFrame) frame).Frame.Domain, value);
  }
}
