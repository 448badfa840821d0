// Stand-in for the coverage engine's launch configuration and snapshot services
// (JetBrains.dotCover.ClientCore.ProfilerLauncher.Model(.Interface), JetBrains.dotCover.DataAccess.SnapshotCore.Dal.Interface,
// JetBrains.dotCover.Model.Interface.Statistics, JetBrains.dotCover.Workspace.Contract.UnitTesting, JetBrains.dotCover.Core):
// the coverage configuration of a profiled process, its conversion for the profiler, raw snapshot
// files and their merging into a workspace's snapshot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application;
using JetBrains.Application.Progress;
using JetBrains.dotCover.ClientCore.ProfilerLauncher.Model.Interface;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Workspace.Contract.Infrastructure;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;
using JetBrains.Lifetimes;
using JetBrains.Profiler;
using JetBrains.Profiler.Configuration;
using JetBrains.Profiler.Launcher;
using JetBrains.Profiler.Snapshot.Interface.Storage;
using JetBrains.Profiler.Windows.Options;
using JetBrains.ProjectModel;
using JetBrains.Util;

namespace JetBrains.Profiler.Snapshot.Interface.Storage
{
  public class FileSystemStorageDescriptor
  {
    public FileSystemStorageDescriptor(FileSystemPath path) { Path = path; }
    public FileSystemPath Path { get; }
  }
}

namespace JetBrains.dotCover.ClientCore.ProfilerLauncher.Model.Interface
{
  public enum ConfigurationContext { CodeCoverage, Application }

  public interface ICoverageConfiguration
  {
    CoverageFilterSet Filters { get; }
    ICoverageConfiguration Clone();
    void SetFilters(CoverageFilterSet filters);
    void SetAttributeFilters(AttributeFilterSet filters);
    void SetUseNativeImages(bool value);
    void SetMethodRegionsGathering(bool value);
    void SetCyclomaticComplexityGathering(bool value);
    void SetStandaloneArgument(string executable, string arguments, string workingDirectory, bool strictRuntimeIdentification, CoverageFilterSet filterSet, string clrEngine);
    void SetMetroArgument(string packageFullName);
    void SetControlKindSettings(string controlKind, string remoteEndPoint);
    void SetSymbolSearchPolicy(bool useSymbolServers, bool searchInSourceFolders, bool searchInSystemFolders);
    void SetFinishProfilingAutomaticallyTimeout(int seconds);
    void SetAdditionalEnvironmentVariables(IDictionary<string, string> variables);
    void SetChainProfiler(string chainProfiler);
  }

  public class CoverageConfiguration : ICoverageConfiguration
  {
    public CoverageFilterSet Filters { get; private set; }
    public string Executable { get; private set; }
    public string Arguments { get; private set; }
    public string WorkingDirectory { get; private set; }
    public IDictionary<string, string> Environment { get; private set; } = new Dictionary<string, string>();

    public ICoverageConfiguration Clone()
    {
      var clone = (CoverageConfiguration) MemberwiseClone();
      clone.Environment = new Dictionary<string, string>(Environment);
      return clone;
    }

    public void SetFilters(CoverageFilterSet filters) => Filters = filters;
    /// <summary>
    /// This setter and the other empty ones below keep nothing, so Convert hands the profiler only
    /// the executable, arguments, working directory, filters and environment.
    /// </summary>
    public void SetAttributeFilters(AttributeFilterSet filters) { }
    public void SetUseNativeImages(bool value) { }
    public void SetMethodRegionsGathering(bool value) { }
    public void SetCyclomaticComplexityGathering(bool value) { }

    public void SetStandaloneArgument(string executable, string arguments, string workingDirectory, bool strictRuntimeIdentification, CoverageFilterSet filterSet, string clrEngine)
    {
      Executable = executable;
      Arguments = arguments;
      WorkingDirectory = workingDirectory;
      // A null filter set keeps the filters set before.
      if (filterSet != null) Filters = filterSet;
    }

    public void SetMetroArgument(string packageFullName) => Executable = packageFullName;
    public void SetControlKindSettings(string controlKind, string remoteEndPoint) { }
    public void SetSymbolSearchPolicy(bool useSymbolServers, bool searchInSourceFolders, bool searchInSystemFolders) { }
    public void SetFinishProfilingAutomaticallyTimeout(int seconds) { }
    public void SetAdditionalEnvironmentVariables(IDictionary<string, string> variables) { foreach (var pair in variables) Environment[pair.Key] = pair.Value; }
    public void SetChainProfiler(string chainProfiler) { }
  }

  public interface IConfigurationFactory
  {
    ICoverageConfiguration CreateConfiguration(ConfigurationContext context);
  }

  [ShellComponent]
  public class ConfigurationFactory : IConfigurationFactory
  {
    public ICoverageConfiguration CreateConfiguration(ConfigurationContext context) => new CoverageConfiguration();
  }

  public interface IRawConfigurationConverter
  {
    ProfileConfiguration Convert(ICoverageConfiguration configuration);
  }

  [ShellComponent]
  public class RawConfigurationConverter : IRawConfigurationConverter
  {
    public ProfileConfiguration Convert(ICoverageConfiguration configuration)
    {
      // The cast throws InvalidCastException for any other ICoverageConfiguration, so only
      // configurations from ConfigurationFactory convert.
      var coverage = (CoverageConfiguration) configuration;
      return new ProfileConfiguration
      {
        Mode = ProfilerMode.COVERAGE, Executable = coverage.Executable, Arguments = coverage.Arguments, WorkingDirectory = coverage.WorkingDirectory,
        Filters = coverage.Filters, Environment = new Dictionary<string, string>(coverage.Environment)
      };
    }
  }

