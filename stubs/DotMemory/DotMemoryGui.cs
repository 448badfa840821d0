// Stand-in for the memory profiler's user interface (the profiler engine's JetBrains.dotMemory.* and
// JetBrains.DotMemory.Rider.GUI.*, JetBrains.Profiler.Home.*) and the application environment's
// shutdown requests: the global scope that the Rider flavour's GUI scope fills, the services it
// registers, and the launcher that shows the profiler's main view off-screen in the IDE.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Armature;
using Armature.Core;
using Avalonia.Styling;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Threading;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.AvaloniaExternal.Host.Startup;
using JetBrains.AvaloniaExternal.Host.Theming;
using JetBrains.Collections.Viewable;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.dotMemory.Home.Presentation.Services;
using JetBrains.dotMemory.Model.Interface;
using JetBrains.dotMemory.Presentation.Standalone;
using JetBrains.dotMemory.Profiling.v1;
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping;
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping.ProbingScope;
using JetBrains.DotMemory.Rider.GUI.ViewModels;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Home.Presentation.Services;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model.BackgroundTask;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Rider.Model.MessageBox;
using JetBrains.Rider.Model.Notifications;
using JetBrains.UI.Avalonia.OldTheming;
using JetBrains.UI.Icons;

namespace JetBrains.Application.Environment
{
  [ShellComponent]
  public class ApplicationShutdownRequests
  {
    public Collections.Viewable.ISignal<JetBrains.Core.Unit> Requested { get; } = new Collections.Viewable.Signal<JetBrains.Core.Unit>();
    public bool IsShutdownRequested { get; private set; }

    public void ShutdownRequested()
    {
      IsShutdownRequested = true;
      Requested.Fire(JetBrains.Core.Unit.Instance);
    }
  }
}

namespace JetBrains.Profiler.Home.Presentation.Services
{
  public enum WindowState { Normal, Minimized, Maximized }

  public interface IMainWindowStateService
  {
    IDataProvider<WindowState> WindowState { get; }
  }

  public interface IHomeActivator
  {
    IDataProvider<bool> IsActive { get; }
  }
}

namespace JetBrains.Profiler.Home.Presentation.Assembler.Scoping
{
  public interface IProfileItemScope
  {
    Builder Builder { get; }
  }
}

namespace JetBrains.dotMemory.Home.Presentation.Services
{
  public interface IIsApplicationActiveState
  {
    IDataProvider<bool> IsActive { get; }
  }
}

namespace JetBrains.dotMemory.Model.Interface
{
  /// <summary>Which snapshots a workspace lists.</summary>
  public interface ISnapshotFilterFactory
  {
    Func<string, bool> CreateFilter();
  }
}

namespace JetBrains.dotMemory.Core
{
  /// <summary>The workspaces this instance of the profiler has open.</summary>
  public class CurrentDmInstanceOpenedWorkspaces
  {
    public ISet<string> Workspaces { get; } = new HashSet<string>();
  }
}

namespace JetBrains.dotMemory.Profiling.v1
{
  public enum RunningMode { Stopped, Running }
}

namespace JetBrains.dotMemory.StandaloneComponents.Backend.Pipeline
{
  public class ProfilerStateTracker
  {
    public IProperty<IProperty<RunningMode>> RunningState { get; } = new Property<IProperty<RunningMode>>("RunningState", null);
  }
}

namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping.ProbingScope
{
  public interface IProbeStateTransform
  {
    string Transform(string probeState);
  }
}

namespace JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping
{
  public interface IProfilingSessionController
  {
    void Activate(Lifetime lifetime);
  }

  public delegate void ShowFloatingProfilingControllerForProfilingSession(IProfilingSessionController controller);

  /// <summary>The scope of one profiling session: creates its services.</summary>
  public interface IProfilingSessionScope
  {
    T Create<T>();
  }

  /// <summary>Shows a view model's control somewhere.</summary>
  public abstract class ControlViewer
  {
    public abstract void Show(object viewModel);
  }

