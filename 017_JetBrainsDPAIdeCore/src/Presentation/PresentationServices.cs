/*
 * Implements the analysis settings services on the application-wide settings store, along with a
 * few small services the analysis core requires. Each settings class derives from
 * DpaSettingsReader, which binds the store live for the given lifetime and turns read functions
 * into viewable properties that are recomputed whenever the store reports a change. Setters write
 * back to the store, and the resulting change event refreshes the properties.
 * EnableInspectionsSettings takes AspAutoDisabledSettings to mask ASP inspections. The remaining
 * classes set up the storage folder, the collector host registration and the tool window
 * activation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using DPA.Core.DataCollector.EventPipe;
using DPA.Core.Model;
using DPA.Core.Presentation;
using DPA.Core.Processing;
using DPA.Core.Session;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents.DPA;
using DPA.Core.Storage;
using JetBrains.Application.Settings;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core.Presentation
{
  /// <summary>
  /// Reads the analysis settings of the application and follows their changes.
  /// </summary>
  public abstract class DpaSettingsReader
  {
    /// <summary>
    /// Kept so that Follow can bound each change subscription to the same lifetime as the store
    /// binding.
    /// </summary>
    protected readonly Lifetime myLifetime;
    protected readonly IContextBoundSettingsStore myStore;

    protected DpaSettingsReader(Lifetime lifetime, ISettingsStore settingsStore)
    {
      myLifetime = lifetime;
      // A live binding: its Changed event, which Follow subscribes to, fires while the lifetime
      // lasts.
      myStore = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide);
    }

    /// <summary>
    /// Reads once for the initial value, then re-runs read on every store change, including changes
    /// to entries that read does not touch. Returns the property so callers can keep it.
    /// </summary>
    protected ViewableProperty<T> Follow<T>(Func<T> read)
    {
      // read runs here, synchronously, so anything it uses must already be assigned when Follow is
      // called.
      var property = new ViewableProperty<T>(read());
      myStore.Changed.Advise(myLifetime, _ => property.Value = read());
      return property;
    }

    /// <summary>
    /// Enumerates only the pairs actually stored for the indexed entry and casts keys to IssueType
    /// and values to T. Issue types with no stored value are absent, so callers supply their own
    /// defaults.
    /// </summary>
    protected IReadOnlyDictionary<IssueType, T> ReadIndexed<T>(Expression<Func<DpaSettings, IIndexedEntry<IssueType, T>>> expression) =>
      myStore.EnumIndexedValues(myStore.Schema.GetIndexedEntry(expression), null).ToDictionary(pair => (IssueType) pair.Key, pair => (T) pair.Value);
  }

  public class ThresholdSettings : DpaSettingsReader, IThresholdSettings
  {
    public ThresholdSettings(Lifetime lifetime, ISettingsStore settingsStore) : base(lifetime, settingsStore)
    {
      // Contains only issue types that have a stored threshold.
      Thresholds = Follow(() => ReadIndexed(DpaSettings.ThresholdsExpr));
    }

    public IReadonlyProperty<IReadOnlyDictionary<IssueType, long>> Thresholds { get; }

    /// <summary>
    /// Writes to the store; the store's change then makes Follow re-read Thresholds.
    /// </summary>
    public void SetThreshold(IssueType type, long modelValue) => myStore.SetIndexedValue(DpaSettings.ThresholdsExpr, type, modelValue);
  }

  public class OutdateSettings : DpaSettingsReader, IOutdateSettings
  {
    /// <summary>
    /// When the enable flag is off, the property is null whatever number of days is stored. For
    /// example, enabled with 3 stored gives TimeSpan.FromDays(3).
    /// </summary>
    public OutdateSettings(Lifetime lifetime, ISettingsStore settingsStore) : base(lifetime, settingsStore)
    {
      // The timeout is stored in days.
      AspIssuesOutdateTimeout = Follow<TimeSpan?>(() => myStore.GetValue(DpaSettings.AspIssuesOutdateTimeoutEnableExpr)
        ? TimeSpan.FromDays(myStore.GetValue(DpaSettings.AspIssuesOutdateTimeoutExpr))
        : null);
    }

    public IReadonlyProperty<TimeSpan?> AspIssuesOutdateTimeout { get; }

    /// <summary>
    /// Returns true only for the three ASP duration types while a timeout is set. timeout receives
    /// the ASP value, or zero when none is set, whatever the type, so callers must rely on the
    /// return value. For example, AspHandlerDuration with 2 days gives true and 2 days; an
    /// allocation type gives false.
    /// </summary>
    public bool TryGetOutdateTimeout(IssueType issueType, out TimeSpan timeout)
    {
      var aspTimeout = AspIssuesOutdateTimeout.Value;
      // These three types are the only ones an outdate timeout applies to.
      var isAsp = issueType is IssueType.AspControllerActionDuration or IssueType.AspHandlerDuration or IssueType.AspViewComponentDuration;
      timeout = aspTimeout ?? default;
      return isAsp && aspTimeout.HasValue;
    }
  }

  public class EnableInspectionsSettings : DpaSettingsReader, IEnableInspectionsSettings
  {
    public EnableInspectionsSettings(Lifetime lifetime, ISettingsStore settingsStore, IAspAutoDisabledSettings aspAutoDisabled) : base(lifetime, settingsStore)
    {
      // An inspection is on unless switched off; the ASP ones also go off while auto-disabled.
      RequestedInspections = Follow(() => (IReadOnlyDictionary<IssueType, bool>) Enum.GetValues<IssueType>()
        .ToDictionary(type => type, type => ReadIndexed(DpaSettings.EnableInspectionsExpr).GetValueOrDefault(type, true)));
      // A single flag read straight from the store.
      EnableAllocationsUnderDebugging = Follow(() => myStore.GetValue(DpaSettings.IsEnabledInDebugExpr));
      // Must follow the RequestedInspections assignment, because Follow reads
      // RequestedInspections.Value at once. For example, AspHandlerDuration requested true and
      // auto-disabled true gives false here.
      EnabledInspections = Follow(() => (IReadOnlyDictionary<IssueType, bool>) RequestedInspections.Value.ToDictionary(pair => pair.Key, pair => pair.Value && !IsAutoDisabled(aspAutoDisabled, pair.Key)));
    }

    /// <summary>
    /// Only the three ASP duration types map to an auto-disable flag; every other type is never
    /// auto-disabled.
    /// </summary>
    private static bool IsAutoDisabled(IAspAutoDisabledSettings settings, IssueType type) => type switch
    {
      IssueType.AspControllerActionDuration => settings.IsAutoDisabledAspControllerActionDurationInspection.Value,
      IssueType.AspHandlerDuration => settings.IsAutoDisabledAspHandlerDurationInspection.Value,
      IssueType.AspViewComponentDuration => settings.IsAutoDisabledAspViewComponentDurationInspection.Value,
      _ => false
    };

    /// <summary>
    /// Holds every IssueType value, defaulting to true where nothing is stored.
    /// </summary>
    public IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> RequestedInspections { get; }
    /// <summary>
    /// Requested and not auto-disabled, with the same keys as RequestedInspections.
    /// </summary>
    public IReadonlyProperty<IReadOnlyDictionary<IssueType, bool>> EnabledInspections { get; }
    public IReadonlyProperty<bool> EnableAllocationsUnderDebugging { get; }

    /// <summary>
    /// Changes only the requested value; an auto-disabled ASP inspection stays off in
    /// EnabledInspections until its flag is cleared.
    /// </summary>
    public void SetEnable(IssueType type, bool value) => myStore.SetIndexedValue(DpaSettings.EnableInspectionsExpr, type, value);
  }

  public class AspAutoDisabledSettings : DpaSettingsReader, IAspAutoDisabledSettings
  {
    public AspAutoDisabledSettings(Lifetime lifetime, ISettingsStore settingsStore) : base(lifetime, settingsStore)
    {
      // Read as an int straight from the store.
      AutoDisableAspInspectionsEventsPerFrameCount = Follow(() => myStore.GetValue(DpaSettings.AutoDisableAspInspectionsEventsPerFrameCountExpr));
      // The frame size is stored in milliseconds.
      AutoDisableAspInspectionsFrameSize = Follow(() => TimeSpan.FromMilliseconds(myStore.GetValue(DpaSettings.AutoDisableAspInspectionsFrameSizeExpr)));
      // One flag per ASP duration inspection; EnableInspectionsSettings reads these three to mask
      // the inspections.
      IsAutoDisabledAspControllerActionDurationInspection = Follow(() => myStore.GetValue(DpaSettings.IsAutoDisabledAspControllerActionDurationExpr));
      IsAutoDisabledAspHandlerDurationInspection = Follow(() => myStore.GetValue(DpaSettings.IsAutoDisabledAspHandlerDurationExpr));
      IsAutoDisabledAspViewComponentDurationInspection = Follow(() => myStore.GetValue(DpaSettings.IsAutoDisabledAspViewComponentDurationExpr));
      // Read here only; this class has no setter for it.
      IsOnAutoDisableAspInspections = Follow(() => myStore.GetValue(DpaSettings.IsOnAutoDisableAspInspectionsExpr));
    }

    public IReadonlyProperty<int> AutoDisableAspInspectionsEventsPerFrameCount { get; }
    public IReadonlyProperty<TimeSpan> AutoDisableAspInspectionsFrameSize { get; }
    public IReadonlyProperty<bool> IsAutoDisabledAspControllerActionDurationInspection { get; }
    public IReadonlyProperty<bool> IsAutoDisabledAspHandlerDurationInspection { get; }
    public IReadonlyProperty<bool> IsAutoDisabledAspViewComponentDurationInspection { get; }
    public IReadonlyProperty<bool> IsOnAutoDisableAspInspections { get; }

    /// <summary>
    /// Each of these three setters writes one flag, and the store's change refreshes the matching
    /// property.
    /// </summary>
    public void SetIsAutoDisabledAspControllerActionDurationInspection(bool isAutoDisabled) => myStore.SetValue(DpaSettings.IsAutoDisabledAspControllerActionDurationExpr, isAutoDisabled);
    public void SetIsAutoDisabledAspHandlerDurationInspection(bool isSet) => myStore.SetValue(DpaSettings.IsAutoDisabledAspHandlerDurationExpr, isSet);
    public void SetIsAutoDisabledAspViewComponentDurationInspection(bool isSet) => myStore.SetValue(DpaSettings.IsAutoDisabledAspViewComponentDurationExpr, isSet);
  }

  /// <summary>
  /// The analysis data of a solution is kept in a folder of its own under the temporary folder.
  /// </summary>
  public class StorageLocation : IStorageLocation
  {
    public StorageLocation(ISolution solution)
    {
      // The path is <temp>/DPA/<solution name>, so it depends only on the solution's name:
      // solutions with the same name map to the same folder.
      Directory = FileSystemPath.Parse(Path.Combine(Path.GetTempPath(), "DPA", solution.Name));
    }

    public FileSystemPath Directory { get; }
  }

  /// <summary>
  /// The SQL monitoring switch; nothing turns it off while no Devart driver monitor is present.
  /// </summary>
  public class SqlDisableDevartMonitor : ISqlDisableDevartMonitor
  {
    /// <summary>
    /// Starts false.
    /// </summary>
    public IProperty<bool> IsSqlDisabled { get; } = new Property<bool>("IsSqlDisabled", false);
  }

  /// <summary>
  /// The collector host of the presentation, published through the provider while the scope lives.
  /// </summary>
  public class DpaPresentationCollectorHost : EventPipePresentationCollectorHost
  {
    public DpaPresentationCollectorHost(IPresentationCollectorHostProvider provider, Lifetime lifetime)
    {
      // Registers itself as soon as it is constructed.
      provider.PresentationCollectorHost.Value = this;
      // When the lifetime ends, the provider's slot is set back to null.
      lifetime.OnTermination(() => provider.PresentationCollectorHost.Value = null);
    }
  }

  /// <summary>
  /// The tool window is the front end's: activating one of its tabs shows the window through the model.
  /// </summary>
  public class ToolWindowActivator : IToolWindowActivator
  {
    private readonly DpaModel myModel;

    public ToolWindowActivator(DpaModel model)
    {
      myModel = model;
    }

    /// <summary>
    /// Ignores both arguments: any call simply sets the model's visibility to true.
    /// </summary>
    public void Activate(ToolWindowTab issueToolWindow, ISolution solution) => myModel.IsToolWindowVisible.Value = true;
  }

  /// <summary>Matches issue payloads against the issues filter.</summary>
  public interface IIssuePayloadFilterMatcher
  {
  }

  /// <summary>
  /// Has no members.
  /// </summary>
  public class IssuePayloadFilterMatcher : IIssuePayloadFilterMatcher
  {
  }

  // The front end draws these views; the backend parts are created with the presentation.
  public class SqlDisableDevartWarning { }
  /// <summary>
  /// Marker types with no members.
  /// </summary>
  public class AllocationIssuesToolWindow { }
  public class SqlIssuesToolWindow { }
  public class AspIssuesToolWindow { }
  public class ThresholdsToolWindow { }
  public class UIEventsStatistics { }
}
