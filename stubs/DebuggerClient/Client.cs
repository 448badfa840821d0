// Stand-in for the debugger client API (Mono.Debugging.Client.*): what the IDE front end sees of a
// session, its frames and threads, the option sets that steer evaluation and presentation, and the
// assembly references a frame offers to the expression compiler.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Metadata.Utils;
using Microsoft.CodeAnalysis;
using Mono.Debugging.Client.AppDomainsInfo;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn;

namespace Mono.Debugging.Client
{
  /// <summary>
  /// Option sets that steer a session's evaluation and value presentation, plus the frame, thread
  /// and app-domain interfaces that the evaluator reads them through. Every helper that changes
  /// options copies them first and then applies the caller's change to the copy, so the original is
  /// never altered. ValueFetchOptions.From keeps only AllowTargetInvoke, TryInterpret and a clone
  /// of InterpreterOptions when its source is another implementation, so the presentation flags
  /// take their defaults. Compiler references for an app domain leave out null and empty entries.
  /// </summary>
  public class DebuggerSessionOptions
  {
    public EvaluationOptions EvaluationOptions { get; set; } = new EvaluationOptions();
    public bool EnableHeuristicPathResolve { get; set; } = true;
    public bool EnableExternalSourceDebug { get; set; }
  }

  public interface IDebuggerSession
  {
    DebuggerSessionOptions Options { get; }
    AppDomainsInfo.IAppDomainsManager AppDomainsManager { get; }
    /// <summary>The evaluation options are kept in one place, the session options.</summary>
    IEvaluationOptions EvaluationOptions => Options.EvaluationOptions;
  }
}

namespace Mono.Debugging.Client.Events
{
  public enum NotificationType { Info, Warning, Error }
  public enum NotificationSubject { Default, Symbols, Evaluation, None }

  public class TargetNotificationEventArgs : EventArgs
  {
    public TargetNotificationEventArgs(string message, NotificationType type, NotificationSubject subject)
    {
      Message = message;
      Type = type;
      Subject = subject;
    }

    public string Message { get; }
    public NotificationType Type { get; }
    public NotificationSubject Subject { get; }
  }
}

namespace Mono.Debugging.Client.CallStacks
{
  public interface IStackFrame : Values.IDebuggerHierarchyObject
  {
    IDebuggerSession DebuggerSession { get; }
    ulong GetAppDomainId();
  }

  public interface ICallStack
  {
    /// <summary>The topmost managed frame, or null when there is none.</summary>
    IStackFrame TopFrame { get; }
    IReadOnlyList<IStackFrame> Frames { get; }
  }
}

namespace Mono.Debugging.Client.Threads
{
  public interface IThread : Values.IDebuggerHierarchyObject
  {
    long Id { get; }
    string Name { get; }
    ICallStack CallStack { get; }
    bool IsActive { get; }
    bool IsSuspended();
    void SetActive();
  }

  public interface IThreadsManager
  {
    IThread GetThreadById(long id);
    IThread ActiveThread { get; }
    IReadOnlyList<IThread> Threads { get; }
  }
}

namespace Mono.Debugging.Client.Snapshot
{
  internal static class NamespaceMarker { }
}

namespace Mono.Debugging.Client.Values
{
  /// <summary>Anything shown in the debugger's trees: frames, threads, values.</summary>
  public interface IDebuggerHierarchyObject
  {
  }

  public enum ValueOriginKind
  {
    Unknown, Local, Parameter, This, Field, Property, ArrayElement, ExceptionObject, ReturnValue, UserObject,
    TypeVariableGroup, TypeVariable, Synthetic, Group
  }

  [Flags]
  public enum ValueFlags
  {
    None = 0,
    NoChildren = 1,
    IsReadOnly = 2,
    IsError = 4,
    Group = 8
  }
}

namespace Mono.Debugging.Client.Values.Render
{
  /// <summary>Evaluation needs to run code in the debuggee, which the options forbid.</summary>
  public class TargetInvokeDisabledException : Exception
  {
    public TargetInvokeDisabledException() : base("Target invoke is disabled") { }
  }

