/*
 * Exposes the application-wide DPA enabled setting as a live boolean property whose change
 * notifications are raised on the primary apartment of the shell locks, and writes changes back to
 * the same setting.
 */
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using DPA.Core.Settings;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  [SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class IsIdeDpaEnabledComponent
  {
    private readonly IProperty<bool> myIsEnabled;

    public IsIdeDpaEnabledComponent(Lifetime lifetime,
      [NotNull] ISettingsStore settingsStore,
      [NotNull] IShellLocks locks)
    {
      // ApplicationWide context makes the flag shared across solutions rather than stored per
      // solution.
      var appSettings = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);
      myIsEnabled = appSettings.GetValueProperty2(lifetime, DpaSettings.IsEnabledExpr,
        ApartmentForNotifications.Primary(locks));
    }

    public virtual IProperty<bool> IsEnabled => myIsEnabled;

    public virtual void SetEnabled(bool enabled)
    {
      // Setting the property writes the value through to the settings store, so the change
      // persists and notifies subscribers such as the model binding in IdeDpaEntryPoint.
      myIsEnabled.SetValue(enabled);
    }
  }
}
