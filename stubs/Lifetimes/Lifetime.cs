// Stand-in for the lifetimes library (JetBrains.Lifetimes): nested lifetimes with termination
// callbacks, run in reverse order when a definition is terminated.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace JetBrains.Lifetimes
{
  /// <summary>
  /// The library's status has a Canceling state between Alive and Terminating, which this stub
  /// leaves out, so a definition here goes straight from Alive to Terminating.
  /// </summary>
  public enum LifetimeStatus { Alive, Terminating, Terminated }

  public class LifetimeDefinition : IDisposable
  {
    private readonly List<Action> myActions = new List<Action>();
    private readonly CancellationTokenSource myCts = new CancellationTokenSource();
    internal readonly bool IsEternal;
    public string Id { get; set; }
    public LifetimeStatus Status { get; private set; }

    internal LifetimeDefinition(bool eternal) { IsEternal = eternal; }
    public LifetimeDefinition() : this(Lifetime.Eternal) { }
    public LifetimeDefinition(Lifetime parent, string id = null)
    {
      Id = id;
      parent.Def.Attach(this);
    }

    public Lifetime Lifetime => new Lifetime(this);
    internal CancellationToken Token => myCts.Token;

    internal void Attach(LifetimeDefinition child)
    {
      if (!Add(child.Terminate)) child.Terminate();
    }

    internal bool Add(Action action)
    {
      if (IsEternal) return true;
      lock (myActions)
      {
        if (Status != LifetimeStatus.Alive) return false;
        myActions.Add(action);
        return true;
      }
    }

    public void Terminate()
    {
      if (IsEternal) return;
      Action[] actions;
      lock (myActions)
      {
        if (Status != LifetimeStatus.Alive) return;
        Status = LifetimeStatus.Terminating;
        actions = myActions.ToArray();
        myActions.Clear();
      }
      myCts.Cancel();
      for (var i = actions.Length - 1; i >= 0; i--)
      {
        try { actions[i](); }
        catch (Exception e) { Console.Error.WriteLine($"Lifetime '{Id}' termination: {e}"); }
      }
      Status = LifetimeStatus.Terminated;
    }

    public void Dispose() => Terminate();
  }

  public readonly struct Lifetime : IEquatable<Lifetime>
  {
    private static readonly LifetimeDefinition ourEternal = new LifetimeDefinition(true) { Id = "Eternal" };
    private readonly LifetimeDefinition myDef;

    internal Lifetime(LifetimeDefinition def) { myDef = def; }
    internal LifetimeDefinition Def => myDef ?? ourEternal;

    public static Lifetime Eternal => ourEternal.Lifetime;
    public string Id => Def.Id;
    public LifetimeStatus Status => Def.Status;
    public bool IsAlive => Def.Status == LifetimeStatus.Alive;
    public bool IsNotAlive => !IsAlive;
    public bool IsEternal => Def.IsEternal;

    public static LifetimeDefinition Define(string id = null) => new LifetimeDefinition(Eternal, id);
    public static LifetimeDefinition Define(Lifetime parent, string id = null) => new LifetimeDefinition(parent, id);

    public static void Using(Action<Lifetime> action)
    {
      using (var def = Define()) action(def.Lifetime);
    }

    public static T Using<T>(Func<Lifetime, T> action)
    {
      using (var def = Define()) return action(def.Lifetime);
    }

    public LifetimeDefinition CreateNested() => new LifetimeDefinition(this);

    public Lifetime OnTermination(Action action)
    {
      if (!Def.Add(action)) action();
      return this;
    }

    public Lifetime OnTermination(IDisposable disposable) => OnTermination(disposable.Dispose);

    public bool TryOnTermination(Action action) => Def.Add(action);

    public bool TryOnTermination(IDisposable disposable) => Def.Add(disposable.Dispose);

    public T Bracket<T>(Func<T> opening, Action closing)
    {
      var result = opening();
      OnTermination(closing);
      return result;
    }

    public void Bracket(Action opening, Action closing)
    {
      opening();
      OnTermination(closing);
    }

    public T KeepAlive<T>(T value)
    {
      if (value is IDisposable disposable) OnTermination(disposable);
      return value;
    }

    public void ThrowIfNotAlive()
    {
      if (!IsAlive) throw new OperationCanceledException($"Lifetime '{Id}' is not alive");
    }

    public CancellationToken ToCancellationToken() => Def.IsEternal ? CancellationToken.None : Def.Token;

    public Lifetime Intersect(Lifetime other)
    {
      var def = new LifetimeDefinition(this, Id);
      other.Def.Attach(def);
      return def.Lifetime;
    }

    public static Lifetime Intersect(Lifetime a, Lifetime b) => a.Intersect(b);

    public Lifetime CreateTerminatedAfter(TimeSpan timeSpan)
    {
      var def = CreateNested();
      var timer = new Timer(_ => def.Terminate(), null, timeSpan, Timeout.InfiniteTimeSpan);
      def.Lifetime.OnTermination(timer.Dispose);
      return def.Lifetime;
    }

    public TaskCompletionSource<T> CreateTaskCompletionSource<T>()
    {
      var tcs = new TaskCompletionSource<T>();
      OnTermination(() => tcs.TrySetCanceled());
      return tcs;
    }

    public LifetimeExecuteCookie UsingExecuteIfAlive() => new LifetimeExecuteCookie(IsAlive);

    public bool Equals(Lifetime other) => Def == other.Def;
    public override bool Equals(object obj) => obj is Lifetime other && Equals(other);
    public override int GetHashCode() => Def.GetHashCode();
    public static bool operator ==(Lifetime a, Lifetime b) => a.Equals(b);
    public static bool operator !=(Lifetime a, Lifetime b) => !a.Equals(b);
    public static implicit operator CancellationToken(Lifetime lifetime) => lifetime.ToCancellationToken();
    public override string ToString() => $"Lifetime '{Id}' ({Status})";
  }

  /// <summary>
  /// In this stub the cookie only records whether the lifetime was alive when it was made: Dispose
  /// does nothing, and termination does not wait for code running under the cookie. In the library,
  /// termination waits for such code to finish.
  /// </summary>
  public readonly struct LifetimeExecuteCookie : IDisposable
  {
    public LifetimeExecuteCookie(bool succeed) { Succeed = succeed; }
    public bool Succeed { get; }
    public void Dispose() { }
  }

  /// <summary>Runs the action when first disposed.</summary>
  public sealed class DisposeAction : IDisposable
  {
    private Action myAction;
    public DisposeAction(Action action) { myAction = action; }
    public void Dispose() => Interlocked.Exchange(ref myAction, null)?.Invoke();
  }

  public class SequentialLifetimes
  {
    private readonly Lifetime myParent;
    private LifetimeDefinition myCurrent;

    public SequentialLifetimes(Lifetime parent) { myParent = parent; }

    public Lifetime Next()
    {
      TerminateCurrent();
      myCurrent = new LifetimeDefinition(myParent);
      return myCurrent.Lifetime;
    }

    public void Next(Action<Lifetime> action) => action(Next());

    public void TerminateCurrent()
    {
      var current = myCurrent;
      myCurrent = null;
      current?.Terminate();
    }
  }

  public static class LifetimeEx
  {
    public static T WithLifetime<T>(this T value, Lifetime lifetime) where T : IDisposable
    {
      lifetime.OnTermination(value);
      return value;
    }
  }
}