  /// <summary>What a flavour of the user interface adds to the profiler's scopes.</summary>
  public interface IGuiScope
  {
    void RegisterGlobalScopeHomeServices(Lifetime homeLifetime, IFactory factory, IComponentContainer shellComponentContainer, Builder builder);
    void RegisterWorkspaceScopeUiServices(Lifetime guiLifetime, IFactory factory, IReadonlyCollectionEvents<IProfilingSessionScope> profilingSessionScopes, Builder builder);
    void RegisterProbingScopeUiServices(Lifetime probingLifetime, IFactory factory, Builder builder);
  }

  public static class ProfilingSessionControllerEx
  {
    /// <summary>Activates the controller the provider holds for as long as the lifetime lives.</summary>
    public static void Activate(this IDataProvider<IProfilingSessionController> provider, Lifetime lifetime) => provider.Value?.Activate(lifetime);
  }

  public class ProfilingSessionScopes : ViewableSet<IProfilingSessionScope>, IReadonlyCollectionEvents<IProfilingSessionScope>
  {
  }
}

namespace JetBrains.dotMemory.Assembler
{
  public static class ConstructorEx
  {
    public static IDataProvider<T> AsDataProvider<T>(T value) => DataProviders.Create(value);
  }
}

namespace JetBrains.dotMemory.Presentation.Interface.Standalone.StartScreen
{
  public interface IGlobalHomeActivator : IHomeActivator
  {
  }

  public class GlobalHomeActivator : IGlobalHomeActivator
  {
    public GlobalHomeActivator(IDataProvider<bool> isActive) { IsActive = isActive; }
    public IDataProvider<bool> IsActive { get; }
  }
}

namespace JetBrains.dotMemory.Home.GUI.Avalonia.Assembler.Scoping
{
  using JetBrains.dotMemory.Presentation.Interface.Standalone.StartScreen;
  using JetBrains.Profiler.Home.Presentation.Assembler.Scoping;

  /// <summary>The scope of one profile item: its own builder over the home scope's.</summary>
  public class DotMemoryProfileItemScope : IProfileItemScope
  {
    public DotMemoryProfileItemScope(Lifetime lifetime, Builder parentBuilder, IComponentContainer shell, IHomeActivator homeActivator)
    {
      Builder = new Builder(parentBuilder);
      Builder.Treat<IHomeActivator>().AsInstance(homeActivator);
      Builder.Treat<IGlobalHomeActivator>().AsInstance(new GlobalHomeActivator(homeActivator.IsActive));
    }

    public Builder Builder { get; }
  }
}

namespace JetBrains.dotMemory.Presentation.Standalone
{
  /// <summary>The profiler application: it asks the environment to shut down when it exits.</summary>
  public class DotMemoryRider
  {
    private readonly Application.Environment.ApplicationShutdownRequests myShutdownRequests;

    public DotMemoryRider(Application.Environment.ApplicationShutdownRequests shutdownRequests) { myShutdownRequests = shutdownRequests; }

    public void Exit() => myShutdownRequests.ShutdownRequested();
  }
}

namespace JetBrains.dotMemory.Presentation.Standalone.Notifications
{
  public class Notification
  {
    public Notification(string title, string text)
    {
      Title = title;
      Text = text;
    }

    public string Title { get; }
    public string Text { get; }
  }

  public interface INotifyUser
  {
    void AddNotification(Lifetime lifetime, Notification notification);
  }
}

namespace JetBrains.DotMemory.Rider.GUI
{
  /// <summary>The projects of the IDE's solution that can be run and profiled.</summary>
  public class RunnableSolutionProjects
  {
    public ISet<string> ProjectNames { get; } = new HashSet<string>();
  }
}

namespace JetBrains.DotMemory.Rider.GUI.ViewModels
{
  public class MainRiderViewModel
  {
    public MainRiderViewModel(IMainWindowStateService windowStateService, IIsApplicationActiveState applicationActiveState)
    {
      WindowStateService = windowStateService;
      ApplicationActiveState = applicationActiveState;
    }

    public IMainWindowStateService WindowStateService { get; }
    public IIsApplicationActiveState ApplicationActiveState { get; }
  }
}

