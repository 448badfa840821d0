/*
 * Exposes the "cover tests without coverage info" continuous-testing setting as a live boolean
 * property. The public constructor binds the settings store to the solution's data context and
 * chooses the primary-thread apartment for notifications. It then passes both to the private
 * constructor, which creates the property once for the component lifetime.
 */
using JetBrains.Application.Settings;
using JetBrains.Application.Settings.Wiring;
using JetBrains.Util;
using JetBrains.Application.Components;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.ContinuousTesting.Settings;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.DataContext;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting
{
  [SolutionComponent(Instantiation.DemandAnyThreadUnsafe)]
  public class DotCoverContinuousTestingSettings : IContinuousTestingSettings, IStartupActivity
  {
    public DotCoverContinuousTestingSettings(
      Lifetime lifetime,
      ISolution solution,
      ISettingsStore settingsStore,
      IThreading threading)
      : this(lifetime, settingsStore.BindToContextLive(lifetime, ContextRange.Smart(solution.ToDataContext()), BindToContextFlags.Normal), ApartmentForNotifications.Primary(threading))
    {
    }

    private DotCoverContinuousTestingSettings(
      Lifetime lifetime,
      IContextBoundSettingsStoreLive settingsStore,
      ApartmentForNotifications apartment)
    {
      // The property follows later changes in the bound store until the lifetime ends, raising
      // change notifications through the given apartment.
      CoverTestsWithoutCoverageInfo = settingsStore.GetValueProperty2(lifetime, ContinuousTestingSettings.CoverTestsWithoutCoverageInfoExpression, apartment);
    }

    public IProperty<bool> CoverTestsWithoutCoverageInfo { get; }
  }
}