  /// <summary>An evaluation failed in a way the user is told about.</summary>
  public class EvaluatorException : Exception
  {
    public EvaluatorException(string message, Exception inner = null) : base(message, inner) { }
  }

  public class InterpreterOptions
  {
    /// <summary>Data-flow analysis mode: the generated helper calls act as identity conversions.</summary>
    public bool Hook_DFAHelperMethods { get; set; }
    public InterpreterOptions Clone() => (InterpreterOptions) MemberwiseClone();
  }

  public interface IValueFetchOptions
  {
    bool AllowTargetInvoke { get; }
    bool TryInterpret { get; }
    InterpreterOptions InterpreterOptions { get; }
  }

  public interface IPresentationOptions : IValueFetchOptions
  {
    bool NonPublicMembers { get; }
    bool GroupPrivateMembers { get; }
    bool RawNodeForDebuggerBrowsableValues { get; }
    bool ShowCompilerGeneratedMembers { get; }
    bool EvaluateDebuggerTypeProxy { get; }
  }

  /// <summary>The one option set behind both interfaces; copies are changed, never the original.</summary>
  public class ValueFetchOptions : IPresentationOptions
  {
    public bool AllowTargetInvoke { get; set; }
    public bool TryInterpret { get; set; } = true;
    public InterpreterOptions InterpreterOptions { get; set; } = new InterpreterOptions();
    public bool NonPublicMembers { get; set; } = true;
    public bool GroupPrivateMembers { get; set; } = true;
    public bool RawNodeForDebuggerBrowsableValues { get; set; } = true;
    public bool ShowCompilerGeneratedMembers { get; set; }
    public bool EvaluateDebuggerTypeProxy { get; set; } = true;

    public ValueFetchOptions Clone()
    {
      var clone = (ValueFetchOptions) MemberwiseClone();
      clone.InterpreterOptions = InterpreterOptions.Clone();
      return clone;
    }

    public static ValueFetchOptions From(IValueFetchOptions options) =>
      options is ValueFetchOptions own ? own.Clone() : new ValueFetchOptions { AllowTargetInvoke = options.AllowTargetInvoke, TryInterpret = options.TryInterpret, InterpreterOptions = options.InterpreterOptions.Clone() };
  }

  public static class IValueFetchOptionsEx
  {
    public static ValueFetchOptions With(this IValueFetchOptions options, Action<ValueFetchOptions> change)
    {
      var copy = ValueFetchOptions.From(options);
      change(copy);
      return copy;
    }

    public static IPresentationOptions WithOverridden(this IPresentationOptions options, Action<ValueFetchOptions> change) => options.With(change);

    public static ValueFetchOptions AllowFullInvokes(this IValueFetchOptions options, bool allow) => options.With(o => o.AllowTargetInvoke = allow);

    public static bool IsDFA(this IValueFetchOptions options) => options.InterpreterOptions.Hook_DFAHelperMethods;

    public static void AssertTargetInvokeAllowed(this IValueFetchOptions options)
    {
      if (!options.AllowTargetInvoke) throw new TargetInvokeDisabledException();
    }
  }
}

namespace Mono.Debugging.Client.DebuggerOptions
{
  public class ExtraAssemblyInfo
  {
    public ExtraAssemblyInfo(AssemblyNameInfo assemblyNameInfo) { AssemblyNameInfo = assemblyNameInfo; }
    public AssemblyNameInfo AssemblyNameInfo { get; }
  }

  public interface IEvaluationOptions
  {
    IReadOnlyList<string> NamespaceImports { get; }
    bool AllowCachingCompilationResult { get; }
    bool AllowTargetInvoke { get; }
    IReadOnlyList<ExtraAssemblyInfo> ExtraAssemblyInfos { get; }
    int DFATimeout { get; }
  }

