/*
 * Records usage statistics about DPA sessions, detected issues and user actions through one
 * feature-usage event log group. The constructor builds the event fields, registers the events
 * under the group "dotnet.dpa" with the logger it receives, and keeps each returned event handle
 * in a field. Each public logging method then forwards its arguments to one of those handles;
 * SessionDataStatistics is the exception and logs three events. Session-scoped events share one
 * integer activity-id field, whose values come from GetNewSessionId, a counter in this instance
 * that starts at 1, so entries from one session can be joined. Issue and action events carry an
 * IssueType instead, and GetGroup hands the built group back.
 */
using System;
using JetBrains.UsageStatistics.FUS.EventLog;
using JetBrains.UsageStatistics.FUS.EventLog.Events;
using JetBrains.UsageStatistics.FUS.EventLog.Fus;
using JetBrains.UsageStatistics.FUS.Collectors;
using JetBrains.Application.Parts;
using DPA.Core.Model;
using DPA.Core.DataCollector;
using DPA.Core.Session;

namespace DPA.Core.ShellComponents
{
  /// <summary>
  /// Marked for creation by the application component container with the instantiation mode shown.
  /// The constructor's only parameter is the FeatureUsageLogger, and that logger is bound into the
  /// event group. Nothing else is injected, so every event this class can emit is known once the
  /// constructor returns.
  /// </summary>
  [CounterUsagesCollector(Instantiation.ContainerAsyncPrimaryThread)]
  public class DpaUsagesCollector : CounterUsagesCollector, IDpaUsagesCollector
  {
    /// <summary>
    /// Holds every event registered in the constructor. It has to exist before any RegisterEvent or
    /// RegisterVarargEvent call, because each registration goes through it, and GetGroup returns
    /// this same instance.
    /// </summary>
    private readonly EventLogGroup myGroup;

    /// <summary>
    /// Three-field event. Its Log call takes positional values in the order the fields were
    /// registered: execution type, execution mode, then activity id. RunInitiated passes them in
    /// exactly that order, so the field list and the call must change together.
    /// </summary>
    private readonly EventId3<ExecutionType, ExecutionMode, int> myRunInitiatedEvent;
    /// <summary>
    /// Carries only the execution type and the cancel reason, with no activity id. A cancelled run
    /// therefore cannot be tied to a value from GetNewSessionId.
    /// </summary>
    private readonly EventId2<ExecutionType, DpaCancelReason> myDpaRunCancelledEvent;
    /// <summary>
    /// The three notification events take no fields, so each logged entry records only that the
    /// event happened.
    /// </summary>
    private readonly EventId myIssuesNotificationShown;
    private readonly EventId myIssuesFromNotificationOpened;
    private readonly EventId myHelpFromNotificationOpened;

    /// <summary>
    /// The single-int events from here on are all registered with the shared activity-id field.
    /// Their forwarding methods pass StatisticsSessionId.ActivityId and nothing else.
    /// </summary>
    private readonly EventId1<int> myChildSessionForked;
    private readonly EventId1<int> myRootSessionForked;
    private readonly EventId1<int> myRootProcessFound;
    private readonly EventId1<int> myStreamingStarted;
    private readonly EventId1<int> myStreamingHeaderReceived;
    private readonly EventId1<int> myStreamingRundownStarted;
    private readonly EventId1<int> myStreamingRuntimeStarted;

    /// <summary>
    /// Both allocation events take only the activity id. How often they fire per session depends
    /// entirely on how often their methods are called.
    /// </summary>
    private readonly EventId1<int> myAllocationReceived;
    private readonly EventId1<int> myAllocationCollected;

    /// <summary>
    /// Each suspicion event pairs the activity id with the issue type, in that order. The
    /// forwarding methods pass id.ActivityId first and the IssueType second to match.
    /// </summary>
    private readonly EventId2<int, IssueType> mySuspicionCreated;
    private readonly EventId2<int, IssueType> mySuspicionPublished;
    private readonly EventId2<int, IssueType> mySuspicionPrefiltered;
    private readonly EventId2<int, IssueType> mySuspicionOverThreshold;
    
    /// <summary>
    /// The issue-state events carry only the issue type and no activity id, so the log counts them
    /// per type rather than per session.
    /// </summary>
    private readonly EventId1<IssueType> myIssueActual;
    private readonly EventId1<IssueType> myIssueOverThreshold;
    private readonly EventId1<IssueType> myIssueNotFiltered;
    private readonly EventId1<IssueType> myIssuesSuppressed;
    private readonly EventId1<IssueType> myIssuesNotSuppressed;
    

    /// <summary>
    /// Parameterless events: Log is called with no values, as with the notification events above.
    /// </summary>
    private readonly EventId myIssuesShownInStatusBar;
    private readonly EventId myUiShownWithIssuesDetected;
    /// <summary>
    /// Registered with the shared issue-type field; its forwarding method takes no session id.
    /// </summary>
    private readonly EventId1<IssueType> myIssueCallStackOpenedAction;

    private readonly EventId myEtwStartedManually;
    /// <summary>
    /// Two ints, the activity id and a numeric cancel cause. The cause is registered as a plain Int
    /// field rather than an enum, so any integer the caller supplies is logged unchanged.
    /// </summary>
    private readonly EventId2<int, int> mySessionCancelled;

    /// <summary>
    /// The two resolver events, the streaming-failure event and the root-start event each carry
    /// only the activity id.
    /// </summary>
    private readonly EventId1<int> myStatisticsResolver;
    private readonly EventId1<int> myAccurateResolver;
    private readonly EventId1<int> myStreamingFailed;
    private readonly EventId1<int> myRootProcessSessionStart;

    /// <summary>
    /// Pairs the activity id with a SessionCollectorType enum value, in that order.
    /// </summary>
    private readonly EventId2<int, SessionCollectorType> mySessionCollectorType;
    private readonly EventId1<int> mySessionDependend;
    private readonly EventId2<int, SessionFinishReason> mySessionFinished;
    private readonly EventId1<int> myChildSessionStart;

    private readonly EventId1<int> myChildMonitoringStarted;
    /// <summary>
    /// The two filtering events use different enum types for their reason: DpaFilterReason and
    /// MonitoringFilterReason. The fields are separate instances, even though both are named
    /// "reason".
    /// </summary>
    private readonly EventId2<int, DpaFilterReason> myDpaProcessFiltered;
    private readonly EventId2<int, MonitoringFilterReason> myMonitoringProcessFiltered;

    /// <summary>
    /// Activity id plus an integer reason. This event is separate from SessionCancelled, although
    /// the two Log calls have the same shape.
    /// </summary>
    private readonly EventId2<int, int> myStreamingCancelled;
    private readonly EventId1<int> myStreamingFinished;
    /// <summary>
    /// Pairs the activity id with a CollectorSessionStopReason enum value.
    /// </summary>
    private readonly EventId2<int, CollectorSessionStopReason> myStreamingStopReason;
    private readonly EventId1<int> myStreamingProcessingCancelled;

    private readonly EventId myHighlighterAdded;
    private readonly EventId myShowRelatedIssuesAction;
    private readonly EventId1<IssueType> myMarkAsFixedAction;
    private readonly EventId1<IssueType> mySuppressAction;
    private readonly EventId1<IssueType> myCopySummaryAction;
    private readonly EventId1<IssueType> myNavigateToMethodAction;
    /// <summary>
    /// Issue type plus a long threshold. Both threshold events reuse the one local threshold field
    /// created in the constructor, so they report the value under the same name.
    /// </summary>
    private readonly EventId2<IssueType, long> mySetThresholdFromToolWindow;
    private readonly EventId2<IssueType, long> myIgnoreByThresholdAction;
    private readonly EventId1<IssueType> myIgnoreByFilterAction;
    private readonly EventId1<IssueType> myNavigateFromStacktraceAction;
    private readonly EventId1<IssueType> mySelectIssueAction;
    private readonly EventId1<IssueType> myShowIssueHelpAction;

