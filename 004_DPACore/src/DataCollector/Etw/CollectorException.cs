using System;

namespace DPA.Core.DataCollector.Etw
{
  /// <summary>
  /// The collector answered a command with a failure: its code and reason.
  /// </summary>
  public class CollectorException : Exception
  {
    public CollectorException(int errorCode, string message) : base(message) => ErrorCode = errorCode;

    public int ErrorCode { get; }
  }
}
