// Stand-in for the IDE backend's project tree view (JetBrains.RdBackend.Common.Features.ProjectModel.View.*,
// the batch cookie of JetBrains.RdBackend.Common.Features.Util.Tree):
// the tree of items the front end shows. Each project holds, per target framework, an analyzers
// folder with the project's analyzer references; items are kept by value, under one parent each.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Application.changes;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.References.Impl;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.References.Managers;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View
{
  [SolutionComponent]
  public class ProjectModelViewHost
  {
    private readonly Dictionary<object, object> myParents = new Dictionary<object, object>();
    private readonly Dictionary<object, List<object>> myChildren = new Dictionary<object, List<object>>();

    public bool HasItem(object item) => item != null && myParents.ContainsKey(item);

    /// <summary>A null parent stands for the root of the tree.</summary>
    public void AddItem(object item, object parent)
    {
      if (HasItem(item)) return;
      if (parent != null && !HasItem(parent)) throw new InvalidOperationException($"Parent item {parent} is not in the tree");
      myParents[item] = parent;
      Children(parent).Add(item);
    }

    public void RemoveItemIfExists(object item)
    {
      if (!HasItem(item)) return;
      foreach (var child in GetChildrenItems(item).ToList()) RemoveItemIfExists(child);
      Children(myParents[item]).Remove(item);
      myParents.Remove(item);
      myChildren.Remove(item);
    }

    public IEnumerable<object> GetChildrenItems(object item) => myChildren.TryGetValue(item ?? this, out var children) ? children : Enumerable.Empty<object>();

    private List<object> Children(object parent)
    {
      parent ??= this;
      if (!myChildren.TryGetValue(parent, out var children)) myChildren[parent] = children = new List<object>();
      return children;
    }
  }
}

namespace JetBrains.RdBackend.Common.Features.Util.Tree
{
  using JetBrains.RdBackend.Common.Features.ProjectModel.View;

  public static class ProjectModelViewHostEx
  {
    /// <summary>Nothing watches the stand-in's tree for changes, so a batch of them changes nothing.</summary>
    public static IDisposable CreateBatchCookie(this ProjectModelViewHost host) => new Lifetimes.DisposeAction(() => { });
  }
}

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View.References.Impl
{
  /// <summary>The tree item of an analyzer reference, which is also the project model element.</summary>
  public sealed class RoslynAnalyzerReference : IRoslynAnalyzerReference
  {
    private readonly IProject myProject;

    public RoslynAnalyzerReference(IProject project, TargetFrameworkId targetFrameworkId, string name)
    {
      myProject = project;
      TargetFrameworkId = targetFrameworkId;
      Name = name;
    }

    public string Name { get; }
    public TargetFrameworkId TargetFrameworkId { get; }
    public IProject GetProject() => myProject;
    public override string ToString() => Name;
  }
}

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View.References
{
  /// <summary>A diagnostic an analyzer reports, shown under its analyzer reference.</summary>
  public interface IRoslynAnalyzerDiagnostic
  {
    string Name { get; }
  }
}

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View.References.Managers
{
  /// <summary>The folders a project's references are shown in, one set per target framework.</summary>
  public abstract class ReferenceFolderMark
  {
    protected ReferenceFolderMark(IProject project, TargetFrameworkId targetFrameworkId)
    {
      Project = project;
      TargetFrameworkId = targetFrameworkId;
    }

    public IProject Project { get; }
    public TargetFrameworkId TargetFrameworkId { get; }
  }

  public sealed class AnalyzersFolderMark : ReferenceFolderMark
  {
    public AnalyzersFolderMark(IProject project, TargetFrameworkId targetFrameworkId) : base(project, targetFrameworkId) { }
    public override string ToString() => $"Analyzers ({TargetFrameworkId})";
  }

  public class ProjectReferenceManager
  {
    private readonly List<ReferenceFolderMark> myMarks = new List<ReferenceFolderMark>();
    public ProjectReferenceManager(IProject project)
    {
      foreach (var framework in project.GetAllTargetFrameworks())
        myMarks.Add(new AnalyzersFolderMark(project, framework.FrameworkId));
    }

    public IEnumerable<ReferenceFolderMark> FolderMarks => myMarks;
    public T GetFolderMark<T>(TargetFrameworkId targetFrameworkId) where T : ReferenceFolderMark =>
      myMarks.OfType<T>().FirstOrDefault(m => Equals(m.TargetFrameworkId, targetFrameworkId));
  }
}

namespace JetBrains.RdBackend.Common.Features.ProjectModel.View.Appenders
{
  /// <summary>Puts each project's reference folders and analyzer references into the tree, and
  /// follows the analyzer references the solution announces added or removed.</summary>
  [SolutionComponent]
  public class ProjectReferencesAppender
  {
    private readonly Dictionary<IProject, ProjectReferenceManager> myManagers = new Dictionary<IProject, ProjectReferenceManager>();
    private readonly ProjectModelViewHost myViewHost;

    public ProjectReferencesAppender(Lifetime lifetime, ISolution solution, ProjectModelViewHost viewHost, ChangeManager changeManager)
    {
      myViewHost = viewHost;
      changeManager.Changed2.Advise(lifetime, args => Follow(args.ChangeMap.GetChange<ProjectModelChange>(solution)));
      foreach (var project in solution.GetAllProjects())
      {
        var manager = myManagers[project] = new ProjectReferenceManager(project);
        viewHost.AddItem(project, null);
        foreach (var mark in manager.FolderMarks)
          viewHost.AddItem(mark, project);
        foreach (var reference in project.GetAnalyzerReferences())
          viewHost.AddItem(reference, manager.GetFolderMark<AnalyzersFolderMark>(reference.TargetFrameworkId));
      }
    }

    public ProjectReferenceManager GetManager(IProject project) => myManagers.TryGetValue(project, out var manager) ? manager : null;

    private void Follow(ProjectModelChange change)
    {
      if (change == null) return;
      if (change.ProjectModelElement is IRoslynAnalyzerReference reference && GetManager(reference.GetProject()) is { } manager)
      {
        if (change.IsAdded) myViewHost.AddItem(reference, manager.GetFolderMark<AnalyzersFolderMark>(reference.TargetFrameworkId));
        if (change.IsRemoved) myViewHost.RemoveItemIfExists(reference);
      }
      foreach (var child in change.GetChildren()) Follow(child);
    }
  }
}