    /// <summary>
    /// The two inspection-state events carry only the issue type.
    /// </summary>
    private readonly EventId1<IssueType> myAutoDisableInspection;
    private readonly EventId1<IssueType> myEnableDisabledInspection;

    /// <summary>
    /// Vararg event with six long millisecond fields. Values are attached with With when logging,
    /// not passed by position, and LogProcessingPerformance supplies all six in one entry.
    /// </summary>
    private readonly VarargEventId myPerformanceEvent;
    private readonly LongEventField myPerformanceThreadField;
    private readonly LongEventField myPerformanceOutdating;
    private readonly LongEventField myPerformanceIlHashCalculation;
    private readonly LongEventField myPerformanceAsyncResolver;
    private readonly LongEventField myPerformanceLoading;
    private readonly LongEventField myPerformanceCleaning;

    /// <summary>
    /// One field instance is listed in two vararg events, SessionEventsCounts and SessionSizes.
    /// Each session's duration therefore appears in both entries.
    /// </summary>
    private readonly RoundedLongEventField mySessionDataFieldDuration;

    /// <summary>
    /// Vararg event for per-session data-event counts. Its field list starts with the activity id
    /// and ends with the duration.
    /// </summary>
    private readonly VarargEventId mySessionDataEventsCountsEvent;
    private readonly RoundedLongEventField mySessionDataFieldOnEventPipeSequencePoint;
    private readonly RoundedLongEventField mySessionDataFieldOnModuleLoadRundown;
    private readonly RoundedLongEventField mySessionDataFieldOnMethodLoadRundown;
    private readonly RoundedLongEventField mySessionDataFieldOnMethodOffsetsRundown;

    private readonly RoundedLongEventField mySessionDataFieldOnModuleLoad;
    private readonly RoundedLongEventField mySessionDataFieldOnMethodLoad;
    private readonly RoundedLongEventField mySessionDataFieldOnMethodOffsets;

    private readonly RoundedLongEventField mySessionDataFieldOnAllocationTick;

    private readonly RoundedLongEventField mySessionDataFieldOnGcStart;
    private readonly RoundedLongEventField mySessionDataFieldOnGcStop;
    private readonly RoundedLongEventField mySessionDataFieldOnGcHeapStat;

    private readonly RoundedLongEventField mySessionDataFieldOnSumEventCounter;
    private readonly RoundedLongEventField mySessionDataFieldOnMeanEventCounter;
    private readonly RoundedLongEventField mySessionDataFieldOnCounterRateValuePublished;
    private readonly RoundedLongEventField mySessionDataFieldOnGaugeValuePublished;
    private readonly RoundedLongEventField mySessionDataFieldOnHistogramValuePublished;
    private readonly RoundedLongEventField mySessionDataFieldOnUpDownCounterRateValuePublished;

    private readonly RoundedLongEventField mySessionDataFieldOnEfCoreSqlConnectionOpened;
    private readonly RoundedLongEventField mySessionDataFieldOnEfCoreSqlConnectionClosed;
    private readonly RoundedLongEventField mySessionDataFieldOnEfCoreSqlCommandExecuting;
    private readonly RoundedLongEventField mySessionDataFieldOnEfCoreSqlCommandExecuted;
    private readonly RoundedLongEventField mySessionDataFieldOnEfCoreSqlCommandDataReaderDisposing;

    private readonly RoundedLongEventField mySessionDataFieldOnSqlClientSqlConnectionOpened;
    private readonly RoundedLongEventField mySessionDataFieldOnSqlClientSqlConnectionClosed;
    private readonly RoundedLongEventField mySessionDataFieldOnSqlClientSqlCommandExecuting;
    private readonly RoundedLongEventField mySessionDataFieldOnSqlClientSqlCommandExecuted;
    private readonly RoundedLongEventField mySessionDataFieldOnSqlClientSqlCommandDataReaderDisposing;

    private readonly RoundedLongEventField mySessionDataFieldOnAspNetCoreBeforeControllerActionMethod;
    private readonly RoundedLongEventField mySessionDataFieldOnAspNetCoreAfterControllerActionMethod;
    private readonly RoundedLongEventField mySessionDataFieldOnAspNetCoreBeforeHandlerMethod;
    private readonly RoundedLongEventField mySessionDataFieldOnAspNetCoreAfterHandlerMethod;
    private readonly RoundedLongEventField mySessionDataFieldOnAspNetCoreBeforeViewComponent;
    private readonly RoundedLongEventField mySessionDataFieldOnAspNetCoreAfterViewComponent;

    private readonly RoundedLongEventField mySessionDataFieldOnDebuggerBreak;
    private readonly RoundedLongEventField mySessionDataFieldOnDebuggerContinue;

    private readonly RoundedLongEventField mySessionDataFieldOnSample;
    private readonly RoundedLongEventField mySessionDataFieldOnCSwitch;

    private readonly RoundedLongEventField mySessionDataFieldOnDebugIpcStart;
    private readonly RoundedLongEventField mySessionDataFieldOnDebugIpcStop;
    private readonly RoundedLongEventField mySessionDataFieldOnDebugExceptionProcessingStart;
    private readonly RoundedLongEventField mySessionDataFieldOnDebugExceptionProcessingStop;
    
    private readonly RoundedLongEventField mySessionDataFieldOnMessageCheckDelay;

    /// <summary>
    /// The control-event counts go to a separate vararg event from the data counts. Each entry is
    /// tagged with the same activity id so the two can be joined.
    /// </summary>
    private readonly VarargEventId mySessionControlEventsCountsEvent;
    private readonly RoundedLongEventField mySessionDataFieldOnInitRundown;
    private readonly RoundedLongEventField mySessionDataFieldOnCompleteRundown;
    private readonly RoundedLongEventField mySessionDataFieldOnExpiredRundown;
    private readonly RoundedLongEventField mySessionDataFieldOnFinishedRundown;
    private readonly RoundedLongEventField mySessionDataFieldOnSessionStartInfo;

    /// <summary>
    /// Section sizes plus the duration. SessionDataStatistics logs this as the third of its three
    /// events.
    /// </summary>
    private readonly VarargEventId mySessionSizesEvent;
    private readonly RoundedLongEventField mySessionDataFieldEventsSectionSize;
    private readonly RoundedLongEventField mySessionDataFieldRundownSectionSize;
    private readonly RoundedLongEventField mySessionDataFieldRuntimeMetadataSectionSize;
    private readonly RoundedLongEventField mySessionDataFieldRuntimeDataSectionSize;
    private readonly RoundedLongEventField mySessionDataFieldKernelSectionSize;

