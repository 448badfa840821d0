/*
 * Modules are keyed by ulong, and OnRuntimeModule separately signals MetadataModule values.
 */
using DPA.Core.Model.Session;
using JetBrains.DataFlow;

namespace DPA.Core.Session
{
  public interface ISessionModules
  {
    IDictionaryEvents<ulong, MetadataModule> Modules { get; }
    ISignal<MetadataModule> OnRuntimeModule { get; }
  }
}
