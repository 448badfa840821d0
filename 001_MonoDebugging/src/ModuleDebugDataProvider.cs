/*
 * Serves the methods and documents of one module from the set of debug data collected for it. When
 * that fails, it falls back to host requests through the owning IDebugDataProviderInternal. Each
 * lookup scans the local set first. Only if that misses and canGetInfoFromHost is true does it
 * block on a host task, add the result, and resolve from that result. Symbol readers for each
 * debug data come from the parent provider, so they are shared. Host failures are logged and
 * reported to the session as error notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.ManagedSymbols.PdbSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Util;
using JetBrains.Util.Concurrency;
using JetBrains.Util.Logging;
using Mono.Debugging.Client;
using Mono.Debugging.Client.Events;

namespace Mono.Debugging {
    public class ModuleDebugDataProvider : IModuleDebugDataProviderInternal
    {
        private static readonly ILogger ourLogger = Logger.GetLogger<ModuleDebugDataProvider>();
        
        public FileSystemPath ModulePath { get; }

        private readonly IDebugDataProviderInternal myProvider;
        private readonly IDebuggerSessionInternal mySession;
        
        /// <summary>
        /// Deduplicated with ExtendedDebugData.EqualityComparer, so adding the same data twice
        /// keeps one entry.
        /// </summary>
        private readonly HashSet<ExtendedDebugData> myDebugDatas  = new HashSet<ExtendedDebugData>(ExtendedDebugData.EqualityComparer);
        private readonly ReaderWriterLockSlim myDebugDataLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        public ModuleDebugDataProvider([NotNull] FileSystemPath modulePath, [NotNull] IDebugDataProviderInternal provider, [NotNull] IDebuggerSessionInternal session)
        {
            ModulePath = modulePath;
            myProvider = provider;
            mySession = session;
        }

        public IManagedSymbolReader CreateSymbolReader(bool canGetInfoFromHost)
        {
            return new SymbolReaderWrapper(this, mySession.PathResolutionManager, canGetInfoFromHost);
        }

        public IManagedSymbolMethod GetMethod(uint token, bool canGetInfoFromHost)
        {
            var cached = TryGetMethodFromCache(token);
            if (cached != null) return cached;
            if (!canGetInfoFromHost) return null;
            var data = TryGetDebugDataFromHost(token);
            if (data == null) 
                return null;
            // The parent's ContinueWithUpdateCache has already passed this data to the provider
            // for its assembly MVID. When that provider is this one, the set ignores the second
            // add.
            AddDebugData(data);
            // Null when the host's data does not contain this token, even though the data stays
            // cached.
            return TryGetManagedMethod(data, new MetadataToken(token));
        }

        public IManagedSymbolDocument GetDocument(IUserDebugPath url, bool canGetInfoFromHost)
        {
            var cached = TryGetDocumentFromCache(url);
            if (cached != null) return cached;
            if (!canGetInfoFromHost) return null;
            var data = TryGetDebugDataFromHost(url);
            if (data == null) 
                return null;
            AddDebugData(data);
            return TryGetManagedDocument(data,url);
        }

        public void AddDebugData(ExtendedDebugData data)
        {
            using (myDebugDataLock.UsingWriteLock())
            {
                myDebugDatas.Add(data);
            }
        }

        private IManagedSymbolMethod TryGetMethodFromCache(uint token)
        {
            var convertedToken = new MetadataToken(token);
            using (myDebugDataLock.UsingReadLock())
            {
                // HashSet enumeration order is unspecified, so if several debug data hold the
                // token, which method is returned is not fixed.
                return myDebugDatas.Select(data => TryGetManagedMethod(data, convertedToken)).FirstNotNull();
            }
        }

        private IManagedSymbolMethod TryGetManagedMethod([NotNull] ExtendedDebugData data, MetadataToken token)
        {
            var method = data.DebugData.TryGetMethod(token);
            // Asks the parent for a reader while this read lock is held; the parent uses its own
            // separate lock.
            return method == null ? null : new ManagedPdbSymbolMethod(method,myProvider.GetInternalReader(data));
        }

        private IManagedSymbolDocument TryGetDocumentFromCache(IUserDebugPath url)
        {
            using (myDebugDataLock.UsingReadLock())
            {
                foreach (var debugData in myDebugDatas)
                {
                    var document = TryGetManagedDocument(debugData, url);
                    if (document != null) return document;
                }
            }
            // In case when we could not get debug from host we can use cache from the provider. 
            var providerData = myProvider.GetDebugDataForDocumentFromCache(url);
            // The fallback runs after the read lock is released. A ReaderWriterLockSlim throws if
            // a thread holding the read lock asks for the write lock, which AddDebugData needs.
            if (providerData == null) return null;
            AddDebugData(providerData);
            return TryGetManagedDocument(providerData,url);
        }

        private IManagedSymbolDocument TryGetManagedDocument(ExtendedDebugData data, IUserDebugPath userPath)
        {
            // Looks the document up by userPath.Path directly, whereas the parent matches with
            // IUserDebugPath.Match against built symbol URLs.
            var doc = data.DebugData.TryGetDocument(userPath.Path);
            if (doc == null) return null;
            return doc.ToManagedPdbDocument(myProvider.GetInternalReader(data), data.Origin);
        }
        
        private ExtendedDebugData TryGetDebugDataFromHost(uint token)
        {
            // The failure message includes the token so the notification shows which lookup
            // failed.
            return TaskHelper.GetTaskResult(myProvider.GetTypeDebugInfoForToken(ModulePath, token),
                ex => { NotifyAboutError(ex,$"Could not get debug data for token {token}"); });
        }

        private ExtendedDebugData TryGetDebugDataFromHost([NotNull] IUserDebugPath userPath)
        {
            return TaskHelper.GetTaskResult(myProvider.GetTypeDebugInfoForDocument(userPath),
                ex => { NotifyAboutError(ex, $"Unable to get debug data for path {userPath}"); });
        }

        /// <summary>
        /// The exception goes to the log as a warning, while the session receives only the message,
        /// sent as an error notification.
        /// </summary>
        private void NotifyAboutError(Exception ex, string message = "Could not get symbols")
        {
            ourLogger.Warn(ex);
            mySession.RaiseTargetNotificationSent(message ,NotificationType.Error ,NotificationSubject.Default);
        }
    }
}