    /// <summary>
    /// Each field instance must be assigned before any registration call that lists it, because the
    /// registrations receive the field references themselves. Moving an assignment below its
    /// registration would hand an unassigned field to the group.
    /// </summary>
    public DpaUsagesCollector(FeatureUsageLogger featureUsageLogger)
    {
      // Creates the group under the id "dotnet.dpa" and binds it to the injected logger. Every
      // event below registers into this group, so it has to come first.
      myGroup = new EventLogGroup("dotnet.dpa", "dotnet.dpa description", 5, featureUsageLogger);

      // Assigned before the first registration that lists it. This one instance is reused by every
      // session-scoped event and by the three session vararg events, so "activity_id" names the
      // same value in all of them.
      myActivityIdField = EventFields.Int("activity_id", "Activity Id");
      // A local shared by every event that reports an IssueType. Because it is one instance, all
      // of those events record the type under the name "issue_type_id".
      var issueTypeIdField = EventFields.Enum<IssueType>("issue_type_id", "IssueType Id");
      // A local used only by the two threshold-setting events, SetThresholdFromToolWindow and
      // IgnoreByThresholdAction.
      var thresholdValueField = EventFields.Long("threshold_value", "Threshold Metric Value");
      // The fields are listed as type, mode, activity id. The typed handle's Log takes its three
      // values in this same order.
      myRunInitiatedEvent = myGroup.RegisterEvent("initiated", "DPA is enabled and present, Rider or VS is about to run a program and DPA run monitor is triggered",
                                                  EventFields.Enum<ExecutionType>("type", "run or debug"),
                                                  EventFields.Enum<ExecutionMode>("mode", "session execution mode"),
                                                  myActivityIdField);

      // Registers "cancelled" with two enum fields and deliberately no activity-id field, matching
      // the two-value DpaRunCancelled method.
      myDpaRunCancelledEvent = myGroup.RegisterEvent("cancelled", "DPA is disabled",
                                                     EventFields.Enum<ExecutionType>("type", "run or debug"),
                                                     EventFields.Enum<DpaCancelReason>("reason", "Cancel reason"));

      // The notification events register with no fields. The string passed first is the name each
      // event is registered under in this group.
      myIssuesNotificationShown             = myGroup.RegisterEvent("IssuesNotificationShown", "After run found issues notification shown");
      myIssuesFromNotificationOpened        = myGroup.RegisterEvent("IssuesFromNotificationOpened", "User opened issues from issues notification");
      myHelpFromNotificationOpened          = myGroup.RegisterEvent("HelpFromNotificationOpened", "User opened help from issues notification");

      // The pipeline-stage events each take only the activity id. The sequence of stages for one
      // session is visible only through the order and ids of the logged entries.
      myChildSessionForked  = myGroup.RegisterEvent("ChildSessionForked", "Sessions controller is starting new session for child process", myActivityIdField);
      myRootSessionForked   = myGroup.RegisterEvent("RootSessionForked", "Sessions controller is starting new session for alternative root process", myActivityIdField);
      myRootProcessFound    = myGroup.RegisterEvent("RootFound", "found root process to attach to", myActivityIdField);
      myStreamingStarted    = myGroup.RegisterEvent("StreamingStarted", "started processing mms streaming from collector", myActivityIdField);
      myStreamingHeaderReceived  = myGroup.RegisterEvent("StreamingHeaderReceived", "header was successfully received (collector has started processing)", myActivityIdField);
      myStreamingRundownStarted  = myGroup.RegisterEvent("RundownStarted", "started processing rundown events", myActivityIdField);
      myStreamingRuntimeStarted    = myGroup.RegisterEvent("RuntimeStarted", "started processing runtime events", myActivityIdField);

      // The description says AllocationReceived fires once per session. Logging here happens on
      // every call, so keeping to one call per session is up to the callers.
      myAllocationReceived  = myGroup.RegisterEvent("AllocationReceived", "A backend received AllocationTick event from a running/debugged program. It is fired once for a session", myActivityIdField);
      myAllocationCollected = myGroup.RegisterEvent("AllocationCollected", "A backend resolve stack trace and allocation was collected", myActivityIdField);

      // The suspicion events register the activity id before the issue type. The typed Log calls
      // in the forwarding methods rely on this order.
      mySuspicionCreated    = myGroup.RegisterEvent("SuspicionCreated", "After the session is finished there one or more inspectors that created a suspicion", myActivityIdField, issueTypeIdField);
      mySuspicionPublished  = myGroup.RegisterEvent("SuspicionPublished", "Suspicion is published, so it will create/update issue", myActivityIdField, issueTypeIdField);
      mySuspicionOverThreshold   = myGroup.RegisterEvent("SuspicionOverThreshold", "Exists suspicions that is over threshold and should be displayed if user doesn't filter it", myActivityIdField, issueTypeIdField);
      mySuspicionPrefiltered     = myGroup.RegisterEvent("SuspicionPrefiltered", "Exists suspicions that was found in actual issues", myActivityIdField, issueTypeIdField);

      // The issue-state events register only the shared issue-type field, so their Log calls take
      // a single IssueType.
      myIssueActual             = myGroup.RegisterEvent("IssuesActual", "Exists actual issues (suspicion isn't missed)", issueTypeIdField);
      myIssueOverThreshold      = myGroup.RegisterEvent("IssuesOverThreshold", "Exists issues over threshold (by threshold filter)", issueTypeIdField);
      myIssueNotFiltered        = myGroup.RegisterEvent("IssuesNotFiltered", "Exists not filtered issues (by filter from settings panel)", issueTypeIdField);
      myIssuesSuppressed        = myGroup.RegisterEvent("IssuesSuppressed", "Exists issues, that was suppressed (by SuppressMessage attribute)", issueTypeIdField);
      myIssuesNotSuppressed     = myGroup.RegisterEvent("IssuesNotSuppressed", "Exists issues, that is not suppressed (by SuppressMessage attribute)", issueTypeIdField);

      // These two UI events and EtwStartedManually take no fields.
      myIssuesShownInStatusBar    = myGroup.RegisterEvent("IssuesShownInStatusBar", "User opened a solution and DPA had shown red triangle in status bar");
      myUiShownWithIssuesDetected = myGroup.RegisterEvent("UiShownWithIssuesDetected", "User opened DPA tool window while there were one or more issues in it");

      myEtwStartedManually = myGroup.RegisterEvent("EtwStartedManually", "Etw host is running manually by user");

      // The cause field is created inline as an Int, so zero, negative and any other integer
      // values pass through exactly as given.
      mySessionCancelled = myGroup.RegisterEvent("SessionCancelled", "Starting session is cancelled (process has exited while starting)",
                                                 myActivityIdField,
                                                 EventFields.Int("cause", "Session cancel cause"));
      // The resolver events carry only the activity id. The size figure in the description is text
      // only; nothing in this class compares sizes or picks a resolver.
      myStatisticsResolver = myGroup.RegisterEvent("StatisticsResolver", "statistics resolver is used to resolve stacktrace resolver (filter is set up over than 10Mb)", myActivityIdField);
      myAccurateResolver   = myGroup.RegisterEvent("AccurateResolver", "accurate resolver is used to resolve stacktrace resolver (all stacktraces shuld be converted to suspicions)", myActivityIdField);
      myStreamingFailed    = myGroup.RegisterEvent("StreamingFailed", "streaming processing is failed (some problem with mms)", myActivityIdField);

      // Menu and highlighter action events start here. Those with the issue-type field log the
      // type of the affected issue; HighlighterAdded and ShowRelatedIssuesAction log nothing
      // beyond the event itself.
      myIssueCallStackOpenedAction   = myGroup.RegisterEvent("IssueCallStackOpenedAction", "\"Show callstack\" action from issues grid menu", issueTypeIdField);
      myHighlighterAdded             = myGroup.RegisterEvent("HighlighterAdded", "Highlighting service adds highlighter to document (document is opened and user can see the highlighter)");
      myShowRelatedIssuesAction      = myGroup.RegisterEvent("ShowRelatedIssuesAction", "\"View memory allocation issues\" action from highlighter menu");
      myMarkAsFixedAction            = myGroup.RegisterEvent("MarkAsFixedAction", "\"Ignore->Mark as Fixed\" action from issues grid menu", issueTypeIdField);
      mySuppressAction               = myGroup.RegisterEvent("SuppressAction", "\"Suppress memory allocation issues\" action from highlighter menu", issueTypeIdField);
      myCopySummaryAction            = myGroup.RegisterEvent("CopySummaryAction", "\"Copy summary\" action from issues grid menu", issueTypeIdField);
      myNavigateToMethodAction       = myGroup.RegisterEvent("NavigateToMethodAction", "\"Navigate to Method\" action from issues grid menu", issueTypeIdField);
      // Both threshold events register the issue type first and the threshold value second. The
      // forwarding methods pass (issueType, value) in that order.
      mySetThresholdFromToolWindow   = myGroup.RegisterEvent("SetThresholdFromToolWindow", "\"Set New Threshold\" from threshold tool window",
                                                             issueTypeIdField, thresholdValueField);
      myIgnoreByThresholdAction      = myGroup.RegisterEvent("IgnoreByThresholdAction", "\"Ignore->Set New Threshold\" action from issues grid menu",
                                                             issueTypeIdField, thresholdValueField);
      myIgnoreByFilterAction         = myGroup.RegisterEvent("IgnoreByFilterAction", "\"Ignore->Exclude from Issue list\" action from issues grid menu", issueTypeIdField);
      myNavigateFromStacktraceAction = myGroup.RegisterEvent("NavigateFromStacktraceAction", "Navigation from the issue's call stack", issueTypeIdField);
      mySelectIssueAction            = myGroup.RegisterEvent("SelectIssueAction", "Select issue in grid", issueTypeIdField);
      myShowIssueHelpAction          = myGroup.RegisterEvent("ShowIssueHelpAction", "Show issue help from details view", issueTypeIdField);

      // Inspection enable and disable events, each keyed only by issue type.
      myAutoDisableInspection        = myGroup.RegisterEvent("AutoDisableInspection", "Inspection was automatically disabled", issueTypeIdField);
      myEnableDisabledInspection     = myGroup.RegisterEvent("EnableDisabledInspection", "Inspection was enabled after automatically disabled", issueTypeIdField);

      // Session lifecycle events from here on all begin with the shared activity-id field.
      myRootProcessSessionStart = myGroup.RegisterEvent("RootProcessSessionStart", "Session is started from VS root", myActivityIdField);
      // The enum field is named "type", like the one in the "initiated" event. It is a distinct
      // field instance with its own enum type.
      mySessionCollectorType    = myGroup.RegisterEvent("SessionCollectorType", "Used collector type",
                                                        myActivityIdField,
                                                        EventFields.Enum<SessionCollectorType>("type", "collector type"));
      mySessionDependend        = myGroup.RegisterEvent("SessionDependend", "Session is started as dendend", myActivityIdField);
      // Pairs the activity id with a SessionFinishReason, so each finished session logs its id and
      // one reason.
      mySessionFinished         = myGroup.RegisterEvent("SessionFinished", "Session finished",
                                                        myActivityIdField,
                                                        EventFields.Enum<SessionFinishReason>("reason", "finish reason"));
      myChildSessionStart       = myGroup.RegisterEvent("ChildSessionStart", "Session is started as child", myActivityIdField);
      myChildMonitoringStarted  = myGroup.RegisterEvent("ChildMonitoringStarted", "Childs monitoring is started", myActivityIdField);

      // Both filtering registrations list the activity id first and the reason enum second, which
      // matches their forwarding methods.
      myDpaProcessFiltered        = myGroup.RegisterEvent("DpaProcessFiltered", "DPA session is filtered out",
                                                          myActivityIdField,
                                                          EventFields.Enum<DpaFilterReason>("reason", "filter reason"));
      myMonitoringProcessFiltered = myGroup.RegisterEvent("MonitoringProcessFiltered", "Monitoring session is filtered out",
                                                          myActivityIdField,
                                                          EventFields.Enum<MonitoringFilterReason>("reason", "filter reason"));

      // The reason is a plain Int created inline. StreamingCancelled forwards its cause argument
      // into it unchanged.
      myStreamingCancelled                 = myGroup.RegisterEvent("StreamingCancelled", "Streaming has been cancelled", myActivityIdField, EventFields.Int("reason", "cancel reason"));
      myStreamingFinished                  = myGroup.RegisterEvent("StreamingFinished", "Streaming has been finished", myActivityIdField);
      // The stop reason here is an enum, unlike the integer reason of StreamingCancelled.
      myStreamingStopReason                = myGroup.RegisterEvent("StreamingStopReason", "Streaming stop reason",
                                                                   myActivityIdField,
                                                                   EventFields.Enum<CollectorSessionStopReason>("reason", "stop reason"));
      myStreamingProcessingCancelled       = myGroup.RegisterEvent("StreamingProcessingCancelled", "Streaming has been cancelled", myActivityIdField);

      // The six timing fields are created before the vararg registration that lists them, and they
      // are kept in fields so LogProcessingPerformance can attach values with With.
      myPerformanceThreadField        = EventFields.Long("thread_ms", "dpa thread total time in ms");
      myPerformanceOutdating          = EventFields.Long("outdating_ms", "dpa thread outdating time in ms");
      myPerformanceIlHashCalculation  = EventFields.Long("il_hash_ms", "dpa thread il hash calculation time in ms");
      myPerformanceAsyncResolver      = EventFields.Long("async_ms", "dpa thread async methods joining time in ms");
      myPerformanceLoading            = EventFields.Long("loading_ms", "dpa thread loading time in ms");
      myPerformanceCleaning           = EventFields.Long("cleaning_ms", "dpa thread cleaning time in ms");

      // Registers the processing-performance event with all six timing fields. Only these six can
      // be supplied when it is logged.
      myPerformanceEvent              = myGroup.RegisterVarargEvent("ProcessingPerformance", "dpa processing performance description",
                                                                    myPerformanceThreadField,
                                                                    myPerformanceOutdating,
                                                                    myPerformanceIlHashCalculation,
                                                                    myPerformanceAsyncResolver,
                                                                    myPerformanceLoading,
                                                                    myPerformanceCleaning);
      
      // Each count field is named after the SessionDataStatistics property it reports and
      // described as "events count". SessionDataStatistics attaches the matching property to each
      // one.
      mySessionDataFieldOnEventPipeSequencePoint = EventFields.RoundedLong("OnEventPipeSequencePoint", "events count");
      mySessionDataFieldOnModuleLoadRundown = EventFields.RoundedLong("OnModuleLoadRundown", "events count");
      mySessionDataFieldOnMethodLoadRundown = EventFields.RoundedLong("OnMethodLoadRundown", "events count");
      mySessionDataFieldOnMethodOffsetsRundown = EventFields.RoundedLong("OnMethodOffsetsRundown", "events count");

      // The rundown control counts are created here but listed only in SessionControlEventsCounts,
      // not in the data-counts event.
      mySessionDataFieldOnInitRundown = EventFields.RoundedLong("OnInitRundown", "events count");
      mySessionDataFieldOnCompleteRundown = EventFields.RoundedLong("OnCompleteRundown", "events count");
      mySessionDataFieldOnExpiredRundown = EventFields.RoundedLong("OnExpiredRundown", "events count");
      mySessionDataFieldOnFinishedRundown = EventFields.RoundedLong("OnFinishedRundown", "events count");

      mySessionDataFieldOnModuleLoad = EventFields.RoundedLong("OnModuleLoad", "events count");
      mySessionDataFieldOnMethodLoad = EventFields.RoundedLong("OnMethodLoad", "events count");
      mySessionDataFieldOnMethodOffsets = EventFields.RoundedLong("OnMethodOffsets", "events count");
      
      mySessionDataFieldOnAllocationTick = EventFields.RoundedLong("OnAllocationTick", "events count");

      mySessionDataFieldOnGcStart = EventFields.RoundedLong("OnGcStart", "events count");
      mySessionDataFieldOnGcStop = EventFields.RoundedLong("OnGcStop", "events count");
      mySessionDataFieldOnGcHeapStat = EventFields.RoundedLong("OnGcHeapStat", "events count");
      
      mySessionDataFieldOnSumEventCounter = EventFields.RoundedLong("OnSumEventCounter", "events count");
      mySessionDataFieldOnMeanEventCounter = EventFields.RoundedLong("OnMeanEventCounter", "events count");
      mySessionDataFieldOnCounterRateValuePublished = EventFields.RoundedLong("OnCounterRateValuePublished", "events count");
      mySessionDataFieldOnGaugeValuePublished = EventFields.RoundedLong("OnGaugeValuePublished", "events count");
      mySessionDataFieldOnHistogramValuePublished = EventFields.RoundedLong("OnHistogramValuePublished", "events count");
      mySessionDataFieldOnUpDownCounterRateValuePublished = EventFields.RoundedLong("OnUpDownCounterRateValuePublished", "events count");

      mySessionDataFieldOnEfCoreSqlConnectionOpened = EventFields.RoundedLong("OnEfCoreSqlConnectionOpened", "events count");
      mySessionDataFieldOnEfCoreSqlConnectionClosed = EventFields.RoundedLong("OnEfCoreSqlConnectionClosed", "events count");
      mySessionDataFieldOnEfCoreSqlCommandExecuting = EventFields.RoundedLong("OnEfCoreSqlCommandExecuting", "events count");
      mySessionDataFieldOnEfCoreSqlCommandExecuted = EventFields.RoundedLong("OnEfCoreSqlCommandExecuted", "events count");
      mySessionDataFieldOnEfCoreSqlCommandDataReaderDisposing = EventFields.RoundedLong("OnEfCoreSqlCommandDataReaderDisposing", "events count");

      mySessionDataFieldOnSqlClientSqlConnectionOpened = EventFields.RoundedLong("OnSqlClientSqlConnectionOpened", "events count");
      mySessionDataFieldOnSqlClientSqlConnectionClosed = EventFields.RoundedLong("OnSqlClientSqlConnectionClosed", "events count");
      mySessionDataFieldOnSqlClientSqlCommandExecuting = EventFields.RoundedLong("OnSqlClientSqlCommandExecuting", "events count");
      mySessionDataFieldOnSqlClientSqlCommandExecuted = EventFields.RoundedLong("OnSqlClientSqlCommandExecuted", "events count");
      mySessionDataFieldOnSqlClientSqlCommandDataReaderDisposing = EventFields.RoundedLong("OnSqlClientSqlCommandDataReaderDisposing", "events count");

      mySessionDataFieldOnAspNetCoreBeforeControllerActionMethod = EventFields.RoundedLong("OnAspNetCoreBeforeControllerActionMethod", "events count");
      mySessionDataFieldOnAspNetCoreAfterControllerActionMethod = EventFields.RoundedLong("OnAspNetCoreAfterControllerActionMethod", "events count");
      mySessionDataFieldOnAspNetCoreBeforeHandlerMethod = EventFields.RoundedLong("OnAspNetCoreBeforeHandlerMethod", "events count");
      mySessionDataFieldOnAspNetCoreAfterHandlerMethod = EventFields.RoundedLong("OnAspNetCoreAfterHandlerMethod", "events count");
      mySessionDataFieldOnAspNetCoreBeforeViewComponent = EventFields.RoundedLong("OnAspNetCoreBeforeViewComponent", "events count");
      mySessionDataFieldOnAspNetCoreAfterViewComponent = EventFields.RoundedLong("OnAspNetCoreAfterViewComponent", "events count");

      mySessionDataFieldOnDebuggerBreak = EventFields.RoundedLong("OnDebuggerBreak", "events count");
      mySessionDataFieldOnDebuggerContinue = EventFields.RoundedLong("OnDebuggerContinue", "events count");

      // OnSessionStartInfo also belongs only to the control-counts event, even though it is
      // created among the data counters.
      mySessionDataFieldOnSessionStartInfo = EventFields.RoundedLong("OnSessionStartInfo", "events count");
      
      mySessionDataFieldOnSample = EventFields.RoundedLong("OnSample", "events count");
      mySessionDataFieldOnCSwitch = EventFields.RoundedLong("OnCSwitch", "events count");
      
      mySessionDataFieldOnDebugIpcStart = EventFields.RoundedLong("OnDebugIpcStart", "events count");
      mySessionDataFieldOnDebugIpcStop = EventFields.RoundedLong("OnDebugIpcStop", "events count");
      mySessionDataFieldOnDebugExceptionProcessingStart = EventFields.RoundedLong("OnDebugExceptionProcessingStart", "events count");
      mySessionDataFieldOnDebugExceptionProcessingStop = EventFields.RoundedLong("OnDebugExceptionProcessingStop", "events count");
      
      mySessionDataFieldOnMessageCheckDelay = EventFields.RoundedLong("OnMessageCheckDelay", "events count");

      // The duration field is described in milliseconds. SessionDataStatistics converts the
      // TimeSpan with a truncating cast before attaching it to either event.
      mySessionDataFieldDuration = EventFields.RoundedLong("Duration", "session duration in ms");
      // The section-size fields are listed only in SessionSizes and are filled directly from the
      // statistics properties.
      mySessionDataFieldEventsSectionSize = EventFields.RoundedLong("EventsSectionSize", "section size");
      mySessionDataFieldRundownSectionSize = EventFields.RoundedLong("RundownSectionSize", "section size");
      mySessionDataFieldRuntimeMetadataSectionSize = EventFields.RoundedLong("RuntimeMetadataSectionSize", "section size");
      mySessionDataFieldRuntimeDataSectionSize = EventFields.RoundedLong("RuntimeDataSectionSize", "section size");
      mySessionDataFieldKernelSectionSize = EventFields.RoundedLong("KernelSectionSize", "section size");

      // The field order is activity id, then the data-event counts, then duration. A vararg event
      // logs values only through fields it was registered with, so any new count needs both a
      // field here and a With call in SessionDataStatistics.
      mySessionDataEventsCountsEvent = myGroup.RegisterVarargEvent("SessionEventsCounts", "session data events statistics",
                                                                   myActivityIdField,
                                                                   mySessionDataFieldOnEventPipeSequencePoint,
                                                                   mySessionDataFieldOnModuleLoadRundown,
                                                                   mySessionDataFieldOnMethodLoadRundown,
                                                                   mySessionDataFieldOnMethodOffsetsRundown,
                                                                   mySessionDataFieldOnModuleLoad,
                                                                   mySessionDataFieldOnMethodLoad,
                                                                   mySessionDataFieldOnMethodOffsets,
                                                                   mySessionDataFieldOnAllocationTick,
                                                                   mySessionDataFieldOnGcStart,
                                                                   mySessionDataFieldOnGcStop,
                                                                   mySessionDataFieldOnGcHeapStat,
                                                                   mySessionDataFieldOnSumEventCounter,
                                                                   mySessionDataFieldOnMeanEventCounter,
                                                                   mySessionDataFieldOnCounterRateValuePublished,
                                                                   mySessionDataFieldOnGaugeValuePublished,
                                                                   mySessionDataFieldOnHistogramValuePublished,
                                                                   mySessionDataFieldOnUpDownCounterRateValuePublished,
                                                                   mySessionDataFieldOnEfCoreSqlConnectionOpened,
                                                                   mySessionDataFieldOnEfCoreSqlConnectionClosed,
                                                                   mySessionDataFieldOnEfCoreSqlCommandExecuting,
                                                                   mySessionDataFieldOnEfCoreSqlCommandExecuted,
                                                                   mySessionDataFieldOnEfCoreSqlCommandDataReaderDisposing,
                                                                   mySessionDataFieldOnSqlClientSqlConnectionOpened,
                                                                   mySessionDataFieldOnSqlClientSqlConnectionClosed,
                                                                   mySessionDataFieldOnSqlClientSqlCommandExecuting,
                                                                   mySessionDataFieldOnSqlClientSqlCommandExecuted,
                                                                   mySessionDataFieldOnSqlClientSqlCommandDataReaderDisposing,
                                                                   mySessionDataFieldOnAspNetCoreBeforeControllerActionMethod,
                                                                   mySessionDataFieldOnAspNetCoreAfterControllerActionMethod,
                                                                   mySessionDataFieldOnAspNetCoreBeforeHandlerMethod,
                                                                   mySessionDataFieldOnAspNetCoreAfterHandlerMethod,
                                                                   mySessionDataFieldOnAspNetCoreBeforeViewComponent,
                                                                   mySessionDataFieldOnAspNetCoreAfterViewComponent,
                                                                   mySessionDataFieldOnDebuggerBreak,
                                                                   mySessionDataFieldOnDebuggerContinue,
                                                                   mySessionDataFieldOnSample,
                                                                   mySessionDataFieldOnCSwitch,
                                                                   mySessionDataFieldOnDebugIpcStart,
                                                                   mySessionDataFieldOnDebugIpcStop,
                                                                   mySessionDataFieldOnDebugExceptionProcessingStart,
                                                                   mySessionDataFieldOnDebugExceptionProcessingStop,
                                                                   mySessionDataFieldOnMessageCheckDelay,
                                                                   mySessionDataFieldDuration);

      // The control-counts event lists the activity id followed by the five control-event fields.
      mySessionControlEventsCountsEvent = myGroup.RegisterVarargEvent("SessionControlEventsCounts", "session control events statistics",
                                                                      myActivityIdField,
                                                                      mySessionDataFieldOnInitRundown,
                                                                      mySessionDataFieldOnCompleteRundown,
                                                                      mySessionDataFieldOnExpiredRundown,
                                                                      mySessionDataFieldOnFinishedRundown,
                                                                      mySessionDataFieldOnSessionStartInfo);

      // The sizes event lists the activity id, five section sizes and the shared duration field.
      mySessionSizesEvent = myGroup.RegisterVarargEvent("SessionSizes", "session section sizes statistics",
                                                        myActivityIdField,
                                                        mySessionDataFieldEventsSectionSize,
                                                        mySessionDataFieldRundownSectionSize,
                                                        mySessionDataFieldRuntimeMetadataSectionSize,
                                                        mySessionDataFieldRuntimeDataSectionSize,
                                                        mySessionDataFieldKernelSectionSize,
                                                        mySessionDataFieldDuration);
    }

