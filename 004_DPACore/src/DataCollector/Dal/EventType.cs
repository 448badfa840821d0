/*
 * Gives each collected event record a one-byte type code, grouped in numeric bands per event
 * source.
 */
namespace DPA.Core.DataCollector.Dal
{
    public enum EventType : byte
    {
        /// <summary>
        /// Finished is 0xEF = 239, above every other code listed here, the highest being 148.
        /// </summary>
        Finished = 0xEF,

        // ManagedRuntime
        ModuleLoad = 1,
        MethodLoad = 2,
        MethodOffsets = 3,
        GcAllocations = 17,
        GcStart = 18,
        GcStop = 19,
        GcHeapStat = 20,
        EfCoreSqlConnectionOpened = 33,
        EfCoreSqlConnectionClosed = 34,
        EfCoreSqlCommandExecuting = 35,
        EfCoreSqlCommandExecuted = 36,
        EfCoreSqlCommandDataReaderDisposing = 37,
        SqlClientSqlConnectionOpened = 38,
        SqlClientSqlConnectionClosed = 39,
        SqlClientSqlCommandExecuting = 40,
        SqlClientSqlCommandExecuted = 41,
        SqlClientSqlCommandDataReaderDisposing = 42,
        AspNetCoreBeforeControllerActionMethod = 43,
        AspNetCoreAfterControllerActionMethod = 44,
        AspNetCoreBeforeHandlerMethod = 45,
        AspNetCoreAfterHandlerMethod = 46,
        AspNetCoreBeforeViewComponent = 47,
        AspNetCoreAfterViewComponent = 48,

        /// <summary>
        /// Rundown codes run from 49 to 51 and from 53 to 55; 52 has no member.
        /// </summary>
        ModuleLoadRundown = 49,
        MethodLoadRundown = 50,
        MethodOffsetsRundown = 51,

        InitRundown = 53,
        CompleteRundown = 54,
        RundownExpired = 55,

        // EventPipeRuntime
        ProcessStart = 34, // special case for compatibility with EventPipe  

        /// <summary>
        /// ProcessStop shares 35 with EfCoreSqlCommandExecuting, as ProcessStart shares 34 with
        /// EfCoreSqlConnectionClosed. Equal values compare equal and cannot be separate switch
        /// cases, and Enum.ToString may return either name.
        /// </summary>
        ProcessStop = 35,


        /// <summary>
        /// This band starts at 64 = 0x40; the later bands start at 80, 96, 113, 129 and 145.
        /// </summary>
        TimerResolution = 64,
        EventPipeSequencePoint = 65,
        SessionStartTime = 66,

        // DebuggerEvents
        DebuggerBreak = 80,
        DebuggerContinue = 81,

        // DiagnosticsEvents
        DebugIpcStart = 96,
        DebugIpcStop = 97,
        DebugExceptionProcessingStart = 98,
        DebugExceptionProcessingStop = 99,
        MessageCheckDelay = 104,

        // MetricsEvents
        SumCounter = 113,
        MeanCounter = 114,
        CounterRateValuePublished = 129,
        GaugeValuePublished = 130,
        HistogramValuePublished = 131,
        UpDownCounterRateValuePublished = 132,

        // KernelEvents
        CallStack = 145,
        CSwitch = 146,
        Sample = 147,
        KernelTimerResolution = 148
    }
}
