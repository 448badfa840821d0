/*
 * Exposes a thread's currently active exception as a read-only value reference. The value is
 * fetched again on each GetValue call from the thread's physical adapter, which is cast to the
 * adapter typed for TValue. The declared type is looked up as System.Exception relative to the
 * thread's top stack frame and cached after the first successful lookup. DeclaredType,
 * OriginatingFrame and Parent all throw when the call stack has no top frame, and the primary role
 * is built by the injected role factory with this reference as its source.
 */
using System;
using JetBrains.Diagnostics;
using Mono.Debugging.Backend.Values;
using Mono.Debugging.Backend.Values.ValueReferences;
using Mono.Debugging.Backend.Values.ValueRoles;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Client.Values;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.TypeSystem;

namespace Mono.Debugging.Backend.Threads
{
  public class ActiveExceptionValueReference<TValue> : IValueReference<TValue>  where TValue : class 
  {
    private readonly ITypeUniverse myTypeUniverse;
    private readonly IValueRoleFactory<TValue> myRoleFactory;
    /// <summary>
    /// Stays null until DeclaredType is first read; the ??= assignment stores the lookup result for
    /// later reads.
    /// </summary>
    private IMetadataTypeLite myDeclaredType;

    public ActiveExceptionValueReference(IThread thread, 
                                         ITypeUniverse typeUniverse, 
                                         IValueRoleFactory<TValue> roleFactory)
    {
      Thread = thread;
      myTypeUniverse = typeUniverse;
      myRoleFactory = roleFactory;
    }
    
    public IThread Thread { get; }
    
    public IMetadataTypeLite DeclaredType => 
      myDeclaredType ??= myTypeUniverse.GetTypeByAssemblyQualifiedName(OriginatingFrame, "System.Exception");
    
    public string DefaultName => ValueReferenceNamingUtil.GetActiveExceptionName();

    public IValueRole GetPrimaryRole(IValueFetchOptions options) =>
      myRoleFactory.GetPrimaryRole(this, options);

    /// <summary>
    /// A missing exception becomes a value error naming the thread id rather than a null result.
    /// The cast throws if the thread's adapter does not implement
    /// IThreadPhysicalAdapter&lt;TValue&gt;.
    /// </summary>
    public TValue GetValue(IValueFetchOptions options) => 
      ((IThreadPhysicalAdapter<TValue>)Thread.PhysicalAdapter).GetActiveException() 
      ?? throw ValueErrors.ValueError($"There is no active exception on thread {Thread.Id}");

    public bool IsWriteable => false;
    /// <summary>
    /// Matches IsWriteable being false: any write attempt fails with a read-only reference error.
    /// </summary>
    public void SetValue(TValue value, IValueFetchOptions options) =>
      throw ValueErrors.ReadOnlyReference("The value is read-only");
    
    public ValueOriginKind OriginKind => ValueOriginKind.ExceptionObject;
    public ValueFlags DefaultFlags => ValueFlags.None;
    public IStackFrame OriginatingFrame => Thread.CallStack.TopFrame
      ?? throw new InvalidOperationException("There are no managed frames on the callstack");
    public IDebuggerHierarchyObject Parent => OriginatingFrame;
  }
}