    /// <summary>
    /// Each TimeSpan is turned into whole milliseconds by casting TotalMilliseconds to long, which
    /// drops the fraction toward zero. For example, 1234.7 ms is logged as 1234, and 0.9 ms is
    /// logged as 0.
    /// </summary>
    public void LogProcessingPerformance(TimeSpan total, TimeSpan outdating, TimeSpan ilHash, TimeSpan asyncResolver, TimeSpan loading, TimeSpan cleaning)
    {
      // All six timings go into one entry, so a single call produces one log record. The
      // performance entry has no activity id.
      myPerformanceEvent.Log(
        myPerformanceThreadField.With((long)total.TotalMilliseconds),
        myPerformanceOutdating.With((long)outdating.TotalMilliseconds),
        myPerformanceIlHashCalculation.With((long)ilHash.TotalMilliseconds),
        myPerformanceAsyncResolver.With((long)asyncResolver.TotalMilliseconds),
        myPerformanceLoading.With((long)loading.TotalMilliseconds),
        myPerformanceCleaning.With((long)cleaning.TotalMilliseconds));
    }

    /// <summary>
    /// Writes three log entries for one session from one statistics object. Each entry is tagged
    /// with id.ActivityId so the counts, control counts and sizes can be joined afterwards.
    /// </summary>
    public void SessionDataStatistics(SessionDataStatistics statistics, StatisticsSessionId id)
    {
      // The count properties are passed to their fields as they are. Only the duration is
      // converted: a Duration of 2.5 seconds has a TotalMilliseconds of 2500.0 and is logged as
      // 2500.
      mySessionDataEventsCountsEvent.Log(
        myActivityIdField.With(id.ActivityId),
        mySessionDataFieldOnEventPipeSequencePoint.With(statistics.OnEventPipeSequencePoint),
        mySessionDataFieldOnModuleLoadRundown.With(statistics.OnModuleLoadRundown),
        mySessionDataFieldOnMethodLoadRundown.With(statistics.OnMethodLoadRundown),
        mySessionDataFieldOnMethodOffsetsRundown.With(statistics.OnMethodOffsetsRundown),
        mySessionDataFieldOnModuleLoad.With(statistics.OnModuleLoad),
        mySessionDataFieldOnMethodLoad.With(statistics.OnMethodLoad),
        mySessionDataFieldOnMethodOffsets.With(statistics.OnMethodOffsets),
        mySessionDataFieldOnAllocationTick.With(statistics.OnAllocationTick),
        mySessionDataFieldOnGcStart.With(statistics.OnGcStart),
        mySessionDataFieldOnGcStop.With(statistics.OnGcStop),
        mySessionDataFieldOnGcHeapStat.With(statistics.OnGcHeapStat),
        mySessionDataFieldOnSumEventCounter.With(statistics.OnSumEventCounter),
        mySessionDataFieldOnMeanEventCounter.With(statistics.OnMeanEventCounter),
        mySessionDataFieldOnCounterRateValuePublished.With(statistics.OnCounterRateValuePublished),
        mySessionDataFieldOnGaugeValuePublished.With(statistics.OnGaugeValuePublished),
        mySessionDataFieldOnHistogramValuePublished.With(statistics.OnHistogramValuePublished),
        mySessionDataFieldOnUpDownCounterRateValuePublished.With(statistics.OnUpDownCounterRateValuePublished),
        mySessionDataFieldOnEfCoreSqlConnectionOpened.With(statistics.OnEfCoreSqlConnectionOpened),
        mySessionDataFieldOnEfCoreSqlConnectionClosed.With(statistics.OnEfCoreSqlConnectionClosed),
        mySessionDataFieldOnEfCoreSqlCommandExecuting.With(statistics.OnEfCoreSqlCommandExecuting),
        mySessionDataFieldOnEfCoreSqlCommandExecuted.With(statistics.OnEfCoreSqlCommandExecuted),
        mySessionDataFieldOnEfCoreSqlCommandDataReaderDisposing.With(statistics.OnEfCoreSqlCommandDataReaderDisposing),
        mySessionDataFieldOnSqlClientSqlConnectionOpened.With(statistics.OnSqlClientSqlConnectionOpened),
        mySessionDataFieldOnSqlClientSqlConnectionClosed.With(statistics.OnSqlClientSqlConnectionClosed),
        mySessionDataFieldOnSqlClientSqlCommandExecuting.With(statistics.OnSqlClientSqlCommandExecuting),
        mySessionDataFieldOnSqlClientSqlCommandExecuted.With(statistics.OnSqlClientSqlCommandExecuted),
        mySessionDataFieldOnSqlClientSqlCommandDataReaderDisposing.With(statistics.OnSqlClientSqlCommandDataReaderDisposing),
        mySessionDataFieldOnAspNetCoreBeforeControllerActionMethod.With(statistics.OnAspNetCoreBeforeControllerActionMethod),
        mySessionDataFieldOnAspNetCoreAfterControllerActionMethod.With(statistics.OnAspNetCoreAfterControllerActionMethod),
        mySessionDataFieldOnAspNetCoreBeforeHandlerMethod.With(statistics.OnAspNetCoreBeforeHandlerMethod),
        mySessionDataFieldOnAspNetCoreAfterHandlerMethod.With(statistics.OnAspNetCoreAfterHandlerMethod),
        mySessionDataFieldOnAspNetCoreBeforeViewComponent.With(statistics.OnAspNetCoreBeforeViewComponent),
        mySessionDataFieldOnAspNetCoreAfterViewComponent.With(statistics.OnAspNetCoreAfterViewComponent),
        mySessionDataFieldOnDebuggerBreak.With(statistics.OnDebuggerBreak),
        mySessionDataFieldOnDebuggerContinue.With(statistics.OnDebuggerContinue),
        mySessionDataFieldOnSample.With(statistics.OnSample),
        mySessionDataFieldOnCSwitch.With(statistics.OnCSwitch),
        mySessionDataFieldOnDebugIpcStart.With(statistics.OnDebugIpcStart),
        mySessionDataFieldOnDebugIpcStop.With(statistics.OnDebugIpcStop),
        mySessionDataFieldOnDebugExceptionProcessingStart.With(statistics.OnDebugExceptionProcessingStart),
        mySessionDataFieldOnDebugExceptionProcessingStop.With(statistics.OnDebugExceptionProcessingStop),
        mySessionDataFieldOnMessageCheckDelay.With(statistics.OnMessageCheckDelay),
        mySessionDataFieldDuration.With((long)statistics.Duration.TotalMilliseconds));

      // Second entry: the same activity id with the five control-event counts. It has no duration
      // field.
      mySessionControlEventsCountsEvent.Log(
        myActivityIdField.With(id.ActivityId),
        mySessionDataFieldOnInitRundown.With(statistics.OnInitRundown),
        mySessionDataFieldOnCompleteRundown.With(statistics.OnCompleteRundown),
        mySessionDataFieldOnExpiredRundown.With(statistics.OnExpiredRundown),
        mySessionDataFieldOnFinishedRundown.With(statistics.OnFinishedRundown),
        mySessionDataFieldOnSessionStartInfo.With(statistics.OnSessionStartInfo));

      // Third entry: the section sizes and the duration, recomputed from the same
      // statistics.Duration. It therefore matches the duration in the first entry.
      mySessionSizesEvent.Log(
        myActivityIdField.With(id.ActivityId),
        mySessionDataFieldEventsSectionSize.With(statistics.EventsSectionSize),
        mySessionDataFieldRundownSectionSize.With(statistics.RundownSectionSize),
        mySessionDataFieldRuntimeMetadataSectionSize.With(statistics.RuntimeMetadataSectionSize),
        mySessionDataFieldRuntimeDataSectionSize.With(statistics.RuntimeDataSectionSize),
        mySessionDataFieldKernelSectionSize.With(statistics.KernelSectionSize),
        mySessionDataFieldDuration.With((long)statistics.Duration.TotalMilliseconds)
        );
    }

