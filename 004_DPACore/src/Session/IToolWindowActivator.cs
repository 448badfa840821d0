/*
 * Activates a given tool window tab for a solution.
 */
using JetBrains.ProjectModel;
using JetBrains.Rider.Model;

namespace DPA.Core.Session
{
  public interface IToolWindowActivator
  {
    void Activate(ToolWindowTab issueToolWindow, ISolution solution);
  }
}
