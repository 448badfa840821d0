// Stand-in for more of the platform's settings (JetBrains.Application.Settings): the root keys that
// settings keys hang under, the schema's view of an entry, and change notification for one entry.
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

  public class SettingsSchema
  {
    public static readonly SettingsSchema Instance = new SettingsSchema();
    public SettingsScalarEntry GetEntry<TKey, TValue>(Expression<Func<TKey, TValue>> expression) => new SettingsScalarEntry(SettingsStoreEx.GetEntry(expression));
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

    /// <summary>Calls the handler after each change of the entry.</summary>
    public static void AdviseChange(this ISettingsStore store, Lifetime lifetime, SettingsScalarEntry entry, Action handler) =>
      store.BindToContextTransient(ContextRange.ApplicationWide).Changed.Advise(lifetime, changed =>
      {
        if (Equals(changed, entry.Member)) handler();
      });
  }
}
