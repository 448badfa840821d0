// Stand-in for the reactive collections of the lifetimes library (JetBrains.Collections.Viewable,
// JetBrains.DataFlow): a set whose viewers get each item with a lifetime that ends when the item is
// removed or the viewer's lifetime ends, and the adds and removes made to a watched set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Lifetimes;

namespace JetBrains.Collections.Viewable
{
  public interface IViewableSet<T> : IEnumerable<T>
  {
    int Count { get; }
    void View(Lifetime lifetime, Action<Lifetime, T> handler);
  }

  public class ViewableSet<T> : IViewableSet<T>, IReadOnlyCollection<T>
  {
    private readonly List<T> myItems = new List<T>();
    private readonly Dictionary<T, List<LifetimeDefinition>> myItemLifetimes = new Dictionary<T, List<LifetimeDefinition>>();
    private readonly List<(Lifetime Lifetime, Action<Lifetime, T> Handler)> myViewers = new List<(Lifetime, Action<Lifetime, T>)>();

    public int Count
    {
      get { lock (myItems) return myItems.Count; }
    }

    public bool Add(T item)
    {
      (Lifetime, Action<Lifetime, T>)[] viewers;
      lock (myItems)
      {
        if (myItems.Contains(item)) return false;
        myItems.Add(item);
        myItemLifetimes[item] = new List<LifetimeDefinition>();
        viewers = myViewers.ToArray();
      }
      foreach (var (lifetime, handler) in viewers) Show(lifetime, handler, item);
      return true;
    }

    public bool Remove(T item)
    {
      List<LifetimeDefinition> lifetimes;
      lock (myItems)
      {
        if (!myItems.Remove(item)) return false;
        lifetimes = myItemLifetimes[item];
        myItemLifetimes.Remove(item);
      }
      for (var i = lifetimes.Count - 1; i >= 0; i--) lifetimes[i].Terminate();
      return true;
    }

    public void View(Lifetime lifetime, Action<Lifetime, T> handler)
    {
      if (lifetime.IsNotAlive) return;
      T[] items;
      lock (myItems)
      {
        myViewers.Add((lifetime, handler));
        items = myItems.ToArray();
      }
      lifetime.OnTermination(() => { lock (myItems) myViewers.Remove((lifetime, handler)); });
      foreach (var item in items) Show(lifetime, handler, item);
    }

    private void Show(Lifetime lifetime, Action<Lifetime, T> handler, T item)
    {
      var definition = Lifetime.Define(lifetime);
      lock (myItems)
      {
        if (!myItemLifetimes.TryGetValue(item, out var lifetimes)) return;
        lifetimes.Add(definition);
      }
      handler(definition.Lifetime, item);
    }

    public IEnumerator<T> GetEnumerator()
    {
      lock (myItems) return myItems.ToList().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}

namespace JetBrains.DataFlow
{
  using JetBrains.Collections.Viewable;

  /// <summary>The platform's hash set; here because its users import this namespace.</summary>
  public class JetHashSet<T> : HashSet<T>
  {
  }

  /// <summary>A set others watch but do not change.</summary>
  public interface IReadonlyCollectionEvents<T> : IViewableSet<T>
  {
  }

  public interface ICollectionEvents<T> : IViewableSet<T>, IReadonlyCollectionEvents<T>
  {
    bool Add(T item);
    bool Remove(T item);
  }

  public class CollectionEvents<T> : ViewableSet<T>, ICollectionEvents<T>
  {
    public CollectionEvents(string id) { Id = id; }
    public string Id { get; }
  }

  public static class CollectionEventsEx
  {
    public static void ForEachItem<T>(this IViewableSet<T> set, Lifetime lifetime, Action<Lifetime, T> handler) => set.View(lifetime, handler);

    public static void ForEachItemFreeThreaded<T>(this IViewableSet<T> set, Lifetime lifetime, Action<Lifetime, T> handler) => set.View(lifetime, handler);

    /// <summary>A property that is true while the set holds no item.</summary>
    public static IProperty<bool> CreateIsEmpty<T>(this IViewableSet<T> set, Lifetime lifetime)
    {
      var isEmpty = new Property<bool>("IsEmpty", set.Count == 0);
      set.View(lifetime, (itemLifetime, _) =>
      {
        isEmpty.SetValue(false);
        itemLifetime.OnTermination(() => isEmpty.SetValue(set.Count == 0));
      });
      return isEmpty;
    }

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
