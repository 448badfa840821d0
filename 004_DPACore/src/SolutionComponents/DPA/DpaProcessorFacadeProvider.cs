using DPA.Core.ControllerScope;
using JetBrains.Application.Parts;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace DPA.Core.SolutionComponents.DPA
{
  /// <summary>
  /// Gives the mediator the solution scope while it lives; empty before the scope is built and
  /// after it ends.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class DpaProcessorFacadeProvider : IProcessorFacadeProvider
  {
    private readonly ViewableProperty<IProcessorFacade> myProcessorFacade = new ViewableProperty<IProcessorFacade>(null);

    public IReadonlyProperty<IProcessorFacade> ProcessorFacade => myProcessorFacade;

    public void SetFacade(Lifetime lifetime, IProcessorFacade facade)
    {
      myProcessorFacade.Value = facade;
      lifetime.OnTermination(() =>
      {
        if (myProcessorFacade.Value == facade)
          myProcessorFacade.Value = null;
      });
    }
  }
}
