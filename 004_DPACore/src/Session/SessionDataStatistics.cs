/*
 * Collects one long counter for each named kind of session event, plus a session duration and five
 * section sizes, into a single mutable struct, and writes them all out as one multi-line log
 * message. Callers update the public fields directly and call Log when they want a snapshot
 * reported. Because it is a struct, assigning it or passing it by value makes an independent copy,
 * so counts added to a copy never reach the original. Log reads each field once, in declaration
 * order, and has no other effect.
 */
using JetBrains.Diagnostics;
using JetBrains.Util;
using System;
using System.Text;

namespace DPA.Core.Session;

/// <summary>
/// All state is public fields, so a holder keeping the struct in a field, array element or ref
/// local can update counters in place; a copy returned from a property getter would be changed and
/// then thrown away.
/// </summary>
public struct SessionDataStatistics {
  /// <summary>
  /// Each counter is a plain long with no locking or bounds. It starts at zero in a default
  /// instance and only changes when calling code writes to it.
  /// </summary>
  public long OnEventPipeSequencePoint;
  public long OnModuleLoadRundown;
  public long OnMethodLoadRundown;
  public long OnMethodOffsetsRundown;
  public long OnInitRundown;
  public long OnCompleteRundown;
  public long OnExpiredRundown;
  public long OnFinishedRundown;
  public long OnModuleLoad;
  public long OnMethodLoad;
  public long OnMethodOffsets;
  public long OnAllocationTick;
  public long OnGcStart;
  public long OnGcStop;
  public long OnGcHeapStat;
  public long OnSumEventCounter;
  public long OnMeanEventCounter;
  public long OnCounterRateValuePublished;
  public long OnGaugeValuePublished;
  public long OnHistogramValuePublished;
  public long OnUpDownCounterRateValuePublished;
  public long OnEfCoreSqlConnectionOpened;
  public long OnEfCoreSqlConnectionClosed;
  public long OnEfCoreSqlCommandExecuting;
  public long OnEfCoreSqlCommandExecuted;
  public long OnEfCoreSqlCommandDataReaderDisposing;
  public long OnSqlClientSqlConnectionOpened;
  public long OnSqlClientSqlConnectionClosed;
  public long OnSqlClientSqlCommandExecuting;
  public long OnSqlClientSqlCommandExecuted;
  public long OnSqlClientSqlCommandDataReaderDisposing;
  public long OnAspNetCoreBeforeControllerActionMethod;
  public long OnAspNetCoreAfterControllerActionMethod;
  public long OnAspNetCoreBeforeHandlerMethod;
  public long OnAspNetCoreAfterHandlerMethod;
  public long OnAspNetCoreBeforeViewComponent;
  public long OnAspNetCoreAfterViewComponent;
  public long OnDebuggerBreak;
  public long OnDebuggerContinue;
  public long OnSessionStartInfo;
  public long OnSample;
  public long OnCSwitch;
  public long OnDebugIpcStart;
  public long OnDebugIpcStop;
  public long OnDebugExceptionProcessingStart;
  public long OnDebugExceptionProcessingStop;
  public long OnMessageCheckDelay;

  /// <summary>
  /// Duration is logged with TimeSpan's default formatting, so 90 seconds appears as
  /// "Duration=00:01:30".
  /// </summary>
  public TimeSpan Duration;

  /// <summary>
  /// The five section sizes are plain longs whose units are not set here. They are logged after
  /// Duration, exactly as stored.
  /// </summary>
  public long EventsSectionSize;
  public long RundownSectionSize;
  public long RuntimeMetadataSectionSize;
  public long RuntimeDataSectionSize;
  public long KernelSectionSize;

