/*
 * Each subclass advises one end event. The shared handler takes the start time that the executing
 * map holds for the request's trace identifier and resolves the method from its module id and
 * token into a stack frame. It then adds the elapsed time to that frame's statistics. When
 * streaming finishes, one suspicion is fired per frame, and the processing state becomes Ready.
 */
using System;
using System.Collections.Generic;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.Model;
using DPA.Core.Model.Issues;
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using DPA.Core.Session.Impl.Inspections.Sql;
using DPA.Core.Session.Impl.Stacktrace;
using JetBrains.Common.Util.DataPipes;
using JetBrains.Lifetimes;

namespace DPA.Core.Session.Impl.Inspections.Asp
{
  /// <summary>
  /// Times one kind of ASP.NET Core step (a controller action, a page handler, a view component)
  /// from its start in the request to its end, per method that ran it.
  /// </summary>
  public abstract class AspDurationInspection : IInspection
  {
    private readonly TimeSpan myThreshold;
    /// <summary>
    /// Add's result is stored back, so each end replaces the frame's entry with updated statistics.
    /// </summary>
    private readonly Dictionary<RuntimeStackFrame, DurationStatistics> myDurations = new Dictionary<RuntimeStackFrame, DurationStatistics>();
    /// <summary>
    /// Resolution cache keyed by module version id and method token; a null result is cached too,
    /// so a failed resolution is not retried.
    /// </summary>
    private readonly Dictionary<(Guid, int), RuntimeStackFrame> myFrames = new Dictionary<(Guid, int), RuntimeStackFrame>();
    private readonly IAsyncDataController<ProcessingState> myProcessingStateDataController;
    private readonly IssueType myType;

    protected AspDurationInspection(Lifetime lifetime, IssueType type, IClrEvents clrEvents, IDataEventsProvider dataEventsProvider,
      IAsyncDataControllerGroup asyncDataControllerGroup, ExecutingMap executingMap, IStackframeResolver stackframeResolver,
      IInspectingRelevanceThreshold inspectingRelevanceThreshold)
    {
      myType = type;
      // The threshold is given in ticks, so 10,000,000 is one second; an issue type with no
      // threshold gets long.MaxValue ticks, and no step then counts as over it.
      myThreshold = TimeSpan.FromTicks(inspectingRelevanceThreshold.GetThresholds().GetValueOrDefault(type, long.MaxValue));
      myProcessingStateDataController = DataProviders.CreateAsync(Processing.ProcessingState.Processing, asyncDataControllerGroup);
      OnSuspicion = new global::JetBrains.DataFlow.Signal<Suspicion>("OnSuspicion" + GetType().Name);
      ExecutingMap = executingMap;
      StackframeResolver = stackframeResolver;
      // Called from the base constructor, so the map and resolver are already set before events
      // arrive; subclass fields are not yet set at this point.
      Subscribe(lifetime, clrEvents);
      dataEventsProvider.StreamingFinished.Advise(lifetime, _ =>
      {
        // Every frame that recorded a step is reported, whether over the threshold or not; the
        // payload carries the threshold along with max, total, count and count over it.
        foreach (var duration in myDurations)
          OnSuspicion.Fire(new Suspicion<EmptyIssuePayload, DurationOccurrencePayload>(myType, new RuntimeStackTrace { StackFrames = new[] { duration.Key } },
            new EmptyIssuePayload(), new DurationOccurrencePayload(duration.Value.Max, duration.Value.Total, duration.Value.Count, duration.Value.CountOverThreshold, myThreshold)));
        // Set only after every suspicion is fired, so anything waiting for Ready sees them all.
        myProcessingStateDataController.Value = Processing.ProcessingState.Ready;
      });
    }

    private ExecutingMap ExecutingMap { get; }
    private IStackframeResolver StackframeResolver { get; }

    public global::JetBrains.DataFlow.ISignal<Suspicion> OnSuspicion { get; }

