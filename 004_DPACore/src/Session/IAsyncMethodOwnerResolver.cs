/*
 * Publishes suspicions through a signal and exposes its processing state as an asynchronous data
 * provider.
 */
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace DPA.Core.Session
{
  public interface IAsyncMethodOwnerResolver
  {
    ISignal<Suspicion> OnSuspicion { get; }
    IAsyncDataProvider<ProcessingState> ProcessingState { get; }
  }
}
