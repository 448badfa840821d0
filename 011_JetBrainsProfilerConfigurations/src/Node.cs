using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace JetBrains.Profiler.Configurations
{
  /// <summary>
  /// Node properties that can follow a value of the profiling options instead of being fixed.
  /// </summary>
  public enum Property
  {
    IsEnabled
  }

  /// <summary>
  /// One node of the profiler configuration tree. BindTo names, per options type, the member the
  /// node's value is stored in; PropertyBindings names the members that node properties follow.
  /// </summary>
  public abstract class Node
  {
    public virtual IEnumerable<Node> Children => Enumerable.Empty<Node>();

    public virtual Dictionary<Type, string> BindTo => new Dictionary<Type, string>();

    public virtual Dictionary<Property, (Type, string)> PropertyBindings => new Dictionary<Property, (Type, string)>();

    /// <summary>
    /// A node with no binding for the property is enabled; a bound one reads the member on the
    /// options object of the bound type.
    /// </summary>
    public bool IsEnabled(object options)
    {
      if (!PropertyBindings.TryGetValue(Property.IsEnabled, out var binding) || !binding.Item1.IsInstanceOfType(options))
        return true;
      return (bool) Member(binding.Item1, binding.Item2).GetValue(options);
    }

    protected static PropertyInfo Member(Type type, string name) =>
      type.GetProperty(name) ?? throw new ArgumentException($"{type.Name} has no member {name}");
  }

  /// <summary>
  /// A node whose children are chosen by a key.
  /// </summary>
  public abstract class DictNode<T> : Node
  {
    public abstract Dictionary<T, Node> ChildrenDict { get; }

    public override IEnumerable<Node> Children => ChildrenDict.Values;
  }

  /// <summary>
  /// An on/off option stored in the member that BindTo names for the options object's type.
  /// </summary>
  public abstract class BooleanValueNode : Node
  {
    public bool GetValue(object options) => (bool) BoundMember(options).GetValue(options);

    public void SetValue(object options, bool value) => BoundMember(options).SetValue(options, value);

    private PropertyInfo BoundMember(object options) =>
      BindTo.TryGetValue(options.GetType(), out var name)
        ? Member(options.GetType(), name)
        : throw new ArgumentException($"{GetType().Name} is not bound to {options.GetType().Name}");
  }
}
