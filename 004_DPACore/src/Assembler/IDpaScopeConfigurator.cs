/*
 * Declares three setup callbacks, one per scope kind, each receiving the scope and the lifetime
 * that bounds it.
 */
using JetBrains.Lifetimes;

namespace DPA.Core.Assembler {
  public interface IDpaScopeConfigurator {
    void SetupSolutionScope(SolutionScope scope, Lifetime lifetime);

    void SetupProcessingScope(ProcessingScope scope, Lifetime lifetime);

    void SetupPresentationScope(PresentationScope scope, Lifetime lifetime);
  }
}
