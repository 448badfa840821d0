// Stand-in for more of the data pipes of the profilers' common library (JetBrains.Common.Util.DataPipes):
// providers joined into one (a change of any gives the latest of all), a property seen as a
// provider, subscriptions, and the move onto the main thread.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Util;

namespace JetBrains.Common.Util.DataPipes
{
  public delegate void ValueUpdatedHandler<in T>(T value);

  public static class DataPipesJoinsEx
  {
    public static IDataProvider<Pair<T1, T2>> Combine<T1, T2>(this IDataProvider<T1> first, IDataProvider<T2> second) =>
      Join(() => new Pair<T1, T2>(first.Value, second.Value), On(first), On(second));

    public static IDataProvider<TResult> Combine<T1, T2, T3, TResult>(this IDataProvider<T1> first, IDataProvider<T2> second, IDataProvider<T3> third,
      Func<T1, T2, T3, TResult> combine) =>
      Join(() => combine(first.Value, second.Value, third.Value), On(first), On(second), On(third));

    public static IDataProvider<TResult> Combine<T1, T2, T3, T4, TResult>(this IDataProvider<T1> first, IDataProvider<T2> second, IDataProvider<T3> third,
      IDataProvider<T4> fourth, Func<T1, T2, T3, T4, TResult> combine) =>
      Join(() => combine(first.Value, second.Value, third.Value, fourth.Value), On(first), On(second), On(third), On(fourth));

    /// <summary>A provider computed from others: recomputed whenever one of them changes.</summary>
    private static IDataProvider<T> Join<T>(Func<T> compute, params Action<Action>[] sources)
    {
      var result = DataProviders.Create(compute());
      foreach (var source in sources) source(() => result.Value = compute());
      return result;
    }

    private static Action<Action> On<T>(IReadonlyProperty<T> source) => changed => source.Change.Advise(Lifetime.Eternal, _ => changed());

    public static IDataProvider<T> ToDataProvider<T>(this IReadonlyProperty<T> property, Lifetime lifetime)
    {
      var result = DataProviders.Create(property.HasValue ? property.Value : default);
      property.Advise(lifetime, value => result.Value = value);
      return result;
    }

    /// <summary>The stand-in's main thread is any thread under the guard: the values pass as they come.</summary>
    public static IDataProvider<T> SwitchToMainThread<T>(this IDataProvider<T> provider) => provider;

    public static void Subscribe<T>(this IDataProvider<T> provider, Lifetime lifetime, Action<T> handler) => provider.Advise(lifetime, handler);

    public static void Subscribe<T1, T2, T3>(this IDataProvider<Pair<Pair<T1, T2>, T3>> provider, Lifetime lifetime, Action<T1, T2, T3> handler) =>
      provider.Advise(lifetime, value => handler(value.First.First, value.First.Second, value.Second));

    /// <summary>Calls the handler once, for the first value that passes the predicate.</summary>
    public static void SubscribeOnce<T>(this IDataProvider<T> provider, Lifetime lifetime, Func<T, bool> predicate, ValueUpdatedHandler<T> handler) =>
      provider.SubscribeFirst(lifetime, predicate, value => handler(value));
  }
}
