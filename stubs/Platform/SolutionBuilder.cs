// Stand-in for the platform's solution builder, document manager and projects view
// (JetBrains.ProjectModel.Features.SolutionBuilders, JetBrains.DocumentManagers, JetBrains.DocumentModel):
// a build request builds its projects one after another, each completing as it succeeds or fails;
// the host example edits no document, so no edit is announced.
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Collections.Viewable;
using ISignalOfChange = JetBrains.DataFlow.ISignal<JetBrains.DocumentModel.DocumentChange>;
using SignalOfChange = JetBrains.DataFlow.Signal<JetBrains.DocumentModel.DocumentChange>;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;

namespace JetBrains.ProjectModel.Features.SolutionBuilders
{
  public enum BuildRunState { Queued, Running, Completed }

  public enum BuildSessionTarget { Build, Rebuild, Clean }

  public class ProjectBuildRequest
  {
    public ProjectBuildRequest(IProject project) { Project = project; }
    public IProject Project { get; }
    public IProperty<BuildRunState> State { get; } = new Property<BuildRunState>("ProjectBuildRequest.State", BuildRunState.Queued);
    public bool Succeeded { get; set; }
  }

  public class SolutionBuilderRequestAdvancedSettings
  {
  }

  public class SolutionBuilderRequest
  {
    public SolutionBuilderRequest(BuildSessionTarget target, IEnumerable<IProject> projects)
    {
      BuildSessionTarget = target;
      foreach (var project in projects) Projects.Add(new ProjectBuildRequest(project));
    }

    public BuildSessionTarget BuildSessionTarget { get; }
    public ViewableSet<ProjectBuildRequest> Projects { get; } = new ViewableSet<ProjectBuildRequest>();
  }

  public static class BuildSessionTargetEx
  {
    public static bool IsBuilding(this BuildSessionTarget target) => target != BuildSessionTarget.Clean;
  }

  public interface ISolutionBuilder
  {
    IProperty<SolutionBuilderRequest> RunningRequest { get; }
    /// <summary>Runs the request; the projects that do not compile now fail.</summary>
    void Build(SolutionBuilderRequest request);
  }

  [SolutionComponent]
  public class SolutionBuilder : ISolutionBuilder
  {
    public IProperty<SolutionBuilderRequest> RunningRequest { get; } = new Property<SolutionBuilderRequest>("SolutionBuilder.RunningRequest", null);

    /// <summary>The projects whose code does not compile now (the host plays the compiler's answer).</summary>
    public Func<IProject, bool> Fails { get; set; }

    /// <summary>
    /// Unlike the platform's builder, this one compiles nothing and runs on the caller's thread.
    /// Each project goes to Running and then Completed in turn, and succeeds unless Fails returns
    /// true for it. RunningRequest is null again when Build returns.
    /// </summary>
    public void Build(SolutionBuilderRequest request)
    {
      RunningRequest.SetValue(request);
      foreach (var project in request.Projects)
      {
        project.State.SetValue(BuildRunState.Running);
        project.Succeeded = Fails?.Invoke(project.Project) != true;
        project.State.SetValue(BuildRunState.Completed);
      }
      RunningRequest.SetValue(null);
    }
  }
}

namespace JetBrains.DocumentModel
{
  public class DocumentChange
  {
    public DocumentChange(object document) { Document = document; }
    public object Document { get; }
  }
}

namespace JetBrains.DocumentManagers
{
  using JetBrains.DocumentModel;

  public interface IProjectFile
  {
    IProject GetProject();
  }

  /// <summary>Documents are the solution's files, by path.</summary>
  [SolutionComponent]
  public class DocumentManager
  {
    private readonly ISolution mySolution;

    public DocumentManager(ISolution solution) { mySolution = solution; }

    public ISignalOfChange BeforeAnyDocumentChanged { get; } = new SignalOfChange("DocumentManager.BeforeAnyDocumentChanged");

    public IProjectFile TryGetProjectFile(object document)
    {
      // The document is taken as a file path string, not as a platform document. It belongs to the
      // first project whose folder contains the path; if no project's folder contains it, the
      // result is null.
      var path = System.IO.Path.GetFullPath(document as string ?? "");
      var project = mySolution.GetAllProjects().FirstOrDefault(p => path.StartsWith(System.IO.Path.GetDirectoryName(p.Location) + System.IO.Path.DirectorySeparatorChar));
      return project == null ? null : new ProjectFile(project);
    }

    private class ProjectFile : IProjectFile
    {
      private readonly IProject myProject;
      public ProjectFile(IProject project) { myProject = project; }
      public IProject GetProject() => myProject;
    }
  }
}

namespace JetBrains.ProjectModel
{
  public interface IViewableProjectsCollection
  {
    IViewableSet<IProject> Projects { get; }
  }

  [SolutionComponent]
  public class ViewableProjectsCollection : IViewableProjectsCollection
  {
    private readonly ViewableSet<IProject> myProjects = new ViewableSet<IProject>();

    public ViewableProjectsCollection(ISolution solution)
    {
      foreach (var project in solution.GetAllProjects()) myProjects.Add(project);
    }

    public IViewableSet<IProject> Projects => myProjects;
  }
}