  /// <summary>
  /// Checking IsEnabled first avoids building some fifty interpolated strings when the message
  /// would be discarded anyway. A disabled level makes the call a cheap no-op.
  /// </summary>
  public void Log(ILogger logger, LoggingLevel level) {
    if (!logger.IsEnabled(level))
      return;

    // A single builder gathers a header line and then one name=value line for every field, in the
    // order the fields are declared.
    var sb = new StringBuilder();

    sb.AppendLine("Session statistics");
    // nameof keeps each label matched to its field through renames; a counter still at zero prints
    // as "OnEventPipeSequencePoint=0".
    sb.AppendLine($"{nameof(OnEventPipeSequencePoint)}={OnEventPipeSequencePoint}");
    sb.AppendLine($"{nameof(OnModuleLoadRundown)}={OnModuleLoadRundown}");
    sb.AppendLine($"{nameof(OnMethodLoadRundown)}={OnMethodLoadRundown}");
    sb.AppendLine($"{nameof(OnMethodOffsetsRundown)}={OnMethodOffsetsRundown}");
    sb.AppendLine($"{nameof(OnInitRundown)}={OnInitRundown}");
    sb.AppendLine($"{nameof(OnCompleteRundown)}={OnCompleteRundown}");
    sb.AppendLine($"{nameof(OnExpiredRundown)}={OnExpiredRundown}");
    sb.AppendLine($"{nameof(OnFinishedRundown)}={OnFinishedRundown}");
    sb.AppendLine($"{nameof(OnModuleLoad)}={OnModuleLoad}");
    sb.AppendLine($"{nameof(OnMethodLoad)}={OnMethodLoad}");
    sb.AppendLine($"{nameof(OnMethodOffsets)}={OnMethodOffsets}");
    sb.AppendLine($"{nameof(OnAllocationTick)}={OnAllocationTick}");
    sb.AppendLine($"{nameof(OnGcStart)}={OnGcStart}");
    sb.AppendLine($"{nameof(OnGcStop)}={OnGcStop}");
    sb.AppendLine($"{nameof(OnGcHeapStat)}={OnGcHeapStat}");
    sb.AppendLine($"{nameof(OnSumEventCounter)}={OnSumEventCounter}");
    sb.AppendLine($"{nameof(OnMeanEventCounter)}={OnMeanEventCounter}");
    sb.AppendLine($"{nameof(OnCounterRateValuePublished)}={OnCounterRateValuePublished}");
    sb.AppendLine($"{nameof(OnGaugeValuePublished)}={OnGaugeValuePublished}");
    sb.AppendLine($"{nameof(OnHistogramValuePublished)}={OnHistogramValuePublished}");
    sb.AppendLine($"{nameof(OnUpDownCounterRateValuePublished)}={OnUpDownCounterRateValuePublished}");
    sb.AppendLine($"{nameof(OnEfCoreSqlConnectionOpened)}={OnEfCoreSqlConnectionOpened}");
    sb.AppendLine($"{nameof(OnEfCoreSqlConnectionClosed)}={OnEfCoreSqlConnectionClosed}");
    sb.AppendLine($"{nameof(OnEfCoreSqlCommandExecuting)}={OnEfCoreSqlCommandExecuting}");
    sb.AppendLine($"{nameof(OnEfCoreSqlCommandExecuted)}={OnEfCoreSqlCommandExecuted}");
    sb.AppendLine($"{nameof(OnEfCoreSqlCommandDataReaderDisposing)}={OnEfCoreSqlCommandDataReaderDisposing}");
    sb.AppendLine($"{nameof(OnSqlClientSqlConnectionOpened)}={OnSqlClientSqlConnectionOpened}");
    sb.AppendLine($"{nameof(OnSqlClientSqlConnectionClosed)}={OnSqlClientSqlConnectionClosed}");
    sb.AppendLine($"{nameof(OnSqlClientSqlCommandExecuting)}={OnSqlClientSqlCommandExecuting}");
    sb.AppendLine($"{nameof(OnSqlClientSqlCommandExecuted)}={OnSqlClientSqlCommandExecuted}");
    sb.AppendLine($"{nameof(OnSqlClientSqlCommandDataReaderDisposing)}={OnSqlClientSqlCommandDataReaderDisposing}");
    sb.AppendLine($"{nameof(OnAspNetCoreBeforeControllerActionMethod)}={OnAspNetCoreBeforeControllerActionMethod}");
    sb.AppendLine($"{nameof(OnAspNetCoreAfterControllerActionMethod)}={OnAspNetCoreAfterControllerActionMethod}");
    sb.AppendLine($"{nameof(OnAspNetCoreBeforeHandlerMethod)}={OnAspNetCoreBeforeHandlerMethod}");
    sb.AppendLine($"{nameof(OnAspNetCoreAfterHandlerMethod)}={OnAspNetCoreAfterHandlerMethod}");
    sb.AppendLine($"{nameof(OnAspNetCoreBeforeViewComponent)}={OnAspNetCoreBeforeViewComponent}");
    sb.AppendLine($"{nameof(OnAspNetCoreAfterViewComponent)}={OnAspNetCoreAfterViewComponent}");
    sb.AppendLine($"{nameof(OnDebuggerBreak)}={OnDebuggerBreak}");
    sb.AppendLine($"{nameof(OnDebuggerContinue)}={OnDebuggerContinue}");
    sb.AppendLine($"{nameof(OnSessionStartInfo)}={OnSessionStartInfo}");
    sb.AppendLine($"{nameof(OnSample)}={OnSample}");
    sb.AppendLine($"{nameof(OnCSwitch)}={OnCSwitch}");
    sb.AppendLine($"{nameof(OnDebugIpcStart)}={OnDebugIpcStart}");
    sb.AppendLine($"{nameof(OnDebugIpcStop)}={OnDebugIpcStop}");
    sb.AppendLine($"{nameof(OnDebugExceptionProcessingStart)}={OnDebugExceptionProcessingStart}");
    sb.AppendLine($"{nameof(OnDebugExceptionProcessingStop)}={OnDebugExceptionProcessingStop}");
    // The last counter line, followed by Duration and the five section sizes, so the text covers
    // every field of the struct.
    sb.AppendLine($"{nameof(OnMessageCheckDelay)}={OnMessageCheckDelay}");
    sb.AppendLine($"{nameof(Duration)}={Duration}");
    sb.AppendLine($"{nameof(EventsSectionSize)}={EventsSectionSize}");
    sb.AppendLine($"{nameof(RundownSectionSize)}={RundownSectionSize}");
    sb.AppendLine($"{nameof(RuntimeMetadataSectionSize)}={RuntimeMetadataSectionSize}");
    sb.AppendLine($"{nameof(RuntimeDataSectionSize)}={RuntimeDataSectionSize}");
    sb.AppendLine($"{nameof(KernelSectionSize)}={KernelSectionSize}");

    // The whole report goes out as one log entry at the requested level, rather than as fifty-odd
    // separate entries.
    logger.Log(level, sb.ToString());
  }
}
