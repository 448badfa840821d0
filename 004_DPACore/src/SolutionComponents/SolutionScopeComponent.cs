using DPA.Core.Assembler;
using JetBrains.Application.Parts;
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
  }
}
