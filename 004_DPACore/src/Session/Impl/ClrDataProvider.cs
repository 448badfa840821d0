/*
 * Reads a profiling session that another process streams into a shared memory-mapped file, and
 * republishes it as typed events on an IClrEvents target. StartProcessing maps the file and starts
 * an asynchronous chain. The chain polls for the session header, then wraps each sub-section into
 * a reader on the processing scheduler, then drains rundown events when the header asks for them,
 * and finally drains runtime events. Both drains run in bounded batches on the header read
 * scheduler. Parsing state such as timer resolutions, session start info, first and last
 * timestamps and reusable buffers lives in fields shared by these batches. A normal end queues the
 * finished signals on the processing scheduler, and lifetime termination flushes statistics, stops
 * pending work and only then releases the mappings.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Threading;
using System.Threading.Tasks;
using BeatyBit.Armature;
using DPA.Core.ControllerScope;
using DPA.Core.DataCollector;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using DPA.Core.DataCollector.Dal;
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Clr;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.EventCounters;
using DPA.Core.DataCollector.Dal.Metrics;
using DPA.Core.DataCollector.Dal.Sampling;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.DataCollector.Dal.Win32k;
using DPA.Core.Processing;
using DPA.Core.Util.Tasks;
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Common.Util.MemoryMappedStorage;
using JetBrains.Common.Util.Tasks;
using JetBrains.Common.Util.Threading;
using JetBrains.Core;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Threading;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace DPA.Core.Session.Impl;

/// <summary>
/// Created through dependency injection; the two scheduler arguments are chosen by the Inject keys
/// declared just below.
/// </summary>
[UsedImplicitly]
public class ClrDataProvider : IClrDataProvider
{
    /// <summary>
    /// Injection key for the scheduler that runs header polling and also every rundown and runtime
    /// read batch.
    /// </summary>
    public const string HeaderReadScheduler = nameof(HeaderReadScheduler);
    /// <summary>
    /// Injection key for the scheduler that creates section readers and fires the rundown-finished
    /// and streaming-finished signals, keeping those steps off the read scheduler.
    /// </summary>
    public const string DataProcessingScheduler = nameof(DataProcessingScheduler);
    /// <summary>
    /// Upper bound on events read by one scheduled batch. A full batch returns MoreEvents and is
    /// rescheduled at once, so a busy stream is drained in slices. For example, 250,000 waiting
    /// events take batches of 100,000, 100,000 and 50,000, and the last batch ends with NoEvents.
    /// </summary>
    private const int EventsPerTask = 100000;

    private static readonly ILogger ourLogger = Logger.GetLogger<ClrDataProvider>();

    /// <summary>
    /// Kept short because nothing else starts until the header arrives; like the other waits, the
    /// delay is cancelled with the processing lifetime.
    /// </summary>
    private static readonly TimeSpan
        ourHeaderIdleInterval = TimeSpan.FromMilliseconds(100); // delay between empty header read attempts

    /// <summary>
    /// The one-second waits apply only after a batch found its buffer empty; a batch that stops at
    /// the EventsPerTask cap is followed without delay.
    /// </summary>
    private static readonly TimeSpan
        ourRundownIdleInterval = TimeSpan.FromMilliseconds(1000); // delay between empty rundown read attempts

    private static readonly TimeSpan
        ourRuntimeIdleInterval = TimeSpan.FromMilliseconds(1000); // delay between empty runtime read attempts

    /// <summary>
    /// Supplies the file handle that AttachStreaming maps; the polling loops assume more data can
    /// appear after a read finds none.
    /// </summary>
    [NotNull]
    private readonly IStreamingStorage myEtwStreamingStorage;

    [NotNull]
    private readonly ITaskScheduler myHeaderReadScheduler;

    [NotNull]
    private readonly ITaskScheduler myDataProcessingScheduler;

    /// <summary>
    /// Optional sink for progress, stop-reason and size statistics; every use goes through ?. so a
    /// null value simply disables them.
    /// </summary>
    [CanBeNull]
    private readonly ISessionStatistics myStatistics;

    /// <summary>
    /// Per-session sublogger tagged with the mediator session id; ReadRuntimeEvents logs through
    /// the static logger instead, so its lines carry no session tag.
    /// </summary>
    private readonly ILogger myLogger;
    /// <summary>
    /// Set by AttachStreaming and checked for null in StartProcessing to decide whether any reading
    /// starts.
    /// </summary>
    private IMemoryMappedStorage? myStorage;

    /// <summary>
    /// Owns every mapping and section view; it is terminated after the streaming lifetime, so
    /// pending processing work is stopped before its views go away.
    /// </summary>
    private readonly Lifetime myDataAccessLifetime;

    /// <summary>
    /// Lifetime for scheduled work and delays, nested in the streaming lifetime; its token is the
    /// cancellation every polling loop checks before scheduling its next step.
    /// </summary>
    private readonly AsyncLifetime myProcessingLifetime;

    /// <summary>
    /// Cancelled by OnProcessTerminating to end the header wait; disposed when the streaming
    /// lifetime ends.
    /// </summary>
    private readonly CancellationTokenSource myHeaderWaitCancellationTokenSource;
    private ISectionsEnumerator? mySectionsEnumerator;

    public bool IgnoreEventsOrder;

    /// <summary>
    /// Set from the uint reason that follows a Finished event in either the rundown section or the
    /// events section; stays null until one arrives.
    /// </summary>
    private readonly IViewableProperty<CollectorSessionStopReason?> myStopReason = new ViewableProperty<CollectorSessionStopReason?>();
    /// <summary>
    /// Set by ProcessHeader when the header is read, or by AbortProcessingAsync with a header
    /// supplied by the caller.
    /// </summary>
    private readonly IViewableProperty<SessionHeader> mySessionHeader = new WriteOnceProperty<SessionHeader>();
    private readonly IViewableProperty<IClrEvents?> myRawClrEvents = new ViewableProperty<IClrEvents?>();
    /// <summary>
    /// Starts at the maximum so the first non-zero timestamp always wins Math.Min. For example, a
    /// first event at 500 makes it 500, and later events at 900 and then 400 leave it at 400. Zero
    /// timestamps are skipped, so they never pull it down.
    /// </summary>
    private ulong myFirstEventTimestamp = ulong.MaxValue;

    private readonly Lifetime myLifetime;

    /// <summary>
    /// Every decoded event, the header, the rundown-finished signal and the events-finished signal
    /// are fired on this object.
    /// </summary>
    private readonly IClrEvents myEventsTarget;

    /// <summary>
    /// Largest non-zero timestamp seen; together with myFirstEventTimestamp it gives the session
    /// duration in FlushSectionsStatistics.
    /// </summary>
    private ulong myLastEventTimestamp;
    /// <summary>
    /// Runtime clock resolution taken from a TimerResolution event. It must arrive before any SQL
    /// or ASP event, and before any counter event, because those convert timestamps with it;
    /// otherwise the .Value access throws InvalidOperationException.
    /// </summary>
    private TimerResolution? myRuntimeTimerResolution;
    /// <summary>
    /// Kernel clock resolution, used only for Sample and CSwitch times; those cases throw
    /// ApplicationException if it has not arrived yet.
    /// </summary>
    private TimerResolution? myKernelTimerResolution;
    /// <summary>
    /// Wall-clock anchor from the SessionStartTime event; counter events need it to compute
    /// absolute times in GetTimestamp.
    /// </summary>
    private SessionStartInfo? mySessionStartInfo;
    /// <summary>
    /// Per-type counters bumped as events are decoded, reported together with section sizes when
    /// the lifetime ends.
    /// </summary>
    private SessionDataStatistics myDataStatistic;

    /// <summary>
    /// Filled by CreateSectionReaders, one per section type. The events section carries runtime
    /// event headers, and ReadRuntime reads their payloads from the metadata, data or kernel
    /// section by type. Rundown events keep their payloads in the rundown section itself.
    /// </summary>
    private StreamChunkedRingBufferSection? myEventsSection;
    private StreamChunkedRingBufferSection? myRundownSection;
    private StreamChunkedRingBufferSection? myRuntimeMetadataSection;
    private StreamChunkedRingBufferSection? myRuntimeDataSection;
    private StreamChunkedRingBufferSection? myRuntimeKernelSection;
    /// <summary>
    /// Scratch buffers passed by ref to payload and call stack readers, which may replace them.
    /// They are reused for every event, which works because one session's batches run strictly one
    /// after another in the read chain.
    /// </summary>
    private ulong[] myStackCachedArray = new ulong[100];
    private byte[] myBytesCache = new byte[1024];
    private char[] myCharsCache = new char[1024];
    /// <summary>
    /// Advanced once per debugger, debug IPC and message-check event in ReadRuntime; its current
    /// item is not read in this class.
    /// </summary>
    private IStreamingSectionEnumerator<Event>? myRuntimeDebuggerSection;

    /// <summary>
    /// First section of the mapped file; it holds the session header and the table of the other
    /// sections.
    /// </summary>
    private IMemoryMappedSection? myGlobalSection;
    /// <summary>
    /// Process id taken from the header, used only in log messages.
    /// </summary>
    private int myPid;
    /// <summary>
    /// The runtime stopwatch accumulates reading time across every ReadRuntimeEvents batch and is
    /// logged when the lifetime terminates.
    /// </summary>
    private Stopwatch myKernelStopwatch = new();
    private Stopwatch myRuntimeStopwatch = new();

    private readonly ISessionSignals mySessionSignals;
    /// <summary>
    /// Optional callback told about an unexpected streaming exception before that exception is
    /// rethrown.
    /// </summary>
    private readonly Action<Exception>? myOnExceptionWhileProcessing;

    /// <summary>
    /// Only wires state: no file is mapped and no work starts until StartProcessing. Three
    /// dependencies throw ArgumentNullException when null, and the rest are stored as given.
    /// </summary>
    public ClrDataProvider(Lifetime lifetime,
        MediatorSessionId mediatorSessionId,
        [NotNull] IStreamingStorage etwStreamingStorage,
        [NotNull] [Inject(HeaderReadScheduler)] ITaskScheduler headerReadScheduler,
        [NotNull] [Inject(DataProcessingScheduler)] ITaskScheduler dataReadScheduler,
        [CanBeNull] ISessionStatistics statistics,
        [NotNull] ISessionSignals sessionSignals,
        [CanBeNull] Action<Exception>? onExceptionWhileProcessing,
        IClrEvents eventsTarget)
    {
        myLogger = ourLogger.GetSublogger($"{nameof(ClrDataProvider)}_{mediatorSessionId}");
        myLifetime = lifetime;
        myEventsTarget = eventsTarget;
        mySessionSignals = sessionSignals;
        myOnExceptionWhileProcessing = onExceptionWhileProcessing;
        myEtwStreamingStorage = etwStreamingStorage ?? throw new ArgumentNullException(nameof(etwStreamingStorage));
        myHeaderReadScheduler = headerReadScheduler ?? throw new ArgumentNullException(nameof(headerReadScheduler));
        myDataProcessingScheduler = dataReadScheduler ?? throw new ArgumentNullException(nameof(dataReadScheduler));
        myStatistics = statistics;

        // For RundownFinished and StreamingFinished, these provider-level signals fire after the
        // matching signal on the events target.
        StreamingFinished = new SimpleSignal(nameof(StreamingFinished));
        RundownFinished = new SimpleSignal(nameof(RundownFinished));
        OnEventPipeSequencePoint = new global::JetBrains.DataFlow.Signal<ulong>(nameof(OnEventPipeSequencePoint));

        // Two separate lifetimes let shutdown stop work and release memory in a fixed order; the
        // streaming one parents processing work, and the data access one owns the mappings.
        var streamingLifetimeDefinition = Lifetime.Define($"Session {mediatorSessionId} streaming");
        var dataAccessLifetimeDefinition = Lifetime.Define($"Session {mediatorSessionId} dataAccess");

        // Runs when the caller's lifetime ends. Statistics are flushed first, while the sections
        // are still mapped, since the flush reads their write offsets. Streaming is then
        // terminated before data access, so queued batches are cancelled before the views they
        // read are unmapped.
        lifetime.OnTermination(() =>
        {
            FlushSectionsStatistics();
            ILoggerEx.Verbose(myLogger, $"RuntimeStopwatch: {myRuntimeStopwatch.Elapsed}");
            ILoggerEx.Verbose(myLogger, "Lifetime is terminating");
            // now stop all pending tasks and release dependant resources
            streamingLifetimeDefinition.Terminate();
            ILoggerEx.Verbose(myLogger, "streamingLifetime terminated");
            // release all data mappings
            dataAccessLifetimeDefinition.Terminate();
            ILoggerEx.Verbose(myLogger, "Lifetime is terminated");
        });

        myDataAccessLifetime = dataAccessLifetimeDefinition.Lifetime;
        // Gives scheduled tasks and delays a token that is cancelled when the streaming lifetime
        // terminates.
        myProcessingLifetime = new AsyncLifetime(streamingLifetimeDefinition.Lifetime,
            "ClrDataProvider processing lifetime");

        myHeaderWaitCancellationTokenSource = new CancellationTokenSource();

        // After this disposal OnProcessTerminating can no longer be used, because Cancel on a
        // disposed CancellationTokenSource throws ObjectDisposedException.
        streamingLifetimeDefinition.Lifetime.OnTermination(() => { myHeaderWaitCancellationTokenSource.Dispose(); });
    }

    /// <summary>
    /// Records each section's shared write offset as its size, or 0 for a section never created,
    /// then reports every counter to the log and to the statistics sink.
    /// </summary>
    private void FlushSectionsStatistics()
    {
        myDataStatistic.EventsSectionSize = myEventsSection?.SharedVirtualWriteOffset ?? 0;
        myDataStatistic.RundownSectionSize = myRundownSection?.SharedVirtualWriteOffset ?? 0;
        myDataStatistic.RuntimeMetadataSectionSize = myRuntimeMetadataSection?.SharedVirtualWriteOffset ?? 0;
        myDataStatistic.RuntimeDataSectionSize = myRuntimeDataSection?.SharedVirtualWriteOffset ?? 0;
        myDataStatistic.KernelSectionSize = myRuntimeKernelSection?.SharedVirtualWriteOffset ?? 0;

        // The duration needs the runtime resolution to turn a tick span into time; for example, a
        // first timestamp of 1,000 and a last of 11,000 give a span of 10,000 ticks passed to
        // ToTimeSpan.
        if (myRuntimeTimerResolution.HasValue)
        {
            myDataStatistic.Duration =
                myRuntimeTimerResolution.Value.ToTimeSpan(myLastEventTimestamp - myFirstEventTimestamp);
        }

        myDataStatistic.Log(myLogger, global::JetBrains.Diagnostics.LoggingLevel.TRACE);
        myStatistics?.SessionDataStatistics(myDataStatistic);
    }

    /// <summary>
    /// Returns Unit so that scheduling it yields a task with a result, which TryTranslateFail in
    /// ProceedRundownAsync requires. The events target hears about the rundown end before this
    /// provider's own subscribers do.
    /// </summary>
    private Unit FireRundownFinished()
    {
        ILoggerEx.Verbose(myLogger, $"Fire {nameof(RundownFinished)} signal");
        // fire notify about rundown finished
        myEventsTarget.RundownFinished.Fire();
        RundownFinished.Fire();
        return Unit.Instance;
    }

    /// <summary>
    /// Order is statistics, then the target's EventsFinished, then this provider's
    /// StreamingFinished, so StreamingFinished subscribers fire only after the target has been
    /// signalled.
    /// </summary>
    private void FireStreamingFinished()
    {
        ILoggerEx.Verbose(myLogger, $"Fire {nameof(myEventsTarget.EventsFinished)} signal");
        myStatistics?.StreamingFinished();
        myEventsTarget.EventsFinished.Fire();
        ILoggerEx.Verbose(myLogger, $"{nameof(myEventsTarget.EventsFinished)} signal processed");
        ILoggerEx.Verbose(myLogger, $"Fire {nameof(StreamingFinished)} signal");
        StreamingFinished.Fire();
        ILoggerEx.Verbose(myLogger, $"{nameof(StreamingFinished)} signal processed");
    }

    /// <summary>
    /// Maps the streaming file from offset 0 for the data access lifetime and keeps only its first
    /// section as the global section. The enumerator uses a throwaway lifetime ended by the using
    /// block, while the created section lives as long as the mappings.
    /// </summary>
    private void AttachStreaming()
    {
        ILoggerEx.Verbose(myLogger, "Attaching streaming");
        myStorage = MemoryMappedStorageFactory.OpenReadWrite(myDataAccessLifetime,
            myEtwStreamingStorage.StorageFileHandle, 0);

        using (var lifetimeDefinition = new LifetimeDefinition())
        {
            var sections = myStorage.LoadSections(lifetimeDefinition.Lifetime);
            sections.MoveNext();
            myGlobalSection = sections.Current.CreateSection(myDataAccessLifetime);
        }
    }

    /// <summary>
    /// Mapping happens synchronously on the caller's thread; the rest of the pipeline runs
    /// asynchronously and is not awaited here.
    /// </summary>
    public void StartProcessing()
    {
        myStatistics?.StreamingStarted();
        AttachStreaming();
        // Without storage there is nothing to read, so only the finished signals are queued.
        if (myStorage != null)
        {
            // run handler and terminate lifetime if canceled
            TaskEx.NoAwait(HandleStreamingAsync());
        }
        else
        {
            TerminateAsync();
        }
    }

    /// <summary>
    /// Ends a session without reading its data. On the processing scheduler it records the given
    /// header, announces it and fires the finished signals, so subscribers still see a header
    /// followed by the end of streaming.
    /// </summary>
    public void AbortProcessingAsync(SessionHeader header)
    {
        myDataProcessingScheduler.Schedule(myProcessingLifetime, _ =>
        {
            ILoggerEx.Verbose(myLogger, $"{nameof(AbortProcessingAsync)} {header}");
            // Here the property is set before HeaderReceived fires, the reverse of the order in
            // ProcessHeader.
            mySessionHeader.Value = header;
            myEventsTarget.HeaderReceived.Fire(header);
            FireStreamingFinished();
        });
    }

    /// <summary>
    /// The process is going away: a header it never wrote is waited for no longer.
    /// </summary>
    public void OnProcessTerminating()
    {
        // Only stops further header polling. A header read already running still finishes and can
        // still deliver a header; otherwise the next attempt in GetHeaderAsync resolves to null
        // instead of scheduling another read.
        ILoggerEx.Verbose(myLogger, "Process terminating, header waiting cancelled");
        myHeaderWaitCancellationTokenSource.Cancel();
    }

    public ISimpleSignal StreamingFinished { get; }
    public IReadonlyProperty<CollectorSessionStopReason?> StopReason => myStopReason;
    public ISimpleSignal RundownFinished { get; }

    public global::JetBrains.DataFlow.ISignal<ulong> OnEventPipeSequencePoint { get; }

    public IReadonlyProperty<SessionHeader?> SessionHeader => mySessionHeader;

    /// <summary>
    /// Runs once on the processing scheduler after a valid header. It walks the global section's
    /// table and wraps each entry according to its type. A type seen twice replaces the earlier
    /// reader, and a missing events or rundown section makes the matching loop see only NoEvents
    /// and keep polling.
    /// </summary>
    private void CreateSectionReaders()
    {
        using var lifetimeDefinition = new LifetimeDefinition();
        mySectionsEnumerator = myGlobalSection!.LoadSections(lifetimeDefinition.Lifetime);

        while (mySectionsEnumerator.MoveNext())
        {
            var section = mySectionsEnumerator.Current.CreateSection(myDataAccessLifetime);
            switch ((SectionType)mySectionsEnumerator.Current.Type)
            {
                case SectionType.Events:
                    myEventsSection = new StreamChunkedRingBufferSection(myDataAccessLifetime, section);
                    break;
                case SectionType.Rundown:
                    myRundownSection = new StreamChunkedRingBufferSection(myDataAccessLifetime, section);
                    break;
                case SectionType.RuntimeMetadata:
                    myRuntimeMetadataSection = new StreamChunkedRingBufferSection(myDataAccessLifetime, section);
                    break;
                case SectionType.RuntimeData:
                    myRuntimeDataSection = new StreamChunkedRingBufferSection(myDataAccessLifetime, section);
                    break;
                case SectionType.Kernel:
                    myRuntimeKernelSection = new StreamChunkedRingBufferSection(myDataAccessLifetime, section);
                    break;
                case SectionType.Debugger:
                    myRuntimeDebuggerSection = new DebuggerSection(myDataAccessLifetime, section).GetEnumerator();
                    break;
                default:
                    // An unknown section type fails the scheduled task; HandleStreamingAsync
                    // awaits that task, so the whole session is reported as failed.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Drives one session from header to end. Rundown runs only when the header's RundownMetadata
    /// flag is set, and runtime reading follows only if rundown completed. Normal completion and
    /// header errors both end with TerminateAsync. A cancellation ends quietly without queuing
    /// finished signals, and any other exception is reported and rethrown onto the task
    /// StartProcessing did not await.
    /// </summary>
    private async Task HandleStreamingAsync()
    {
        SessionHeader? header = null;
        try
        {
            ILoggerEx.Verbose(myLogger, "Start process streaming");

            header = await GetHeaderAsync();
            // A null header means the wait was cancelled; a non-OK code means the writer reported
            // a session start error instead of data.
            if (header != null && header.ErrorCode == StatusCode.OK)
            {
                myStatistics?.StreamingHeaderReceived();

                ILoggerEx.Verbose(myLogger, "Header received, pid: {0} flags: {1} eventsOrdered: {2}", header.ProcessId,
                    header.Flags, header.EventsOrdered);
                // rise event about header received and start processing events
                myRawClrEvents.Value = myEventsTarget;
                // Readers are created on the processing scheduler and awaited, so no read batch
                // starts before every section field has been assigned.
                await myDataProcessingScheduler.Schedule(myProcessingLifetime, _ =>
                {
                    // create readers
                    CreateSectionReaders();
                });

                // Stays false when no rundown was requested, in which case the condition below
                // relies on the missing flag alone.
                var proceedRundown = false;
                if (header.Flags.HasFlag(CollectFlags.RundownMetadata))
                {
                    myStatistics?.StreamingRundownStarted();
                    proceedRundown = await ProceedRundownAsync(header);
                    ILoggerEx.Verbose(myLogger, "Proceed rundown finished, pid: {0}", header.ProcessId);
                }

                // Equivalent to: no rundown requested, or rundown returned true. With the flag set
                // and rundown returning false because the stream finished first, runtime events
                // are never read.
                if (!header.Flags.HasFlag(CollectFlags.RundownMetadata)
                    || (header.Flags.HasFlag(CollectFlags.RundownMetadata)
                        && proceedRundown))
                {
                    myStatistics?.StreamingRuntimeStarted();
                    await ProceedRuntimeAsync();
                    ILoggerEx.Verbose(myLogger, "Proceed runtime finished, pid: {0}", header.ProcessId);
                }
            }
            else if (header != null && header.ErrorCode != StatusCode.OK)
            {
                // The error code is passed on through SessionStartErrorSignal; no sections are
                // opened or read in this case.
                myStatistics?.StreamingCancelled(header.ErrorCode);
                mySessionSignals.SessionStartErrorSignal.Fire(header.ErrorCode);
                ILoggerEx.Warn(myLogger, "Header received cancelled, pid: {0} flags: {1} error code: {2}",
                    header.ProcessId, header.Flags, header.ErrorCode);
            }
            else
            {
                ILoggerEx.Warn(myLogger, "No header received");
            }

            // Queued rather than run inline, so the finished signals fire on the processing
            // scheduler on every path that reaches here.
            TerminateAsync();
        }
        catch (OperationCanceledException)
        {
            // Reached when an awaited polling or scheduled task was cancelled, as happens when the
            // processing lifetime ends; no finished signal is queued on this path.
            myStatistics?.StreamingProcessingCancelled();
            ILoggerEx.Verbose(myLogger, "streaming handling cancelled, pid: {0}", header?.ProcessId.ToString() ?? "no pid");
            // streaming processing cancelled. lifetime is terminating
        }
        catch (Exception e)
        {
            // something going wrong and we are need to abort streaming
            myStatistics?.StreamingFailed();
            ILoggerEx.Error(myLogger, e, "streaming handling aborted, pid: {0}", header?.ProcessId.ToString() ?? "no pid");
            // The callback sees the exception first, and the rethrow then faults the task that
            // StartProcessing left unawaited.
            myOnExceptionWhileProcessing?.Invoke(e);
            throw;
        }
        finally
        {
            ILoggerEx.Verbose(myLogger, "streaming handling finished, pid: {0}", header?.ProcessId.ToString() ?? "no pid");
        }
    }

    /// <summary>
    /// Polling loop built from continuations. Each step schedules one ReadRuntimeEvents batch on
    /// the header read scheduler and, from its status, reads again at once, waits the idle delay or
    /// stops. The returned task completes when a Finished event is read, is cancelled when the
    /// processing lifetime ends, and faults if a batch throws.
    /// </summary>
    private Task ProceedRuntimeAsync()
    {
        ILoggerEx.Verbose(myLogger, "Processing runtime");

        var tcs = new TaskCompletionSource<object?>();

        // Re-entered from continuations rather than looping, so no thread sits blocked between
        // batches or during idle delays.
        void Read()
        {
            // Checked at every step; this is how a cancelled delay ends the loop, since the delay
            // continuation below calls Read even when the delay itself was cancelled.
            if (myProcessingLifetime.Token.IsCancellationRequested)
            {
                ILoggerEx.Trace(myLogger, "ProceedRuntimeAsync cancelled");
                tcs.SetCanceled();
                return;
            }

            ILoggerEx.Trace(myLogger, "schedule runtime read");
            myHeaderReadScheduler.Schedule(myProcessingLifetime, cancellationToken =>
                {
                    // Only reading time is measured, not idle delays, and the total keeps
                    // accumulating across batches.
                    myRuntimeStopwatch.Start();
                    var status = ReadRuntimeEvents(cancellationToken);
                    myRuntimeStopwatch.Stop();
                    return status;
                }).ContinueWith(readRuntimeEventsTask =>
                {
                    // A faulted or cancelled batch ends the loop and passes the same outcome on to
                    // the returned task.
                    if (TryTranslateFail(readRuntimeEventsTask, tcs))
                        return;

                    switch (readRuntimeEventsTask.Result)
                    {
                        case ReadRuntimeStatus.NoEvents:
                            // The continuation runs however the delay ends, leaving the
                            // cancellation decision to the check at the top of Read.
                            Task.Delay(ourRuntimeIdleInterval, myProcessingLifetime.Token).ContinueWith(_ => { Read(); }, TaskContinuationOptions.ExecuteSynchronously);
                            break;
                        // A full batch, or one cut short by cancellation; reading resumes
                        // immediately, and a cancellation is then caught by the check at the top
                        // of Read.
                        case ReadRuntimeStatus.MoreEvents:
                            Read();
                            break;
                        case ReadRuntimeStatus.Finished:
                            ILoggerEx.Trace(myLogger, "runtime read finished");
                            tcs.SetResult(null);
                            break;
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
        }

        Read();

        return tcs.Task;
    }

    /// <summary>
    /// Copies a non-successful task outcome into tcs and returns true so the caller stops; returns
    /// false and leaves tcs alone when the task succeeded. A fault is passed on as the task's
    /// AggregateException, so an awaiter receives that wrapper, while a cancellation reaches it as
    /// cancellation.
    /// </summary>
    private static bool TryTranslateFail<TSource, TTarget>(Task<TSource> task, TaskCompletionSource<TTarget> tcs)
    {
        if (task.IsSucceededEx()) return false;

        var exception = task.Exception;
        if (exception != null) tcs.SetException(exception);
        else if (task.IsCanceled) tcs.SetCanceled();
        else tcs.SetException(new ApplicationException("Task faulted with unknown reason"));
        return true;
    }

    /// <summary>
    /// Same continuation loop as ProceedRuntimeAsync, driving ReadRundownEvents. The result is true
    /// when a CompleteRundown or RundownExpired event ended the rundown, set only after
    /// RundownFinished has fired, and false when the stream reached Finished first.
    /// </summary>
    private Task<bool> ProceedRundownAsync(SessionHeader header)
    {
        ILoggerEx.Verbose(myLogger, "Processing rundown, pid: {0}", header.ProcessId);

        var tcs = new TaskCompletionSource<bool>();

        void Read()
        {
            if (myProcessingLifetime.Token.IsCancellationRequested)
            {
                ILoggerEx.Trace(myLogger, "ProceedRuntimeAsync cancelled");
                tcs.SetCanceled();
                return;
            }

            ILoggerEx.Trace(myLogger, "schedule runtime read");
            myHeaderReadScheduler.Schedule(myProcessingLifetime, ReadRundownEvents).ContinueWith(readRundownEventsTask =>
                {
                    if (TryTranslateFail(readRundownEventsTask, tcs))
                        return;

                    switch (readRundownEventsTask.Result)
                    {
                        case ReadRundownStatus.NoEvents:
                            Task.Delay(ourRundownIdleInterval, myProcessingLifetime.Token)
                                .ContinueWith(_ => { Read(); }, TaskContinuationOptions.ExecuteSynchronously);
                            break;
                        case ReadRundownStatus.MoreEvents:
                            Read();
                            break;
                        case ReadRundownStatus.Complete:
                            // The rundown-finished signals fire on the processing scheduler, and
                            // the result is set only after they ran, so runtime reading never
                            // begins before subscribers have seen the end of rundown.
                            myDataProcessingScheduler.Schedule(myProcessingLifetime, _ => FireRundownFinished()).ContinueWith(
                                fireRundownFinishedTask =>
                                {
                                    if (TryTranslateFail(fireRundownFinishedTask, tcs))
                                        return;

                                    ILoggerEx.Verbose(myLogger, "Rundown complete, pid: {0}", header.ProcessId);

                                    tcs.SetResult(true);
                                }, TaskContinuationOptions.ExecuteSynchronously);
                            break;
                        // The stream ended during rundown; false makes HandleStreamingAsync skip
                        // runtime reading, and ReadRundown has already stored the stop reason.
                        case ReadRundownStatus.Finished:
                            ILoggerEx.Warn(myLogger, "Rundown finished without complete, pid: {0}", header.ProcessId);
                            tcs.SetResult(false);
                            break;
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
        }

        Read();

        return tcs.Task;
    }

    /// <summary>
    /// Polls the global section for the header every ourHeaderIdleInterval until one is read.
    /// Unlike the event loops, cancellation never faults or cancels this task: a cancelled
    /// processing lifetime, a cancelled header wait or a cancelled read all resolve to null.
    /// HandleStreamingAsync then reports that null as no header. A read that throws still faults
    /// it.
    /// </summary>
    private Task<SessionHeader?> GetHeaderAsync()
    {
        var tcs = new TaskCompletionSource<SessionHeader?>();

        void Header()
        {
            if (myProcessingLifetime.Token.IsCancellationRequested ||
                myHeaderWaitCancellationTokenSource.Token.IsCancellationRequested)
            {
                ILoggerEx.Trace(myLogger, "Header waiting cancelled");
                tcs.SetResult(null);
                return;
            }

            ILoggerEx.Trace(myLogger, "schedule header read");
            myHeaderReadScheduler.Schedule(myProcessingLifetime, cancellationToken => ProcessHeader())
                .ContinueWith(headerTask =>
                {
                    // Checked before TryTranslateFail, which would otherwise turn a cancelled read
                    // into a cancelled task and skip the null result.
                    if (headerTask.IsCancelledEx())
                    {
                        tcs.SetResult(null);
                        return;
                    }

                    if (TryTranslateFail(headerTask, tcs))
                        return;

                    if (headerTask.Result != null)
                    {
                        tcs.SetResult(headerTask.Result);
                    }
                    else
                    {
                        // no header wait
                        ILoggerEx.Trace(myLogger, "No header, wait");
                        // No header yet, so retry after the delay; a cancelled delay still calls
                        // Header, whose first check then resolves null.
                        Task.Delay(ourHeaderIdleInterval, myProcessingLifetime.Token).ContinueWith(delayTask => { Header(); }, TaskContinuationOptions.ExecuteSynchronously);
                    }
                }, TaskContinuationOptions.ExecuteSynchronously);
        }

        Header();

        return tcs.Task;
    }

    /// <summary>
    /// Returns nothing to await: it only queues FireStreamingFinished on the processing scheduler
    /// under the processing lifetime.
    /// </summary>
    private void TerminateAsync()
    {
        myDataProcessingScheduler.Schedule(myProcessingLifetime, cancellationToken => { FireStreamingFinished(); });
    }

    /// <summary>
    /// Reads up to EventsPerTask rundown events, returning the first NoEvents, Complete or Finished
    /// it meets, and MoreEvents when either the cap or a cancellation stops the loop.
    /// </summary>
    private ReadRundownStatus ReadRundownEvents(CancellationToken cancellationToken)
    {
        var i = 0;
        while (i < EventsPerTask && !cancellationToken.IsCancellationRequested)
        {
            switch (ReadRundown())
            {
                case ReadRundownStatus.NoEvents:
                    return ReadRundownStatus.NoEvents;
                case ReadRundownStatus.Complete:
                    return ReadRundownStatus.Complete;
                case ReadRundownStatus.Finished:
                    return ReadRundownStatus.Finished;
            }

            i++;
        }

        return ReadRundownStatus.MoreEvents;
    }


    /// <summary>
    /// Runtime counterpart of ReadRundownEvents with the same cap and stop rules; runtime reading
    /// has no separate Complete status.
    /// </summary>
    private ReadRuntimeStatus ReadRuntimeEvents(CancellationToken cancellationToken)
    {
        ILoggerEx.Trace(ourLogger, "ReadRuntimeEvents");
        var i = 0;
        while (i < EventsPerTask && !cancellationToken.IsCancellationRequested)
        {
            switch (ReadRuntime())
            {
                case ReadRuntimeStatus.NoEvents:
                    ILoggerEx.Trace(ourLogger, "ReadRuntimeEvents ReadRuntimeStatus.NoEvents");
                    return ReadRuntimeStatus.NoEvents;
                case ReadRuntimeStatus.Finished:
                    ILoggerEx.Verbose(ourLogger, "ReadRuntimeEvents ReadRuntimeStatus.Finished");
                    return ReadRuntimeStatus.Finished;
            }

            i++;
        }

        ILoggerEx.Verbose(ourLogger, "ReadRuntimeEvents ReadRuntimeStatus.MoreEvents");
        return ReadRuntimeStatus.MoreEvents;
    }

    /// <summary>
    /// Runs on the header read scheduler and returns null while the writer has not yet published a
    /// header, which makes GetHeaderAsync retry.
    /// </summary>
    [CanBeNull]
    private SessionHeader ProcessHeader()
    {
        var header = myGlobalSection!.TryReadHeader<SessionHeader>(DataCollector.Dal.SessionHeader.Read);
        if (header != null)
        {
            myPid = header.ProcessId;
            ILoggerEx.Trace(myLogger, "Header received, pid: {0} flags: {1}", header.ProcessId,
                header.Flags);

            // The events target sees the header before the SessionHeader property changes, the
            // reverse of the order in AbortProcessingAsync.
            myEventsTarget.HeaderReceived.Fire(header);
            mySessionHeader.Value = header;
            return header;
        }

        ILoggerEx.Trace(myLogger,
            "ProcessHeader: no header received, waiting");

        return header;
    }

    /// <summary>
    /// Decodes one rundown event and tells the batch loop what to do next. Both the event header
    /// and its payload come from the rundown section, each payload being read right after its
    /// header.
    /// </summary>
    private ReadRundownStatus ReadRundown()
    {
        // No Rundown section was found in the table; this reads as no events, so the caller keeps
        // polling until the processing lifetime is cancelled.
        if (myRundownSection == null)
        {
            ILoggerEx.Trace(myLogger, $"{nameof(myRundownSection)} == null");
            return ReadRundownStatus.NoEvents;
        }

        if (myRundownSection.HasDataToRead)
        {
            var @event = Event.Read(myRundownSection);

            // A zero timestamp is treated as unset and kept out of the first and last range used
            // for the session duration.
            if (@event.Timestamp != 0)
            {
                myFirstEventTimestamp = Math.Min(myFirstEventTimestamp, @event.Timestamp);
                myLastEventTimestamp = Math.Max(myLastEventTimestamp, @event.Timestamp);
            }

            switch (@event.Type)
            {
                case EventType.ModuleLoadRundown:
                    myDataStatistic.OnModuleLoadRundown++;
                    myEventsTarget.OnModuleLoad.Fire(@event.Timestamp,
                        new ModuleLoad(myRundownSection));
                    break;
                case EventType.MethodLoadRundown:
                    myDataStatistic.OnMethodLoadRundown++;
                    myEventsTarget.OnMethodLoad.Fire(@event.Timestamp, new MethodLoad(myRundownSection));
                    break;
                case EventType.MethodOffsetsRundown:
                    myDataStatistic.OnMethodOffsetsRundown++;
                    myEventsTarget.OnMethodOffsets.Fire(@event.Timestamp,
                        new MethodOffsets(myRundownSection));
                    break;
                // Only counted and logged; the rundown continues with the next event.
                case EventType.InitRundown:
                    myDataStatistic.OnInitRundown++;
                    ILoggerEx.Verbose(myLogger,
                        "InitRundown event arrived. Start reading rundown. on pid: {0}",
                        myPid);
                    break;
                case EventType.CompleteRundown:
                    myDataStatistic.OnCompleteRundown++;
                    ILoggerEx.Verbose(myLogger,
                        "CompleteRundown event arrived. Stop processing rundown on pid: {0}",
                        myPid);
                    return ReadRundownStatus.Complete;
                // Expiry ends the rundown like CompleteRundown, so runtime reading still follows,
                // but it is logged as a warning and counted separately.
                case EventType.RundownExpired:
                    myDataStatistic.OnExpiredRundown++;
                    ILoggerEx.Warn(myLogger,
                        "RundownExpired event arrived. Stop processing rundown on pid: {0}",
                        myPid);

                    return ReadRundownStatus.Complete;
                case EventType.Finished:
                    // ok, rundown completely finished
                    myDataStatistic.OnFinishedRundown++;
                    ILoggerEx.Verbose(myLogger,
                        "RundownFinished event arrived. Terminating streaming lifetime. on pid: {0}",
                        myPid);
                    // The reason is a uint that directly follows the Finished event in the same
                    // section, cast to CollectorSessionStopReason as is, so a value without a
                    // named member keeps its number.
                    uint reason = myRundownSection.ReadUInt32();
                    ILoggerEx.Verbose(myLogger, $"Reason: {reason}");
                    myStatistics?.StreamingStopReason((CollectorSessionStopReason)reason);
                    myStopReason.Value = (CollectorSessionStopReason)reason;
                    return ReadRundownStatus.Finished;
                // An unrecognised rundown type throws, failing the batch and through it the whole
                // session.
                default:
                    throw new ArgumentOutOfRangeException(nameof(EventType), $"unknown EventType: {@event.Type}");
            }

            return ReadRundownStatus.MoreEvents;
        }

        ILoggerEx.Trace(myLogger,
            $"No rundown events arrived on pid: {myPid}");
        return ReadRundownStatus.NoEvents;
    }

    /// <summary>
    /// Decodes one runtime event. The header always comes from the events section, while its
    /// payload is read from the metadata, data or kernel section according to its type. Each
    /// payload section is therefore consumed in the order its events appear in the events section.
    /// Returns MoreEvents after every event except Finished.
    /// </summary>
    private ReadRuntimeStatus ReadRuntime()
    {
        if (myEventsSection == null)
        {
            ILoggerEx.Trace(myLogger, $"{nameof(myEventsSection)} == null");
            return ReadRuntimeStatus.NoEvents;
        }

        if (myEventsSection.HasDataToRead)
        {
            var @event = Event.Read(myEventsSection);

            // Turns the event's raw timestamp into wall-clock time: session start plus the time
            // elapsed since QpcSyncTime. For example, if the event ticks convert to 7.5 s and
            // QpcSyncTime converts to 5 s, the result is the session start time plus 2.5 s. Throws
            // if SessionStartTime has not been read yet.
            DateTime GetTimestamp()
            {
                if (!mySessionStartInfo.HasValue) throw new ApplicationException($"{nameof(SessionStartInfo)} is not received");
                var sessionStartInfo = mySessionStartInfo.Value;
                var systemTimestamp = sessionStartInfo.SessionStartDateTime +
                                      myRuntimeTimerResolution!.Value.ToTimeSpan(@event.Timestamp) -
                              myRuntimeTimerResolution.Value.ToTimeSpan((ulong)sessionStartInfo.QpcSyncTime);
                return systemTimestamp;
            }

            if (@event.Timestamp != 0)
            {
                myFirstEventTimestamp = Math.Min(myFirstEventTimestamp, @event.Timestamp);
                myLastEventTimestamp = Math.Max(myLastEventTimestamp, @event.Timestamp);
            }

            switch (@event.Type)
            {
                // Timer resolution and session start events must precede the events that depend on
                // them; events arriving earlier are not buffered here, they fail the batch
                // instead.
                case EventType.TimerResolution:
                    myRuntimeTimerResolution = new TimerResolution(myRuntimeMetadataSection!);
                    break;
                case EventType.KernelTimerResolution:
                    myKernelTimerResolution = new TimerResolution(myRuntimeKernelSection!);
                    break;
                // Fired on this provider's own OnEventPipeSequencePoint signal with the raw
                // timestamp; nothing is read from the payload sections for it.
                case EventType.EventPipeSequencePoint:
                    myDataStatistic.OnEventPipeSequencePoint++;
                    OnEventPipeSequencePoint.Fire(@event.Timestamp);
                    break;
                // Stored for GetTimestamp and also forwarded to the events target.
                case EventType.SessionStartTime:
                    mySessionStartInfo = new SessionStartInfo(myRuntimeMetadataSection!);
                    myEventsTarget.OnSessionStartInfo.Fire(mySessionStartInfo.Value);
                    break;
                case EventType.ModuleLoad:
                    myDataStatistic.OnModuleLoad++;
                    myEventsTarget.OnModuleLoad.Fire(@event.Timestamp,
                        new ModuleLoad(myRuntimeMetadataSection!));
                    break;
                case EventType.MethodLoad:
                    myDataStatistic.OnMethodLoad++;
                    myEventsTarget.OnMethodLoad.Fire(@event.Timestamp, new MethodLoad(myRuntimeMetadataSection!));
                    break;
                case EventType.MethodOffsets:
                    myDataStatistic.OnMethodOffsets++;
                    myEventsTarget.OnMethodOffsets.Fire(@event.Timestamp,
                        new MethodOffsets(myRuntimeMetadataSection!));
                    break;
                case EventType.Finished:
                    ILoggerEx.Verbose(myLogger,
                        $"StreamingFinished event arrived. Terminating streaming lifetime. on pid: {myPid}");
                    // Read from the events section itself, unlike the other payloads; returning
                    // Finished ends the loop and completes ProceedRuntimeAsync.
                    uint reason = myEventsSection.ReadUInt32();
                    ILoggerEx.Verbose(myLogger, $"Reason: {reason}");
                    myStatistics?.StreamingStopReason((CollectorSessionStopReason)reason);
                    myStopReason.Value = (CollectorSessionStopReason)reason;
                    return ReadRuntimeStatus.Finished;
                // sampling start
                case EventType.GcAllocations:
                    // C# evaluates arguments left to right, so the allocation record is read
                    // before its call stack; the SQL connection-opened and command-executing cases
                    // rely on the same order.
                    myDataStatistic.OnAllocationTick++;

                    myEventsTarget.OnCompoundAllocationTick.Fire(@event.Timestamp,
                                                                    new CompoundAllocationTick(new AllocationTick(@event.Timestamp,
                                                       myRuntimeDataSection!, ref myBytesCache, ref myCharsCache),
                                                                                               CallStack.Read(
                                                                                                   myRuntimeDataSection!,
                                                                                                   ref myStackCachedArray))
                    );

                    break;
                case EventType.GcStart:
                    myDataStatistic.OnGcStart++;
                    myEventsTarget.OnGcStart.Fire(@event.Timestamp,
                        new GcStart(@event.Timestamp, myRuntimeDataSection!));
                    break;
                case EventType.GcStop:
                    myDataStatistic.OnGcStop++;
                    myEventsTarget.OnGcStop.Fire(@event.Timestamp,
                        new GcStop(@event.Timestamp, myRuntimeDataSection!));
                    break;
                case EventType.GcHeapStat:
                    myDataStatistic.OnGcHeapStat++;
                    myEventsTarget.OnGcHeapStat.Fire(@event.Timestamp, new GcHeapStat(@event.Timestamp, myRuntimeDataSection!));
                    break;
                // Counter events get a wall-clock time from GetTimestamp, so both SessionStartTime
                // and the runtime TimerResolution must already have been read.
                case EventType.SumCounter:
                    myDataStatistic.OnSumEventCounter++;
                    myEventsTarget.OnSumEventCounter.Fire(@event.Timestamp,
                                                            new SumEventCounter(GetTimestamp(),
                                                       myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.MeanCounter:
                    myDataStatistic.OnMeanEventCounter++;
                    myEventsTarget.OnMeanEventCounter.Fire(@event.Timestamp,
                                                                    new MeanEventCounter(GetTimestamp(),
                                                       myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                // The published-value events are read with the shared byte and char buffers and
                // receive no converted time here.
                case EventType.CounterRateValuePublished:
                    myDataStatistic.OnCounterRateValuePublished++;
                    myEventsTarget.OnCounterRateValuePublished.Fire(@event.Timestamp,
                                                                    new CounterRateValuePublished(
                                                                        myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.GaugeValuePublished:
                    myDataStatistic.OnGaugeValuePublished++;
                    myEventsTarget.OnGaugeValuePublished.Fire(@event.Timestamp,
                                                                    new GaugeValuePublished(
                                                                        myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.HistogramValuePublished:
                    myDataStatistic.OnHistogramValuePublished++;
                    myEventsTarget.OnHistogramValuePublished.Fire(@event.Timestamp,
                                                                    new HistogramValuePublished(
                                                                        myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.UpDownCounterRateValuePublished:
                    myDataStatistic.OnUpDownCounterRateValuePublished++;
                    myEventsTarget.OnUpDownCounterRateValuePublished.Fire(@event.Timestamp,
                                                                    new UpDownCounterRateValuePublished(
                                                                        myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.EfCoreSqlConnectionOpened:
                    myDataStatistic.OnEfCoreSqlConnectionOpened++;

                    myEventsTarget.OnCompoundConnectionOpened.Fire(@event.Timestamp,
                                                                    new CompoundConnectionOpened(new ConnectionOpened(
                                                                                                     SqlProviderType.EfCore,
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache),
                                                                                                 CallStack.Read(
                                                                                                     myRuntimeDataSection!,
                                                                                                     ref myStackCachedArray))
                    );

                    break;
                case EventType.EfCoreSqlConnectionClosed:
                    myDataStatistic.OnEfCoreSqlConnectionClosed++;
                    myEventsTarget.OnConnectionClosed.Fire(@event.Timestamp,
                                                                    new ConnectionClosed(
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.EfCoreSqlCommandExecuting:
                    myDataStatistic.OnEfCoreSqlCommandExecuting++;

                    // SQL executing, SQL executed and ASP events convert the raw timestamp into a
                    // TimeSpan with the runtime resolution, and throw InvalidOperationException if
                    // TimerResolution has not arrived.
                    myEventsTarget.OnCompoundCommandExecuting.Fire(@event.Timestamp,
                                                                   new CompoundCommandExecuting(
                                                                       new CommandExecuting(
                                                                           SqlProviderType.EfCore,
                                                                           myRuntimeTimerResolution!.Value
                                                                               .ToTimeSpan(@event.Timestamp),
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache),
                                                                       CallStack.Read(myRuntimeDataSection!,
                                                                           ref myStackCachedArray))
                    );

                    break;
                case EventType.EfCoreSqlCommandExecuted:
                    myDataStatistic.OnEfCoreSqlCommandExecuted++;
                    myEventsTarget.OnCommandExecuted.Fire(@event.Timestamp,
                                                                    CommandExecuted.ReadEfCore(myRuntimeTimerResolution!.Value.ToTimeSpan(@event.Timestamp),
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.EfCoreSqlCommandDataReaderDisposing:
                    myDataStatistic.OnEfCoreSqlCommandDataReaderDisposing++;
                    myEventsTarget.OnCommandDataReaderDisposing.Fire(@event.Timestamp,
                                                                    new CommandDataReaderDisposing(
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                // SqlClient cases mirror the EF Core ones; only the provider tag or the
                // CommandExecuted read method differs.
                case EventType.SqlClientSqlConnectionOpened:
                    myDataStatistic.OnSqlClientSqlConnectionOpened++;

                    myEventsTarget.OnCompoundConnectionOpened.Fire(@event.Timestamp,
                                                                    new CompoundConnectionOpened(new ConnectionOpened(
                                                                                                     SqlProviderType.SqlClient,
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache),
                                                                                                 CallStack.Read(
                                                                                                     myRuntimeDataSection!,
                                                                                                     ref myStackCachedArray))
                    );

                    break;
                case EventType.SqlClientSqlConnectionClosed:
                    myDataStatistic.OnSqlClientSqlConnectionClosed++;
                    myEventsTarget.OnConnectionClosed.Fire(@event.Timestamp,
                                                                    new ConnectionClosed(
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.SqlClientSqlCommandExecuting:
                    myDataStatistic.OnSqlClientSqlCommandExecuting++;

                    myEventsTarget.OnCompoundCommandExecuting.Fire(@event.Timestamp,
                                                                    new CompoundCommandExecuting(
                                                                        new CommandExecuting(
                                                                            SqlProviderType.SqlClient,
                                                                            myRuntimeTimerResolution!.Value.ToTimeSpan(@event.Timestamp),
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache),
                                                                        CallStack.Read(myRuntimeDataSection!,
                                                                            ref myStackCachedArray))
                    );

                    break;
                case EventType.SqlClientSqlCommandExecuted:
                    myDataStatistic.OnSqlClientSqlCommandExecuted++;
                    myEventsTarget.OnCommandExecuted.Fire(@event.Timestamp,
                                                                    CommandExecuted.ReadSqlClient(myRuntimeTimerResolution!.Value.ToTimeSpan(@event.Timestamp),
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.SqlClientSqlCommandDataReaderDisposing:
                    myDataStatistic.OnSqlClientSqlCommandDataReaderDisposing++;
                    myEventsTarget.OnCommandDataReaderDisposing.Fire(@event.Timestamp,
                                                                    new CommandDataReaderDisposing(
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.AspNetCoreBeforeControllerActionMethod:
                    myDataStatistic.OnAspNetCoreBeforeControllerActionMethod++;
                    myEventsTarget.OnAspBeforeEvent.Fire(@event.Timestamp,
                                                                    new AspBeforeEvent(myRuntimeTimerResolution!.Value.ToTimeSpan(@event.Timestamp),
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.AspNetCoreAfterControllerActionMethod:
                    myDataStatistic.OnAspNetCoreAfterControllerActionMethod++;
                    myEventsTarget.OnAfterControllerActionMethod.Fire(@event.Timestamp,
                                                                    new AfterControllerActionMethod(
                                                                        myRuntimeTimerResolution!.Value.ToTimeSpan(@event.Timestamp),
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.AspNetCoreBeforeHandlerMethod:
                    myDataStatistic.OnAspNetCoreBeforeHandlerMethod++;
                    myEventsTarget.OnAspBeforeEvent.Fire(@event.Timestamp,
                                                                    new AspBeforeEvent(myRuntimeTimerResolution!.Value.ToTimeSpan(@event.Timestamp),
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.AspNetCoreAfterHandlerMethod:
                    myDataStatistic.OnAspNetCoreAfterHandlerMethod++;
                    myEventsTarget.OnAfterHandlerMethod.Fire(@event.Timestamp,
                                                                    new AfterHandlerMethod(
                                                                        myRuntimeTimerResolution!.Value.ToTimeSpan(@event.Timestamp),
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.AspNetCoreBeforeViewComponent:
                    myDataStatistic.OnAspNetCoreBeforeViewComponent++;
                    myEventsTarget.OnAspBeforeEvent.Fire(@event.Timestamp,
                                                                    new AspBeforeEvent(myRuntimeTimerResolution!.Value.ToTimeSpan(@event.Timestamp),
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                case EventType.AspNetCoreAfterViewComponent:
                    myDataStatistic.OnAspNetCoreAfterViewComponent++;
                    myEventsTarget.OnAfterViewComponent.Fire(@event.Timestamp,
                                                                    new AfterViewComponent(myRuntimeTimerResolution!.Value.ToTimeSpan(@event.Timestamp),
                                                           myRuntimeDataSection!, ref myBytesCache, ref myCharsCache));
                    break;
                // Debugger events treat the raw timestamp as TimeSpan ticks via TimeSpan.FromTicks
                // instead of converting it with a timer resolution, and each one advances the
                // debugger section enumerator by one item.
                case EventType.DebuggerBreak:
                    myDataStatistic.OnDebuggerBreak++;
                    myEventsTarget.OnDebuggerBreak.Fire(@event.Timestamp,
                                                        new DebuggerBreak(TimeSpan.FromTicks((long)@event.Timestamp)));
                                                                 myRuntimeDebuggerSection!.MoveNext();
                    break;
                case EventType.DebuggerContinue:
                    myDataStatistic.OnDebuggerContinue++;

                    myEventsTarget.OnDebuggerContinue.Fire(@event.Timestamp,
                                                           new DebuggerContinue(
                                                               TimeSpan.FromTicks((long)@event.Timestamp)));
                                                                 myRuntimeDebuggerSection!.MoveNext();
                    break;
                case EventType.DebugIpcStart:
                    myDataStatistic.OnDebugIpcStart++;

                    myEventsTarget.OnDebugIpcStart.Fire(@event.Timestamp,
                                                        new DebugIpcStart(TimeSpan.FromTicks((long)@event.Timestamp),
                                                                          myRuntimeDataSection!));
                                                                 myRuntimeDebuggerSection!.MoveNext();
                    break;
                case EventType.DebugIpcStop:
                    myDataStatistic.OnDebugIpcStop++;

                    myEventsTarget.OnDebugIpcStop.Fire(@event.Timestamp,
                                                       new DebugIpcStop(TimeSpan.FromTicks((long)@event.Timestamp),
                                                                        myRuntimeDataSection!));
                                                                 myRuntimeDebuggerSection!.MoveNext();
                    break;
                case EventType.DebugExceptionProcessingStart:
                    myDataStatistic.OnDebugExceptionProcessingStart++;
                    myEventsTarget.OnDebugExceptionStart.Fire(@event.Timestamp,
                                                              new DebugExceptionStart(
                                                                  TimeSpan.FromTicks((long)@event.Timestamp),
                                                                  myRuntimeDataSection!));
                                                                 myRuntimeDebuggerSection!.MoveNext();
                    break;
                case EventType.DebugExceptionProcessingStop:
                    myDataStatistic.OnDebugExceptionProcessingStop++;
                    myEventsTarget.OnDebugExceptionStop.Fire(@event.Timestamp,
                                                             new DebugExceptionStop(
                                                                 TimeSpan.FromTicks((long)@event.Timestamp),
                                                                 myRuntimeDataSection!));
                                                                 myRuntimeDebuggerSection!.MoveNext();
                    break;
                // Passes both the raw timestamp and the same value read as TimeSpan ticks.
                case EventType.MessageCheckDelay:
                    myDataStatistic.OnMessageCheckDelay++;
                    myEventsTarget.OnMessageCheckDelay.Fire(@event.Timestamp,
                                                            new MessageCheckDelay(@event.Timestamp,
                                                                                  TimeSpan.FromTicks((long)@event
                                                                                      .Timestamp),
                                                                                  myRuntimeDataSection!));
                                                                 myRuntimeDebuggerSection!.MoveNext();
                    break;
                // Samples and context switches need the kernel resolution, which arrives in a
                // KernelTimerResolution event with its payload in the kernel section.
                case EventType.Sample:
                    myDataStatistic.OnSample++;

                    if (!myKernelTimerResolution.HasValue)
                    {
                        throw new ApplicationException("Timer resolution is not received");
                    }

                    var sampleTime = myKernelTimerResolution.Value.ToTimeSpan(@event.Timestamp);

                    myEventsTarget.OnCompoundSample.Fire(@event.Timestamp,
                                                                    new CompoundSample(sampleTime,
                                                           RawSample.Read(myRuntimeKernelSection),
                                                           CallStack.Read(myRuntimeKernelSection,
                                                               ref myStackCachedArray)));

                    break;
                case EventType.CSwitch:
                    myDataStatistic.OnCSwitch++;

                    if (!myKernelTimerResolution.HasValue)
                    {
                        throw new ApplicationException("Timer resolution is not received");
                    }

                    var cswitchTime = myKernelTimerResolution.Value.ToTimeSpan(@event.Timestamp);

                    myEventsTarget.OnCompoundCSwitch.Fire(@event.Timestamp,
                                                                    new CompoundCSwitch(cswitchTime,
                                                           RawCSwitch.Read(myRuntimeKernelSection),
                                                                   CallStack.Read(myRuntimeKernelSection,
                                                                       ref myStackCachedArray)));

                    break;
            }

            // Also reached for event types without a case, for which nothing beyond the header is
            // read.
            return ReadRuntimeStatus.MoreEvents;
        }

        ILoggerEx.Trace(myLogger,
            $"No events arrived on pid: {myPid}");
        return ReadRuntimeStatus.NoEvents;
    }

    /// <summary>
    /// Rundown batch outcome: NoEvents asks for a delayed retry and MoreEvents for an immediate
    /// one. Complete ends rundown successfully, and Finished means the stream ended before rundown
    /// completed.
    /// </summary>
    private enum ReadRundownStatus
    {
        NoEvents,
        MoreEvents,
        Complete,
        Finished
    }

    /// <summary>
    /// Runtime batch outcome; here Finished is the normal end of the stream.
    /// </summary>
    private enum ReadRuntimeStatus
    {
        NoEvents,
        MoreEvents,
        Finished
    }
}
