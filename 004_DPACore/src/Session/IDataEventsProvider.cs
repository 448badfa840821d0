/*
 * Exposes the session's data events as plain signals without timestamps. The signals are grouped
 * into allocations, SQL commands and connections, ASP callbacks, and debugger break and continue,
 * plus a StreamingFinished completion signal.
 */
using DPA.Core.DataCollector.Dal.Asp;
using DPA.Core.DataCollector.Dal.Debugger;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Session.Impl.Inspections.MemoryAllocations;
using DPA.Core.Session.Impl.Inspections.Sql;
using JetBrains.DataFlow;
using CommandExecuting = DPA.Core.Session.Impl.Inspections.Sql.CommandExecuting;
using ConnectionOpened = DPA.Core.Session.Impl.Inspections.Sql.ConnectionOpened;

namespace DPA.Core.Session
{
  public interface IDataEventsProvider
  {
    ISignal<AllocationTick> OnAllocationTick { get; }

    ISignal<CommandExecuting> OnCommandExecuting { get; }
    ISignal<CommandExecuted> OnCommandExecuted { get; }
    ISignal<CommandDataReaderDisposing> OnCommandDataReaderDisposing { get; }
    ISignal<ConnectionOpened> OnConnectionOpened { get; }
    ISignal<ConnectionClosed> OnConnectionClosed { get; }

    ISignal<AspBeforeEvent> OnAspBeforeEvent { get; }
    ISignal<AfterControllerActionMethod> OnAfterControllerActionMethod { get; }
    ISignal<AfterHandlerMethod> OnAfterHandlerMethod { get; }
    ISignal<AfterViewComponent> OnAfterViewComponent { get; }

    ISignal<DebuggerBreak> OnDebuggerBreak { get; }
    ISignal<DebuggerContinue> OnDebuggerContinue { get; }

    ISimpleSignal StreamingFinished { get; }

  }
}
