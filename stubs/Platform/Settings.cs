// Stand-in for the platform's settings store (JetBrains.Application.Settings): keys are classes
// marked [SettingsKey], entries are their fields marked [SettingsEntry] with a default value.
// Values live in memory for the run; every write fires the entry's change notification.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class SettingsKeyAttribute : Attribute
  {
    public SettingsKeyAttribute(Type parent, string description) { Parent = parent; Description = description; }
    /// <summary>
    /// The resource type is ignored and the resource name itself is kept as the description, where
    /// the platform looks the text up in that resource type.
    /// </summary>
    public SettingsKeyAttribute(Type parent, Type resourceType, string descriptionResourceName) { Parent = parent; Description = descriptionResourceName; }
    public Type Parent { get; }
    public string Description { get; }
    public string KeyNameOverride { get; set; }
  }

  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public sealed class SettingsEntryAttribute : Attribute
  {
    public SettingsEntryAttribute(object defaultValue, string description) { DefaultValue = defaultValue; Description = description; }
    public SettingsEntryAttribute(object defaultValue, Type resourceType, string descriptionResourceName) { DefaultValue = defaultValue; Description = descriptionResourceName; }
    public object DefaultValue { get; }
    public string Description { get; }
    public string EntryNameOverride { get; set; }
  }

  public enum BindToContextFlags { Normal }

  public class ContextRange
  {
    public static readonly ContextRange ApplicationWide = new ContextRange();
    /// <summary>
    /// Every context here maps to the application-wide range, so a setting cannot hold a different
    /// value per solution as it can on the platform.
    /// </summary>
    public static ContextRange Smart(object context) => ApplicationWide;
    public static ContextRange Custom(object from, object to) => ApplicationWide;
  }

  public interface ISettingsStore
  {
    IContextBoundSettingsStoreLive BindToContextLive(Lifetime lifetime, ContextRange range);
    IContextBoundSettingsStore BindToContextTransient(ContextRange range, BindToContextFlags flags = BindToContextFlags.Normal);
  }

  public interface IContextBoundSettingsStore
  {
    object GetValue(MemberInfo entry);
    void SetValue(MemberInfo entry, object value);
    JetBrains.Collections.Viewable.ISignal<MemberInfo> Changed { get; }
  }

  public interface IContextBoundSettingsStoreLive : IContextBoundSettingsStore
  {
  }

  /// <summary>One store for the whole run; the context range does not split it.</summary>
  [ShellComponent]
  public class SettingsStore : ISettingsStore, IContextBoundSettingsStoreLive
  {
    private readonly Dictionary<MemberInfo, object> myValues = new Dictionary<MemberInfo, object>();

    public JetBrains.Collections.Viewable.ISignal<MemberInfo> Changed { get; } = new JetBrains.Collections.Viewable.Signal<MemberInfo>();

    /// <summary>
    /// The lifetime is ignored and the store returns itself, rather than a bound store that ends
    /// with the lifetime.
    /// </summary>
    public IContextBoundSettingsStoreLive BindToContextLive(Lifetime lifetime, ContextRange range) => this;

    public IContextBoundSettingsStore BindToContextTransient(ContextRange range, BindToContextFlags flags = BindToContextFlags.Normal) => this;

    public object GetValue(MemberInfo entry)
    {
      lock (myValues)
        if (myValues.TryGetValue(entry, out var value)) return value;
      var attribute = entry.GetCustomAttribute<SettingsEntryAttribute>()
                      ?? throw new ArgumentException($"{entry.DeclaringType}.{entry.Name} is not a settings entry");
      return ConvertTo(attribute.DefaultValue, EntryType(entry));
    }

    public void SetValue(MemberInfo entry, object value)
    {
      lock (myValues) myValues[entry] = ConvertTo(value, EntryType(entry));
      Changed.Fire(entry);
    }

    public static Type EntryType(MemberInfo entry) => entry is FieldInfo field ? field.FieldType : ((PropertyInfo) entry).PropertyType;

    public static object ConvertTo(object value, Type type)
    {
      if (value == null || type.IsInstanceOfType(value)) return value;
      if (value is string text && type.IsEnum) return Enum.Parse(type, text);
      if (type.IsEnum) return Enum.ToObject(type, value);
      if (type == typeof(TimeSpan)) return TimeSpan.Parse(value.ToString());
      return Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, System.Globalization.CultureInfo.InvariantCulture);
    }
  }

  public static class SettingsStoreEx
  {
    public static MemberInfo GetEntry<TKey, TValue>(Expression<Func<TKey, TValue>> expression)
    {
      var body = expression.Body is UnaryExpression unary ? unary.Operand : expression.Body;
      return ((MemberExpression) body).Member;
    }

    public static TValue GetValue<TKey, TValue>(this IContextBoundSettingsStore store, Expression<Func<TKey, TValue>> expression) =>
      (TValue) store.GetValue(GetEntry(expression));

    public static void SetValue<TKey, TValue>(this IContextBoundSettingsStore store, Expression<Func<TKey, TValue>> expression, TValue value) =>
      store.SetValue(GetEntry(expression), value);

    /// <summary>A property that follows the stored value and writes its own changes back.</summary>
    public static IProperty<TValue> GetValueProperty<TKey, TValue>(this IContextBoundSettingsStore store, Lifetime lifetime, Expression<Func<TKey, TValue>> expression)
    {
      var entry = GetEntry(expression);
      var property = new Property<TValue>(lifetime, $"{entry.DeclaringType?.Name}.{entry.Name}", (TValue) store.GetValue(entry));
      store.Changed.Advise(lifetime, changed =>
      {
        if (Equals(changed, entry)) property.SetValue((TValue) store.GetValue(entry));
      });
      property.Change.Advise(lifetime, args =>
      {
        if (!Equals(store.GetValue(entry), args.New)) store.SetValue(entry, args.New);
      });
      return property;
    }
  }
}