    /// <summary>
    /// Not readonly, but assigned only in the constructor. Every session-scoped event and the three
    /// session vararg events refer to this one instance.
    /// </summary>
    private IntEventField myActivityIdField;

    /// <summary>
    /// The counter starts at 1, so the first id handed out is 1. It lives only in this instance and
    /// starts again at 1 for a new instance.
    /// </summary>
    private int myLastActivityId = 1;

    /// <summary>
    /// Produces the StatisticsSessionId that callers then pass to the session-scoped methods. Those
    /// methods are what tie log entries to one session.
    /// </summary>
    public StatisticsSessionId GetNewSessionId()
    {
      // Post-increment returns the current value and then advances it. With the initial value of
      // 1, the first call yields 1, the second yields 2, and so on.
      return new StatisticsSessionId(myLastActivityId++);
    }

    /// <summary>
    /// Forwards the execution type, the mode and the activity id in the field order used at
    /// registration.
    /// </summary>
    public void RunInitiated(ExecutionType type, ExecutionMode executionMode, StatisticsSessionId id)
    {
      myRunInitiatedEvent.Log(type, executionMode, id.ActivityId);
    }

    /// <summary>
    /// Logs the type and the reason only; no session id is involved.
    /// </summary>
    public void DpaRunCancelled(ExecutionType type, DpaCancelReason dpaCancelReason)
    {
      myDpaRunCancelledEvent.Log(type, dpaCancelReason);
    }

