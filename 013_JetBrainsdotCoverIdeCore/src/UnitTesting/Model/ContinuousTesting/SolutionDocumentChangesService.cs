/*
 * Tracks which projects have had document edits that no successful build has yet covered. A
 * document change marks its owning project. The mark is cleared when a build of that project
 * completes successfully or when the project leaves the viewable projects collection. Document,
 * build and project callbacks can arrive on different threads, so every access to the set goes
 * through mySyncObj.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JetBrains.Application.Components;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting.HostProvider.LaunchStages.Build;
using JetBrains.DocumentManagers;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Features.SolutionBuilders;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.ContinuousTesting
{
  [SolutionComponent(Instantiation.DemandAnyThreadSafe)]
  public class SolutionDocumentChangesService
  {
    [NotNull] private readonly DocumentManager myDocumentManager;
    [NotNull] private readonly BuildRequestInfoGetter myRequestInfoGetter;
    /// <summary>
    /// Guarded by mySyncObj; it is read only through HasChanging.
    /// </summary>
    private readonly ISet<IProject> myChangedProjectSet = new JetHashSet<IProject>();
    private readonly object mySyncObj = new object();

    public SolutionDocumentChangesService(
      Lifetime lifetime,
      [NotNull] DocumentManager documentManager,
      [NotNull] ISolutionBuilder solutionBuilder,
      [NotNull] IViewableProjectsCollection viewableProjectsCollection,
      [NotNull] BuildRequestInfoGetter requestInfoGetter)
    {
      myDocumentManager = documentManager.NotNull(nameof(documentManager));
      myRequestInfoGetter = requestInfoGetter.NotNull(nameof(requestInfoGetter));
      documentManager.BeforeAnyDocumentChanged.Advise(lifetime, OnDocumentChanged);
      solutionBuilder.RunningRequest.ForEachValue_NotNull(lifetime, OnRequestView);
      viewableProjectsCollection.Projects.View(lifetime, OnProjectView);
    }

    public bool HasChanging(IProject project)
    {
      lock (mySyncObj)
      {
        return myChangedProjectSet.Contains(project);
      }
    }

    private void OnDocumentChanged(JetBrains.DocumentModel.DocumentChange documentChange)
    {
      // Changes to documents that do not map to a project file are ignored.
      var projectFromDocument = myDocumentManager.TryGetProjectFile(documentChange.Document)?.GetProject();
      if (projectFromDocument == null)
        return;

      lock (mySyncObj)
      {
        myChangedProjectSet.Add(projectFromDocument);
      }
    }

    /// <summary>
    /// The view lifetime ends when the project leaves the collection, which removes any stale mark.
    /// </summary>
    private void OnProjectView(Lifetime lifetime, IProject project)
    {
      lifetime.OnTermination(() => RemoveProject(project));
    }

    /// <summary>
    /// Watches each project in every running build request; when its state reaches Completed, only
    /// a successful build clears the mark, so a failed build leaves the project marked as changed.
    /// </summary>
    private void OnRequestView(Lifetime lifetime, SolutionBuilderRequest builderRequest)
    {
      builderRequest.Projects.ForEachItemFreeThreaded(lifetime, (projectBuildLifetime, projectBuildRequest) =>
        projectBuildRequest.State.When(projectBuildLifetime, state => state == BuildRunState.Completed, _ =>
        {
          if (myRequestInfoGetter.GetSuccess(projectBuildRequest))
            RemoveProject(projectBuildRequest.Project);
        }));
    }

    private void RemoveProject(IProject project)
    {
      lock (mySyncObj)
      {
        myChangedProjectSet.Remove(project);
      }
    }
  }
}
