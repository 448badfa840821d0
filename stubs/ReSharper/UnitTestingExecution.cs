// Stand-in for the IDE's unit test runner (JetBrains.ReSharper.UnitTestFramework.Execution.*,
// .Settings, .Extensions): a launch runs the tests of a session through a host provider's
// controller, one run per test provider; a run's tests execute in one process per project, where a
// test "executes" the statements it is given and passes unless it is set to fail.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.UnitTestFramework.Elements;
using JetBrains.ReSharper.UnitTestFramework.Execution.Hosting;
using JetBrains.ReSharper.UnitTestFramework.Execution.Launch;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.ReSharper.UnitTestFramework.Settings;
using JetBrains.UI.Icons;
using JetBrains.Util;

namespace JetBrains.ReSharper.UnitTestFramework.Execution
{
  public interface IUnitTestRun
  {
    string Id { get; }
    IUnitTestLaunch Launch { get; }
    IUnitTestProvider Provider { get; }
    IReadOnlyList<IUnitTestElement> Elements { get; }
    object RunStrategy { get; }
    object RuntimeDescriptor { get; }
  }

  public interface IOutOfProcessUnitTestRunStrategy
  {
    bool SupportsPreloading();
  }

  public interface IRuntimeDescriptorWithProject
  {
    IProject Project { get; }
  }

  public class UnitTestRun : IUnitTestRun
  {
    public UnitTestRun(string id, IUnitTestLaunch launch, IUnitTestProvider provider, IReadOnlyList<IUnitTestElement> elements)
    {
      Id = id;
      Launch = launch;
      Provider = provider;
      Elements = elements;
    }

    public string Id { get; }
    public IUnitTestLaunch Launch { get; }
    public IUnitTestProvider Provider { get; }
    public IReadOnlyList<IUnitTestElement> Elements { get; }
    /// <summary>
    /// Both are always null in this stub, so casting them to IOutOfProcessUnitTestRunStrategy or
    /// IRuntimeDescriptorWithProject never succeeds; the IDE's runs carry a strategy and a runtime
    /// descriptor.
    /// </summary>
    public object RunStrategy => null;
    public object RuntimeDescriptor => null;
  }

  public enum UnitTestResultOutcome { Success, Failed, Aborted }