    /// <summary>
    /// Only the child's activity id goes into the event, so the entry identifies the forked
    /// session.
    /// </summary>
    public void ChildSessionForked(StatisticsSessionId parentId, StatisticsSessionId childId)
    {
      myChildSessionForked.Log(childId.ActivityId);
    }

    /// <summary>
    /// Like ChildSessionForked, this logs only the child's activity id, into the root-fork event.
    /// </summary>
    public void RootSessionForked(StatisticsSessionId parentId, StatisticsSessionId childId)
    {
      myRootSessionForked.Log(childId.ActivityId);
    }

    /// <summary>
    /// Logs the activity id of the session whose root process was found.
    /// </summary>
    public void RootProcessFound(StatisticsSessionId id)
    {
      myRootProcessFound.Log(id.ActivityId);
    }

    public void RootProcessSessionStart(StatisticsSessionId id)
    {
      myRootProcessSessionStart.Log(id.ActivityId);
    }

    /// <summary>
    /// Logs the activity id and then the collector type, matching the registration order.
    /// </summary>
    public void SessionCollectorType(StatisticsSessionId id, SessionCollectorType type)
    {
      mySessionCollectorType.Log(id.ActivityId, type);
    }

    public void SessionDependend(StatisticsSessionId id)
    {
      mySessionDependend.Log(id.ActivityId);
    }

