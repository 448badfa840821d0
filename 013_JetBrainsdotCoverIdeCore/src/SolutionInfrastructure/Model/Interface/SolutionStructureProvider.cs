/*
 * Tracks the open solution and describes its projects as nodes of the coverage tree. A shell-wide
 * tracker holds the current solution, and a per-solution registrar fills and clears it. The
 * structure provider walks all projects on demand and, from the project model's change events,
 * signals each project that changed or left.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Application;
using JetBrains.Application.changes;
using JetBrains.DataFlow;
using JetBrains.dotCover.Workspace.Contract.SolutionBasedCoverageTree;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.Ide.Core.SolutionInfrastructure.Model.Interface
{
  public interface ISolutionStateTracker
  {
    /// <summary>The open solution; null when none is open.</summary>
    ISolution Solution { get; }
  }

  [ShellComponent]
  public class SolutionStateTracker : ISolutionStateTracker
  {
    public ISolution Solution { get; private set; }

    [SolutionComponent]
    internal class Registrar
    {
      public Registrar(Lifetime lifetime, ISolution solution, SolutionStateTracker tracker)
      {
        // Sets the tracker when the solution's component is created and resets it to null when the
        // solution's lifetime ends, so Solution is null between solutions.
        lifetime.Bracket(() => tracker.Solution = solution, () => tracker.Solution = null);
      }
    }
  }

  public interface ISolutionStructureProvider
  {
    void TraverseSolutionTree(Action<SolutionFolderNode> onFolder, Action<ProjectNode> onProject);
    /// <summary>Fires with the id of a project that left the solution.</summary>
    ISignal<string> ProjectNodeRemoved { get; }
    ISignal<ProjectNodeChangedArgs> ProjectNodeChanged { get; }
  }

  /// <summary>
  /// The solution's projects as coverage tree nodes; a project builds the assembly its project file
  /// names, or its own name.
  /// </summary>
  [SolutionComponent]
  public class SolutionStructureProvider : ISolutionStructureProvider
  {
    private readonly ISolution mySolution;

    public SolutionStructureProvider(Lifetime lifetime, ISolution solution, ChangeManager changeManager)
    {
      mySolution = solution;
      changeManager.Changed2.Advise(lifetime, args =>
      {
        // Only the direct children of the solution's change are visited. If there is no change for
        // this solution, nothing fires.
        var change = args.ChangeMap.GetChange<ProjectModelChange>(solution);
        foreach (var projectChange in change?.GetChildren() ?? Enumerable.Empty<ProjectModelChange>())
        {
          if (!(projectChange.ProjectModelElement is IProject project))
            continue;
          // A removed project is reported by its Guid string, the same id CreateNode gives its
          // node. Any other change rebuilds the whole node.
          if (projectChange.IsRemoved)
            ProjectNodeRemoved.Fire(project.Guid.ToString());
          else
            ProjectNodeChanged.Fire(new ProjectNodeChangedArgs(CreateNode(project)));
        }
      });
    }

    public ISignal<string> ProjectNodeRemoved { get; } = new Signal<string>(nameof(SolutionStructureProvider) + "." + nameof(ProjectNodeRemoved));
    public ISignal<ProjectNodeChangedArgs> ProjectNodeChanged { get; } = new Signal<ProjectNodeChangedArgs>(nameof(SolutionStructureProvider) + "." + nameof(ProjectNodeChanged));

    public void TraverseSolutionTree(Action<SolutionFolderNode> onFolder, Action<ProjectNode> onProject)
    {
      // The root folder bears the solution's name and comes first. Projects follow as a flat list.
      onFolder(new SolutionFolderNode(mySolution.Name));
      foreach (var project in mySolution.GetAllProjects())
        onProject(CreateNode(project));
    }

    private static ProjectNode CreateNode(IProject project)
    {
      // Reads the project file from disk on each call and takes the first AssemblyName element in
      // any namespace, trimmed.
      var assemblyName = XDocument.Load(project.Location).Descendants().FirstOrDefault(e => e.Name.LocalName == "AssemblyName")?.Value.Trim();
      // A missing, empty or blank AssemblyName falls back to the project name, so a project named
      // Foo with none builds Foo.
      return new ProjectNode(project.Guid.ToString(), project.Name, new[] { new OutputAssembly(string.IsNullOrEmpty(assemblyName) ? project.Name : assemblyName) });
    }
  }
}
