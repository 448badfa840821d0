// Stand-in for the calls of the protocol framework (JetBrains.Rd.Tasks): one end starts a call, the
// peer's handler answers it; the result, fault or cancellation travels back under the request id.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd.Base;
using JetBrains.Rd.Util;
using JetBrains.Serialization;

namespace JetBrains.Rd.Tasks
{
  public class RdFault : Exception
  {
    /// <summary>
    /// This stub's fault keeps only a message, while the framework's RdFault also carries the
    /// reason's type name and its full text.
    /// </summary>
    public RdFault(string message) : base(message) { }
  }

  public class RpcTimeouts
  {
    public static readonly RpcTimeouts Default = new RpcTimeouts(TimeSpan.FromMilliseconds(200), TimeSpan.FromSeconds(10));

    /// <summary>
    /// The warning time is dropped in this stub, unlike the framework's RpcTimeouts, which keeps it
    /// as WarnAwaitTime. Only ErrorAwaitTime is used, as the limit in Sync.
    /// </summary>
    public RpcTimeouts(TimeSpan warnAwaitTime, TimeSpan errorAwaitTime) { ErrorAwaitTime = errorAwaitTime; }

    public TimeSpan ErrorAwaitTime { get; }
  }

  public interface IRdTask<T>
  {
    Task<T> AsTask();
  }

  public class RdTask<T> : IRdTask<T>
  {
    private readonly TaskCompletionSource<T> mySource = new TaskCompletionSource<T>();

    public void Set(T value) => mySource.TrySetResult(value);
    public void Set(Exception exception) => mySource.TrySetException(exception);
    public void SetCancelled() => mySource.TrySetCanceled();
    public bool IsCompleted => mySource.Task.IsCompleted;
    public Task<T> AsTask() => mySource.Task;
  }

  /// <summary>The end that starts a call.</summary>
  public interface IRdCall<TReq, TRes>
  {
    IRdTask<TRes> Start(Lifetime lifetime, TReq request, IScheduler responseScheduler = null);
    TRes Sync(TReq request, RpcTimeouts timeouts = null);
  }

  /// <summary>The end that answers a call.</summary>
  public interface IRdEndpoint<TReq, TRes>
  {
    void Set(Func<Lifetime, TReq, Task<TRes>> handler, IScheduler cancellationScheduler = null, IScheduler handlerScheduler = null);
    void Set(Func<TReq, TRes> handler, IScheduler cancellationScheduler = null, IScheduler handlerScheduler = null);
  }

  public class RdCall<TReq, TRes> : RdReactiveBase, IRdCall<TReq, TRes>, IRdEndpoint<TReq, TRes>
  {
    private const byte Request = 0, Success = 1, Fault = 2, Cancelled = 3, Cancel = 4;
    private readonly CtxReadDelegate<TReq> myReadRequest;
    private readonly CtxWriteDelegate<TReq> myWriteRequest;
    private readonly CtxReadDelegate<TRes> myReadResponse;
    private readonly CtxWriteDelegate<TRes> myWriteResponse;
    private readonly Dictionary<long, RdTask<TRes>> myCalls = new Dictionary<long, RdTask<TRes>>();
    private readonly Dictionary<long, LifetimeDefinition> myAnswering = new Dictionary<long, LifetimeDefinition>();
    private readonly List<Action> myWaitingForHandler = new List<Action>();
    private Func<Lifetime, TReq, Task<TRes>> myHandler;
    private IScheduler myHandlerScheduler;
    private long myNextId;

    public RdCall(CtxReadDelegate<TReq> readRequest, CtxWriteDelegate<TReq> writeRequest, CtxReadDelegate<TRes> readResponse, CtxWriteDelegate<TRes> writeResponse)
    {
      myReadRequest = readRequest;
      myWriteRequest = writeRequest;
      myReadResponse = readResponse;
      myWriteResponse = writeResponse;
    }

    /// <summary>The handler may answer null; otherwise a null answer faults the call.</summary>
    public bool ValueCanBeNull { get; set; }

    public void Set(Func<TReq, TRes> handler, IScheduler cancellationScheduler = null, IScheduler handlerScheduler = null) =>
      Set((lifetime, request) => Task.FromResult(handler(request)), cancellationScheduler, handlerScheduler);

    public void Set(Func<Lifetime, TReq, Task<TRes>> handler, IScheduler cancellationScheduler = null, IScheduler handlerScheduler = null)
    {
      List<Action> waiting;
      lock (myWaitingForHandler)
      {
        myHandler = handler;
        myHandlerScheduler = handlerScheduler ?? SynchronousScheduler.Instance;
        waiting = new List<Action>(myWaitingForHandler);
        myWaitingForHandler.Clear();
      }
      foreach (var answer in waiting) myHandlerScheduler.Queue(answer);
    }