    public IAsyncDataProvider<ProcessingState> ProcessingState => myProcessingStateDataController;

    protected abstract void Subscribe(Lifetime lifetime, IClrEvents clrEvents);

    /// <summary>
    /// An end whose trace identifier has no start in the executing map is ignored; for example, a
    /// start at 2.0 s and an end at 2.5 s add 0.5 s to the frame.
    /// </summary>
    protected void OnStepEnd(TimeSpan timestamp, string traceIdentifier, Guid mvid, int token)
    {
      if (!ExecutingMap.TryTakeStart(traceIdentifier, out var start)) return;
      if (!myFrames.TryGetValue((mvid, token), out var frame))
        myFrames[(mvid, token)] = frame = StackframeResolver.ResolveByMethodToken(mvid, token);
      // A method that cannot be resolved to a frame drops its measurement.
      if (frame == null) return;
      myDurations[frame] = myDurations.GetValueOrDefault(frame).Add(timestamp - start, myThreshold);
    }
  }

  /// <summary>
  /// The subclasses differ only in their issue type and in the end event they advise.
  /// </summary>
  public class AspControllerActionDurationInspection : AspDurationInspection
  {
    public AspControllerActionDurationInspection(Lifetime lifetime, IClrEvents clrEvents, IDataEventsProvider dataEventsProvider,
      IAsyncDataControllerGroup asyncDataControllerGroup, ExecutingMap executingMap, IStackframeResolver stackframeResolver,
      IInspectingRelevanceThreshold inspectingRelevanceThreshold)
      : base(lifetime, IssueType.AspControllerActionDuration, clrEvents, dataEventsProvider, asyncDataControllerGroup, executingMap, stackframeResolver, inspectingRelevanceThreshold)
    {
    }

    protected override void Subscribe(Lifetime lifetime, IClrEvents clrEvents) =>
      clrEvents.OnAfterControllerActionMethod.Advise(lifetime, end => OnStepEnd(end.Timestamp, end.TraceIdentifier, end.Mvid, end.Token));
  }

  public class AspHandlerDurationInspection : AspDurationInspection
  {
    public AspHandlerDurationInspection(Lifetime lifetime, IClrEvents clrEvents, IDataEventsProvider dataEventsProvider,
      IAsyncDataControllerGroup asyncDataControllerGroup, ExecutingMap executingMap, IStackframeResolver stackframeResolver,
      IInspectingRelevanceThreshold inspectingRelevanceThreshold)
      : base(lifetime, IssueType.AspHandlerDuration, clrEvents, dataEventsProvider, asyncDataControllerGroup, executingMap, stackframeResolver, inspectingRelevanceThreshold)
    {
    }

    protected override void Subscribe(Lifetime lifetime, IClrEvents clrEvents) =>
      clrEvents.OnAfterHandlerMethod.Advise(lifetime, end => OnStepEnd(end.Timestamp, end.TraceIdentifier, end.Mvid, end.Token));
  }

  public class AspViewComponentDurationInspection : AspDurationInspection
  {
    public AspViewComponentDurationInspection(Lifetime lifetime, IClrEvents clrEvents, IDataEventsProvider dataEventsProvider,
      IAsyncDataControllerGroup asyncDataControllerGroup, ExecutingMap executingMap, IStackframeResolver stackframeResolver,
      IInspectingRelevanceThreshold inspectingRelevanceThreshold)
      : base(lifetime, IssueType.AspViewComponentDuration, clrEvents, dataEventsProvider, asyncDataControllerGroup, executingMap, stackframeResolver, inspectingRelevanceThreshold)
    {
    }

    protected override void Subscribe(Lifetime lifetime, IClrEvents clrEvents) =>
      clrEvents.OnAfterViewComponent.Advise(lifetime, end => OnStepEnd(end.Timestamp, end.TraceIdentifier, end.Mvid, end.Token));
  }
}
