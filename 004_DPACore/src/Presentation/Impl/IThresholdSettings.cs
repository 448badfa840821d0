/*
 * Contract for numeric thresholds per issue type, exposed as a sink that accepts a whole map, a
 * provider to observe it, and a setter for one type.
 */
using System.Collections.Generic;
using DPA.Core.Model;
using JetBrains.Common.Util.DataPipes;

namespace DPA.Core.Presentation.Impl
{
  public interface IThresholdSettings
  {
    IDataSink<IReadOnlyDictionary<IssueType, long>> Sink { get; }
    IDataProvider<IReadOnlyDictionary<IssueType, long>> DataProvider { get; }
    void SetThreshold(IssueType type, long modelValue);
  }
}
