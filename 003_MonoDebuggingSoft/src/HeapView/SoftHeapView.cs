/*
 * Reports heap inspection as unsupported for the soft debugger. IsSupported is false, and both
 * query methods throw NotSupportedException whatever their arguments, so a caller that skips the
 * IsSupported check gets an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client.HeapView;
using Mono.Debugging.Client.Values;

namespace Mono.Debugging.Soft.HeapView;

[DebuggerSessionComponent(typeof(SoftDebuggerType))]
public class SoftHeapView : IHeapView
{
  public bool IsSupported => false;

  public IEnumerable<ManagedHeapTypeInfo> GetHeapTypeInformation(CancellationToken token)
  {
    throw new NotSupportedException("Soft debugger doesn't support heap inspection");
  }

  public IEnumerable<IValue> GetInstances(string clrTypeName, int startIndex, int count, CancellationToken token)
  {
    throw new NotSupportedException("Soft debugger doesn't support heap inspection");
  }
}
