/*
 * Same shape as IAsyncMethodOwnerResolver: a suspicion signal plus the processing state as an
 * asynchronous data provider.
 */
using DPA.Core.Model.Session;
using DPA.Core.Processing;
using JetBrains.Common.Util.DataPipes;
using JetBrains.DataFlow;

namespace DPA.Core.Session
{
  public interface IInspection
  {
    ISignal<Suspicion> OnSuspicion { get; }
    IAsyncDataProvider<ProcessingState> ProcessingState { get; }
  }
}
