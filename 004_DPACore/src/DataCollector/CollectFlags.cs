/*
 * Defines a 32-bit flag set that selects which event groups a collector gathers, with named masks
 * that combine them.
 */
using System;

namespace DPA.Core.DataCollector
{
    [Flags]
    public enum CollectFlags : uint
    {
        None = 0,

        // Management runtime
        ProcessEvents = 1,
        DispatchDebugger = 1 << 1,
        WriteDebugger = 1 << 2,
        /// <summary>
        /// Combines bits 1 and 2, so its value is 2 | 4 = 6; HasFlag(CollectDebugger) is true only
        /// when both bits are set.
        /// </summary>
        CollectDebugger = DispatchDebugger | WriteDebugger,
        RuntimeMetadata = 1 << 3,
        RundownMetadata = 1 << 4,
        /// <summary>
        /// Bits 6 and 7 have no member, so the next value, AllocationSampling, is 1 &lt;&lt; 8 =
        /// 256.
        /// </summary>
        EventPipe = 1 << 5,
        AllocationSampling = 1 << 8,
        EfSqlCommandExecuting = 1 << 9,
        EfSqlCommandExecuted = 1 << 10,
        EfSqlDataReader = 1 << 11,
        EfSqlConnection = 1 << 12,
        SystemSqlCommandBefore = 1 << 13,
        SystemSqlCommandAfter = 1 << 14,
        SystemSqlConnection = 1 << 15,
        MicrosoftSqlCommandBefore = 1 << 16,
        MicrosoftSqlCommandAfter = 1 << 17,
        MicrosoftSqlConnection = 1 << 18,
        JbSqlCommandExecuting = 1 << 19,
        JbSqlCommandExecuted = 1 << 20,
        JbSqlDataReader = 1 << 21,
        JbSqlConnection = 1 << 22,
        AspController = 1 << 23,
        AspHandler = 1 << 24,
        AspViewComponent = 1 << 25,

        // EventPipe
        DebugIpc = 1 << 26,

        // Kernel runtime
        Win32k = 1 << 27,
        CSwitch = 1 << 28,
        Sampling = 1 << 29,
        SamplingLow = 1 << 30,
        /// <summary>
        /// The 1u literal keeps the shift unsigned: 1 &lt;&lt; 31 as an int constant is negative
        /// and cannot convert to the uint base type, while 1u &lt;&lt; 31 is 0x80000000.
        /// </summary>
        SamplingHigh = 1u << 31,

        // Sets
        RuntimeProviderMask = RuntimeMetadata | AllocationSampling | DebugIpc,
        DiagnosticsProviderMask = EfSqlCommandExecuting | EfSqlCommandExecuted | EfSqlDataReader
                                  | EfSqlConnection | SystemSqlCommandBefore | SystemSqlCommandAfter | SystemSqlConnection
                                  | MicrosoftSqlCommandBefore | MicrosoftSqlCommandAfter | MicrosoftSqlConnection
                                  | JbSqlCommandExecuting | JbSqlCommandExecuted | JbSqlDataReader | JbSqlConnection
                                  | AspController | AspHandler | AspViewComponent,
        AllEvents = RuntimeProviderMask | DiagnosticsProviderMask,
        /// <summary>
        /// All adds ProcessEvents, DispatchDebugger and RundownMetadata to AllEvents; it leaves out
        /// WriteDebugger, EventPipe, Win32k, CSwitch and the three sampling bits.
        /// </summary>
        All = AllEvents | ProcessEvents | DispatchDebugger | RundownMetadata
    }
}
