// Stand-in for the property helpers of the older reactive API (JetBrains.DataFlow): views of a
// property's values with a lifetime per value, conditions, flows, and properties or signals that
// only the holder of a token may change.
using System;
using JetBrains.DataFlow.StandardPreconditions;
using JetBrains.Lifetimes;

namespace JetBrains.DataFlow.StandardPreconditions
{
  public class ReadonlyToken
  {
    public ReadonlyToken(string name) { Name = name; }
    public string Name { get; }
    public override string ToString() => Name;
  }
}

namespace JetBrains.DataFlow
{
  public static class DataFlowPropertyEx
  {
    public static T GetValue<T>(this IProperty<T> property) => property.Value;

    /// <summary>Calls the handler with the current value and each new one, each with a lifetime that ends at the next change.</summary>
    public static void ForEachValue<T>(this IProperty<T> property, Lifetime lifetime, Action<Lifetime, T> handler)
    {
      if (lifetime.IsNotAlive) return;
      var lifetimes = new SequentialLifetimes(lifetime);
      property.Change.Advise(lifetime, args => handler(lifetimes.Next(), args.New));
      handler(lifetimes.Next(), property.Value);
    }

    public static void ForEachValue_NotNull<T>(this IProperty<T> property, Lifetime lifetime, Action<Lifetime, T> handler) where T : class =>
      property.ForEachValue(lifetime, (valueLifetime, value) => { if (value != null) handler(valueLifetime, value); });

    public static void WhenNotNull<T>(this IProperty<T> property, Lifetime lifetime, Action<Lifetime, T> handler) where T : class =>
      property.ForEachValue_NotNull(lifetime, handler);

    public static void WhenTrue(this IProperty<bool> property, Lifetime lifetime, Action<Lifetime> handler) =>
      property.ForEachValue(lifetime, (valueLifetime, value) => { if (value) handler(valueLifetime); });

    /// <summary>Runs the action the first time the property is true, now if it already is.</summary>
    public static void WhenTrueOnce(this IProperty<bool> property, Lifetime lifetime, Action action)
    {
      var definition = Lifetime.Define(lifetime);
      property.ForEachValue(definition.Lifetime, (_, value) =>
      {
        if (!value || definition.Lifetime.IsNotAlive) return;
        definition.Terminate();
        action();
      });
    }

    /// <summary>Runs the action whenever the property takes a value that passes the condition, now if it has one.</summary>
    public static void When<T>(this IProperty<T> property, Lifetime lifetime, Func<T, bool> condition, Action<T> action) =>
      property.ForEachValue(lifetime, (_, value) => { if (condition(value)) action(value); });

    public static void When<T>(this IProperty<T> property, Lifetime lifetime, T value, Action<T> action) =>
      property.When(lifetime, v => Equals(v, value), action);

    public static IProperty<bool> CreateIsNotNull<T>(this IProperty<T> property, Lifetime lifetime) where T : class
    {
      var result = new Property<bool>(property.Id + ".IsNotNull", property.Value != null);
      property.Change.Advise(lifetime, args => result.SetValue(args.New != null));
      return result;
    }

    public static void FlowInto<TSource, TTarget>(this IProperty<TSource> source, Lifetime lifetime, IProperty<TTarget> target, Func<TSource, TTarget> map) =>
      source.ForEachValue(lifetime, (_, value) => target.SetValue(map(value)));

    public static IProperty<T> EnsureReadonly<T>(this IProperty<T> property, ReadonlyToken token) => new ReadonlyProperty<T>(property, token);

    public static void SetValue<T>(this IProperty<T> property, T value, ReadonlyToken rightTag)
    {
      if (!(property is ReadonlyProperty<T> readonlyProperty) || readonlyProperty.Token != rightTag)
        throw new InvalidOperationException($"Property {property.Id} is read-only for this caller");
      readonlyProperty.Inner.SetValue(value);
    }

    public static void Fire<T>(this ISignal<T> signal, T value, ReadonlyToken token)
    {
      if (!(signal is ReadonlySignal<T> readonlySignal) || readonlySignal.Token != token)
        throw new InvalidOperationException("The signal is read-only for this caller");
      readonlySignal.Inner.Fire(value);
    }

    private class ReadonlyProperty<T> : IProperty<T>
    {
      public ReadonlyProperty(IProperty<T> inner, ReadonlyToken token)
      {
        Inner = inner;
        Token = token;
      }

      public IProperty<T> Inner { get; }
      public ReadonlyToken Token { get; }
      public string Id => Inner.Id;
      public bool HasValue => Inner.HasValue;
      public ISignal<PropertyChangedEventArgs<T>> Change => Inner.Change;
      JetBrains.Collections.Viewable.ISource<T> JetBrains.Collections.Viewable.IReadonlyProperty<T>.Change => ((JetBrains.Collections.Viewable.IReadonlyProperty<T>) Inner).Change;

      public T Value
      {
        get => Inner.Value;
        set => SetValue(value);
      }

      public void SetValue(T value) => throw new InvalidOperationException($"Property {Id} is read-only");
      public void Advise(Lifetime lifetime, Action<T> handler) => Inner.Advise(lifetime, handler);
    }

    internal class ReadonlySignal<T> : ISignal<T>
    {
      public ReadonlySignal(ISignal<T> inner, ReadonlyToken token)
      {
        Inner = inner;
        Token = token;
      }

      public ISignal<T> Inner { get; }
      public ReadonlyToken Token { get; }
      public void Fire(T value) => throw new InvalidOperationException("The signal is read-only");
      public void Advise(Lifetime lifetime, Action<T> handler) => Inner.Advise(lifetime, handler);
    }
  }

  public static class SignalValidator
  {
    public static ISignal<T> EnsureReadonly<T>(ISignal<T> signal, Lifetime lifetime, ReadonlyToken token) =>
      new DataFlowPropertyEx.ReadonlySignal<T>(signal, token);
  }
}
