/*
 * Supplies process-name completion from an optional completion source that is set after
 * construction.
 */
using System;
using System.Collections.Generic;
using DPA.Core.Processing;
using DPA.Core.Processing.Impl;
using JetBrains.Application.Parts;
using JetBrains.DataFlow;
using JetBrains.ProjectModel;
using JetBrains.Util;

namespace JetBrains.DPA.Ide.Core.SolutionComponents
{
  [SolutionComponent(InstantiationEx.LegacyDefault)]
  public class CompletionComponent
  {
    public ICompletionSource CompletionSource { private get; set; }

    public Func<string, IEnumerable<string>> LaunchedProcessesCompletion {
      get {
        IReadonlyCollectionEvents<string> launchedProcesses = this.CompletionSource?.LaunchedProcesses;
        // With no source, or no launched-process collection, completion yields an empty array;
        // otherwise IssuesFilterLogic.FilterCompletion filters the launched processes against the
        // typed text. The collection is read when the getter runs.
        return launchedProcesses == null ? _ => EmptyArray<string>.Instance : unknown => IssuesFilterLogic.FilterCompletion(unknown, (IReadOnlyCollection<string>) launchedProcesses);
      }
    }
  }
}
