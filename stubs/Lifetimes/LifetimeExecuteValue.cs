// Stand-in for the lifetimes library helper the runtime analysis IDE glue calls (JetBrains.Lifetimes):
// computing a value only while a lifetime is alive.
using System;

namespace JetBrains.Lifetimes
{
  public readonly struct LifetimeExecuteResult<T>
  {
    public LifetimeExecuteResult(bool succeed, T value) { Succeed = succeed; Value = value; }
    public bool Succeed { get; }
    public T Value { get; }
    public override string ToString() => Succeed ? $"Succeed: {Value}" : "Not executed";
  }

  public static class LifetimeTryValueEx
  {
    public static LifetimeExecuteResult<T> TryExecute<T>(this Lifetime lifetime, Func<T> action) =>
      lifetime.IsAlive ? new LifetimeExecuteResult<T>(true, action()) : new LifetimeExecuteResult<T>(false, default);
  }
}

namespace JetBrains.DataFlow
{
  using JetBrains.Collections.Viewable;
  using JetBrains.Lifetimes;

  public static class CollectionEventsAddRemoveEx
  {
    extension<T>(IReadonlyCollectionEvents<T> collection)
    {
      /// <summary>The adds and removes made after subscribing.</summary>
      public ISource<AddRemoveEventArgs<T>> AddRemove => new AddRemoveSource<T>(collection);
    }

    public static void Advise<T>(this ISource<AddRemoveEventArgs<T>> source, Lifetime lifetime, Action handler) => source.Advise(lifetime, _ => handler());

    private sealed class AddRemoveSource<T> : ISource<AddRemoveEventArgs<T>>
    {
      private readonly IReadonlyCollectionEvents<T> myCollection;
      public AddRemoveSource(IReadonlyCollectionEvents<T> collection) { myCollection = collection; }

      public void Advise(Lifetime lifetime, Action<AddRemoveEventArgs<T>> handler)
      {
        var present = true;
        myCollection.View(lifetime, (itemLifetime, item) =>
        {
          if (!present) handler(new AddRemoveEventArgs<T>(AddRemove.Add, item, false));
          itemLifetime.OnTermination(() => { if (lifetime.IsAlive) handler(new AddRemoveEventArgs<T>(AddRemove.Remove, item, false)); });
        });
        present = false;
      }
    }
  }
}
