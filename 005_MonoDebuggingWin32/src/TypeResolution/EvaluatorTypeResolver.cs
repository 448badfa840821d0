using JetBrains.Annotations;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Evaluation.TypeResolution;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.TypeSystem;

namespace Mono.Debugging.Evaluation.TypeResolution
{
  /// <summary>Types the IDE knows beyond the assemblies the debuggee loaded.</summary>
  public interface IExternalTypeResolver
  {
    [CanBeNull] IMetadataTypeLite ResolveType(IStackFrame frame, string typeName);
  }

  /// <summary>Types in the metadata of the frame's modules, loaded by the runtime or not.</summary>
  public interface IMetadataTools
  {
    [CanBeNull] IMetadataTypeLite FindType(IStackFrame frame, string typeName);
  }

  /// <summary>Types the runtime has loaded in the frame's app domain.</summary>
  public interface IRuntimeMetadataTools
  {
    [CanBeNull] IMetadataTypeLite FindType(IStackFrame frame, string typeName);
  }

  /// <summary>
  /// Resolves the type names of an evaluated expression: types the runtime loaded first, then the
  /// metadata of the frame's module; the IDE's resolver instead when the backend asks for it.
  /// </summary>
  public abstract class EvaluatorTypeResolver
  {
    private readonly IMetadataTools myTools;
    private readonly IRuntimeMetadataTools myRuntimeTools;
    private readonly IExternalTypeResolver myTypeResolver;
    private readonly ILogger myLogger;

    protected EvaluatorTypeResolver(IMetadataTools tools, IRuntimeMetadataTools runtimeTools, IExternalTypeResolver typeResolver, ILogger logger)
    {
      myTools = tools;
      myRuntimeTools = runtimeTools;
      myTypeResolver = typeResolver;
      myLogger = logger;
    }

    [CanBeNull]
    public IMetadataTypeLite ResolveType(IStackFrame frame, string typeName)
    {
      var type = NeedUseExternalResolver(frame)
        ? myTypeResolver.ResolveType(frame, typeName)
        : myRuntimeTools.FindType(frame, typeName) ?? myTools.FindType(frame, typeName);
      if (type == null)
        myLogger.Trace($"Type {typeName} is not resolved");
      return type;
    }

    protected abstract bool NeedUseExternalResolver(IStackFrame frame);
  }
}

namespace Mono.Debugging.Win32.Metadata
{
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorMetadataTools : IMetadataTools
  {
    private readonly CorDebuggerSession mySession;

    public CorMetadataTools(CorDebuggerSession session)
    {
      mySession = session;
    }

    public IMetadataTypeLite FindType(IStackFrame frame, string typeName)
    {
      var module = frame.CorFrame().GetFunction().GetModule();
      var type = mySession.AppDomainsManager.TryGetModuleInfo(module)?.Metadata?.MetadataAssembly.GetTypeInfoFromQualifiedName(typeName, true);
      return type == null || type is JetBrains.Metadata.Reader.Impl.UnresolvedTypeInfo ? null : type.ToClassType().ToLite();
    }
  }

  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorRuntimeMetadataTools : IRuntimeMetadataTools
  {
    private readonly CorTypeUniverse myTypeUniverse;

    public CorRuntimeMetadataTools(CorTypeUniverse typeUniverse)
    {
      myTypeUniverse = typeUniverse;
    }

    public IMetadataTypeLite FindType(IStackFrame frame, string typeName) => myTypeUniverse.GetTypeByFullName(frame, typeName);
  }

  /// <summary>No IDE is connected to this backend: it knows no types beyond the debuggee's.</summary>
  [DebuggerSessionComponent(typeof(CorDebuggerType))]
  public class CorExternalTypeResolver : IExternalTypeResolver
  {
    public IMetadataTypeLite ResolveType(IStackFrame frame, string typeName) => null;
  }
}
