/*
 * Keeps the project model view's analyzer diagnostic items in step with the Roslyn analyzer map
 * that the worker host publishes. While Roslyn is enabled, the constructor subscribes to the
 * current map. Each analyzer key gets a nested lifetime, stored in a dictionary, under which the
 * analyzer's project list is advised. Each project addition or removal adds or removes a
 * diagnostic item under the matching analyzer reference node in the view. Project model changes
 * that add an analyzer reference also attach items for analyzers from that assembly. Disabling
 * Roslyn ends all per-analyzer subscriptions and strips diagnostic children from every analyzer
 * reference, and most steps assert the main thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.BuildScript.Application.Zones;
using JetBrains.Application.changes;
using JetBrains.Application.Threading;
using JetBrains.Collections;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Impl;
using JetBrains.RdBackend.Common.Features.ProjectModel.View;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.Appenders;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.References;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.References.Impl;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.References.Managers;
using JetBrains.RdBackend.Common.Features.Util.Tree;
using JetBrains.ReSharper.Resources.Shell;
using JetBrains.Rider.Backend.Env;
using JetBrains.Roslyn.Host.Models;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.Rider.Roslyn.Host
{
  [SolutionComponent]
  [ZoneMarker(typeof(IRiderFeatureZone))]
  public class RoslynAnalyzersAppender
  {
    private readonly ILogger myLogger;
    private readonly ISolution mySolution;
    private readonly ProjectReferencesAppender myProjectReferencesAppender;
    private readonly ProjectModelViewHost myProjectModelViewHost;
    private readonly RiderWorkerHost myRiderWorkerHost;

    /// <summary>
    /// Maps an analyzer key to the nested lifetime of its project subscription. A key's presence
    /// means the analyzer is subscribed: SubscribeAnalyzer refuses duplicates on it, and
    /// HandleAnalyzerReference checks it with the same map key.
    /// </summary>
    private readonly Dictionary<string, LifetimeDefinition> myAnalyzerToProjectsAdvises = new();

    public RoslynAnalyzersAppender(Lifetime lifetime, ILogger logger, ISolution solution,
      ProjectReferencesAppender projectReferencesAppender,
      ProjectModelViewHost projectModelViewHost, RiderWorkerHost riderWorkerHost, ChangeManager changeManager)
    {
      myLogger = logger;
      mySolution = solution;
      myProjectReferencesAppender = projectReferencesAppender;
      myProjectModelViewHost = projectModelViewHost;
      myRiderWorkerHost = riderWorkerHost;

      riderWorkerHost.RoslynEnabled.WhenTrue(lifetime, enabledLifetime =>
      {
          // Each analyzer map gets its own lifetime here. Next terminates the previous map's
          // lifetime before creating a new one, so a replaced map's Add, Update and Remove events
          // stop arriving.
          var mapLifetimes = new SequentialLifetimes(enabledLifetime);
          riderWorkerHost.Analyzers.Change.Advise(enabledLifetime, args =>
          {
            if (args is { HasNew: true })
            {
              // A new analyzer map replaces the old one: the old map's subscriptions end and its
              // diagnostics are removed, whether or not a new map follows.
              if (args.HasOld && args.Old != null)
                UnsubscribeAnalyzersChangesAndCleanup(args.Old);
              if (args.New != null)
                SubscribeAnalyzersChanges(mapLifetimes.Next(), args.New);
              else
                mapLifetimes.TerminateCurrent();
            }
          });
      });
      // Switching the service off ends every per-analyzer subscription, so re-enabling subscribes
      // afresh, and removes every diagnostic item from the tree, not just those tracked in the
      // advise map.
      riderWorkerHost.RoslynEnabled.WhenFalse(lifetime, _ =>
      {
        CleanAnalyzerToProjectsAdvises();
        CleanAllAnalyzerReferences();
      });
      // Only changes carrying a ProjectModelChange for this solution go on to ProcessChange. Other
      // change kinds are ignored.
      changeManager.Changed2.Advise(lifetime, change =>
      {
        var projectModelChange = change.ChangeMap.GetChange<ProjectModelChange>(solution);
        if (projectModelChange == null)
          return;

        solution.Locks.AssertMainThread();
        ProcessChange(lifetime, projectModelChange);
      });

      // Ending the component ends every per-analyzer subscription and empties the map. Unlike the
      // WhenFalse path, it does not remove diagnostic items from the view.
      lifetime.OnTermination(CleanAnalyzerToProjectsAdvises);
    }

    /// <summary>
    /// Walks the change tree depth-first. A node whose element is an analyzer reference with a
    /// project is handled, and its children are not visited. Any other node recurses into its
    /// children.
    /// </summary>
    private void ProcessChange(Lifetime lifetime, ProjectModelChange projectModelChange)
    {
      if (projectModelChange.ProjectModelElement is IRoslynAnalyzerReference { } reference &&
          reference.GetProject() is { } project)
      {
        HandleAnalyzerReference(lifetime, projectModelChange, reference, project);
      }
      else
      {
        foreach (var change in projectModelChange.GetChildren())
          ProcessChange(lifetime, change);
      }
      return;

      // Analyzers subscribed from here get a lifetime nested in the component lifetime passed down
      // from the constructor, not in the current map's lifetime.
      void HandleAnalyzerReference(Lifetime rootLifetime, ProjectModelChange change, IRoslynAnalyzerReference reference,
        IProject project)
      {
        mySolution.Locks.AssertMainThread();

        // Only added references are handled. A removed or modified reference node produces no
        // action here.
        if (change.IsAdded)
        {
          if (myRiderWorkerHost.Analyzers.Value == null)
            return;

          foreach ((var diagnosticId, var analyzer) in myRiderWorkerHost.Analyzers.Value!)
          {
            // Matches by plain equality of the analyzer's assembly name with the reference name,
            // so every analyzer from that assembly is processed. For an analyzer already
            // subscribed, an item is added only for this reference's project and target framework.
            if (analyzer.Assembly == reference.Name)
            {
              if (myAnalyzerToProjectsAdvises.ContainsKey(diagnosticId))
              {
                // analyzer was already handled
                AddDiagnosticItem(reference, analyzer, project, reference.TargetFrameworkId);
              }
              else
                SubscribeAnalyzer(rootLifetime, diagnosticId, analyzer);
            }
          }
        }
      }
    }

    private void SubscribeAnalyzersChanges(Lifetime lifetime,
      IViewableMap<string, RoslynAnalyzer> analyzers)
    {
      // The lifetime comes from mapLifetimes, so these handlers stop once a newer map replaces
      // this one.
      analyzers.Advise(lifetime, e =>
      {
        switch (e.Kind)
        {
          case AddUpdateRemove.Add:
            SubscribeAnalyzer(lifetime, e.Key, e.NewValue!);
            break;
          // The old subscription must be removed before subscribing again. SubscribeAnalyzer
          // returns early while the key is still in the dictionary, so the reverse order would
          // leave the updated analyzer without a project subscription.
          case AddUpdateRemove.Update:
            UnsubscribeAnalyzerAndCleanup(e.Key, e.OldValue!);
            SubscribeAnalyzer(lifetime, e.Key, e.NewValue!);
            break;
          case AddUpdateRemove.Remove:
            UnsubscribeAnalyzerAndCleanup(e.Key, e.OldValue!);
            break;
        }
      });
    }

    private void
      UnsubscribeAnalyzersChangesAndCleanup(IViewableMap<string, RoslynAnalyzer>
        analyzers)
    {
      // Called with the outgoing map. Every entry loses its subscription, and its items are
      // removed for each project it still lists.
      foreach ((var analyzerKey, var analyzer) in analyzers)
        UnsubscribeAnalyzerAndCleanup(analyzerKey, analyzer);
    }


    private void SubscribeAnalyzer(Lifetime rootLifetime, string analyzerKey, RoslynAnalyzer analyzer)
    {
      mySolution.Locks.AssertMainThread();

      if (analyzer == null)
      {
        myLogger.Warn("Analyzer is null");
        return;
      }

      myLogger.WhenTrace()?.Log($"Append analyzer {analyzerKey}, " +
                                $"{analyzer.DiagnosticId} from {analyzer.Assembly} to " +
                                $"{analyzer.Projects.Select(p => $"{p.ProjectName}/{p.TargetFrameworkName}").AggregateString(", ")}");

      // A duplicate key only logs a warning. The existing subscription and its lifetime stay in
      // place.
      if (myAnalyzerToProjectsAdvises.ContainsKey(analyzerKey))
      {
        myLogger.Warn($"Analyzer {analyzerKey} is already advised");

        return;
      }

      // Nested in rootLifetime, so ending the map or component lifetime also ends this advise.
      // Terminating only itemLifetime ends just this analyzer's project subscription.
      var itemLifetime = rootLifetime.CreateNested();
      // Registered under the same key the existence check above and UnsubscribeAnalyzerAndCleanup look up.
      myAnalyzerToProjectsAdvises.Add(analyzerKey, itemLifetime);

      analyzer.Projects.Advise(itemLifetime.Lifetime, evt =>
      {
        mySolution.Locks.AssertMainThread();
        HandleProjectPerAnalyzerChanged(evt.Kind, evt.Value, analyzer);
      });
    }

    private void HandleProjectPerAnalyzerChanged(AddRemove kind,
      RoslynProjectToTargetFramework proj, RoslynAnalyzer analyzer)
    {
      // The view is changed under a read lock. Any kind other than Add or Remove throws.
      using (ReadLockCookie.Create())
      {
        switch (kind)
        {
          case AddRemove.Add:
            AddAnalyzerDiagnostic(proj, analyzer);
            break;
          case AddRemove.Remove:
            RemoveAnalyzerDiagnostic(proj, analyzer);
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
    }


    private void UnsubscribeAnalyzerAndCleanup(string analyzerKey,
      RoslynAnalyzer? oldAnalyzer)
    {
      mySolution.Locks.AssertMainThread();

      // The subscription is ended and forgotten before the null check below. A null old analyzer
      // is still unsubscribed; only its item removal is skipped.
      if (myAnalyzerToProjectsAdvises.TryGetValue(analyzerKey, out var lifetime))
      {
        lifetime.Terminate();
        myAnalyzerToProjectsAdvises.Remove(analyzerKey);
      }

      if (oldAnalyzer == null)
      {
        myLogger.Warn("Old analyzer is null");
        return;
      }

      // The batch cookie groups all removals for this analyzer into one view update.
      using (myProjectModelViewHost.CreateBatchCookie())
      {
        foreach (var p in oldAnalyzer.Projects)
          RemoveAnalyzerDiagnostic(p, oldAnalyzer);
      }
    }

    private void AddAnalyzerDiagnostic(RoslynProjectToTargetFramework pair,
      RoslynAnalyzer analyzer)
    {
      myLogger.WhenTrace()?.Log($"Add analyzer {analyzer.DiagnosticId} " +
                                $"from {analyzer.Assembly} to " +
                                $"{pair.ProjectName}/{pair.TargetFrameworkName}");

      // Projects are resolved by GUID, not name. A project missing from the solution gets no item,
      // only a warning.
      var project = mySolution.GetProjectByGuid(pair.ProjectGuid);
      if (project == null)
      {
        myLogger.WhenWarn()?.Warn($"Add analyzer: project not found {pair.ProjectName} {pair.ProjectGuid} " +
                                  $"for {analyzer.DiagnosticId}");
        return;
      }

      var targetFrameworkId = TargetFrameworkId.Create(pair.TargetFrameworkName);
      // A null parent tells AddDiagnosticItem to find the analyzer reference node itself.
      AddDiagnosticItem(null, analyzer, project, targetFrameworkId);
    }

    private void AddDiagnosticItem(IRoslynAnalyzerReference? parent, RoslynAnalyzer analyzer,
      IProject project, TargetFrameworkId targetFrameworkId)
    {
      // Records compare by value across all six members, so an item built from equal values is
      // found by HasItem and RemoveItemIfExists. If, for example, only the title differs, the two
      // items do not match.
      var item = new RoslynAnalyzerDiagnostic(analyzer.DiagnosticId, project, targetFrameworkId, analyzer.Title,
        analyzer.Description, analyzer.HelpLinkUrl);
      // An equal item already in the view ends the call, so repeated Add events never create
      // duplicates.
      if (myProjectModelViewHost.HasItem(item))
        return;
      if (parent == null)
      {
        if (!TryGetAnalyzerReferences(project, targetFrameworkId, out var analyzerReferences))
          return;

        // When several references under the analyzers folder share the assembly name, the first
        // one found is used.
        parent = analyzerReferences.FirstOrDefault(r => r.Name == analyzer.Assembly);
        if (parent == null)
        {
          myLogger.WhenWarn()?.Warn($"Add analyzer: analyzer reference {analyzer.Assembly} not found in " +
                                    $"{project.Name} {project.Guid}");
          return;
        }
      }

      myProjectModelViewHost.AddItem(item, parent);
      return;
    }

    private void RemoveAnalyzerDiagnostic(RoslynProjectToTargetFramework pair,
      RoslynAnalyzer analyzer)
    {
      myLogger.WhenTrace()?.Log($"Remove analyzer {analyzer.DiagnosticId} " +
                                $"from {analyzer.Assembly} to " +
                                $"{pair.ProjectName}/{pair.TargetFrameworkName}");

      var project = mySolution.GetProjectByGuid(pair.ProjectGuid);
      if (project == null)
      {
        myLogger.WhenWarn()?
          .Warn($"Remove analyzer: project not found {pair.ProjectName} {pair.ProjectGuid} " +
                $"for {analyzer.DiagnosticId}");
        return;
      }

      // Without a reference manager for the project, nothing is removed, even if a matching item
      // is still in the view.
      if (myProjectReferencesAppender.GetManager(project) == null)
      {
        myLogger.WhenWarn()?
          .Warn($"Remove analyzer: project reference manager not found for {pair.ProjectName} {pair.ProjectGuid} " +
                $"for {analyzer.DiagnosticId}");
        return;
      }


      var targetFrameworkId = TargetFrameworkId.Create(pair.TargetFrameworkName);
      // Removal uses a freshly built record equal to the one added, relying on the record's value
      // equality.
      myProjectModelViewHost.RemoveItemIfExists(new RoslynAnalyzerDiagnostic(analyzer.DiagnosticId, project,
        targetFrameworkId, analyzer.Title, analyzer.Description, analyzer.HelpLinkUrl));
    }

    /// <summary>
    /// Follows a chain: reference manager, then the analyzers folder mark for the target framework,
    /// then that folder's presence in the view, then its RoslynAnalyzerReference children. The
    /// first missing link logs a warning and returns false with a null result.
    /// </summary>
    private bool TryGetAnalyzerReferences(IProject project, TargetFrameworkId targetFrameworkId,
      [NotNullWhen(true)] out IEnumerable<RoslynAnalyzerReference>? analyzerReferences)
    {
      analyzerReferences = null;

      var projectReferenceManager = myProjectReferencesAppender.GetManager(project);
      if (projectReferenceManager == null)
      {
        myLogger.WhenWarn()?.Warn($"Add analyzer: project reference manager not found for " +
                                  $"{project.Name} {project.Guid}");
        return false;
      }

      var analyzersFolder = projectReferenceManager.GetFolderMark<AnalyzersFolderMark>(targetFrameworkId);
      if (analyzersFolder == null)
      {
        myLogger.WhenWarn()?.Warn($"Add analyzer: analyzers folder not found for " +
                                  $"{project.Name} {project.Guid}");
        return false;
      }

      if (!myProjectModelViewHost.HasItem(analyzersFolder))
      {
        myLogger.WhenWarn()?.Warn($"Add analyzer: analyzers folder is not presented in project model " +
                                  $"{project.Name} {project.Guid}");
        return false;
      }

      // OfType is deferred, so the children are read when the caller enumerates the result, not
      // here.
      analyzerReferences = myProjectModelViewHost.GetChildrenItems(analyzersFolder).OfType<RoslynAnalyzerReference>();
      return true;
    }

    /// <summary>
    /// Terminating each lifetime stops its project advise, and Clear lets every key subscribe
    /// again. View items stay in place.
    /// </summary>
    private void CleanAnalyzerToProjectsAdvises()
    {
      foreach (var lifetime in myAnalyzerToProjectsAdvises.Values)
        lifetime.Terminate();

      myAnalyzerToProjectsAdvises.Clear();
    } 
    
    
    private void CleanAllAnalyzerReferences()
    {
      if ((mySolution as SolutionElement)?.IsBeingLoadedFromCache?.Value == true)
      {
        // IRoslynAnalyzerReference must not be invalidated while solution loading
        return;
      }
      
      mySolution.Locks.AssertMainThread();

      // The read lock and batch cookie cover the whole sweep. It runs over every project and
      // target framework and removes all children of every analyzer reference, whether or not they
      // appear in the advise map.
      using var _ = ReadLockCookie.Create();
      using (myProjectModelViewHost.CreateBatchCookie())
      {
        foreach (var project in mySolution.GetAllProjects())
        {
          foreach (var tf in project.GetAllTargetFrameworks())
          {
            if (TryGetAnalyzerReferences(project, tf.FrameworkId, out var roslynAnalyzerReferences))
            {
              foreach (var reference in roslynAnalyzerReferences)
              {
                foreach (var analyzerDiagnostic in myProjectModelViewHost.GetChildrenItems(reference))
                  myProjectModelViewHost.RemoveItemIfExists(analyzerDiagnostic);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// View item for one analyzer diagnostic under an analyzer reference. Name holds the analyzer's
    /// DiagnosticId, and value equality over all members is what lets the add and remove paths find
    /// the same item.
    /// </summary>
    private record RoslynAnalyzerDiagnostic(
      string Name,
      [UsedImplicitly] IProject Project,
      [UsedImplicitly] TargetFrameworkId TargetFrameworkId,
      string Title,
      string Description,
      string HelpLinkUrl
    ) : IRoslynAnalyzerDiagnostic;
  }
}
