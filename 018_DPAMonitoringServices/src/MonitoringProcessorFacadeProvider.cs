/*
 * Holds the processor facade supplied by the container in a viewable property, so consumers read
 * it or subscribe to it through ProcessorFacade instead of depending on it directly.
 */
using DPA.Core.ControllerScope;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Util;

namespace DPA.Monitoring.Services
{
  // Hack to allow processor facade injection after SolutionComponent instantiation

  [SolutionComponent(Instantiation.ContainerAsyncPrimaryThread)]
  public class MonitoringProcessorFacadeProvider : IProcessorFacadeProvider, IStartupActivity
  {
    private readonly ViewableProperty<IProcessorFacade?> myProcessorFacade = new ViewableProperty<IProcessorFacade?>();

    /// <summary>
    /// A null facade is stored as is, and the property then reads null.
    /// </summary>
    public MonitoringProcessorFacadeProvider(IProcessorFacade? processorFacade)
    {
      myProcessorFacade.Value = processorFacade;
    }


    public IReadonlyProperty<IProcessorFacade?> ProcessorFacade => myProcessorFacade;
  }
}
