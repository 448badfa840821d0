/*
 * Supplies IDE-specific answers with defaults: no ETW install action, no action transformer, and
 * not Rider; a derived class overrides the virtual members to change them.
 */
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.IDE.UI;
using JetBrains.ProjectModel;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  [SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class IdeCustomization
  {
    public virtual bool IsInstallETWActionAvailable() => false;

    [CanBeNull]
    public virtual ActionModelTransformer GetActionTransformer()
    {
      return null;
    }

    public virtual bool IsRider() => false;
  }
}