  /// <summary>The dialog where the user may edit a coverage configuration before a launch.</summary>
  public interface IConfiguratorFacade
  {
    bool IsAdditionalConfigurationRequested();
    ICoverageConfiguration EditConfiguration(ICoverageConfiguration configuration, ConfigurationContext context);
  }

  /// <summary>No user here asks to edit a launch's configuration.</summary>
  [ShellComponent]
  public class ConfiguratorFacade : IConfiguratorFacade
  {
    public bool IsAdditionalConfigurationRequested() => false;
    public ICoverageConfiguration EditConfiguration(ICoverageConfiguration configuration, ConfigurationContext context) => configuration;
  }
}

namespace JetBrains.dotCover.ClientCore.ProfilerLauncher.Model
{
  public static class ProfilerKindsEx
  {
    public static string ToDotCoverClrEngine(this ClrEngine engine) => engine.ToString();
    public static string ToDotCoverControlKind(this ControlKind kind) => kind.ToString();
    public static string ToDotCoverChainCoreInfo(this ChainCoreInfo info) => info.ProfilerPath;
  }
}

namespace JetBrains.dotCover.DataAccess.SnapshotCore.Dal.Interface
{
  public interface ICoverageSnapshotManager
  {
    bool TryDelete(FileSystemStorageDescriptor snapshot);
    void Move(FileSystemStorageDescriptor source, FileSystemStorageDescriptor target, IProgressIndicator progress);
  }

  [ShellComponent]
  public class CoverageSnapshotManager : ICoverageSnapshotManager
  {
    public bool TryDelete(FileSystemStorageDescriptor snapshot)
    {
      try
      {
        // File.Delete does not throw for a missing file, so this gives true then; only IOException
        // turns into false.
        File.Delete(snapshot.Path.FullPath);
        return true;
      }
      catch (IOException)
      {
        return false;
      }
    }

    public void Move(FileSystemStorageDescriptor source, FileSystemStorageDescriptor target, IProgressIndicator progress) =>
      File.Move(source.Path.FullPath, target.Path.FullPath);
  }
}

namespace JetBrains.dotCover.Core
{
  public static class DotCoverTempPaths
  {
    public static FileSystemPath CreateTemporarySnapshotFile(Lifetime lifetime)
    {
      var path = Path.Combine(Path.GetTempPath(), "JetBrainsHost", "Snapshots", Guid.NewGuid().ToString("N") + ".dcvr");
      lifetime.OnTermination(() => File.Delete(path));
      return FileSystemPath.Parse(path);
    }
  }
}

namespace JetBrains.dotCover.Model.Interface.Statistics
{
  public enum StatsFeature { UnitTestCoverage, ContinuousTesting, ApplicationCoverage }

  public interface IDotCoverStatistics
  {
    void DotCoverEngaged(StatsFeature feature);
    void UnitTestAnalysisStarted(string framework);
  }

  [SolutionComponent]
  public class DotCoverStatistics : IDotCoverStatistics
  {
    public Dictionary<string, int> Counters { get; } = new Dictionary<string, int>();
    public void DotCoverEngaged(StatsFeature feature) => Count(feature.ToString());
    public void UnitTestAnalysisStarted(string framework) => Count("Analysis:" + framework);
    private void Count(string key) { lock (Counters) Counters[key] = Counters.TryGetValue(key, out var n) ? n + 1 : 1; }
  }

  public static class UnitTestStatsUtil
  {
    public static string ConvertToUnitTestingFramework(string providerName) => (providerName ?? "unknown").ToLowerInvariant();
  }
}

namespace JetBrains.dotCover.Workspace.Contract.UnitTesting
{
  /// <summary>Adds coverage to the open snapshot of a workspace; a raw snapshot is added once.</summary>
  public interface ICumulativeSnapshotUpdater
  {
    Task AddDataFromRawSnapshotsAsync(ProgressId progressId, string[] rawSnapshotFiles, string sessionId, IDictionary<string, string[]> snapshotGroups, bool continueTestsProcessingOnConflict);
    /// <summary>Tests are kept by element here, the same in every session: nothing to copy.</summary>
    Task CopyElementsDataAsync(ProgressId progressId, string toSessionId, string fromSessionId, string[] elementIds);
  }

  public class CumulativeSnapshotUpdater : ICumulativeSnapshotUpdater
  {
    private readonly IWorkspace myWorkspace;
    private readonly HashSet<string> myAddedFiles = new HashSet<string>();

    public CumulativeSnapshotUpdater(IWorkspace workspace) { myWorkspace = workspace; }

    public Task AddDataFromRawSnapshotsAsync(ProgressId progressId, string[] rawSnapshotFiles, string sessionId, IDictionary<string, string[]> snapshotGroups, bool continueTestsProcessingOnConflict) =>
      Task.Run(() =>
      {
        var snapshot = myWorkspace.SnapshotContainer.Value?.GetComponent<CoverageSnapshot>() ?? throw new InvalidOperationException("No snapshot is open");
        // The lock is taken per file, so two calls may add different files of the same list at
        // once, but each path is still added once.
        foreach (var file in rawSnapshotFiles)
          lock (myAddedFiles)
            if (myAddedFiles.Add(file)) snapshot.AddFile(file);
      });

    public Task CopyElementsDataAsync(ProgressId progressId, string toSessionId, string fromSessionId, string[] elementIds) => Task.CompletedTask;
  }
}
