using DPA.Core.Assembler;
using DPA.Core.ControllerScope;
using JetBrains.Application.Parts;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace DPA.Core.SolutionComponents
{
  /// <summary>
  /// The solution scope of the running analysis, set by the entry point once the scope is built.
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class SolutionScopeComponent : ISolutionScopeComponent
  {
    public SolutionScope SolutionScope { get; set; }

    public T Build<T>() => SolutionScope.Builder.Build<T>();

    /// <summary>
    /// The scope of the mediator that the IDE tells of the processes it starts or attaches to; null
    /// while the analysis is off.
    /// </summary>
    public Assembler.ControllerScope ControllerScope { get; private set; }

    public IRiderMediator Mediator => ControllerScope?.Builder.Build<IRiderMediator>();

    public void SetControllerScope(Lifetime lifetime, Assembler.ControllerScope scope)
    {
      ControllerScope = scope;
      lifetime.OnTermination(() =>
      {
        if (ControllerScope == scope) ControllerScope = null;
      });
    }
  }
}
