/*
 * Drives a CorDebuggerSession through runtime debugger callbacks and checks what it reports. The
 * debuggee types at the top are compiled into this assembly, whose path and module version id back
 * the user module. Their real tokens, fields, attributes and sequence points are therefore what
 * the session reads. Each test starts from the fixture the constructor builds: a process with
 * thread 7, an app domain, a session that records its target events and uses the test's type debug
 * info provider, and a processor that has already seen the process and the domain created.
 * Callbacks are handled on the session's task queue, so tests wait for the queue to go idle before
 * asserting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Autofac;
using JetBrains.Collections.Viewable;
using JetBrains.Debugger.CorApi.ComInterop;
using JetBrains.Lifetimes;
using Mono.Debugging;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Backend.TypeArguments;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Client;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Mono.Debugging.Evaluation.NewGen.VirtualExecution.InterpreterDiagnostic;
using Mono.Debugging.Win32;
using Mono.Debugging.Win32.CallStacks;
using Mono.Debugging.Win32.CorMethodCalls;
using Mono.Debugging.Win32.DFA.TypeReplace;
using Mono.Debugging.Win32.TypeResolution;
using Mono.Debugging.Win32.TypeSystem;
using Mono.Debugging.Win32.RuntimeEventProcessing;
using Mono.Debugging.Win32.Threads;
using Mono.Debugging.Win32.Values;
using Xunit;

namespace Tests.Part005
{
  /// <summary>
  /// Thrown by Thrower and used as the exception type in the exception tests; its Code field shows
  /// up as the child Code=7.
  /// </summary>
  public class IgnoredByTestsException : Exception
  {
    public int Code;
  }

  /// <summary>
  /// Object finds these public fields by name; they render as X=1 and Y=2.
  /// </summary>
  public class Point
  {
    public int X, Y;
  }

  /// <summary>
  /// The proxy attribute makes the renderer create a BagView in the debuggee and show a Raw View
  /// next to it.
  /// </summary>
  [System.Diagnostics.DebuggerTypeProxy(typeof(BagView))]
  public class Bag
  {
    public int[] items;
  }

  /// <summary>
  /// The token of its single constructor is the function the proxy evaluation must call, with the
  /// Bag as its one argument.
  /// </summary>
  public class BagView
  {
    public int Count;
    public BagView(Bag bag) { Count = bag.items.Length; }
  }

  /// <summary>
  /// One class type parameter and one method type parameter, so a frame of Get needs two type
  /// arguments: T first, then U.
  /// </summary>
  public class Box<T>
  {
    public U Get<U>(U u) => u;
  }

  /// <summary>
  /// Its source lines are read from this file at run time and compared with the Prepared text, so
  /// Pick's layout must stay as it is: the if is three lines below the signature, return 1 four,
  /// else five and return 2 six.
  /// </summary>
  public static class DfaDebuggee
  {
    public static int Pick(int x)
    {
      var big = x > 10;
      if (big)
        return 1;
      else
        return 2;
    }
  }

  /// <summary>
  /// The compiler puts these lambdas into nested closure classes, and the async lambda's body runs
  /// in a state machine nested further inside.
  /// </summary>
  public static class LambdaDebuggee
  {
    public static Func<int, int> Adder(int a)
    {
      return b =>
      {
        var sum = a + b;
        return sum;
      };
    }

    public static Func<Task<int>> Later(int a)
    {
      return async () =>
      {
        await Task.Yield();
        return a;
      };
    }
  }

  public class CorDebuggerSessionTests : IDisposable
  {
    private readonly LifetimeDefinition myLifetime = Lifetime.Define();
    private readonly CorDebugProcess myProcess = new CorDebugProcess();
    /// <summary>
    /// Thread 7, on which every callback in these tests is raised.
    /// </summary>
    private readonly CorDebugThread myThread;
    private readonly CorDebugAppDomain myAppDomain;
    /// <summary>
    /// Module backed by this test assembly's path and module version id.
    /// </summary>
    private readonly CorDebugModule myUserModule;
    private readonly CorDebuggerSession mySession;
    private readonly CorRuntimeEventProcessor myProcessor;
    private readonly List<TargetEventArgs> myEvents = new List<TargetEventArgs>();
    /// <summary>
    /// Registered into the session, so its components get this instance.
    /// </summary>
    private readonly Tests.Part001.TestTypeDebugInfoProvider myIdeProvider = new Tests.Part001.TestTypeDebugInfoProvider();

    /// <summary>
    /// The processor sees the process created and then the domain created, in that order, before
    /// any test loads modules into the domain.
    /// </summary>
    public CorDebuggerSessionTests()
    {
      myThread = myProcess.AddThread(7);
      myAppDomain = new CorDebugAppDomain(myProcess, 1, "root");
      myUserModule = new CorDebugModule(new CorDebugAssembly(myAppDomain, "Tests"), typeof(CorDebuggerSessionTests).Assembly.Location,
        typeof(CorDebuggerSessionTests).Assembly.ManifestModule.ModuleVersionId);
      // The last argument adds container registrations; here it makes the test's provider serve as
      // ITypeDebugInfoProvider.
      mySession = new CorDebuggerSession(myLifetime.Lifetime, myProcess, b => b.RegisterInstance(myIdeProvider).As<ITypeDebugInfoProvider>());
      // Every target event the session raises is recorded in order for the assertions.
      mySession.TargetEvent.Advise(myLifetime.Lifetime, myEvents.Add);
      myProcessor = mySession.GetComponent<CorRuntimeEventProcessor>();
      myProcessor.CreateProcessW(myProcess);
      myProcessor.CreateAppDomain(myProcess, myAppDomain);
    }

    public void Dispose() => myLifetime.Terminate();

    /// <summary>
    /// Callbacks are handled on the session's task queue, and asserting before it is idle would
    /// race with them; the wait is at most ten seconds.
    /// </summary>
    private void WaitForDebuggerThread() => Assert.True(mySession.QueuedTasks.WaitForIdle(TimeSpan.FromSeconds(10)));

    /// <summary>
    /// The compiler fills in this source file's path and the caller's line, so BreakpointTarget
    /// returns the line it is written on.
    /// </summary>
    private static string ThisFile([CallerFilePath] string path = null) => path;
    private static int ThisLine([CallerLineNumber] int line = 0) => line;
    public static int BreakpointTarget() => ThisLine();

    /// <summary>
    /// GetMethod with only a name finds public methods only, so every method passed here must stay
    /// public.
    /// </summary>
    private ICorDebugFunction UserFunction(string name) =>
      myUserModule.GetFunctionFromToken((uint) typeof(CorDebuggerSessionTests).GetMethod(name).MetadataToken);

    /// <summary>The runtime library's modules, loaded with the user module; returns the core library's.</summary>
    private ICorDebugModule LoadModules()
    {
      // Both runtime modules get fresh random module version ids, and the wait at the end makes
      // sure all three modules are known before any value is built.
      myProcessor.LoadModule(myAppDomain, myUserModule);
      var modules = new[] { typeof(object).Assembly.Location, Path.Combine(Path.GetDirectoryName(typeof(object).Assembly.Location), "System.Runtime.dll") }
        .Select(path => new CorDebugModule(new CorDebugAssembly(myAppDomain, Path.GetFileNameWithoutExtension(path)), path, Guid.NewGuid())).ToList();
      foreach (var module in modules)
        myProcessor.LoadModule(myAppDomain, module);
      WaitForDebuggerThread();
      return modules[0];
    }

    /// <summary>
    /// Field values are keyed by the field's metadata token; the lookup walks base types with
    /// DeclaredOnly, so fields declared on a base class are found too, and a name found on no type
    /// in the chain is skipped.
    /// </summary>
    private static CorDebugValue Object(ICorDebugModule module, Type type, params (string Field, ICorDebugValue Value)[] fields)
    {
      var value = new CorDebugValue(new CorDebugType(module.GetClassFromToken((uint) type.MetadataToken)));
      foreach (var (field, fieldValue) in fields)
        for (var declaring = type; declaring != null; declaring = declaring.BaseType)
          if (declaring.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is { } info)
            value.Fields[(uint) info.MetadataToken] = fieldValue;
      return value;
    }

    private IValue<ICorValue> Local(string name, ICorDebugValue value)
    {
      // Every local sits in a frame of Sum at offset 0, and the reference's value factory ignores
      // its input and always returns the given value.
      var frame = new CorStackFrame(new CorDebugILFrame(UserFunction(nameof(Sum)), 0), 0, mySession);
      var services = mySession.GetComponent<IValueServicesFacade<ICorValue>>();
      return new CorValueReference(name, ValueOriginKind.Local, null, frame, services.RoleFactory, _ => value).ToValue(services);
    }

    [Fact]
    public void SessionComposesEveryComponentWithTheCallersProviders()
    {
      // After every component has been created, the provider the session hands out is the same
      // instance the constructor registered.
      mySession.ComposeAll();
      Assert.Same(myIdeProvider, mySession.GetComponent<ITypeDebugInfoProvider>());
    }

    [Fact]
    public void BreakReportsTheProcessEvenOfAnotherMachineAndStepOutLeavesTheFrameAndContinues()
    {
      myProcessor.Break(myAppDomain, myThread);
      WaitForDebuggerThread();
      // The first break reports the id and name of the test process itself.
      var process = myEvents.Single().Process;
      Assert.Equal((Environment.ProcessId, System.Diagnostics.Process.GetCurrentProcess().ProcessName), (process.Id, process.Name));

      var continues = myProcess.ContinueCount;
      // StepOut is queued onto the session's main thread, the same way a runtime event is.
      mySession.QueuedTasks.QueueRuntimeEventToMainThread("Step out", mySession.StepOut);
      WaitForDebuggerThread();
      // Stepping out creates one stepper whose last step is "out" and continues the process
      // exactly once.
      Assert.Equal("out", myThread.Steppers.Single().LastStep);
      Assert.Equal(continues + 1, myProcess.ContinueCount);

      myProcess.Id = int.MaxValue;   // no process of this machine, as in a container or on another one
      myProcessor.Break(myAppDomain, myThread);
      WaitForDebuggerThread();
      // With no local process of that id, the name comes back empty while the id is kept.
      Assert.Equal((int.MaxValue, ""), (myEvents.Last().Process.Id, myEvents.Last().Process.Name));
    }

    [Fact]
    public void DelegateRendererListsSubscribersAndObjectsShowTheirFields()
    {
      var runtime = LoadModules();
      var subscriber = Object(runtime, typeof(Action));
      // The invocation list has four slots but a count of 2, so only the first two are listed, as
      // [0] and [1].
      var handler = Object(runtime, typeof(Action), ("_invocationList", new CorDebugArrayValue(null, subscriber, subscriber, null)), ("_invocationCount", new CorDebugGenericValue(2L)));
      var options = new ValueFetchOptions();

      // The delegate's first child is the Subscribers group.
      var subscribers = Assert.IsType<SimpleEntityGroup>(Local("handler", handler).GetChildren(options).First());
      Assert.Equal("Subscribers", subscribers.SimpleName);
      Assert.Equal(new[] { "[0]", "[1]" }, subscribers.GetChildren(options).Select(c => c.SimpleName));

      var point = Object(myUserModule, typeof(Point), ("X", new CorDebugGenericValue(1)), ("Y", new CorDebugGenericValue(2)));
      Assert.Equal(new[] { "X=1", "Y=2" }, Local("point", point).GetChildren(options).Select(c => $"{c.SimpleName}={c.GetValuePresentation(options).Text}"));
    }

    [Fact]
    public void TypeProxyRendererCreatesTheProxyInTheDebuggeeAndKeepsARawView()
    {
      LoadModules();
      // The session is stopped at a break before the bag is rendered, and the proxy evaluation
      // then runs on this thread.
      myProcessor.Break(myAppDomain, myThread);
      WaitForDebuggerThread();
      var bag = Object(myUserModule, typeof(Bag), ("items", new CorDebugArrayValue(new CorDebugType(CorElementType.ELEMENT_TYPE_I4))));
      var proxy = Object(myUserModule, typeof(BagView), ("Count", new CorDebugGenericValue(3)));
      CorDebugEval request = null;
      // Each evaluation is recorded, given the prepared BagView object as its result and completed
      // at once through the processor.
      myThread.RunEval = eval =>
      {
        request = eval;
        eval.Result = proxy;
        myProcessor.EvalComplete(myAppDomain, myThread, eval);
      };
      var options = new ValueFetchOptions();

      var children = Local("bag", bag).GetChildren(options).ToList();
      // The proxy's Count comes first, and Raw View holds the Bag's own field.
      Assert.Equal(new[] { "Count", "Raw View" }, children.Select(c => c.SimpleName));
      Assert.Equal("3", children[0].GetValuePresentation(options).Text);
      Assert.Equal("items", children[1].GetChildren(options).Single().SimpleName);
      // The evaluation called BagView's only constructor and passed the bag itself.
      Assert.Equal((uint) typeof(BagView).GetConstructors().Single().MetadataToken, request.Function.GetToken());
      Assert.Same(bag, request.Args.Single());

      // With proxy evaluation turned off, only the raw field is shown.
      options.EvaluateDebuggerTypeProxy = false;
      Assert.Equal("items", Local("bag", bag).GetChildren(options).Single().SimpleName);
    }

    [Fact]
    public void ActiveExceptionIsThePresentedExceptionOfTheThreadWithItsFields()
    {
      LoadModules();
      // The thread is paused in Thrower with an exception object whose Code field holds 7.
      myThread.ActiveFrame = new CorDebugILFrame(UserFunction(nameof(Thrower)), 0);
      myThread.CurrentException = Object(myUserModule, typeof(IgnoredByTestsException), ("Code", new CorDebugGenericValue(7)));
      var services = mySession.GetComponent<IValueServicesFacade<ICorValue>>();
      var options = new ValueFetchOptions();

      // The session's thread object is looked up from the runtime thread, and its active exception
      // is a reference that is turned into a value.
      var exception = ((IValueReference<ICorValue>) mySession.ThreadsManager.GetThread(CorThread.Create(myThread)).ActiveException).ToValue(services);
      // The value is named $exception and presented as its type's full name in braces.
      Assert.Equal("$exception", exception.SimpleName);
      Assert.Equal("{Tests.Part005.IgnoredByTestsException}", exception.GetValuePresentation(options).Text);
      Assert.Equal(new[] { "Code=7" }, exception.GetChildren(options).Select(c => $"{c.SimpleName}={c.GetValuePresentation(options).Text}"));
    }

    [Fact]
    public void TypeVariablesOfAPausedGenericFrameComeFromTheFrame()
    {
      LoadModules();
      // The token of the open generic method Box<>.Get.
      var get = myUserModule.GetFunctionFromToken((uint) typeof(Box<>).GetMethod(nameof(Box<int>.Get)).MetadataToken);
      // Only one type argument, while T and U need two.
      var ilFrame = new CorDebugILFrame(get, 0) { TypeParameters = new ICorDebugType[] { new CorDebugType(CorElementType.ELEMENT_TYPE_I4) } };
      var frame = new CorStackFrame(ilFrame, 0, mySession);
      var group = new TypeVariablesGroupEntity(frame, mySession.GetComponent<IRoslynDataProvider>(), (ICompilationInfoProvider) frame.PhysicalAdapter,
        JetBrains.Util.Logging.Logger.GetLogger("test"));
      var options = new ValueFetchOptions();

      // Listing the type variables with too few arguments throws.
      Assert.Throws<InvalidOperationException>(() => group.GetChildren(options).ToList());
      ilFrame.TypeParameters = new ICorDebugType[] { new CorDebugType(CorElementType.ELEMENT_TYPE_I4), new CorDebugType(CorElementType.ELEMENT_TYPE_STRING) };
      // With two arguments, the class parameter takes the first and the method parameter the
      // second.
      Assert.Equal(new[] { "T=int", "U=string" }, group.GetChildren(options).Select(c => $"{c.SimpleName}={c.GetValuePresentation(options).Text}"));
    }

    [Fact]
    public void BreakpointOnASuspendedThreadIsPostponedAndDeliveredOnTheNextContinue()
    {
      // A source breakpoint on the line where BreakpointTarget is written.
      var breakpoint = new Breakpoint(ThisFile(), BreakpointTarget());
      mySession.BreakpointsManager.Add(breakpoint);
      myProcessor.LoadModule(myAppDomain, myUserModule);
      WaitForDebuggerThread();
      // Loading the module bound the source breakpoint to one function breakpoint in
      // BreakpointTarget.
      var functionBreakpoint = ((CorDebugFunction) UserFunction(nameof(BreakpointTarget))).Breakpoints.Single();

      // A breakpoint hit on a suspended thread raises no event yet.
      myThread.DebugState = CorDebugThreadState.THREAD_SUSPEND;
      myProcessor.Breakpoint(myAppDomain, myThread, functionBreakpoint);
      WaitForDebuggerThread();
      Assert.Empty(myEvents);

      // Continuing while the thread is still suspended keeps the hit postponed.
      mySession.Continue();
      WaitForDebuggerThread();
      Assert.Empty(myEvents);

      myThread.DebugState = CorDebugThreadState.THREAD_RUN;
      var continues = myProcess.ContinueCount;
      // Once the thread runs, Continue delivers the postponed hit instead of continuing the
      // process, so the continue count stays unchanged.
      mySession.Continue();
      WaitForDebuggerThread();
      var hit = myEvents.Single();
      Assert.Equal(TargetEventType.TargetHitBreakpoint, hit.Type);
      Assert.Same(breakpoint, hit.BreakEvent);
      Assert.Equal(7, hit.Thread.Id);
      Assert.Equal(continues, myProcess.ContinueCount);
    }

    public static void Thrower() => throw new IgnoredByTestsException();

    /// <summary>
    /// The exception is thrown in user code (this module has symbols) and caught in a module
    /// without symbols.
    /// </summary>
    private void ThrowCaughtOutsideUserCode()
    {
      myProcessor.LoadModule(myAppDomain, myUserModule);
      var external = new CorDebugModule(new CorDebugAssembly(myAppDomain, "External"), null, Guid.NewGuid());
      var handler = new CorDebugILFrame(external.GetFunctionFromToken(0x06000001), 0);
      // Thrower is paused at IL offset 5 and was called from the handler frame in the external
      // module.
      myThread.ActiveFrame = new CorDebugILFrame(UserFunction(nameof(Thrower)), 5) { Caller = handler };
      var exceptionClass = new CorDebugClass(myUserModule, (uint) typeof(IgnoredByTestsException).MetadataToken);
      myThread.CurrentException = new CorDebugValue(new CorDebugType(exceptionClass));
      // The runtime first reports that a catch handler was found in the external frame, then that
      // the unwind was intercepted; the queue is drained after each report.
      myProcessor.Exception(myAppDomain, myThread, handler, 0, CorDebugExceptionCallbackType.DEBUG_EXCEPTION_CATCH_HANDLER_FOUND, 0);
      WaitForDebuggerThread();
      myProcessor.ExceptionUnwind(myAppDomain, myThread, CorDebugExceptionUnwindCallbackType.DEBUG_EXCEPTION_INTERCEPTED, 0);
      WaitForDebuggerThread();
    }

    [Fact]
    public void ExceptionFromUserCodeUnhandledThereBreaksAtTheThrowOnceUnwound()
    {
      ThrowCaughtOutsideUserCode();

      // The stop is a handled-exception event marked as user-unhandled, and the session
      // intercepted the exception at the throwing frame.
      var stop = Assert.IsType<HandledExceptionTargetEventArgs>(myEvents.Single());
      Assert.True(stop.IsUserUnhandled);
      Assert.Same(myThread.ActiveFrame, myThread.InterceptedAt);
      Assert.Equal(7, stop.Thread.Id);
    }

    [Fact]
    public void ExceptionContinuesWhenUserUnhandledBreaksAreOffOrItsTypeIsIgnored()
    {
      // With user-unhandled breaks turned off, nothing is reported.
      mySession.Options.BreakOnUserUnhandledExceptions = false;
      ThrowCaughtOutsideUserCode();
      Assert.Empty(myEvents);

      mySession.Options.BreakOnUserUnhandledExceptions = true;
      // Ignore-list entries are full type names; an exception of a listed type neither stops the
      // session nor gets intercepted.
      mySession.Options.UserUnhandledExceptionsIgnoreList.Add(typeof(IgnoredByTestsException).FullName);
      ThrowCaughtOutsideUserCode();
      Assert.Empty(myEvents);
      Assert.Null(myThread.InterceptedAt);
    }

    /// <summary>
    /// The stepping test needs a hidden sequence point in the compiled method followed by a visible
    /// one, and its First calls throw if there is none.
    /// </summary>
    public static int Sum(int[] values)
    {
      var sum = 0;
      foreach (var value in values)
        sum += value;
      return sum;
    }

    [Fact]
    public void SteppingOverAHiddenSequencePointStopsOnTheNextVisibleOne()
    {
      myProcessor.LoadModule(myAppDomain, myUserModule);
      WaitForDebuggerThread();
      var function = UserFunction(nameof(Sum));
      // Sequence points come from the module's symbol reader, looked up by Sum's token.
      var points = mySession.AppDomainsManager.GetOrCreateModuleInfo(myUserModule).Reader.GetMethod(function.GetToken()).SequencePoints;
      var hidden = points.First(p => p.IsHidden);
      var visible = points.First(p => !p.IsHidden && p.IlOffset > hidden.IlOffset);
      var frame = new CorDebugILFrame(function, (uint) hidden.IlOffset);
      myThread.ActiveFrame = frame;

      // A step that completes on a hidden point raises no stop; the session steps on with a new
      // range-over stepper.
      myProcessor.StepComplete(myAppDomain, myThread, myThread.CreateStepper(), CorDebugStepReason.STEP_NORMAL);
      WaitForDebuggerThread();
      Assert.Empty(myEvents);
      Assert.Equal("range over", myThread.Steppers.Last().LastStep);

      // Moving to the visible point and completing that step stops the target.
      frame.SetIP((uint) visible.IlOffset);
      myProcessor.StepComplete(myAppDomain, myThread, myThread.Steppers.Last(), CorDebugStepReason.STEP_NORMAL);
      WaitForDebuggerThread();
      Assert.Equal(TargetEventType.TargetStopped, myEvents.Single().Type);
    }

    /// <summary>
    /// Loads the user module, builds a call of Sum with no type arguments and the given values, and
    /// starts it on the session's main thread before returning.
    /// </summary>
    private CorParameterizedMethodCall CallSum(CorDebugEval eval, ICorDebugValue[] args)
    {
      myProcessor.LoadModule(myAppDomain, myUserModule);
      WaitForDebuggerThread();
      var thread = mySession.ThreadsManager.GetThread(CorThread.Create(myThread));
      var call = new CorParameterizedMethodCall(mySession, UserFunction(nameof(Sum)), new ICorDebugType[0], new ICorDebugType[0], args, thread,
        new ValueFetchOptions(), eval);
      mySession.QueuedTasks.QueueRuntimeEventToMainThread("Evaluate", call.Invoke);
      WaitForDebuggerThread();
      return call;
    }

    [Fact]
    public void MethodCallRunsTheFunctionWithTheArgumentValuesUntilTheRuntimeCompletesIt()
    {
      // The argument is an exception object, not an int array, and the description follows the
      // types of the argument values.
      var argument = new CorDebugValue(new CorDebugType(new CorDebugClass(myUserModule, (uint) typeof(IgnoredByTestsException).MetadataToken)));
      var eval = new CorDebugEval { Result = new CorDebugValue(null) };
      var call = CallSum(eval, new ICorDebugValue[] { argument, new CorDebugGenericValue(5) });

      Assert.Equal("Tests.Part005.CorDebuggerSessionTests.Sum(Tests.Part005.IgnoredByTestsException, System.Int32)", call.Description);
      // The evaluation is a plain call of Sum with the given values, and the session counts as
      // evaluating until the runtime completes it.
      Assert.Equal("call", eval.Request);
      Assert.Same(UserFunction(nameof(Sum)), eval.Function);
      Assert.Same(argument, eval.Args[0]);
      Assert.True(mySession.IsEvaluating);

      myProcessor.EvalComplete(myAppDomain, myThread, eval);
      // EvalComplete hands the evaluation's result to the waiting call and ends the evaluating
      // state.
      Assert.Same(eval.Result, call.WaitForResult(TimeSpan.FromSeconds(10)));
      Assert.False(mySession.IsEvaluating);
    }

    [Fact]
    public void MethodCallThatThrowsInTheDebuggeeFails()
    {
      var eval = new CorDebugEval();
      var call = CallSum(eval, new ICorDebugValue[0]);
      var continues = myProcess.ContinueCount;
      // An exception in the evaluated code makes WaitForResult throw, and the process is not
      // continued again.
      myProcessor.EvalException(myAppDomain, myThread, eval);
      Assert.Throws<InvalidOperationException>(() => call.WaitForResult(TimeSpan.FromSeconds(10)));
      WaitForDebuggerThread();
      Assert.Equal(continues, myProcess.ContinueCount);
    }

    [Fact]
    public void TypeLookupFindsTypesOfTheFramesModuleAndMakesTheirRuntimeTypes()
    {
      myProcessor.LoadModule(myAppDomain, myUserModule);
      WaitForDebuggerThread();
      var frame = new CorStackFrame(new CorDebugILFrame(UserFunction(nameof(Sum)), 0), 0, mySession);
      var universe = mySession.GetComponent<CorTypeUniverse>();

      // The type name is resolved in the frame's module.
      var type = mySession.GetComponent<CorDebuggerEvaluatorTypeResolver>().ResolveType(frame, typeof(IgnoredByTestsException).FullName);
      Assert.Equal(typeof(IgnoredByTestsException).FullName, type.FullName);
      // An unknown name gives null rather than an exception.
      Assert.Null(universe.GetTypeByFullName(frame, "Tests.Part005.NoSuchType"));

      // With 1, the reified type wraps the class of the resolved type; the same type with 2
      // throws.
      var reified = (CorReifiedType) universe.GetReifiedType(1, type);
      Assert.Equal((uint) typeof(IgnoredByTestsException).MetadataToken, reified.CorType.GetClass().GetToken());
      Assert.Throws<InvalidOperationException>(() => universe.GetReifiedType(2, type));
    }

    [Theory]
    [InlineData(nameof(LambdaDebuggee.Adder))]
    [InlineData(nameof(LambdaDebuggee.Later))]
    public void UserWrittenMethodOfAFrameInALambdaIsTheLambdaNotItsEnclosingMethod(string enclosing)
    {
      myProcessor.LoadModule(myAppDomain, myUserModule);
      WaitForDebuggerThread();
      const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
      // The lambda is the only method in the nested closure classes whose name starts with the
      // enclosing method's name in angle brackets.
      var lambda = typeof(LambdaDebuggee).GetNestedTypes(BindingFlags.NonPublic).SelectMany(t => t.GetMethods(flags)).Single(m => m.Name.StartsWith($"<{enclosing}>"));
      // An async lambda runs in the MoveNext of its state machine.
      var running = lambda.DeclaringType.GetNestedTypes(BindingFlags.NonPublic).SingleOrDefault()?.GetMethod("MoveNext", flags) ?? lambda;
      var function = myUserModule.GetFunctionFromToken((uint) running.MetadataToken);
      // The frame is placed on the first visible sequence point of the method that actually runs.
      var point = mySession.AppDomainsManager.GetOrCreateModuleInfo(myUserModule).Reader.GetMethod(function.GetToken()).SequencePoints.First(p => !p.IsHidden);
      var frame = new CorStackFrame(new CorDebugILFrame(function, (uint) point.IlOffset), 0, mySession);
      // The user-written method is the lambda in both cases, even when the frame runs in the async
      // state machine's MoveNext.
      Assert.Equal((uint) lambda.MetadataToken, TypeReplaceUtils.GetUserWrittenMethod(frame).Token.Value);
    }

    /// <summary>The class as the front end prepares it: <see cref="DfaDebuggee"/> with tracker calls, lines relative to Pick.</summary>
    private const string Prepared = @"namespace Tests.Part005
{
  public static class DfaDebuggee
  {
    public static int Pick(int x)
    {
      var big = x > 10;
      if (___GeneratedEvaluationAssembly___Tracker.AddFalseHint_0(new[] {0}, 3, 10) && big && ___GeneratedEvaluationAssembly___Tracker.DropFalseHintAddTrueHint_0(new[] {0}, 3, 10))
      {
        ___GeneratedEvaluationAssembly___Tracker.GrayOutAddAssumption_0(new[] {0}, new[] {5}, new[] {6}, new[] {6}, new[] {17});
        return 1;
      }
      ___GeneratedEvaluationAssembly___Tracker.GrayOutAddAssumption_0(new[] {0}, new[] {4}, new[] {8}, new[] {4}, new[] {17});
      return 2;
    }
  }
}";

    [Theory]
    [InlineData(20, true, 5)]
    [InlineData(3, false, 4)]
    public void KnownConditionGraysTheBranchNotTakenAndHintsItsValue(int x, bool big, int grayLine)
    {
      LoadModules();

      // Paused on the if of Pick, with big already computed.
      var function = myUserModule.GetFunctionFromToken((uint) typeof(DfaDebuggee).GetMethod(nameof(DfaDebuggee.Pick)).MetadataToken);
      // The source is read from the path recorded at compile time, so the file must exist there
      // when the test runs; methodLine is Pick's signature line, counted from 1.
      var sourceLines = File.ReadAllLines(ThisFile());
      var methodLine = Array.FindIndex(sourceLines, l => l.Contains("public static int Pick(int x)")) + 1;
      // The if sits three lines below the signature.
      var ifPoint = mySession.AppDomainsManager.GetOrCreateModuleInfo(myUserModule).Reader.GetMethod(function.GetToken()).SequencePoints
        .First(p => p.StartLine == methodLine + 3);
      // x is Pick's argument and big its one local, both taken from the theory's data.
      var frame = new CorDebugILFrame(function, (uint) ifPoint.IlOffset)
      {
        Arguments = new ICorDebugValue[] { new CorDebugGenericValue(x) },
        Locals = new ICorDebugValue[] { new CorDebugGenericValue(big) }
      };
      myThread.ActiveFrame = frame;

      var preparedLines = Prepared.Split('\n');
      // ifLine is counted from 0 in the prepared text; it goes in as the remapped line, together
      // with the column of the if.
      var ifLine = Array.FindIndex(preparedLines, l => l.Contains("if ("));
      var info = new TypeRepresentationInfoForDFA
      {
        PreparedCurrentFileClassInfo = Prepared, RemappedLine = ifLine, RemappedColumn = preparedLines[ifLine].IndexOf("if ("),
        StartMethodLineInOriginalFile = methodLine, LastNodeId = 1
      };
      var results = new List<string>();
      var signal = new Signal<DFAResult>();
      // Each result adds its gray spans and hints as strings, and the comparison sorts both sides,
      // so the order of the results does not matter.
      signal.Advise(myLifetime.Lifetime, r =>
      {
        results.AddRange(r.GraySpanInfos.Select(s => $"gray {s.StartLine}:{s.StartColumn}-{s.EndLine}:{s.EndColumn}"));
        results.AddRange(r.DFAHintInfos.Select(h => $"hint {h.Line}:{h.Column}={h.Value}"));
      });

      // The analysis is given thirty seconds.
      var options = new EvaluationOptions { DFATimeout = 30000 };
      mySession.GetComponent<IDFAManager>().DoDFA(new CorStackFrame(frame, 0, mySession), options, info, myLifetime.Lifetime, signal);

      // When big is true, the else branch is grayed, from the else line down to return 2; when big
      // is false, only the return 1 line is. Either way, big's value is hinted at the if.
      var grayEnd = grayLine == 5 ? $"{methodLine + 6}:17" : $"{methodLine + 4}:17";
      var grayStart = grayLine == 5 ? $"{methodLine + 5}:6" : $"{methodLine + 4}:8";
      Assert.Equal(new[] { $"hint {methodLine + 3}:10={big}", $"gray {grayStart}-{grayEnd}" }.OrderBy(s => s), results.OrderBy(s => s));
    }
  }
}
