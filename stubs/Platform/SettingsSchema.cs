// Stand-in for more of the platform's settings (JetBrains.Application.Settings): the root keys
// that settings keys hang under, the schema's view of an entry, indexed entries, and change notification
// for one entry.
using System;
using System.Linq.Expressions;
using System.Reflection;
using JetBrains.Lifetimes;

namespace JetBrains.Application.Settings.WellKnownRootKeys
{
  public class EnvironmentSettings
  {
  }
}

namespace JetBrains.Application.Settings
{
  public class SettingsScalarEntry
  {
    public SettingsScalarEntry(MemberInfo member) { Member = member; }
    public MemberInfo Member { get; }
  }

  /// <summary>An entry holding a dictionary of values.</summary>
  public class SettingsIndexedEntry : SettingsScalarEntry
  {
    public SettingsIndexedEntry(MemberInfo member) : base(member) { }
  }

  public class SettingsSchema
  {
    public static readonly SettingsSchema Instance = new SettingsSchema();
    public SettingsScalarEntry GetEntry<TKey, TValue>(Expression<Func<TKey, TValue>> expression) => new SettingsScalarEntry(SettingsStoreEx.GetEntry(expression));
    public SettingsIndexedEntry GetIndexedEntry<TKey, TValue>(Expression<Func<TKey, TValue>> expression) => new SettingsIndexedEntry(SettingsStoreEx.GetEntry(expression));
  }

  public static class SettingsSchemaEx
  {
    extension(ISettingsStore store)
    {
      public SettingsSchema Schema => SettingsSchema.Instance;
    }

    extension(IContextBoundSettingsStore store)
    {
      public SettingsSchema Schema => SettingsSchema.Instance;
    }

    public static System.Collections.Generic.IDictionary<object, object> EnumIndexedValues(this IContextBoundSettingsStore store, SettingsIndexedEntry entry)
    {
      var result = new System.Collections.Generic.Dictionary<object, object>();
      if (store.GetValue(entry.Member) is System.Collections.IDictionary values)
        foreach (System.Collections.DictionaryEntry pair in values) result[pair.Key] = pair.Value;
      return result;
    }

    public static IContextBoundSettingsStoreLive BindToContextLive(this ISettingsStore store, Lifetime lifetime, ContextRange range, BindToContextFlags flags) =>
      store.BindToContextLive(lifetime, range);

    /// <summary>The value property of an indexed entry's key; a null key stands for the scalar entry.</summary>
    public static JetBrains.DataFlow.IProperty<TValue> GetValueProperty<TKey, TValue>(this IContextBoundSettingsStore store, Lifetime lifetime, Expression<Func<TKey, TValue>> expression, object keyValue) =>
      store.GetValueProperty(lifetime, expression);

    /// <summary>Calls the handler after each change of the entry.</summary>
    public static void AdviseChange(this ISettingsStore store, Lifetime lifetime, SettingsScalarEntry entry, Action handler) =>
      store.BindToContextTransient(ContextRange.ApplicationWide).Changed.Advise(lifetime, changed =>
      {
        if (Equals(changed, entry.Member)) handler();
      });
  }
}

namespace JetBrains.Application.Settings.Wiring { internal static class NamespaceMarker { } }
