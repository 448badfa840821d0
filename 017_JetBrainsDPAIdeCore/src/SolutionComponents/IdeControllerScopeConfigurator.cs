using System.Collections.Generic;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using JetBrains.Application.Parts;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  /// <summary>
  /// What the product adds to the controller scope: the solution's processor facade providers (the
  /// analysis's and the monitoring's).
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class IdeControllerScopeConfigurator : IControllerScopeConfigurator
  {
    private readonly IProcessorFacadeProvider[] myProviders;

    public IdeControllerScopeConfigurator(IEnumerable<IProcessorFacadeProvider> providers) => myProviders = providers.ToArray();

    public void SetupControllerScope(ControllerScope scope, Lifetime lifetime) =>
      scope.Builder.Treat<IProcessorFacadeProvider[]>().AsInstance(myProviders);
  }
}
