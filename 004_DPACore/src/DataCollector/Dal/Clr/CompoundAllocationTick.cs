/*
 * Pairs an allocation tick with its call stack. AllocatePooledCopy clones the tick and takes a
 * pooled copy of the stack. Dispose passes the stack to CallStack.Return.
 */
using System;

namespace DPA.Core.DataCollector.Dal.Clr;

public readonly struct CompoundAllocationTick : IDisposable, IEquatable<CompoundAllocationTick>
{
    public CompoundAllocationTick(AllocationTick allocationTick, CallStack callStack)
    {
        AllocationTick = allocationTick;
        CallStack = callStack;
    }

    public AllocationTick AllocationTick { get; }
    public CallStack CallStack { get; }

    public CompoundAllocationTick AllocatePooledCopy()
    {
        return new CompoundAllocationTick(AllocationTick.Clone(), CallStack.AllocatePooledCopy());
    }

    public void Dispose() => CallStack.Return();

    /// <summary>
    /// Returns false for every pair of values.
    /// </summary>
    public bool Equals(CompoundAllocationTick other) => false;
}
