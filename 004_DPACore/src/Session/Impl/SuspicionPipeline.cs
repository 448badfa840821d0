/*
 * Inspector merges all inspections into one suspicion stream and reports Ready once every
 * inspection is Ready. SuspicionFilterService listens to the async method owner resolver, mirrors
 * its processing state and republishes only suspicions whose metric is over their type's threshold
 * and that the optional prefilter keeps, counting each step in the statistics.
 */
using System.Collections.Generic;
using System.Linq;
using DPA.Core.Assembler;
using DPA.Core.Model;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl
{
  /// <summary>
  /// The session's inspections seen as one: their suspicions, and Ready once all of them are.
  /// </summary>
  public class Inspector : IInspector
  {
    private readonly ViewableProperty<ProcessingState> myProcessingState = new ViewableProperty<ProcessingState>(Processing.ProcessingState.Processing);

    public Inspector(Lifetime lifetime, IIssueTypeServiceLocator<IInspection> inspections)
    {
      // The list is captured once, so each state change can recheck every inspection.
      var all = inspections.AllServices.ToList();
      foreach (var inspection in all)
      {
        inspection.OnSuspicion.Advise(lifetime, OnSuspicion.Fire);
        // On any change, Ready is set only if all inspections are Ready; it is never set back to
        // Processing.
        inspection.ProcessingState.Advise(lifetime, _ =>
        {
          if (all.All(i => i.ProcessingState.Value == Processing.ProcessingState.Ready))
            myProcessingState.Value = Processing.ProcessingState.Ready;
        });
      }
      // With no inspections no state would ever change, so Ready is set right away.
      if (all.Count == 0)
        myProcessingState.Value = Processing.ProcessingState.Ready;
    }

    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();
    public IReadonlyProperty<ProcessingState> ProcessingState => myProcessingState;
  }

  /// <summary>
  /// Passes on the suspicions whose metric is over their type's threshold and that the prefilter,
  /// when there is one, keeps; every step is counted in the session statistics.
  /// </summary>
  public class SuspicionFilterService : ISuspicionFilterService
  {
    private readonly IReadOnlyDictionary<IssueType, long> myThresholds;
    private readonly ISuspicionPrefilter myPrefilter;
    private readonly SessionInfo mySessionInfo;
    private readonly ISessionStatistics myStatistics;
    private readonly ViewableProperty<ProcessingState> myProcessingState = new ViewableProperty<ProcessingState>(Processing.ProcessingState.Processing);

    public SuspicionFilterService(Lifetime lifetime, IAsyncMethodOwnerResolver asyncMethodOwnerResolver, IInspectingRelevanceThreshold inspectingRelevanceThreshold,
      SessionInfo sessionInfo, [CanBeNull] ISessionStatistics statistics, [CanBeNull] ISuspicionPrefilter prefilter = null)
    {
      // A type missing from the table falls back to 0, so any positive metric of that type passes.
      myThresholds = inspectingRelevanceThreshold.GetThresholds();
      myPrefilter = prefilter;
      mySessionInfo = sessionInfo;
      myStatistics = statistics;
      asyncMethodOwnerResolver.OnSuspicion.Advise(lifetime, OnIncomingSuspicion);
      // This stage adds no waiting of its own: its state simply follows the upstream one.
      asyncMethodOwnerResolver.ProcessingState.Advise(lifetime, state => myProcessingState.Value = state);
    }

    public ISignal<Suspicion> OnSuspicion { get; } = new Signal<Suspicion>();
    public IReadonlyProperty<ProcessingState> ProcessingState => myProcessingState;

    private void OnIncomingSuspicion(Suspicion suspicion)
    {
      myStatistics?.SuspicionCreated(suspicion.Type);
      // The comparison is strict: with a threshold of 1000, a metric of 1000 is not over it.
      var overThreshold = suspicion.Metric > myThresholds.GetValueOrDefault(suspicion.Type);
      if (overThreshold)
        myStatistics?.SuspicionOverThreshold(suspicion.Type);
      // The prefilter sees every suspicion, including those under the threshold, and is told
      // whether it is over. It can drop a suspicion that is over the threshold.
      if (myPrefilter != null && !myPrefilter.PrefilterSuspicion(suspicion, mySessionInfo, overThreshold))
      {
        myStatistics?.SuspicionPrefiltered(suspicion.Type);
        return;
      }
      // A suspicion under the threshold that the prefilter kept is still not published.
      if (!overThreshold) return;
      myStatistics?.SuspicionPublished(suspicion.Type);
      OnSuspicion.Fire(suspicion);
    }
  }
}
