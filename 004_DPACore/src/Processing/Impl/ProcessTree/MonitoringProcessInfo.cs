using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl.ProcessTree
{
  /// <summary>
  /// What is known of a process when it starts: its image and when it was created.
  /// </summary>
  public class ProcessStartInfo
  {
    public ProcessStartInfo(string imageName, DateTime? creationTime, int parentProcessId)
    {
      ImageName = imageName;
      CreationTime = creationTime;
      ParentProcessId = parentProcessId;
    }

    public string ImageName { get; }
    public DateTime? CreationTime { get; }
    public int ParentProcessId { get; }
  }

  /// <summary>
  /// A process of a monitored tree; its lifetime ends when the process exits or monitoring stops,
  /// and ProcessExited tells which of the two it was.
  /// </summary>
  public class MonitoringProcessInfo
  {
    public MonitoringProcessInfo(int processId, ProcessStartInfo processStartInfo, Lifetime lifetime, IReadonlyProperty<bool> processExited)
    {
      ProcessId = processId;
      ProcessStartInfo = processStartInfo;
      Lifetime = lifetime;
      ProcessExited = processExited;
    }

    public int ProcessId { get; }
    public ProcessStartInfo ProcessStartInfo { get; }
    public Lifetime Lifetime { get; }
    public IReadonlyProperty<bool> ProcessExited { get; }

    public override string ToString() => $"{ProcessId} ({ProcessStartInfo.ImageName})";
  }
}