  public class EvaluationOptions : IEvaluationOptions
  {
    public IReadOnlyList<string> NamespaceImports { get; set; } = Array.Empty<string>();
    public bool AllowCachingCompilationResult { get; set; } = true;
    public bool AllowTargetInvoke { get; set; }
    public IReadOnlyList<ExtraAssemblyInfo> ExtraAssemblyInfos { get; set; } = Array.Empty<ExtraAssemblyInfo>();
    /// <summary>Milliseconds an evaluation in the debuggee may run.</summary>
    public int EvaluationTimeout { get; set; } = 5000;
    /// <summary>Milliseconds a data-flow analysis may run.</summary>
    public int DFATimeout { get; set; } = 5000;
  }

  public static class IEvaluationOptionsEx
  {
    /// <summary>A copy of the options with the change applied; the original stays as it was.</summary>
    public static EvaluationOptions MutableCloneWith(this IEvaluationOptions options, Action<EvaluationOptions> change)
    {
      var copy = new EvaluationOptions
      {
        NamespaceImports = options.NamespaceImports, AllowCachingCompilationResult = options.AllowCachingCompilationResult,
        AllowTargetInvoke = options.AllowTargetInvoke, ExtraAssemblyInfos = options.ExtraAssemblyInfos, DFATimeout = options.DFATimeout
      };
      if (options is EvaluationOptions evaluationOptions)
        copy.EvaluationTimeout = evaluationOptions.EvaluationTimeout;
      change(copy);
      return copy;
    }

    public static EvaluationOptions CloneWith(this IEvaluationOptions options, Action<EvaluationOptions> change) => options.MutableCloneWith(change);

    /// <summary>The session's evaluation options as the value fetch options of one evaluation allow them.</summary>
    public static IEvaluationOptions Apply(IEvaluationOptions options, Mono.Debugging.Client.Values.Render.IValueFetchOptions fetchOptions) =>
      options.MutableCloneWith(o => o.AllowTargetInvoke = fetchOptions.AllowTargetInvoke);
  }
}

namespace Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn
{
  /// <summary>One assembly of the debuggee as a compiler reference; empty when its image could not be read.</summary>
  public class MetadataReferenceForRoslyn
  {
    public MetadataReferenceForRoslyn(PortableExecutableReference reference)
    {
      Reference = reference;
      if (reference?.GetMetadataNoCopy() is AssemblyMetadata metadata)
        Identity = metadata.GetAssembly().Identity;
    }

    public PortableExecutableReference Reference { get; }
    public AssemblyIdentity Identity { get; }
    public bool IsEmpty => Reference == null || Identity == null;
    public override string ToString() => Identity?.ToString() ?? "<empty>";
  }
}

namespace Mono.Debugging.Client.AppDomainsInfo
{
  /// <summary>An app domain of the debuggee and what its loaded assemblies declare.</summary>
  public interface IAppDomainInfo
  {
    IEnumerable<JetBrains.Metadata.Reader.API.IMetadataCustomAttribute> GetAssemblyAttributes(string attributeTypeName);
  }

  public interface IAppDomainsManager
  {
    /// <summary>Null for an app domain not known (yet).</summary>
    IAppDomainInfo GetAppDomainInfoById(ulong id);
  }

  public interface IAssemblyInfo<TAssembly, TModule>
  {
    TAssembly Assembly { get; }
    MetadataReferenceForRoslyn MetadataReferenceForRoslyn { get; }
  }

  public interface IAppDomainsManager<TAppDomain, TAssembly, TModule>
  {
    IEnumerable<IAssemblyInfo<TAssembly, TModule>> GetAssemblies(TAppDomain domain);
  }

  public static class AppDomainsInfoUtil
  {
    public static IEnumerable<MetadataReferenceForRoslyn> GetMetadataReferencesForRoslyn<TAppDomain, TAssembly, TModule>(
      IAppDomainsManager<TAppDomain, TAssembly, TModule> manager, TAppDomain domain) =>
      manager.GetAssemblies(domain).Select(a => a.MetadataReferenceForRoslyn).Where(r => r != null && !r.IsEmpty);
  }
}

namespace Mono.Debugging.Client.Values.DelegateSubscribers
{
  internal static class NamespaceMarker { }
}