  /// <summary>The test runner: the tests of one process, each executing its statements in order.</summary>
  public static class TestProcess
  {
    public static IReadOnlyList<(IUnitTestElement Test, UnitTestResultOutcome Outcome)> Run(IEnumerable<IUnitTestElement> tests, Action<IUnitTestElement, string> executed)
    {
      var results = new List<(IUnitTestElement, UnitTestResultOutcome)>();
      foreach (var test in tests.OfType<UnitTestElement>().Where(t => t.IsOfKind(UnitTestElementKind.Test)))
      {
        foreach (var statement in test.Executes) executed?.Invoke(test, statement);
        results.Add((test, test.Fails ? UnitTestResultOutcome.Failed : UnitTestResultOutcome.Success));
      }
      return results;
    }
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Settings
{
  public enum ShadowCopyOption { None, Standard, Custom }

  public class ShadowCopySettings
  {
    public IProperty<ShadowCopyOption> Mode { get; } = new Property<ShadowCopyOption>("ShadowCopy.Mode", ShadowCopyOption.Standard);
    public IProperty<string> FileMask { get; } = new Property<string>("ShadowCopy.FileMask", "");
    public IProperty<bool> IsRecursive { get; } = new Property<bool>("ShadowCopy.IsRecursive", true);
  }

  public class TestRunnerSettings
  {
    public ShadowCopySettings ShadowCopy { get; } = new ShadowCopySettings();
  }

  public interface IUnitTestingSettings
  {
    TestRunnerSettings TestRunner { get; }
  }

  public class UnitTestingSettings : IUnitTestingSettings
  {
    public TestRunnerSettings TestRunner { get; } = new TestRunnerSettings();
    public IProperty<bool> ShouldPersistSessions { get; } = new Property<bool>("UnitTestingSettings.ShouldPersistSessions", false);
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Extensions
{
  public static class ProjectKindEx
  {
    public static bool IsWindows10UniversalProject(this IProject project) => false;
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Launch
{
  using JetBrains.ReSharper.UnitTestFramework.Execution;

  public enum UnitTestLaunchStageStatus { Created, Building, Executing, Finishing, Disposed }

  [Flags]
  public enum UnitTestLaunchStatus { None = 0, Initializing = 1, Running = 2, Finishing = 4, Aborted = 8, Finished = 16 }

  public interface IUnitTestLaunch
  {
    Lifetime Lifetime { get; }
    ISolution Solution { get; }
    IUnitTestSession Session { get; }
    IProperty<UnitTestLaunchStageStatus> StageStatus { get; }
    IProperty<UnitTestLaunchStatus> Status { get; }
    ILogger Output { get; }
    IUnitTestingSettings Settings { get; }
    T GetData<T>(Key<T> key) where T : class;
    void PutData<T>(Key<T> key, T value) where T : class;
    void Abort();
  }

  public static class UnitTestLaunchEx
  {
    public static bool HasKey<T>(this IUnitTestLaunch launch, Key<T> key) where T : class => launch.GetData(key) != null;
    public static void PutKey(this IUnitTestLaunch launch, Key<object> key) => launch.PutData(key, new object());
    public static bool Has(this UnitTestLaunchStatus status, UnitTestLaunchStatus flag) => (status & flag) == flag;
  }

  /// <summary>
  /// Runs the elements through the host provider's controller: after the launch starts, each
  /// provider's tests make one run, prepared, executed and cleaned up in turn.
  /// </summary>
  public class UnitTestLaunch : IUnitTestLaunch
  {
    private readonly UserDataHolder myData = new UserDataHolder();
    private readonly LifetimeDefinition myDefinition;
    private readonly IReadOnlyList<IUnitTestElement> myElements;
    private readonly IHostProvider myHostProvider;

    public UnitTestLaunch(Lifetime lifetime, ISolution solution, IUnitTestSession session, IEnumerable<IUnitTestElement> elements, IHostProvider hostProvider)
    {
      myDefinition = Lifetime.Define(lifetime, "Launch");
      Solution = solution;
      Session = session;
      myElements = elements.ToList();
      myHostProvider = hostProvider;
      Output = JetBrains.Util.Logging.Logger.GetLogger("UnitTestLaunch");
    }

    public Lifetime Lifetime => myDefinition.Lifetime;
    public ISolution Solution { get; }
    public IUnitTestSession Session { get; }
    public IProperty<UnitTestLaunchStageStatus> StageStatus { get; } = new Property<UnitTestLaunchStageStatus>("Launch.StageStatus", UnitTestLaunchStageStatus.Created);
    public IProperty<UnitTestLaunchStatus> Status { get; } = new Property<UnitTestLaunchStatus>("Launch.Status", UnitTestLaunchStatus.Initializing);
    public ILogger Output { get; }
    public IUnitTestingSettings Settings { get; } = new UnitTestingSettings();
    public IReadOnlyList<(IUnitTestElement Test, UnitTestResultOutcome Outcome)> Results { get; private set; } = new List<(IUnitTestElement, UnitTestResultOutcome)>();
    public T GetData<T>(Key<T> key) where T : class => myData.GetData(key);
    public void PutData<T>(Key<T> key, T value) where T : class => myData.PutData(key, value);

    public void Abort() => Status.SetValue(Status.Value | UnitTestLaunchStatus.Aborted);

    /// <summary>A failed build aborts the launch; its tests run once no build is running.</summary>
    public async Task RunAsync(UnitTestSolutionBuilder builder, bool build)
    {
      Session.Launch.SetValue(this);
      if (build && !builder.Build(myElements))
        Abort();
      var controller = myHostProvider.CreateHostController(this);
      var results = new List<(IUnitTestElement, UnitTestResultOutcome)>();
      try
      {
        await builder.WaitForRunningBuild();
        controller.CustomizeSettingsFor(this, Settings);
        StageStatus.SetValue(UnitTestLaunchStageStatus.Executing);
        Status.SetValue(UnitTestLaunchStatus.Running | (Status.Value & UnitTestLaunchStatus.Aborted)); // an abort made before the run stays
        await controller.AfterLaunchStarted();
        var runs = myElements.Where(e => e.IsOfKind(UnitTestElementKind.Test)).GroupBy(e => e.Provider).ToList();
        for (var i = 0; i < runs.Count; i++)
        {
          var run = new UnitTestRun($"{runs[i].Key.Name}-{i + 1}", this, runs[i].Key, runs[i].ToList());
          if (Status.Value.Has(UnitTestLaunchStatus.Aborted))
            controller.OnRunAborted(run);
          else
          {
            await controller.PrepareForRun(run);
            results.AddRange(await controller.RunTests(run));
            if (Status.Value.Has(UnitTestLaunchStatus.Aborted)) controller.OnRunAborted(run);
          }
          await controller.CleanupAfterRun(run);
        }
        StageStatus.SetValue(UnitTestLaunchStageStatus.Finishing);
        Status.SetValue(Status.Value | UnitTestLaunchStatus.Finishing);
        await controller.BeforeLaunchFinished();
      }
      finally
      {
        Results = results;
        Status.SetValue(Status.Value | UnitTestLaunchStatus.Finished);
        StageStatus.SetValue(UnitTestLaunchStageStatus.Disposed);
        Session.Launch.SetValue(null);
        myDefinition.Terminate();
      }
    }
  }

  public interface INotificationsSink
  {
    IReadOnlyList<string> Notifications { get; }
    void AddWarningNotification(string text);
    void AddErrorNotification(string text);
    /// <summary>Shows the text until the task ends.</summary>
    void AddNotification(string text, Task task);
    void ClearErrorsAndWarnings();
  }

  public interface IUnitTestSessionNotificationSinksRegistry
  {
    INotificationsSink GetOrCreateNotificationsSink(IUnitTestSession session);
  }

  [SolutionComponent]
  public class UnitTestSessionNotificationSinksRegistry : IUnitTestSessionNotificationSinksRegistry
  {
    private readonly Dictionary<Guid, NotificationsSink> mySinks = new Dictionary<Guid, NotificationsSink>();

    public INotificationsSink GetOrCreateNotificationsSink(IUnitTestSession session)
    {
      lock (mySinks)
        return mySinks.TryGetValue(session.Id, out var sink) ? sink : mySinks[session.Id] = new NotificationsSink();
    }

    private class NotificationsSink : INotificationsSink
    {
      private readonly List<string> myNotifications = new List<string>();
      public IReadOnlyList<string> Notifications { get { lock (myNotifications) return myNotifications.ToList(); } }
      public void AddWarningNotification(string text) { lock (myNotifications) myNotifications.Add("Warning: " + text); }
      public void AddErrorNotification(string text) { lock (myNotifications) myNotifications.Add("Error: " + text); }
      public void ClearErrorsAndWarnings() { lock (myNotifications) myNotifications.RemoveAll(n => n.StartsWith("Warning: ") || n.StartsWith("Error: ")); }

      public void AddNotification(string text, Task task)
      {
        lock (myNotifications) myNotifications.Add(text);
        task.ContinueWith(_ => { lock (myNotifications) myNotifications.Remove(text); });
      }
    }
  }
}

namespace JetBrains.ReSharper.UnitTestFramework.Execution.Hosting
{
  using JetBrains.ReSharper.UnitTestFramework.Execution;

  public enum HostProviderAvailability { Available, NotAvailable, Nonexistent }

  public interface IHostProvider
  {
    string ID { get; }
    HostProviderAvailability GetAvailability();
    HostProviderAvailability GetAvailability(IUnitTestElement element);
    bool SuppressBuild();
    ITaskRunnerHostController CreateHostController(IUnitTestLaunch launch);
  }

  public interface IHostProviderDescriptor
  {
    IHostProvider Provider { get; }
    int Priority { get; }
    IconId Icon { get; }
    string Format { get; }
    string ShortText { get; }
  }

  public sealed class UnitTestHostProviderAttribute : PartAttribute
  {
    public UnitTestHostProviderAttribute(Instantiation instantiation = Instantiation.DemandAnyThreadSafe) : base(instantiation) { }
  }

  public sealed class UnitTestHostProviderDescriptorAttribute : PartAttribute
  {
    public UnitTestHostProviderDescriptorAttribute(Instantiation instantiation = Instantiation.DemandAnyThreadSafe) : base(instantiation) { }
  }

  /// <summary>Drives the processes of a launch for one host.</summary>
  public interface ITaskRunnerHostController
  {
    string HostId { get; }
    IEnumerable<Type> GetSupplementaryContainerAttributeTypes();
    void CustomizeSettingsFor(IUnitTestLaunch launch, IUnitTestingSettings settings);
    Task AfterLaunchStarted();
    Task PrepareForRun(IUnitTestRun run);
    Task<IReadOnlyList<(IUnitTestElement Test, UnitTestResultOutcome Outcome)>> RunTests(IUnitTestRun run);
    void OnRunAborted(IUnitTestRun run);
    Task CleanupAfterRun(IUnitTestRun run);
    Task BeforeLaunchFinished();
  }

  /// <summary>The host providers of the loaded parts, by id.</summary>
  [ShellComponent]
  public class UnitTestHost
  {
    private readonly ComponentContainer myProviders;

    public UnitTestHost(Lifetime lifetime, Shell shell)
    {
      myProviders = new ComponentContainer(lifetime, "Unit test host providers", shell.Container).RegisterParts<UnitTestHostProviderAttribute>(shell.Assemblies);
      myProviders.ComposeAll();
      ourInstance.Value = ourLastInstance = this;
    }

    private static readonly System.Threading.AsyncLocal<UnitTestHost> ourInstance = new System.Threading.AsyncLocal<UnitTestHost>();
    private static UnitTestHost ourLastInstance;

    /// <summary>The process's host: that of the shell started in this flow of work (several shells
    /// run side by side in the tests), else the last one started.</summary>
    public static UnitTestHost Instance => ourInstance.Value ?? ourLastInstance;

    public IHostProvider GetProvider(string id)
    {
      lock (myProviders) return myProviders.GetComponents<IHostProvider>().FirstOrDefault(p => p.ID == id);
    }
  }

  /// <summary>The plain host: runs the tests without profiling them.</summary>
  [UnitTestHostProvider]
  public class RunHostProvider : IHostProvider
  {
    public string ID => "Run";
    public HostProviderAvailability GetAvailability() => HostProviderAvailability.Available;
    public HostProviderAvailability GetAvailability(IUnitTestElement element) => HostProviderAvailability.Available;
    public bool SuppressBuild() => false;
    public ITaskRunnerHostController CreateHostController(IUnitTestLaunch launch) => new Controller();

    private class Controller : ITaskRunnerHostController
    {
      public string HostId => "Run";
      public IEnumerable<Type> GetSupplementaryContainerAttributeTypes() => Enumerable.Empty<Type>();
      public void CustomizeSettingsFor(IUnitTestLaunch launch, IUnitTestingSettings settings) { }
      public Task AfterLaunchStarted() => Task.CompletedTask;
      public Task PrepareForRun(IUnitTestRun run) => Task.CompletedTask;
      public Task<IReadOnlyList<(IUnitTestElement Test, UnitTestResultOutcome Outcome)>> RunTests(IUnitTestRun run) => Task.FromResult(TestProcess.Run(run.Elements, null));
      public void OnRunAborted(IUnitTestRun run) { }
      public Task CleanupAfterRun(IUnitTestRun run) => Task.CompletedTask;
      public Task BeforeLaunchFinished() => Task.CompletedTask;
    }
  }
}
