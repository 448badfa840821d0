/*
 * Registers the services the dotMemory GUI needs when it is hosted inside Rider, across three
 * scopes: global home, workspace UI and probing. The home scope creates one boolean controller and
 * hands the same instance both to the container and to the snapshot filter factory, so whatever
 * sets that value is what the filter reads. Window state and application-active state are served
 * by placeholder implementations, and profile item scopes are replaced with the Rider variant. The
 * workspace scope substitutes Rider-specific viewers and probe state transforms, then activates a
 * session controller for each profiling session scope for as long as that scope lives.
 */
using Armature;
using Armature.Core;
using JetBrains.Application.Components;
using JetBrains.Application.UI.Components;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;
using JetBrains.dotMemory.Assembler;
using JetBrains.dotMemory.Core;
using JetBrains.dotMemory.Home.Presentation.Services;
using JetBrains.dotMemory.Model.Interface;
using JetBrains.dotMemory.Presentation.Interface.Standalone.StartScreen;
using JetBrains.dotMemory.Profiling.v1;
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping;
using JetBrains.dotMemory.StandaloneComponents.Assembler.Scoping.ProbingScope;
using JetBrains.dotMemory.StandaloneComponents.Backend.Pipeline;
using JetBrains.DotMemory.Rider.GUI;
using JetBrains.DotMemory.Rider.GUI.Components;
using JetBrains.DotMemory.Rider.GUI.ViewModels;
using JetBrains.DotMemory.Rider.GUI.Views;
using JetBrains.Lifetimes;
using JetBrains.Profiler.Home.Presentation.Assembler.Scoping;
using JetBrains.Profiler.Home.Presentation.Services;

namespace JetBrains.Profilers.Rider.Gui;

public class DotMemoryRiderGuiScope : IGuiScope
{
  public void RegisterGlobalScopeHomeServices(Lifetime homeLifetime, IFactory factory, IComponentContainer shellComponentContainer, Builder builder)
  {
    // Starts as false; this single instance is registered below and also captured by the snapshot
    // filter factory, so both share one value.
    IDataController<bool> filterBySolution = DataProviders.Create(false);
    builder.Treat<IDataController<bool>>().AsInstance(filterBySolution);
    builder.Treat<MainRiderViewModel>().AsIs().AsSingleton(homeLifetime);
    builder.Treat<IsApplicationActiveStateDummy>().AsIs().AsSingleton(homeLifetime);
    builder.Treat<IIsApplicationActiveState>().As<IsApplicationActiveStateDummy>();
    builder.Treat<IMainWindowStateService>().AsCreated<DummyWindowStateService>().AsSingleton(homeLifetime);
    // The override replaces any earlier IProfileItemScope registration; each creation receives the
    // activator and builds a Rider scope bound to the home lifetime and the shell container.
    builder.TreatOverride<IProfileItemScope>().AsCreatedWith<IHomeActivator>(activator => new RiderDotMemoryProfileItemScope(homeLifetime, builder, shellComponentContainer, activator));
    builder.Treat<ISnapshotFilterFactory>().AsCreatedWith(() => new SnapshotBySolutionFilterFactory(filterBySolution, factory.Create<RunnableSolutionProjects>())).AsSingleton();
    builder.Treat<CurrentDmInstanceOpenedWorkspaces>().AsSingleton();
  }

  public void RegisterWorkspaceScopeUiServices(Lifetime guiLifetime, IFactory factory, IReadonlyCollectionEvents<IProfilingSessionScope> profilingSessionScopes, Builder builder)
  {
    // Its handler ignores the session it receives, so requests to show the floating profiling
    // controller do nothing.
    var nopFloatingController = new ShowFloatingProfilingControllerForProfilingSession(_ => { });

    builder.Treat<ProfilerStateTracker>().AsIs().AsSingleton();
    builder.Treat<IProbeStateTransform>().AsInstance(new RiderProbeStateTransform());
    builder.Treat<IDataProvider<ShowFloatingProfilingControllerForProfilingSession>>().AsCreatedWith(() => ConstructorEx.AsDataProvider(nopFloatingController));
    
    builder.Treat<ControlViewer>().AsCreated<RiderControlViewer>().AsSingleton(guiLifetime);
    
    var profilerStateTracker = factory.Create<ProfilerStateTracker>();
    
    profilerStateTracker.RunningState.Value = factory.Create<IProperty<RunningMode>>();

    // Runs for each profiling session scope, with a lifetime per item, so each controller
    // activation ends when that item's lifetime ends.
    profilingSessionScopes.ForEachItem(guiLifetime, (lifetime, scope) =>
    {
      scope.Create<IDataProvider<IProfilingSessionController>>().Activate(lifetime);
    });
  }

  /// <summary>
  /// The probing scope gets no extra registrations in the Rider host.
  /// </summary>
  public void RegisterProbingScopeUiServices(Lifetime probingLifetime, IFactory factory, Builder builder)
  {
  }
}
