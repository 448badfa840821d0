// Stand-in for the optional value of the lifetimes library (JetBrains.Core.Maybe) and the Maybe view
// of a property (a member of rd's properties, an extension here, visible wherever lifetimes are).
using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace JetBrains.Core
{
  public readonly struct Maybe<T>
  {
    public static readonly Maybe<T> None = default;

    public Maybe(T value)
    {
      Value = value;
      HasValue = true;
    }

    public bool HasValue { get; }
    public T Value { get; }
    public T ValueOrDefault => HasValue ? Value : default;
  }
}

namespace JetBrains.Lifetimes
{
  public static class MaybePropertyEx
  {
    extension<T>(IReadonlyProperty<T> property)
    {
      public Maybe<T> Maybe => property.HasValue ? new Maybe<T>(property.Value) : Maybe<T>.None;
    }
  }
}
