/*
 * Wraps one engine thread for the debugger. Id, name and the active-exception reference come from
 * a physical adapter built by the shims factory. Active-thread and suspension queries go back to
 * the owning threads manager. The call stack is held in a timestamped value that the session
 * creates from a factory lambda, so it is tied to the session's debuggee timestamp. Equality and
 * hashing use the id and the session, so two wrappers of the same thread in one session compare
 * equal.
 */
using JetBrains.Annotations;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Threads;
using Mono.Debugging.Utils;

namespace Mono.Debugging.Backend.Threads
{
  public class DebuggerThread<TThread> : IThread<TThread>
  {
    private readonly IThreadsManager<TThread> myThreadsManager;
    private readonly TimestampedValue<ICallStack> myCallStack;
    private readonly IDebuggerSessionInternal session;
    public long Id => PhysicalAdapter.GetId();
    public string Name => PhysicalAdapter.GetName();
    public ICallStack CallStack => myCallStack.Value;
    public IThreadPhysicalAdapter PhysicalAdapter { get; }
    public bool IsActive => myThreadsManager.ActiveThread?.Id == Id;
    public bool IsSuspended() => myThreadsManager.IsThreadSuspended(this);
    
    
    public TThread Thread { get; }
    public void SetActive() => myThreadsManager.SetActiveThread(this);
    public Mono.Debugging.Backend.Values.ValueReferences.IValueReference ActiveException => PhysicalAdapter.GetActiveExceptionReference();

    public DebuggerThread(TThread physicalThread, IThreadsManager<TThread> threadsManager, IThreadShimsFactory<TThread> threadShimsFactory, 
                          [NotNull] IDebuggerSessionInternal session)
    {
      myThreadsManager = threadsManager;
      // The adapter is created with this before Thread and the call stack are assigned, so the
      // factory must not read those members during creation.
      PhysicalAdapter = threadShimsFactory.CreatePhysicalAdapter(this);
      this.session = session;
      Thread = physicalThread;
      myCallStack = session.CreateTimestampedValue(() => threadShimsFactory.CreateCallStack(this));
    }

    public override string ToString() => $"{Id}@{Name}";

    /// <summary>
    /// Id is read through the adapter on every comparison, so equality reflects what the adapter
    /// reports at that moment.
    /// </summary>
    protected bool Equals(DebuggerThread<TThread> other) => Id == other.Id && Equals(session, other.session);

    public override bool Equals(object obj)
    {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != GetType()) return false;
      return Equals((DebuggerThread<TThread>)obj);
    }

    public override int GetHashCode()
    {
      unchecked
      {
        // The id hash is multiplied by 397 and XORed with the session hash; a null session
        // contributes zero.
        return (Id.GetHashCode() * 397) ^ (session != null ? session.GetHashCode() : 0);
      }
    }
  }
}
