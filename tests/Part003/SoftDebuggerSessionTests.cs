/*
 * Drives a SoftDebuggerSession over an in-process VirtualMachine by raising soft-debugger events
 * and checking how the session reacts. It covers module load and unload notices, pending
 * breakpoint binding, type-load filters, exception stops, hot-reload entry points, symbol readers,
 * heap view and watch compilation. Events go in through VirtualMachine.Raise. Its result is false
 * exactly where a stop is expected and true where execution goes on. The session's output is
 * observed through signals advised on the test's lifetime. xUnit creates a new instance for each
 * test, so every test starts with a fresh VM and session that Dispose ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Autofac;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Cecil;
using Mono.Cecil.Mdb;
using Mono.Debugger.Soft;
using Mono.Debugging;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Events;
using Mono.Debugging.HotReload;
using Mono.Debugging.Soft;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Soft.HeapView;
using Mono.Debugging.Soft.MdbSymbols;
using Mono.Debugging.Soft.RuntimeEvents;
using Xunit;

namespace Tests.Part003
{
  public class SoftDebuggerSessionTests : IDisposable
  {
    /// <summary>
    /// Ended in Dispose, which also removes every Advise subscription the tests make.
    /// </summary>
    private readonly LifetimeDefinition myLifetime = Lifetime.Define();
    private readonly VirtualMachine myVm = new VirtualMachine(new VersionInfo(2, 16));
    private readonly SoftDebuggerSession mySession;

    public SoftDebuggerSessionTests()
    {
      // Names Tests as a user assembly; the unload test shows that only the loaded assembly with
      // this name enters AssemblyFilters.
      mySession = new SoftDebuggerSession(myLifetime.Lifetime, myVm, new[] { "Tests" });
    }

    public void Dispose() => myLifetime.Terminate();

    /// <summary>
    /// The compiler supplies this source file's path, used as the breakpoint file and compared with
    /// symbol document URLs.
    /// </summary>
    private static string ThisFile([CallerFilePath] string path = null) => path;
    private static int ThisLine([CallerLineNumber] int line = 0) => line;
    /// <summary>
    /// Returns the line of its own body, so a breakpoint at that line falls inside this method and
    /// the PDB maps it to the method's token.
    /// </summary>
    public static int BreakpointTarget() => ThisLine();

    [Fact]
    public void AssemblyLoadRaisesModuleLoadedPrintsTheLineAndBindsThePendingBreakpointWhichStopsWhenHit()
    {
      // Added before any assembly loads, so the breakpoint starts pending and unbound.
      var breakpoint = new Breakpoint(ThisFile(), BreakpointTarget());
      mySession.BreakpointsManager.Add(breakpoint);
      var output = new List<string>();
      var modules = new List<ModuleLoadedEventArgs>();
      var stops = new List<TargetEventArgs>();
      mySession.DebuggerOutput.Advise(myLifetime.Lifetime, output.Add);
      mySession.ModuleLoaded.Advise(myLifetime.Lifetime, modules.Add);
      mySession.TargetEvent.Advise(myLifetime.Lifetime, stops.Add);

      // mscorlib is loaded without its own event, yet the assertions below expect ModuleLoaded for
      // both assemblies, Tests first, with mscorlib's output line marked External.
      myVm.RootDomain.LoadAssembly("mscorlib", "/runtime/mscorlib.dll");
      var location = typeof(SoftDebuggerSessionTests).Assembly.Location;
      var assembly = myVm.RootDomain.LoadAssembly("Tests", location);
      var method = assembly.DefineType(typeof(SoftDebuggerSessionTests).FullName).DefineMethod(nameof(BreakpointTarget));
      // Copying the compiled method's token lets the session match the breakpoint's sequence point
      // in this assembly's PDB to the mirrored method.
      method.MetadataToken = typeof(SoftDebuggerSessionTests).GetMethod(nameof(BreakpointTarget)).MetadataToken;
      Assert.True(myVm.Raise(new AssemblyLoadEvent(assembly)));

      Assert.Equal(new[] { "Tests", "mscorlib" }, modules.Select(m => m.AssemblyName.Name));
      // The Mvid must match the real test assembly read from its location on disk.
      Assert.Equal(typeof(SoftDebuggerSessionTests).Assembly.ManifestModule.ModuleVersionId, modules[0].Mvid);
      Assert.Contains("Loaded assembly: " + location + "\n", output);
      Assert.Contains("Loaded assembly: /runtime/mscorlib.dll [External]\n", output);
      var request = myVm.EnabledRequests.OfType<BreakpointEventRequest>().Single();
      Assert.Equal(method, request.Method);
      Assert.True(mySession.BreakpointsManager.GetBreakEventInfo(breakpoint).IsBound);

      var thread = new ThreadMirror(myVm, "main");
      thread.Enter(method, myVm.RootDomain);
      // Hitting the bound request on a thread inside the method stops: Raise returns false and a
      // single TargetHitBreakpoint event carries the same breakpoint object.
      Assert.False(myVm.Raise(new BreakpointEvent(request, thread)));
      Assert.Equal(TargetEventType.TargetHitBreakpoint, stops.Single().Type);
      Assert.Same(breakpoint, stops.Single().BreakEvent);
    }

    /// <summary>
    /// The generated evaluation assembly never enters AssemblyFilters and raises no ModuleUnloaded,
    /// even though it is unloaded first.
    /// </summary>
    [Fact]
    public void AssemblyUnloadIsReportedOnlyForProcessedAssembliesAndDropsTheUserFilter()
    {
      var unloaded = new List<string>();
      mySession.ModuleUnloaded.Advise(myLifetime.Lifetime, args => unloaded.Add(args.AssemblyName.Name));
      myVm.RootDomain.LoadAssembly("mscorlib", "/runtime/mscorlib.dll");
      var user = myVm.RootDomain.LoadAssembly("Tests", "/app/Tests.dll");
      var generated = myVm.RootDomain.LoadAssembly("___GeneratedEvaluationAssembly___1", "/tmp/eval.dll");
      myVm.Raise(new AssemblyLoadEvent(user), new AssemblyLoadEvent(generated));
      Assert.Equal(new[] { user }, mySession.AssemblyFilters);

      myVm.Raise(new AssemblyUnloadEvent(generated), new AssemblyUnloadEvent(user));
      Assert.Equal(new[] { "Tests" }, unloaded);
      Assert.Empty(mySession.AssemblyFilters);
    }

    [Fact]
    public void AppDomainCreateAddsTheBreakEventsAddedSinceToTheTypeLoadFilterSoThatABreakpointBindsWhenItsTypeLoads()
    {
      // This catchpoint exists before VMStart, while the breakpoint and the queued
      // ArgumentException catchpoint come after it.
      mySession.BreakpointsManager.Add(new Catchpoint("System.IO.IOException"));
      myVm.RootDomain.LoadAssembly("mscorlib", "/runtime/mscorlib.dll");
      myVm.Raise(new VMStartEvent(myVm));
      var breakpoint = new Breakpoint(ThisFile(), BreakpointTarget());
      mySession.BreakpointsManager.Add(breakpoint);
      mySession.GetComponent<SoftAppDomainEventsProcessor>().QueueBreakEventForTypeLoadFilter(new Catchpoint("System.ArgumentException"));

      // Two AppDomainCreate events must still leave exactly one enabled TypeLoadEventRequest.
      myVm.Raise(new AppDomainCreateEvent(myVm.CreateAppDomain("second")), new AppDomainCreateEvent(myVm.CreateAppDomain("third")));

      var request = myVm.EnabledRequests.OfType<TypeLoadEventRequest>().Single();
      Assert.Equal(new[] { "System.IO.IOException" }, request.TypeNameFilter);
      Assert.Equal(new[] { ThisFile() }, request.SourceFileFilter);
      var tests = myVm.RootDomain.LoadAssembly("Tests", typeof(SoftDebuggerSessionTests).Assembly.Location);
      myVm.Raise(new AssemblyLoadEvent(tests));
      // Loading the assembly alone leaves the breakpoint unbound.
      Assert.False(mySession.BreakpointsManager.GetBreakEventInfo(breakpoint).IsBound);
      // Only the type load for this test class, raised against the request, binds it.
      myVm.Raise(new TypeLoadEvent(tests.GetType(typeof(SoftDebuggerSessionTests).FullName, true, false), request));
      Assert.True(mySession.BreakpointsManager.GetBreakEventInfo(breakpoint).IsBound);
    }

    [Fact]
    public void AnUnhandledThreadAbortContinuesAndAnyOtherExceptionStops()
    {
      var corlib = myVm.RootDomain.LoadAssembly("mscorlib", "/runtime/mscorlib.dll");
      var thread = new ThreadMirror(myVm, "worker");
      var stops = new List<TargetEventArgs>();
      mySession.TargetEvent.Advise(myLifetime.Lifetime, stops.Add);

      // An unhandled ThreadAbortException lets the VM continue and raises no target event.
      Assert.True(myVm.Raise(new ExceptionEvent(new ObjectMirror(corlib.DefineType("System.Threading.ThreadAbortException")), thread)));
      Assert.Empty(stops);
      // Any other exception type stops with a single UnhandledException event.
      Assert.False(myVm.Raise(new ExceptionEvent(new ObjectMirror(corlib.DefineType("System.InvalidOperationException")), thread)));
      Assert.Equal(TargetEventType.UnhandledException, stops.Single().Type);
    }

    [Fact]
    public void TheSessionComposesWithTheCallersDebugInfoAndCompilesAWatchAtAFrameOfTheRuntime()
    {
      var debuggee = new Part001.Debuggee();
      var host = new Part001.TestTypeDebugInfoProvider { Answer = debuggee.ExtendedData };
      var vm = new VirtualMachine(new VersionInfo(2, 16));
      // Passes no user assemblies; the callback registers the caller's provider so the session
      // resolves ITypeDebugInfoProvider to it.
      var session = new SoftDebuggerSession(myLifetime.Lifetime, vm, null, b => b.RegisterInstance(host).As<ITypeDebugInfoProvider>());
      session.ComposeAll();
      // Runtime assemblies are loaded before App so App's types can be resolved against them.
      foreach (var path in Part001.Debuggee.Runtime)
        vm.RootDomain.LoadAssembly(Path.GetFileNameWithoutExtension(path), path);
      var app = vm.RootDomain.LoadAssembly("App", debuggee.DllPath);
      var thread = new ThreadMirror(vm, "main");
      thread.Enter(app.GetType("App.Calc", true, false).GetMethods().Single(m => m.Name == "Run"), vm.RootDomain);
      var frame = session.ThreadsManager.GetThread(thread).TopFrame;

      var token = debuggee.Method("App.Calc", "Run").Token.Value;
      var reader = session.GetComponent<IDebugDataProviderInternal>().GetSymbolReader(FileSystemPath.Parse(app.Location), app.ManifestModule.ModuleVersionId, true);
      var symbols = reader.GetMethod(token);
      // The watch is compiled at the IL offset of Run's last sequence point, using the symbols and
      // reader the session resolved for App's file and Mvid.
      var info = new MethodInfoForCompilation(new DebuggerModuleMetadata(debuggee.Assembly), (int) token, symbols.SequencePoints.Last().IlOffset, null,
        symbols, reader, new List<AdditionalCreatedObject>());
      var compiler = session.GetComponent<IDebuggerExpressionCompiler>();
      Assert.IsType<SuccessResult>(compiler.CompileExpression(frame, info, "local + myField", session.EvaluationOptions));
    }

    [Fact]
    public void HeapViewIsUnsupported()
    {
      var heapView = mySession.GetComponent<SoftHeapView>();
      Assert.False(heapView.IsSupported);
      // Asking for instances throws instead of returning an empty result.
      Assert.Throws<NotSupportedException>(() => heapView.GetInstances("System.String", 0, 1, CancellationToken.None));
    }

    [Fact]
    public void SymbolFactoryReadsThePdbElseTheMdbBesideTheAssembly()
    {
      var factory = new SoftDebuggerManagedSymbolReaderFactory(myLifetime.Lifetime);
      var tests = typeof(SoftDebuggerSessionTests).Assembly.Location;
      // The test assembly has a portable PDB beside it, and its documents include this source
      // file.
      var pdb = factory.CreateManagedSymbolReaderForAssembly(myLifetime.Lifetime, FileSystemPath.Parse(tests), DebugSymbolsKind.Any, null, null, null);
      Assert.Equal(SymbolsType.PortablePdb, pdb.Type);
      Assert.Contains(pdb.Reader.GetDocuments(), d => d.Url == ThisFile());

      // A new temporary directory holds only the Cecil-rewritten copy and the MDB symbols written
      // beside it, so no PDB is found there.
      var directory = Directory.CreateTempSubdirectory().FullName;
      var copy = Path.Combine(directory, "Tests.dll");
      using (var module = ModuleDefinition.ReadModule(tests, new ReaderParameters { ReadSymbols = true }))
        module.Write(copy, new WriterParameters { WriteSymbols = true, SymbolWriterProvider = new MdbWriterProvider() });

      var mdb = factory.CreateManagedSymbolReaderForAssembly(myLifetime.Lifetime, FileSystemPath.Parse(copy), DebugSymbolsKind.Any, null, null, null);
      Assert.Equal(SymbolsType.Mdb, mdb.Type);
      Assert.Contains(mdb.Reader.GetDocuments(), d => d.Url == ThisFile());
      // Limiting the kind to Pdb on the copy yields null instead of falling back to the MDB.
      Assert.Null(factory.CreateManagedSymbolReaderForAssembly(myLifetime.Lifetime, FileSystemPath.Parse(copy), DebugSymbolsKind.Pdb, null, null, null));
      // Bytes that are not a symbol file give null, not an exception.
      Assert.Null(factory.CreateManagedSymbolReader(myLifetime.Lifetime, new byte[] { 1, 2, 3 }, DebugSymbolsKind.Any, null, null));
    }

    [Fact]
    public void HotReloadBreaksAtTheEntryPointOnceItLoadsAndStartsTheAgentThere()
    {
      var hotReload = mySession.Options.HotReload;
      hotReload.IsEnabled = true;
      hotReload.Port = 5123;
      hotReload.EntryPoints.Add(new EntryPoint("App.Program", "Main", "System.String[]"));
      var corlib = myVm.RootDomain.LoadAssembly("System.Private.CoreLib", typeof(object).Assembly.Location);
      // No breakpoint request exists after VMStart; the entry-point request appears only when
      // App.Program's type loads.
      myVm.Raise(new VMStartEvent(myVm));

      var main = myVm.RootDomain.LoadAssembly("App", "/app/App.exe").DefineType("App.Program").DefineMethod("Main", corlib.DefineType("System.String[]"));
      Assert.Empty(myVm.EnabledRequests.OfType<BreakpointEventRequest>());
      // A type load not tied to any request.
      myVm.Raise(new TypeLoadEvent(main.DeclaringType, null));
      var entry = myVm.EnabledRequests.OfType<BreakpointEventRequest>().Single();
      Assert.Equal(main, entry.Method);

      var thread = new ThreadMirror(myVm, "main");
      thread.Enter(main, myVm.RootDomain);
      Assert.True(myVm.Raise(new BreakpointEvent(entry, thread)));
      // Both hits continue; the agent is started only once, since exactly two invocations are
      // recorded.
      Assert.True(myVm.Raise(new BreakpointEvent(entry, thread)));

      // The agent assembly is loaded with Assembly.LoadFrom before HotReloadAgent.Create runs.
      Assert.Equal(new[] { "System.Reflection.Assembly:LoadFrom", "JetBrains.HotReloadAgent.HotReloadAgent:Create" }, myVm.Invocations.Select(i => i.Method.FullName));
      var create = myVm.Invocations[1];
      Assert.Equal(5123, ((PrimitiveValue) create.Arguments[0]).Value);
      // Create receives the configured port as a primitive and the loopback address as a string.
      Assert.Equal("127.0.0.1", ((StringMirror) create.Arguments[1]).Value);
    }

    /// <summary>
    /// Primitive creation throws TimeoutException while Fail is set, so building Create's port
    /// argument fails; string creation always succeeds in the frame's domain.
    /// </summary>
    private class FailingValueFactory : IValueFactory<Value>
    {
      public bool Fail = true;
      public Value CreatePrimitive(IStackFrame frame, IEvaluationOptions options, object value) =>
        Fail ? throw new TimeoutException() : new PrimitiveValue(((SoftStackFrame) frame).Frame.Domain, value);
      public Value CreateString(IStackFrame frame, IEvaluationOptions options, string value) => new StringMirror(((SoftStackFrame) frame).Frame.Domain, value);
    }

    [Fact]
    public void HotReloadWhoseAgentCreationThrowsStopsAtTheEntryPointAndStartsTheAgentAtTheNextHit()
    {
      var factory = new FailingValueFactory();
      var vm = new VirtualMachine(new VersionInfo(2, 16));
      var session = new SoftDebuggerSession(myLifetime.Lifetime, vm, null, b => b.RegisterInstance(factory).As<IValueFactory<Value>>());
      session.Options.HotReload.IsEnabled = true;
      session.Options.HotReload.EntryPoints.Add(new EntryPoint("App.Program", "Main", "System.String[]"));
      var corlib = vm.RootDomain.LoadAssembly("System.Private.CoreLib", typeof(object).Assembly.Location);
      vm.Raise(new VMStartEvent(vm));
      var main = vm.RootDomain.LoadAssembly("App", "/app/App.exe").DefineType("App.Program").DefineMethod("Main", corlib.DefineType("System.String[]"));
      vm.Raise(new TypeLoadEvent(main.DeclaringType, null));
      var entry = vm.EnabledRequests.OfType<BreakpointEventRequest>().Single();
      var thread = new ThreadMirror(vm, "main");
      thread.Enter(main, vm.RootDomain);

      // The failed agent start stops the VM at the entry point instead of continuing.
      Assert.False(vm.Raise(new BreakpointEvent(entry, thread)));
      factory.Fail = false;
      // With primitive creation working again, the next hit continues and the last invocation is
      // Create.
      Assert.True(vm.Raise(new BreakpointEvent(entry, thread)));
      Assert.Equal("JetBrains.HotReloadAgent.HotReloadAgent:Create", vm.Invocations.Last().Method.FullName);
    }
  }
}