    public IRdTask<TRes> Start(Lifetime lifetime, TReq request, IScheduler responseScheduler = null)
    {
      var task = new RdTask<TRes>();
      if (!IsBound)
      {
        task.Set(new InvalidOperationException($"{Location?.ToString() ?? GetType().Name} is not bound"));
        return task;
      }
      var id = Interlocked.Increment(ref myNextId);
      lock (myCalls) myCalls[id] = task;
      if (!lifetime.IsEternal)
        lifetime.OnTermination(() =>
        {
          if (task.IsCompleted) return;
          SendOverWire((ctx, writer) => WriteHeader(writer, Cancel, id));
          Complete(id, t => t.SetCancelled());
        });
      SendOverWire((ctx, writer) =>
      {
        WriteHeader(writer, Request, id);
        myWriteRequest(ctx, writer, request);
      });
      return task;
    }

    /// <summary>Waits for the answer; a fault or cancellation is thrown, as is a timeout.</summary>
    public TRes Sync(TReq request, RpcTimeouts timeouts = null)
    {
      var wait = (timeouts ?? RpcTimeouts.Default).ErrorAwaitTime;
      using (var definition = new LifetimeDefinition())
      {
        var task = Start(definition.Lifetime, request).AsTask();
        if (Task.WaitAny(new Task[] { task }, wait.TotalMilliseconds >= int.MaxValue ? Timeout.Infinite : (int) wait.TotalMilliseconds) < 0)
          throw new TimeoutException($"{Location}: no answer within {wait}");
        return task.GetAwaiter().GetResult();
      }
    }

    private static void WriteHeader(UnsafeWriter writer, byte kind, long id)
    {
      writer.Write(kind);
      writer.Write(id);
    }

    private void Complete(long id, Action<RdTask<TRes>> complete)
    {
      RdTask<TRes> task;
      lock (myCalls)
        if (myCalls.TryGetValue(id, out task)) myCalls.Remove(id);
      if (task != null) complete(task);
    }

    protected override void OnWireReceived(UnsafeReader reader)
    {
      var kind = reader.ReadByte();
      var id = reader.ReadLong();
      switch (kind)
      {
        case Request:
          var request = myReadRequest(Ctx, reader);
          Proto?.OnReceived(Location, request);
          lock (myWaitingForHandler)
          {
            // A request that comes before the handler is set waits for it.
            if (myHandler == null) { myWaitingForHandler.Add(() => Answer(id, request)); break; }
          }
          myHandlerScheduler.Queue(() => Answer(id, request));
          break;
        case Success:
          var result = myReadResponse(Ctx, reader);
          Proto?.OnReceived(Location.Sub("result"), result);
          Complete(id, task => task.Set(result));
          break;
        case Fault:
          var message = reader.ReadString();
          Complete(id, task => task.Set(new RdFault(message)));
          break;
        case Cancelled:
          Complete(id, task => task.SetCancelled());
          break;
        case Cancel:
          LifetimeDefinition answering;
          lock (myAnswering) myAnswering.TryGetValue(id, out answering);
          answering?.Terminate();
          break;
      }
    }

    private void Answer(long id, TReq request)
    {
      var definition = new LifetimeDefinition(BindLifetime);
      lock (myAnswering) myAnswering[id] = definition;
      Task<TRes> task;
      try
      {
        task = myHandler(definition.Lifetime, request);
      }
      catch (Exception e)
      {
        task = Task.FromException<TRes>(e);
      }
      task.ContinueWith(t =>
      {
        lock (myAnswering) myAnswering.Remove(id);
        var cancelled = t.IsCanceled || definition.Lifetime.IsNotAlive;
        // A model answered stays bound after the answer, and the handler's lifetime lasts as long.
        if (cancelled || t.IsFaulted || !(t.Result is IRdBindable)) definition.Terminate();
        if (cancelled) SendOverWire((ctx, writer) => WriteHeader(writer, Cancelled, id));
        else if (t.IsFaulted || (t.Result == null && !ValueCanBeNull))
          SendOverWire((ctx, writer) =>
          {
            WriteHeader(writer, Fault, id);
            // Only the base exception's message crosses the wire here, so the caller's RdFault
            // gets no type name or stack text of the handler's exception.
            writer.Write(t.IsFaulted ? t.Exception.GetBaseException().Message : $"{Location}: the handler answered null");
          });
        else
          SendOverWire((ctx, writer) =>
          {
            WriteHeader(writer, Success, id);
            myWriteResponse(ctx, writer, t.Result);
          });
      }, TaskContinuationOptions.ExecuteSynchronously);
    }

  }
}
