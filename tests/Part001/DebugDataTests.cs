/*
 * Tests the debug data provider, which builds a symbol reader for a module from the PDB the host
 * returns, keeps it by module id, maps a source path to its document and module, and turns host
 * failures into error notifications. Also tests a threads manager over fake engine threads.
 * FakeShims, FakeThreadsManager and Interceptor become components of any session for
 * TestDebuggerType, because Debuggee.Session scans this test assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.Threads;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Events;
using Xunit;

namespace Tests.Part001
{
  public class DebugDataTests
  {
    [Fact]
    public void SymbolReaderIsCreatedOncePerModuleAndReadFromCache()
    {
      var debuggee = new Debuggee();
      using var definition = Lifetime.Define();
      var host = new TestTypeDebugInfoProvider {Answer = debuggee.ExtendedData};
      var session = Debuggee.Session(definition.Lifetime, b => b.RegisterInstance(host).As<ITypeDebugInfoProvider>());
      var provider = session.GetComponent<IDebugDataProviderInternal>();
      var path = FileSystemPath.Parse(debuggee.DllPath);
      var token = debuggee.Method("App.Calc", "Run").Token.Value;

      // A relative module path gives null without asking the host. The final count of one request
      // shows this.
      Assert.Null(provider.GetSymbolReader(FileSystemPath.Parse("relative/App.dll"), debuggee.Mvid, true));
      Assert.False(provider.HasProviderForModule(debuggee.Mvid));
      // The first lookup with an absolute path asks the host once and registers a reader for the
      // module id.
      var method = provider.GetSymbolReader(path, debuggee.Mvid, true).GetMethod(token);
      Assert.Equal(token, method.Token);
      Assert.True(provider.HasProviderForModule(debuggee.Mvid));
      // This lookup passes false for the same module id and still finds Loop. Requests stays at 1,
      // so the cached reader answered.
      Assert.NotNull(provider.GetSymbolReader(path, debuggee.Mvid, false).GetMethod(debuggee.Method("App.Calc", "Loop").Token.Value));
      Assert.Equal(1, host.Requests);
    }

    [Fact]
    public void PortablePdbGivesDocumentAndMvidAndHostFailuresAreNotified()
    {
      var debuggee = new Debuggee();
      using var definition = Lifetime.Define();
      var host = new TestTypeDebugInfoProvider {Answer = debuggee.ExtendedData};
      var session = Debuggee.Session(definition.Lifetime, b => b.RegisterInstance(host).As<ITypeDebugInfoProvider>());
      var provider = session.GetComponent<IDebugDataProviderInternal>();
      // The path is given with backslashes, yet the document found below carries SourcePath as it
      // was written into the PDB.
      var userPath = session.PathResolutionManager.CreateUserPathFrom(debuggee.SourcePath.Replace('/', '\\'));

      // With false, nothing is fetched, so null comes back. After the true lookup, false returns
      // the cached pair.
      Assert.Null(provider.GetDocumentAndMvid(userPath, false));
      var (document, mvid) = provider.GetDocumentAndMvid(userPath, true);
      Assert.Equal(debuggee.SourcePath, document.Url);
      Assert.Equal(debuggee.Mvid, mvid);
      Assert.NotNull(provider.GetDocumentAndMvid(userPath, false));

      var notifications = new List<TargetNotificationEventArgs>();
      session.TargetNotificationSent.Advise(definition.Lifetime, notifications.Add);
      // From here on the host throws. The random module id below misses the cache, so the failing
      // host is really asked.
      host.Answer = () => throw new InvalidOperationException("host is gone");
      var reader = provider.GetSymbolReader(FileSystemPath.Parse(debuggee.DllPath), Guid.NewGuid(), true);
      // 0x06000001 is the first row of the MethodDef table. The reader exists, but it yields no
      // method once the host has failed.
      Assert.Null(reader.GetMethod(0x06000001));
      // The failure surfaces as exactly one notification of type Error.
      Assert.Equal(NotificationType.Error, notifications.Single().Type);
    }
  }

  public class ThreadsManagerTests
  {
    public class FakeThread
    {
      public FakeThread(long id) { Id = id; }
      public long Id { get; }
    }

    [DebuggerSessionComponent(typeof(TestDebuggerType))]
    public class FakeShims : IThreadShimsFactory<FakeThread>
    {
      /// <summary>
      /// The adapter names a thread T followed by its id, which gives the T2 checked in the test.
      /// </summary>
      public IThreadPhysicalAdapter CreatePhysicalAdapter(IThread<FakeThread> thread) => new Adapter(thread);
      public ICallStack CreateCallStack(IThread<FakeThread> thread) => null;

      private class Adapter : IThreadPhysicalAdapter
      {
        private readonly IThread<FakeThread> myThread;
        public Adapter(IThread<FakeThread> thread) { myThread = thread; }
        public long GetId() => myThread.Thread.Id;
        public string GetName() => "T" + myThread.Thread.Id;
        public Mono.Debugging.Backend.Values.ValueReferences.IValueReference GetActiveExceptionReference() => null;
      }
    }

    [DebuggerSessionComponent(typeof(TestDebuggerType))]
    public class FakeThreadsManager : ThreadsManager<FakeThread>
    {
      /// <summary>
      /// The engine reports threads 1 and 2, in that order, so GetThreadsIgnoreSnapshots()[1] is
      /// thread 2.
      /// </summary>
      public readonly List<FakeThread> EngineThreads = new List<FakeThread> {new FakeThread(1), new FakeThread(2)};
      public int Continues;

      public FakeThreadsManager(IThreadShimsFactory<FakeThread> shims, IDebuggerSessionInternal session) : base(shims, session) { }
      public override void SetOtherThreadsToRunState(FakeThread thread) { }
      public override bool IsThreadSuspended(FakeThread thread) => true;
      protected override IReadOnlyList<FakeThread> GetEngineThreads() => EngineThreads;
      /// <summary>
      /// Each way of continuing adds one to Continues, so the test can tell whether the engine was
      /// resumed at all.
      /// </summary>
      protected override void ContinueAllThreads() => Continues++;
      protected override void Continue() => Continues++;
      protected override void ContinueSingleThread(IThread<FakeThread> threadToResume) => Continues++;
    }

    [DebuggerSessionComponent(typeof(TestDebuggerType))]
    public class Interceptor : IContinueHandler
    {
      public bool Intercept;
      /// <summary>
      /// Returns true while Intercept is set; otherwise the handler throws.
      /// </summary>
      public bool InterceptContinue() => Intercept ? true : throw new InvalidOperationException("not now");
    }

    [Fact]
    public void TracksActiveThreadAndLetsHandlerInterceptContinue()
    {
      using var definition = Lifetime.Define();
      var session = Debuggee.Session(definition.Lifetime);
      // The cast holds because FakeThreadsManager is the registered IThreadsManager<FakeThread>
      // component.
      var manager = (FakeThreadsManager) session.GetComponent<IThreadsManager<FakeThread>>();
      var second = manager.GetThreadById(2);

      second.SetActive();
      Assert.True(second.IsActive);
      Assert.Equal("T2", manager.ActiveThread.Name);
      Assert.Equal(second, manager.GetThreadsIgnoreSnapshots()[1]);

      session.GetComponent<Interceptor>().Intercept = true;
      manager.ContinueWithTimeStamp();
      // While the handler intercepts, the engine is not continued and the timestamp stays at 0.
      Assert.Equal((0, 0L), (manager.Continues, session.DebuggeeTimestamp));

      session.GetComponent<Interceptor>().Intercept = false;
      manager.ContinueAllThreadsWithTimeStamp();
      // With Intercept false the handler throws, yet the call ends with one continue and the
      // timestamp at 1.
      Assert.Equal((1, 1L), (manager.Continues, session.DebuggeeTimestamp));
    }
  }
}