namespace JetBrains.DotMemory.Rider.GUI.Views
{
  /// <summary>Shows a view model in the main tool window.</summary>
  public class RiderControlViewer : ControlViewer
  {
    public object Shown { get; private set; }
    public override void Show(object viewModel) => Shown = viewModel;
  }
}

namespace JetBrains.DotMemory.Rider.GUI.Components
{
  using JetBrains.DotMemory.Rider.GUI;

  public class IsApplicationActiveStateDummy : IIsApplicationActiveState
  {
    public IDataProvider<bool> IsActive { get; } = DataProviders.Create(true);
  }

  /// <summary>While filtering by solution is on, only snapshots of the solution's runnable projects are listed.</summary>
  public class SnapshotBySolutionFilterFactory : ISnapshotFilterFactory
  {
    private readonly IDataController<bool> myFilterBySolution;
    private readonly RunnableSolutionProjects myProjects;

    public SnapshotBySolutionFilterFactory(IDataController<bool> filterBySolution, RunnableSolutionProjects projects)
    {
      myFilterBySolution = filterBySolution;
      myProjects = projects;
    }

    public Func<string, bool> CreateFilter() => project => !myFilterBySolution.Value || myProjects.ProjectNames.Contains(project);
  }

  public class RiderProbeStateTransform : IProbeStateTransform
  {
    public string Transform(string probeState) => probeState;
  }

  /// <summary>Loads the theme the IDE selects into the application.</summary>
  [ShellComponent]
  public class ThemeLoader : IThemeLoader
  {
    public bool IsDark { get; private set; }
    public IViewableProperty<SupportedThemes> ThemeSelected { get; } = new ViewableProperty<SupportedThemes>(SupportedThemes.Light);
    public ISimpleSignal ThemeLoaded { get; } = new SimpleSignal("ThemeLoaded");

    public void LoadTheme(Avalonia.Application application, SupportedThemes themeType)
    {
      IsDark = themeType == SupportedThemes.Darcula || themeType == SupportedThemes.DarkContrast;
      application.RequestedThemeVariant = themeType == SupportedThemes.Follow ? ThemeVariant.Default : IsDark ? ThemeVariant.Dark : ThemeVariant.Light;
      ThemeLoaded.Fire();
    }

    public bool TryGetIconId(string key, out IconId iconId)
    {
      iconId = null;
      return false;
    }
  }
}

namespace JetBrains.DotMemory.Rider.GUI.Assembling
{
  using JetBrains.Application.Progress;
  using JetBrains.Application.UI.Controls.FileSystem;

  /// <summary>
  /// The profiler's global scope: a builder that the GUI scope fills with the home and workspace
  /// services, over the shell's components. The application's own file dialogs and task executor
  /// (the types of the shell's assemblies that implement them for the IDE's models) are registered
  /// once the launcher has the models.
  /// </summary>
  public class RiderGlobalScope
  {
    private readonly Lifetime myLifetime;
    private readonly IComponentContainer myShell;

    public RiderGlobalScope(Lifetime lifetime, IComponentContainer shell, DotMemoryRider application, IGuiScope guiScope)
    {
      myLifetime = lifetime;
      myShell = shell;
      Builder = new Builder();
      Factory = new BuilderFactory(Builder);
      Builder.Treat<DotMemoryRider>().AsInstance(application);
      Builder.Treat<IFactory>().AsInstance(Factory);
      Builder.Treat<IProperty<RunningMode>>().AsCreatedWith(() => new Property<RunningMode>("RunningMode", RunningMode.Stopped));
      Builder.Treat<RunnableSolutionProjects>().AsSingleton();
      guiScope.RegisterGlobalScopeHomeServices(lifetime, Factory, shell, Builder);
      guiScope.RegisterWorkspaceScopeUiServices(lifetime, Factory, ProfilingSessionScopes, Builder);
      guiScope.RegisterProbingScopeUiServices(lifetime, Factory, Builder);
      (shell as ComponentContainer)?.RegisterValue(this);
    }

