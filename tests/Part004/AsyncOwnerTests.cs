/*
 * Checks that AsyncMethodOwnerResolver links an async state machine's MoveNext frame to the method
 * that owns it. It holds suspicions until the upstream inspector reports Ready, then fires them
 * again on its own signal with OwnerMethod filled in. A small IInspector implementation lets each
 * test fire a suspicion first and switch the state afterwards. The first test links a state
 * machine nested in App.Worker to Run. The second uses two overloads of one name from this
 * assembly, so only their compiled AsyncStateMachine attributes can tell them apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Module = DPA.Core.Model.Module;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using DPA.Core.Session;
using DPA.Core.Session.Impl;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using Xunit;

namespace Tests.Part004
{
  public class AsyncOwnerTests
  {
    /// <summary>
    /// Upstream inspector for the resolver: suspicions are fired through OnSuspicion, and State
    /// starts at Processing so the test decides when processing ends.
    /// </summary>
    private sealed class Inspector : IInspector
    {
      public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();
      public ViewableProperty<ProcessingState> State { get; } = new(DPA.Core.Processing.ProcessingState.Processing);
      public IReadonlyProperty<ProcessingState> ProcessingState => State;
    }

    [Fact]
    public void StateMachineMoveNextGetsItsAsyncMethodAsOwnerBeforeTheSuspicionGoesOn()
    {
      using var definition = Lifetime.Define();
      var module = new MetadataModule(1, new Module(ModuleId.Empty, "/work/app/App.dll", default));
      // Registers a method under its id with token 0x06000000 plus the id and a 0x100-byte code
      // range starting at id times 0x100; id 2, for example, gets token 0x06000002 and the range
      // 0x200..0x300.
      MetadataMethod Method(ulong id, string type, string name) =>
        module.Methods[id] = new MetadataMethod(id, module, new MetadataToken(0x06000000u + (uint) id), new Method(MethodId.Empty, module.Module, new MethodNameParts(type, name, "()")), id * 0x100, 0x100);
      var moveNext = Method(1, "App.Worker+<Run>d__3", "MoveNext");
      var run = Method(2, "App.Worker", "Run");
      // A second state machine whose Stop method is never registered; the single resolved frame
      // must still point at Run.
      Method(3, "App.Worker+<Stop>d__4", "MoveNext");
      var inspector = new Inspector();
      var resolver = new AsyncMethodOwnerResolver(definition.Lifetime, inspector, new ProcessingStatisticsCollector(definition.Lifetime, null));
      var resolved = new List<Suspicion>();
      resolver.OnSuspicion.Advise(definition.Lifetime, resolved.Add);

      // A one-frame stack whose only method is the Run state machine's MoveNext.
      inspector.OnSuspicion.Fire(new Suspicion<AllocationIssuePayload, AllocationOccurrencePayload>(IssueType.AllocationTopSoh,
        new RuntimeStackTrace { StackFrames = new[] { new RuntimeStackFrame(moveNext, 0) } }, new AllocationIssuePayload("T"), new AllocationOccurrencePayload(100, 1)));
      // Nothing comes out while the inspector is still Processing.
      Assert.Empty(resolved);
      // Switching the inspector to Ready releases the held suspicion, now with its owner set.
      inspector.State.Value = ProcessingState.Ready;

      Assert.Same(run.Method, Assert.Single(resolved).RuntimeStackTrace.StackFrames[0].Method.Method.OwnerMethod);
      // The resolver's own state follows the inspector's.
      Assert.Equal(ProcessingState.Ready, resolver.ProcessingState.Value);
    }

    /// <summary>
    /// Two overloads with one name; each gets its own compiler-generated state machine type, which
    /// AsyncStateMachineAttribute names.
    /// </summary>
    private static async Task RunAsync() => await Task.Yield();
    private static async Task RunAsync(int delay) => await Task.Delay(delay);

    [Fact]
    public void OverloadedAsyncMethodsAreToldApartByTheStateMachineAttributesOfTheirCompiledModule()
    {
      using var definition = Lifetime.Define();
      // The module path is this test assembly, so the resolver can read the real attributes of the
      // compiled overloads.
      var module = new MetadataModule(1, new Module(ModuleId.Empty, typeof(AsyncOwnerTests).Assembly.Location, default));
      var owners = new List<Method>();
      var frames = new List<RuntimeStackFrame>();
      ulong id = 0;
      // Ids count up from 1, so each owner gets an odd id and its MoveNext the even id after it.
      MetadataMethod Method(int token, string type, string name) => module.Methods[++id] =
        new MetadataMethod(id, module, new MetadataToken((uint) token), new Method(MethodId.Empty, module.Module, new MethodNameParts(type, name, "()")), id * 0x100, 0x100);
      foreach (var overload in typeof(AsyncOwnerTests).GetMethods(BindingFlags.NonPublic | BindingFlags.Static).Where(method => method.Name == nameof(RunAsync)))
      {
        // Each owner is registered with its real metadata token but with the same type and method
        // name as the other overload.
        owners.Add(Method(overload.MetadataToken, typeof(AsyncOwnerTests).FullName, overload.Name).Method);
        // The MoveNext gets token 0, so only its type name, taken from the overload's attribute,
        // can link it to an owner.
        frames.Add(new RuntimeStackFrame(Method(0, overload.GetCustomAttribute<AsyncStateMachineAttribute>().StateMachineType.FullName, "MoveNext"), 0));
      }
      var inspector = new Inspector();
      var resolver = new AsyncMethodOwnerResolver(definition.Lifetime, inspector, new ProcessingStatisticsCollector(definition.Lifetime, null));
      var resolved = new List<Suspicion>();
      resolver.OnSuspicion.Advise(definition.Lifetime, resolved.Add);

      inspector.OnSuspicion.Fire(new Suspicion<AllocationIssuePayload, AllocationOccurrencePayload>(IssueType.AllocationTopSoh,
        new RuntimeStackTrace { StackFrames = frames.ToArray() }, new AllocationIssuePayload("T"), new AllocationOccurrencePayload(100, 1)));
      inspector.State.Value = ProcessingState.Ready;

      // Guards against reflection finding fewer overloads, which would make the comparison below
      // prove less.
      Assert.Equal(2, owners.Count);
      // Owners come back in frame order, one for each MoveNext frame.
      Assert.Equal(owners, Assert.Single(resolved).RuntimeStackTrace.StackFrames.Select(frame => frame.Method.Method.OwnerMethod));
    }
  }
}