    /// <summary>
    /// Logs one finish reason per call, alongside the session's activity id.
    /// </summary>
    public void SessionFinished(StatisticsSessionId id, SessionFinishReason reason)
    {
      mySessionFinished.Log(id.ActivityId, reason);
    }

    public void ChildSessionStart(StatisticsSessionId id)
    {
      myChildSessionStart.Log(id.ActivityId);
    }

    public void ChildMonitoringStarted(StatisticsSessionId id)
    {
      myChildMonitoringStarted.Log(id.ActivityId);
    }

    /// <summary>
    /// The DPA and monitoring filtering methods log to separate events with different reason enums.
    /// </summary>
    public void DpaProcessFiltered(StatisticsSessionId id, DpaFilterReason dpaFilterReason)
    {
      myDpaProcessFiltered.Log(id.ActivityId, dpaFilterReason);
    }

    public void MonitoringProcessFiltered(StatisticsSessionId id, MonitoringFilterReason monitoringFilterReason)
    {
      myMonitoringProcessFiltered.Log(id.ActivityId, monitoringFilterReason);
    }

    /// <summary>
    /// The streaming stage methods from here each log one activity-id-only event, except
    /// StreamingCancelled and StreamingStopReason, which also carry a reason.
    /// </summary>
    public void StreamingStarted(StatisticsSessionId id)
    {
      myStreamingStarted.Log(id.ActivityId);
    }

