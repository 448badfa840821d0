/*
 * Keeps a map from solution project ids to their output assembly names and exposes all names as a
 * flat list. The map is built lazily on first access by walking the solution tree under the shell
 * read lock. The same initializer subscribes to project removal and change events, which keep the
 * map current and are forwarded to AssemblyNamesChanged. The event handlers and the reader share
 * one lock object, and the reader returns a copied list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Application.Parts;
using JetBrains.Application.Threading;
using JetBrains.DataFlow;
using JetBrains.dotCover.Ide.Core.SolutionInfrastructure.Model.Interface;
using JetBrains.dotCover.Workspace.Contract.SolutionBasedCoverageTree;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Util;

namespace JetBrains.dotCover.Ide.Core.Filtering.Model
{
  [SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  public class SolutionAssemblyNamesTracker : ISolutionAssemblyNamesTracker
  {
    /// <summary>
    /// Each project id maps to a set, so duplicate names from one project collapse into one.
    /// </summary>
    private readonly Lazy<OneToSetMap<string, string>> myProjectIdToAssemblyNamesMap;
    private readonly object myAssemblyNamesAccess = new object();

    public SolutionAssemblyNamesTracker(
      Lifetime lifetime,
      ISolutionStructureProvider solutionStructureProvider,
      IShellLocks shellLocks,
      ILogger logger)
    {
      // Created eagerly so subscribers can attach early. It only starts firing once the map
      // exists, because the forwarding is set up inside the initializer.
      AssemblyNamesChanged = new SimpleSignal(
        nameof(SolutionAssemblyNamesTracker) + "." + nameof(AssemblyNamesChanged)
      ); 
      
      // ExecutionAndPublication runs the initializer once, so each event is subscribed only once.
      myProjectIdToAssemblyNamesMap = new Lazy<OneToSetMap<string, string>>(() =>
      {
        // Holding the read lock keeps the project model stable while it is traversed.
        using var _ = shellLocks.UsingReadLock();
        var result = new OneToSetMap<string, string>();
        
        logger.Verbose("Looking for assembly names in solution");
        // Folders are ignored, and each project node contributes its output assemblies.
        solutionStructureProvider.TraverseSolutionTree(EmptyAction<SolutionFolderNode>.Instance,
          projectNode =>
          {
            foreach (var projectOutputAssembly in projectNode.OutputAssemblies)
            {
              result.Add(projectNode.Id, projectOutputAssembly.AssemblyName);
            }
          });
        logger.Verbose("Found {0} assembly names", result.Values.Count);

        solutionStructureProvider.ProjectNodeRemoved.Advise(lifetime,
          projectId =>
          {
            lock (myAssemblyNamesAccess)
            {
              result.RemoveKey(projectId);
            }
          });
        solutionStructureProvider.ProjectNodeChanged.Advise(lifetime,
          args =>
          {
            lock (myAssemblyNamesAccess)
            {
              // A change replaces the project's whole entry, so assemblies it no longer builds are
              // dropped.
              result.RemoveKey(args.Id);
              foreach (var projectOutputAssembly in args.Node.OutputAssemblies)
              {
                result.Add(args.Node.Id, projectOutputAssembly.AssemblyName);
              }
            }
          });
        
        solutionStructureProvider.ProjectNodeRemoved
          .FlowInto(lifetime, AssemblyNamesChanged);
        solutionStructureProvider.ProjectNodeChanged
          .FlowInto(lifetime, AssemblyNamesChanged);
        return result;
      }, LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public IEnumerable<string> AssemblyNames
    {
      get
      {
        // Reading Value first builds the map outside the lock. The copy is then taken under the
        // lock, so a concurrent project event cannot alter the sets mid-enumeration.
        var map = myProjectIdToAssemblyNamesMap.Value;
        lock (myAssemblyNamesAccess)
        {
          {
            return map.Values.ToList();
          }
        }
      }
    }

    public ISimpleSignal AssemblyNamesChanged { get; }
  }
}
