/*
 * Holds the coverage host contracts and their simple solution components: a debug option read from
 * application-wide settings, a marker attribute, the filters provider for unit testing and the
 * snapshot group map of a run. The filters provider adds nothing to
 * CoverApplicationFiltersProvider, so test coverage gets the same include masks, exclude filters
 * and attribute filter. The group map puts every element of a run into one group named by the
 * run's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.Settings;
using JetBrains.dotCover.ClientCore.Filtering.Model.Interface;
using JetBrains.dotCover.Interactive.Core.FilterManagement.Model.Interface;
using JetBrains.dotCover.Interactive.Core.Filtering.Model;
using JetBrains.dotCover.Interactive.Core.Filtering.Model.Interface;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Execution;
using WellKnownRootKeys = JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.HostProvider
{
  public interface ILaunchCoverageConfigurationInfo
  {
    /// <summary>The user edited the launch's coverage configuration.</summary>
    bool CustomConfigurationRequired();
  }

  public interface ICoverageHostControllerDebugModeOptions
  {
    /// <summary>Raw snapshots are kept after they are merged.</summary>
    bool KeepIntermediateData { get; }
  }

  /// <summary>
  /// Stored under the environment settings root; the one entry defaults to false.
  /// </summary>
  [SettingsKey(typeof(WellKnownRootKeys.EnvironmentSettings), "CoverageHostControllerDebugSettings")]
  public class CoverageHostControllerDebugSettings
  {
    [SettingsEntry(false, "KeepIntermediateData")]
    public readonly bool KeepIntermediateData;
  }

  [SolutionComponent]
  internal class CoverageHostControllerDebugModeOptions : ICoverageHostControllerDebugModeOptions
  {
    private readonly ISettingsStore mySettingsStore;
    public CoverageHostControllerDebugModeOptions(ISettingsStore settingsStore) { mySettingsStore = settingsStore; }

    /// <summary>
    /// Reads through a new transient application-wide binding on every access, so a changed value
    /// shows on the next read without any subscription.
    /// </summary>
    public bool KeepIntermediateData =>
      mySettingsStore.BindToContextTransient(ContextRange.ApplicationWide).GetValue((CoverageHostControllerDebugSettings s) => s.KeepIntermediateData);
  }

  /// <summary>Marks components of a coverage launch's container.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class CoverageTestLaunchComponentAttribute : Attribute
  {
  }
}

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface
{
  /// <summary>
  /// Filters for covering tests: the code the tests run, without the user's exclusions.
  /// </summary>
  public interface IUnitTestingFiltersProvider : IFiltersProvider
  {
  }

  [SolutionComponent]
  internal class UnitTestingFiltersProvider : CoverApplicationFiltersProvider, IUnitTestingFiltersProvider
  {
    public UnitTestingFiltersProvider(ISettingsStore settingsStore, IFilterSettingsAccessor filterSettingsAccessor, ISystemModuleFiltersProvider systemModuleFiltersProvider)
      : base(settingsStore, filterSettingsAccessor, systemModuleFiltersProvider)
    {
    }
  }

  /// <summary>
  /// The snapshot groups of a run: its raw snapshots hold the coverage of these tests.
  /// </summary>
  public interface IUnitTestSessionSnapshotGroupsInfoProvider
  {
    IDictionary<string, string[]> GetRawSnapshotGroupNamesToElementIdsMap(IUnitTestRun run);
  }

  [SolutionComponent]
  internal class UnitTestSessionSnapshotGroupsInfoProvider : IUnitTestSessionSnapshotGroupsInfoProvider
  {
    /// <summary>
    /// Returns one entry whose key is run.Id and whose value holds the ids of all run elements as
    /// strings. For example, a run "r1" with elements A and B gives { "r1": ["A", "B"] }.
    /// </summary>
    public IDictionary<string, string[]> GetRawSnapshotGroupNamesToElementIdsMap(IUnitTestRun run) =>
      new Dictionary<string, string[]> { { run.Id, run.Elements.Select(e => e.Id.ToString()).ToArray() } };
  }
}
