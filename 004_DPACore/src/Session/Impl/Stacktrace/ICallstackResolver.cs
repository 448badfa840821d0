/*
 * accumulationAmount is optional and defaults to null, and the resolved node is returned through
 * the out parameter.
 */
using DPA.Core.DataCollector.Dal;

namespace DPA.Core.Session.Impl.Stacktrace
{
  public interface ICallstackResolver
  {
    bool TryResolve(CallStack callstack, out CallstackForest.NodeEntry entry, long? accumulationAmount = null);
  }
}
