using System;
using System.Threading.Tasks;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.ManagedSymbols.PdbSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Util;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;
using Mono.Debugging.Utils;

namespace Mono.Debugging
{
  /// <summary>What the session's components see of their session beyond the front end's view.</summary>
  public interface IDebuggerSessionInternal : IDebuggerSession
  {
    IPathResolutionManager PathResolutionManager { get; }
    /// <summary>Moves on every resume of the debuggee; values computed for an older one are stale.</summary>
    long DebuggeeTimestamp { get; }
    void IncrementDebuggeeTimestamp();
    TimestampedValue<T> CreateTimestampedValue<T>(Func<T> factory) where T : class;
    void RaiseTargetNotificationSent(string message, NotificationType type, NotificationSubject subject);
  }

  /// <summary>The IDE's source of debug data: what it knows about a type by token or by document.</summary>
  public interface ITypeDebugInfoProvider
  {
    Task<ExtendedDebugData> GetTypeDebugInfoFromToken(FileSystemPath modulePath, uint token);
    Task<ExtendedDebugData> GetTypeDebugInfoFromDocument(IUserDebugPath userPath);
  }

  public interface IDebugDataProviderInternal
  {
    ILogger Logger { get; }
    IManagedSymbolReader GetSymbolReader(FileSystemPath modulePath, Guid mvid, bool canGetInfoFromHost);
    bool HasProviderForModule(Guid mvid);
    Tuple<IManagedSymbolDocument, Guid> GetDocumentAndMvid(IUserDebugPath userPath, bool canGetInfoFromHost);
    Task<ExtendedDebugData> GetTypeDebugInfoForToken(FileSystemPath modulePath, uint token);
    Task<ExtendedDebugData> GetTypeDebugInfoForDocument(IUserDebugPath userPath);
    ExtendedDebugData GetDebugDataForDocumentFromCache(IUserDebugPath userPath);
    IManagedPdbSymbolReaderInternal GetInternalReader(ExtendedDebugData data);
  }

  public interface IModuleDebugDataProviderInternal
  {
    FileSystemPath ModulePath { get; }
    IManagedSymbolReader CreateSymbolReader(bool canGetInfoFromHost);
    IManagedSymbolMethod GetMethod(uint token, bool canGetInfoFromHost);
    IManagedSymbolDocument GetDocument(IUserDebugPath url, bool canGetInfoFromHost);
    void AddDebugData(ExtendedDebugData data);
  }

  /// <summary>A module's symbol reader: every lookup goes to the module's provider, cache first.</summary>
  public class SymbolReaderWrapper : IManagedSymbolReader
  {
    private readonly IModuleDebugDataProviderInternal myProvider;
    private readonly bool myCanGetInfoFromHost;

    public SymbolReaderWrapper(IModuleDebugDataProviderInternal provider, IPathResolutionManager pathResolutionManager, bool canGetInfoFromHost)
    {
      myProvider = provider;
      myCanGetInfoFromHost = canGetInfoFromHost;
    }

    public IManagedSymbolMethod GetMethod(uint token) => myProvider.GetMethod(token, myCanGetInfoFromHost);
    public IManagedSymbolDocument GetDocument(IUserDebugPath path) => myProvider.GetDocument(path, myCanGetInfoFromHost);
    public T TryGetUnmanagedReader<T>() where T : class => null;
  }
}
