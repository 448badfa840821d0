/*
 * Caches debug data fetched from an ITypeDebugInfoProvider at three levels: one module provider
 * per MVID, a map from document user paths to the debug data that contains them, and one PDB
 * symbol reader per debug data. Host requests for a token or a document go through
 * ContinueWithUpdateCache, which indexes a non-null result's documents and hands it to the module
 * provider for its assembly MVID. Each dictionary has its own recursive reader-writer lock.
 * Get-or-create lookups check under the read lock, then re-check under the write lock, so
 * concurrent callers share one instance. Module providers call back into GetInternalReader and the
 * document cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.ManagedSymbols.PdbSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;

namespace Mono.Debugging {
    [DebuggerSessionComponent(null)]
    public class DebugDataProvider : IDebugDataProviderInternal {
        [NotNull]
        public ILogger Logger { get; }
        
        private readonly Lifetime myLifetime;
        private readonly ITypeDebugInfoProvider myProvider;
        private readonly IDebuggerSessionInternal mySession;
        private readonly Dictionary<System.Guid, IModuleDebugDataProviderInternal> myModuleDebugData;
        /// <summary>
        /// Keyed with ExtendedDebugData.EqualityComparer, so equal debug data objects share one
        /// reader instead of each building its own.
        /// </summary>
        private readonly Dictionary<ExtendedDebugData, IManagedPdbSymbolReaderInternal> myReaders;
        
        /// <summary>
        /// Each document path in loaded debug data points to that data; a later load listing the
        /// same path replaces the earlier entry.
        /// </summary>
        private readonly Dictionary<IUserDebugPath, ExtendedDebugData> myDocumentDebugData = new Dictionary<IUserDebugPath, ExtendedDebugData>(UserDebugPathEqualityComparer.Instance);

        private readonly ReaderWriterLockSlim myModuleProviderLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly ReaderWriterLockSlim myDocumentDebugDataLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        private readonly ReaderWriterLockSlim myReaderLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        
        public DebugDataProvider(Lifetime lifetime, [NotNull] ILogger logger, [NotNull] ITypeDebugInfoProvider provider, [NotNull] IDebuggerSessionInternal session)
        {
            Logger = logger;
            myLifetime = lifetime;
            myProvider = provider;
            myModuleDebugData = new Dictionary<System.Guid, IModuleDebugDataProviderInternal>();
            myReaders = new Dictionary<ExtendedDebugData, IManagedPdbSymbolReaderInternal>(ExtendedDebugData.EqualityComparer);
            mySession = session;
        }

        /// <summary>
        /// The module provider is found by mvid alone; modulePath is kept only when no provider for
        /// that mvid exists yet.
        /// </summary>
        public IManagedSymbolReader GetSymbolReader(FileSystemPath modulePath, System.Guid mvid,bool canGetInfoFromHost)
        {
            // Empty, relative or OS-invalid paths return null before any provider is created, so
            // such paths never enter the module map.
            if (modulePath.IsNullOrEmpty() || !modulePath.IsAbsolute || !modulePath.IsValidOnCurrentOS) return null;
            return GetModuleDebugDataProvider(modulePath, mvid).CreateSymbolReader(canGetInfoFromHost);
        }
        
        public bool HasProviderForModule(System.Guid mvid)
        {
            using (myModuleProviderLock.UsingReadLock())
            {
                return myModuleDebugData.TryGetValue(mvid, out _);
            }   
        }

        public FileSystemPath TryGetModulePath(System.Guid mvid)
        {
            using (myModuleProviderLock.UsingReadLock())
                return myModuleDebugData.TryGetValue(mvid, out var res) ? res.ModulePath : null;
        }

        public System.Tuple<IManagedSymbolDocument, System.Guid> GetDocumentAndMvid(IUserDebugPath userPath, bool canGetInfoFromHost)
        {
            var cachedData = GetDebugDataForDocumentFromCache(userPath);
            // A cache hit is final: if the cached data has no document matching userPath, null
            // comes back without asking the host.
            if (cachedData != null) return TryGetManagedDocumentAndMvid(userPath, cachedData);
            if (!canGetInfoFromHost) return null;
            // Blocks on the host task, and the error handler here does nothing, unlike the module
            // provider's handlers, which notify the session.
            var data = TaskHelper.GetTaskResult(GetTypeDebugInfoForDocument(userPath), e =>{ });
            return data != null ? TryGetManagedDocumentAndMvid(userPath, data) : null;
        }

        public Task<ExtendedDebugData> GetTypeDebugInfoForToken(FileSystemPath modulePath, uint token)
        {
            var res = myProvider.GetTypeDebugInfoFromToken(modulePath, token);
            return ContinueWithUpdateCache(res);
        }

        public Task<ExtendedDebugData> GetTypeDebugInfoForDocument(IUserDebugPath userPath)
        {
            var res = myProvider.GetTypeDebugInfoFromDocument(userPath);
            return ContinueWithUpdateCache(res);
        }

        public ExtendedDebugData GetDebugDataForDocumentFromCache(IUserDebugPath userPath)
        {
            using (myDocumentDebugDataLock.UsingReadLock())
            {
                return myDocumentDebugData.TryGetValue(userPath, out var res) ? res : null;
            }
        }

        public IManagedPdbSymbolReaderInternal GetInternalReader(ExtendedDebugData data)
        {
            using (myReaderLock.UsingReadLock())
            {
                if (myReaders.TryGetValue(data, out var reader))
                    return reader;
            }
            // Another thread may have added a reader between releasing the read lock and taking
            // the write lock, so the lookup is repeated before creating one.
            using (myReaderLock.UsingWriteLock())
            {
                if (myReaders.TryGetValue(data, out var reader))
                    return reader;
                // Readers built here always use DebugInfoType.Embedded and carry the assembly MVID
                // for path resolution.
                reader = new ManagedPdbSymbolReader(data.DebugData, data.Origin, DebugInfoType.Embedded,
                    mySession.PathResolutionManager, Logger, myLifetime, new SymbolModuleInfo(data.AssemblyId.Mvid));
                myReaders[data] = reader;
                return reader;
            }
        }
        
        private IModuleDebugDataProviderInternal GetModuleDebugDataProvider(FileSystemPath modulePath, System.Guid mvid)
        {
            using (myModuleProviderLock.UsingReadLock())
            {
                if (myModuleDebugData.TryGetValue(mvid, out var provider))
                    return provider;
            }
            using (myModuleProviderLock.UsingWriteLock())
            {
                if (myModuleDebugData.TryGetValue(mvid, out var provider))
                    return provider;
                // The path given by the first caller for this MVID is the one the provider keeps.
                provider = new ModuleDebugDataProvider(modulePath, this, mySession);
                myModuleDebugData[mvid] = provider;
                return provider;
            }
        }

        private async Task<ExtendedDebugData> ContinueWithUpdateCache(Task<ExtendedDebugData> task)
        {
            // Documents are indexed before the module provider receives the data. That way, a
            // module provider that misses in its own set can find the data through
            // GetDebugDataForDocumentFromCache.
            var data = await task;
            if (data != null)
            {
                AddDocumentsToCache(data);
                // This can create the module provider from data.AssemblyPath when the module was
                // never requested through GetSymbolReader.
                GetModuleDebugDataProvider(data.AssemblyPath, data.AssemblyId.Mvid).AddDebugData(data);
            }
            return data;
        }       
         
        private void AddDocumentsToCache(ExtendedDebugData extData)
        {
            if (extData == null) return;
            using (myDocumentDebugDataLock.UsingWriteLock())
            {
                foreach (var document in extData.DebugData.Documents)
                    myDocumentDebugData[mySession.PathResolutionManager.CreateUserPathFrom(document.URL)] = extData;
            }    
        }
        
        private System.Tuple<IManagedSymbolDocument, System.Guid> TryGetManagedDocumentAndMvid(IUserDebugPath userPath, ExtendedDebugData extData)
        {
            // Matching uses IUserDebugPath.Match against a symbol URL built with the assembly
            // MVID, and the first matching document wins.
            var document = extData.DebugData.Documents.FirstOrDefault(x =>
                userPath.Match(mySession.PathResolutionManager.CreateManagedSymbolUrlFrom(x.URL,new SymbolModuleInfo(extData.AssemblyId.Mvid))));
            if (document == null)
                return null;
            // The document is bound to the shared reader for this data, which GetInternalReader
            // creates on first use.
            return Tuple.Create((IManagedSymbolDocument) document.ToManagedPdbDocument(GetInternalReader(extData), extData.Origin),extData.AssemblyId.Mvid);
        }
    }
}