    public Builder Builder { get; }
    public IFactory Factory { get; }
    public ProfilingSessionScopes ProfilingSessionScopes { get; } = new ProfilingSessionScopes();
    public MainRiderViewModel MainViewModel { get; private set; }

    /// <summary>Registers the models and the application's implementations of the services that use them.</summary>
    public void RegisterModels(DialogModel dialogModel, BackgroundTasksModel backgroundTasksModel)
    {
      Builder.Treat<DialogModel>().AsInstance(dialogModel);
      Builder.Treat<BackgroundTasksModel>().AsInstance(backgroundTasksModel);
      Builder.Treat<Lifetime>().AsInstance(myLifetime);
      Builder.Treat<Application.Settings.ISettingsStore>().AsCreatedWith(() => myShell.GetComponent<Application.Settings.ISettingsStore>());
      RegisterImplementation<ICommonFileDialogs>();
      RegisterImplementation<ITaskExecutor>();
    }

    private void RegisterImplementation<T>()
    {
      var type = (myShell as ComponentContainer)?.PartTypes.Select(part => part.Assembly).Distinct()
        .SelectMany(assembly => assembly.GetTypes())
        .FirstOrDefault(t => !t.IsAbstract && typeof(T).IsAssignableFrom(t) && t.GetCustomAttribute<ShellComponentAttribute>() == null);
      if (type == null) return;
      var constructor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
      Builder.Treat<T>().AsCreatedWith(() => (T) constructor.Invoke(constructor.GetParameters()
        .Select(p => Builder.Inner.Build(p.ParameterType, null, null)).ToArray())).AsSingleton();
    }

    /// <summary>Starts the services that work without being asked: the main view model.</summary>
    public void RunActiveServices() => MainViewModel ??= Factory.Create<MainRiderViewModel>();
  }

  /// <summary>The application's model with the IDE backend: the names of the solution's runnable projects.</summary>
  public class DotMemoryBackendModel : RdExtBase
  {
    public DotMemoryBackendModel()
    {
      RunnableProjects = Child("runnableProjects", new RdProperty<List<string>>(SerializersEx.List(Serializers.ReadString), SerializersEx.List(Serializers.WriteString)));
    }

    public RdProperty<List<string>> RunnableProjects { get; }
  }

  public class DotMemoryRiderModel : RdExtBase
  {
  }

  /// <summary>Shows the profiler's main view off-screen in the IDE.</summary>
  public class DotMemoryAppLauncher : OffscreenApplicationLauncher<DotMemoryBackendModel, DotMemoryRiderModel>
  {
    private readonly RiderGlobalScope myScope;

    public DotMemoryAppLauncher(RiderGlobalScope scope, IThemeLoader themeLoader, IThreading threading, Action terminationCleanup)
      : base(themeLoader, terminationCleanup, false)
    {
      myScope = scope;
    }

    protected override DotMemoryBackendModel CreateBackendAppModel() => new DotMemoryBackendModel();
    protected override DotMemoryRiderModel CreateRiderAppModel() => new DotMemoryRiderModel();

    protected override void ConfigureModels(DotMemoryBackendModel backendAppModel, DotMemoryRiderModel riderAppModel, DialogModel dialogModel,
      NotificationsModel notificationsModel, MessageBoxModel messageBoxModel, BackgroundTasksModel backgroundTasksModel, Lifetime lifetime)
    {
      myScope.RegisterModels(dialogModel, backgroundTasksModel);
      var projects = myScope.Factory.Create<RunnableSolutionProjects>().ProjectNames;
      backendAppModel.RunnableProjects.Advise(lifetime, names =>
      {
        projects.Clear();
        projects.UnionWith(names);
      });
    }

    protected override IEnumerable<MainToolWindowControl> CreateMainViews(DotMemoryBackendModel backendAppModel, DotMemoryRiderModel riderAppModel, Lifetime lifetime)
    {
      myScope.RunActiveServices();
      return new[] { new MainToolWindowControl("dotMemory") { DataContext = myScope.MainViewModel } };
    }
  }
}
