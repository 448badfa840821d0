using JetBrains.Application.UI.ActionsRevised.Menu;

namespace JetBrains.dotCover.Interactive.Core.Infrastructure.Actions.Groups
{
  /// <summary>
  /// The actions of the coverage window's toolbar.
  /// </summary>
  public class CoverageExplorerActionGroup : IAction
  {
  }
}
