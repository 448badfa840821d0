/*
 * Connects the DPA enabled setting to the solution's protocol model once the solution has loaded,
 * and starts DPA work whenever it is enabled. The setting's value flows into the model's Enabled
 * property, and the model's SetEnabled signal writes back to the setting. Each time Enabled
 * becomes true, a background task builds a SolutionScope and its ControllerScope, registers them
 * with the facade provider and the scope component, and then runs the scope under a main-thread
 * read. All of this is tied to a lifetime that ends when DPA is disabled again or the solution
 * closes, whichever happens first.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.Application.Threading.Tasks;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using JetBrains.DPA.Ide.Core.Assembler;
using DPA.Core.Settings;
using DPA.Core.SolutionComponents;
using DPA.Core.SolutionComponents.DPA;
using JetBrains.Core;
using JetBrains.IDE.UI.Extensions;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Tasks;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;
using JetBrains.Util.Logging;
using JetBrains.Util.Special;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.Notifications;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class IdeDpaEntryPoint : ISolutionLoadTasksAsLateAsPossibleListener
  {
    private readonly Lifetime myLifetime;
    private readonly IsIdeDpaEnabledComponent myIsEnabledComponent;
    private readonly IDpaScopeConfigurator myDpaScopeExtension;
    private readonly ContainerComponents myContainerComponents;
    private readonly DpaProcessorFacadeProvider myDpaProcessorFacadeProvider;
    private readonly SolutionScopeComponent mySolutionScopeComponent;
    private readonly IControllerScopeConfigurator myControllerScopeConfigurator;
    static readonly ILogger ourLogger = JetBrains.Util.Logging.Logger.GetLogger<IdeDpaEntryPoint>();

    public IdeDpaEntryPoint(
      Lifetime lifetime,
      IsIdeDpaEnabledComponent isEnabledComponent,
      IDpaScopeConfigurator dpaScopeExtension,
      ContainerComponents containerComponents,
      DpaProcessorFacadeProvider dpaProcessorFacadeProvider,
      SolutionScopeComponent solutionScopeComponent,
      IControllerScopeConfigurator controllerScopeConfigurator)
    {
      myLifetime = lifetime;
      myIsEnabledComponent = isEnabledComponent;
      myDpaScopeExtension = dpaScopeExtension;
      myContainerComponents = containerComponents;
      myDpaProcessorFacadeProvider = dpaProcessorFacadeProvider;
      mySolutionScopeComponent = solutionScopeComponent;
      myControllerScopeConfigurator = controllerScopeConfigurator;
    }

    public async Task OnSolutionLoadAsLateAsPossibleAsync(OuterLifetime outerLifetime, ISolutionLoadTasksSchedulerThreading threading)
    {
      // Yields first so this late-load work does not block the load scheduler's current step.
      await threading.YieldToIfNeeded(outerLifetime);
      ourLogger.Verbose("Initializing IdeDpaEntryPoint");

      var dpaModel = myContainerComponents.DpaModelContainer.Model;

      // Binding the setting to the model first means the model's Enabled already carries the
      // stored value before the View below subscribes.
      myIsEnabledComponent.IsEnabled.FlowIntoRd(myLifetime, dpaModel.Enabled);
      // Requests from the model to change the setting are routed into IsIdeDpaEnabledComponent,
      // whose property then flows back into Enabled through the binding above.
      dpaModel.SetEnabled.Advise(myLifetime, myIsEnabledComponent.SetEnabled);

      // View invokes the callback for the current value and for each change, giving it a lifetime
      // that ends when the value changes; a true value followed by false therefore terminates
      // everything started for that enabled period.
      dpaModel.Enabled.View(myLifetime, (dpaEnabledLifetime, isEnabled) =>
      {
        ourLogger.Verbose($"dpaModel.Enabled {dpaModel.Enabled}");
        if (!isEnabled)
          return;

        // The intersection ends as soon as either input ends. For example, if the solution closes
        // while DPA stays enabled, the scope lifetime still terminates.
        var untilSolutionLifetime = myContainerComponents.Solution.GetSolutionLifetimes().UntilSolutionCloseLifetime;
        var intersection = untilSolutionLifetime.Intersect(Lifetime.Define(dpaEnabledLifetime, "DpaSolutionScope").Lifetime);

        // The combined id only labels the lifetime for diagnostics.
        var dpaLifetime = intersection.With((lifetime) => lifetime.Id = "DpaSolutionScope&UntilSolutionClose");

        // Fire-and-forget through NoAwait: the View callback returns immediately, and scope
        // creation continues in the background.
        ShellLifetimes.StartBackgroundAsync(dpaLifetime, async () =>
        {
          ourLogger.Verbose(@"Try start create SolutionScope");
          // TryExecute runs the body only while dpaLifetime is alive and reports failure through
          // Succeed instead of throwing, so disabling DPA mid-creation ends the task quietly.
          var creationResult = dpaLifetime.TryExecute(() =>
          {
            var scope = new SolutionScope(dpaLifetime, new CommonIdeDpaScopeConfigurator(myDpaScopeExtension, myContainerComponents), Array.Empty<BeatyBit.Armature.Core.Builder>());
            // The facade and the scope component are published before the controller scope is
            // built, so anything it resolves can already see the new scope.
            myDpaProcessorFacadeProvider.SetFacade(dpaLifetime, scope);
            mySolutionScopeComponent.SolutionScope = scope;
            // The mediator of the runs lives as long as the scope, over the scope's services.
            var controllerScope = new ControllerScope(dpaLifetime, myControllerScopeConfigurator, scope.Builder);
            // Building the mediator here creates it immediately instead of waiting for a first
            // request.
            controllerScope.Builder.Build<IRiderMediator>();
            mySolutionScopeComponent.SetControllerScope(dpaLifetime, controllerScope);
            return scope;
          });

          ourLogger.Verbose($"creationResult {creationResult}");

          // On a failed creation nothing has been run, so the task simply ends; the cause appears
          // only in the log line above.
          if (!creationResult.Succeed)
            return;

          // Runs the scope under a main-thread read, again guarded by dpaLifetime; the run result
          // is only logged.
          await ShellLifetimes.StartMainRead(dpaLifetime, () =>
          {
            ourLogger.Verbose(@"Run SolutionScope");
            var solutionScope = creationResult.Value;
            var runResult = dpaLifetime.TryExecute(() => solutionScope.Run());
            ourLogger.Verbose($"Run result {runResult}");
          });
        }).NoAwait();
      });
    }
  }
}
