// Stand-in for the data pipes of the profilers' common library (JetBrains.Common.Util.DataPipes):
// values that subscribers watch (a provider), that an owner sets (a controller), and sinks that keep
// the last value a provider gave. Controllers of one group change their values one at a time.
using System;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace JetBrains.Common.Util.DataPipes
{
  public interface IDataProvider<out T> : IReadonlyProperty<T>
  {
  }

  public interface IAsyncDataProvider<out T> : IDataProvider<T>
  {
  }

  public interface IDataController<T> : IDataProvider<T>, IViewableProperty<T>
  {
  }

  public interface IAsyncDataController<T> : IAsyncDataProvider<T>, IDataController<T>
  {
  }

  public interface IDataSink<out T>
  {
    T Value { get; }
  }

  public interface IAsyncDataControllerGroup
  {
  }

  public static class DataProviders
  {
    public static IDataController<T> Create<T>(T value) => new DataController<T>(value, new Group());

    public static IAsyncDataController<T> CreateAsync<T>(T value) => new DataController<T>(value, new Group());

    public static IAsyncDataController<T> CreateAsync<T>(T value, IAsyncDataControllerGroup group) => new DataController<T>(value, (Group) group);

    public static IAsyncDataControllerGroup CreateAsyncGroup() => new Group();

    public static IDataSink<T> ToSink<T>(this IDataProvider<T> provider, Lifetime lifetime)
    {
      var sink = new Sink<T>();
      provider.Advise(lifetime, value => sink.Value = value);
      return sink;
    }

    /// <summary>Calls the action once, for the first value that passes the predicate.</summary>
    public static void SubscribeFirst<T>(this IReadonlyProperty<T> provider, Lifetime lifetime, Func<T, bool> predicate, Action<T> action) =>
      provider.AdviseUntil(lifetime, value =>
      {
        if (!predicate(value)) return false;
        action(value);
        return true;
      });

    private class Group : IAsyncDataControllerGroup
    {
    }

    private class Sink<T> : IDataSink<T>
    {
      public T Value { get; set; }
    }

    private class DataController<T> : IAsyncDataController<T>
    {
      private readonly Group myGroup;
      private readonly Signal<T> myChange = new Signal<T>();
      private T myValue;

      public DataController(T value, Group group)
      {
        myValue = value;
        myGroup = group;
      }

      public bool HasValue => true;
      public ISource<T> Change => myChange;

      public T Value
      {
        get { lock (myGroup) return myValue; }
        set
        {
          lock (myGroup)
          {
            if (EqualityComparer<T>.Default.Equals(myValue, value)) return;
            myValue = value;
            myChange.Fire(value);
          }
        }
      }

      public void Advise(Lifetime lifetime, Action<T> handler)
      {
        if (lifetime.IsNotAlive) return;
        lock (myGroup)
        {
          myChange.Advise(lifetime, handler);
          handler(myValue);
        }
      }

      public override string ToString() => $"{myValue}";
    }
  }
}
