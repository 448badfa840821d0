/*
 * Reads and writes settings entries in the application-wide layer of the settings store. The
 * constructor binds the store once, and both methods forward the entry expression to that single
 * binding.
 */
using System;
using System.Linq.Expressions;
using JetBrains.Application;
using JetBrains.Application.Settings;

namespace JetBrains.dotCover.Interactive.Core.Settings.Model.Interface
{
  /// <summary>
  /// Entries are selected by an expression over the settings key type, for example k =&gt;
  /// k.SomeValue.
  /// </summary>
  public interface IGlobalSettingsProvider
  {
    TValue GetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry);
    void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value);
  }

  /// <summary>
  /// The settings that hold for every solution: the application-wide layer of the store.
  /// </summary>
  [ShellComponent]
  public class GlobalSettingsProvider : IGlobalSettingsProvider
  {
    private readonly IContextBoundSettingsStore myStore;

    public GlobalSettingsProvider(ISettingsStore settingsStore)
    {
      // Bound once, so every GetValue and SetValue on this component reads and writes the same
      // application-wide context.
      myStore = settingsStore.BindToContextTransient(ContextRange.ApplicationWide);
    }

    public TValue GetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry) => myStore.GetValue(entry);

    public void SetValue<TKey, TValue>(Expression<Func<TKey, TValue>> entry, TValue value) => myStore.SetValue(entry, value);
  }
}