    /// <summary>
    /// The cause is written to the integer "reason" field as given.
    /// </summary>
    public void StreamingCancelled(StatisticsSessionId id, int cause)
    {
      myStreamingCancelled.Log(id.ActivityId, cause);
    }

    public void StreamingHeaderReceived(StatisticsSessionId id)
    {
      myStreamingHeaderReceived.Log(id.ActivityId);
    }

    public void StreamingRundownStarted(StatisticsSessionId id)
    {
      myStreamingRundownStarted.Log(id.ActivityId);
    }

    public void StreamingRuntimeStarted(StatisticsSessionId id)
    {
      myStreamingRuntimeStarted.Log(id.ActivityId);
    }

    public void StreamingFinished(StatisticsSessionId id)
    {
      myStreamingFinished.Log(id.ActivityId);
    }

    /// <summary>
    /// Logs the activity id with a CollectorSessionStopReason value.
    /// </summary>
    public void StreamingStopReason(StatisticsSessionId id, CollectorSessionStopReason reason)
    {
      myStreamingStopReason.Log(id.ActivityId, reason);
    }

    /// <summary>
    /// Logs once per call; any once-per-session limit is up to the caller.
    /// </summary>
    public void AllocationReceived(StatisticsSessionId id)
    {
      myAllocationReceived.Log(id.ActivityId);
    }

    public void AllocationCollected(StatisticsSessionId id)
    {
      myAllocationCollected.Log(id.ActivityId);
    }

    /// <summary>
    /// The suspicion methods all pass the activity id first and the issue type second.
    /// </summary>
    public void SuspicionCreated(StatisticsSessionId id, IssueType issueType)
    {
      mySuspicionCreated.Log(id.ActivityId, issueType);
    }

    public void SuspicionPublished(StatisticsSessionId id, IssueType issueType)
    {
      mySuspicionPublished.Log(id.ActivityId, issueType);
    }

    public void SuspicionPrefiltered(StatisticsSessionId id, IssueType issueType)
    {
      mySuspicionPrefiltered.Log(id.ActivityId, issueType);
    }

    public void SuspicionOverThreshold(StatisticsSessionId id, IssueType issueType)
    {
      mySuspicionOverThreshold.Log(id.ActivityId, issueType);
    }

    /// <summary>
    /// The issue-state methods take no session id and log only the issue type.
    /// </summary>
    public void IssueActual(IssueType issueType)
    {
      myIssueActual.Log(issueType);
    }

    public void IssueOverThreshold(IssueType issueType)
    {
      myIssueOverThreshold.Log(issueType);
    }

    public void IssueNotFiltered(IssueType issueType)
    {
      myIssueNotFiltered.Log(issueType);
    }

    public void IssuesSuppressed(IssueType issueType)
    {
      myIssuesSuppressed.Log(issueType);
    }

    public void IssuesNotSuppressed(IssueType issueType)
    {
      myIssuesNotSuppressed.Log(issueType);
    }

    /// <summary>
    /// Parameterless UI events, logged with no values.
    /// </summary>
    public void IssuesShownInStatusBar()
    {
      myIssuesShownInStatusBar.Log();
    }

    public void UiShownWithIssuesDetected()
    {
      myUiShownWithIssuesDetected.Log();
    }

    public void IssueCallStackOpenedAction(IssueType issueType)
    {
      myIssueCallStackOpenedAction.Log(issueType);
    }

    public void EtwStartedManually()
    {
      myEtwStartedManually.Log();
    }

    /// <summary>
    /// Logs to SessionCancelled with the activity id and the integer cause. This is a separate
    /// event from StreamingCancelled.
    /// </summary>
    public void SessionCancelled(StatisticsSessionId id, int cause)
    {
      mySessionCancelled.Log(id.ActivityId, cause);
    }

    /// <summary>
    /// The method name differs from the event name; this logs the "StatisticsResolver" event with
    /// the activity id.
    /// </summary>
    public void UseStatisticsCallStackResolver(StatisticsSessionId id)
    {
      myStatisticsResolver.Log(id.ActivityId);
    }

    /// <summary>
    /// Logs the "AccurateResolver" event with the activity id.
    /// </summary>
    public void UseAccurateCallStackResolver(StatisticsSessionId id)
    {
      myAccurateResolver.Log(id.ActivityId);
    }

    public void StreamingFailed(StatisticsSessionId id)
    {
      myStreamingFailed.Log(id.ActivityId);
    }

    public void StreamingProcessingCancelled(StatisticsSessionId id)
    {
      myStreamingProcessingCancelled.Log(id.ActivityId);
    }

    /// <summary>
    /// Logs HighlighterAdded with no values; every call becomes its own entry.
    /// </summary>
    public void HighlighterAdded()
    {
      myHighlighterAdded.Log();
    }

    public void ShowRelatedIssuesAction()
    {
      myShowRelatedIssuesAction.Log();
    }

    public void MarkAsFixedAction(IssueType issueType)
    {
      myMarkAsFixedAction.Log(issueType);
    }

    public void SuppressAction(IssueType issueType)
    {
      mySuppressAction.Log(issueType);
    }

    public void CopySummaryAction(IssueType issueType)
    {
      myCopySummaryAction.Log(issueType);
    }

    public void NavigateToMethodAction(IssueType issueType)
    {
      myNavigateToMethodAction.Log(issueType);
    }

    /// <summary>
    /// The threshold value is logged as the caller supplies it, after the issue type.
    /// </summary>
    public void SetThresholdFromToolWindow(IssueType issueType, long value)
    {
      mySetThresholdFromToolWindow.Log(issueType, value);
    }
    
    /// <summary>
    /// Same shape as SetThresholdFromToolWindow, but logged to the separate IgnoreByThresholdAction
    /// event.
    /// </summary>
    public void IgnoreByThresholdAction(IssueType issueType, long value)
    {
      myIgnoreByThresholdAction.Log(issueType, value);
    }

    public void IgnoreByFilterAction(IssueType issueType)
    {
      myIgnoreByFilterAction.Log(issueType);
    }

    public void NavigateFromStacktraceAction(IssueType issueType)
    {
      myNavigateFromStacktraceAction.Log(issueType);
    }

    public void SelectIssueAction(IssueType issueType)
    {
      mySelectIssueAction.Log(issueType);
    }

    public void ShowIssueHelpAction(IssueType issueType)
    {
      myShowIssueHelpAction.Log(issueType);
    }

    public void AutoDisableInspection(IssueType issueType)
    {
      myAutoDisableInspection.Log(issueType);
    }

    /// <summary>
    /// Logs EnableDisabledInspection with the issue type only.
    /// </summary>
    public void EnableDisabledInspection(IssueType issueType)
    {
      myEnableDisabledInspection.Log(issueType);
    }

    /// <summary>
    /// The notification methods log field-less events.
    /// </summary>
    public void IssuesNotificationShown()
    {
      myIssuesNotificationShown.Log();
    }

    public void IssuesFromNotificationOpened()
    {
      myIssuesFromNotificationOpened.Log();
    }

    public void HelpFromNotificationOpened()
    {
      myHelpFromNotificationOpened.Log();
    }

    /// <summary>
    /// Returns the group built in the constructor, the same instance on every call, with all events
    /// already registered.
    /// </summary>
    public override EventLogGroup GetGroup()
    {
      return myGroup;
    }
  }
}
