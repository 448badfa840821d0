using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using DPA.Core.Processing.Impl.ProcessTree;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;

namespace DPA.Core.Processing.Impl
{
  /// <summary>
  /// Follows the children of a process by polling the process table (/proc, where the system has
  /// one): each new child is handed to the callback, and the children of those it accepts are
  /// followed too. The subscription finishes when the process exits or the lifetime ends.
  /// </summary>
  public class ChildProcessesMonitor : IChildProcessesMonitor
  {
    private static readonly TimeSpan ourPollInterval = TimeSpan.FromSeconds(1);
    private readonly ViewableProperty<bool> myIsReady = new ViewableProperty<bool>(false);
    private int myRequests;

    public IReadonlyProperty<bool> IsReady => myIsReady;

    public void RequestProcessing(Lifetime lifetime)
    {
      lifetime.Bracket(() => myIsReady.Value = ++myRequests > 0, () => myIsReady.Value = --myRequests > 0);
    }

    public MonitoringProcessInfo StartChildProcessesMonitoring(int processId, Lifetime lifetime,
      Func<MonitoringProcessInfo, bool> onChildProcess, Action onSubscriptionFinished)
    {
      var info = Follow(processId, 0, lifetime, _ => true, onChildProcess);
      info.Lifetime.OnTermination(onSubscriptionFinished);
      return info;
    }

    /// <summary>
    /// The process's children are polled only when the callback accepts the process.
    /// </summary>
    private MonitoringProcessInfo Follow(int processId, int parentId, Lifetime lifetime, Func<MonitoringProcessInfo, bool> accept,
      Func<MonitoringProcessInfo, bool> onChildProcess)
    {
      var definition = Lifetime.Define(lifetime, $"Process {processId}");
      var exited = new ViewableProperty<bool>(false);
      var info = new MonitoringProcessInfo(processId, new ProcessStartInfo(ImageName(processId), DateTime.Now, parentId), definition.Lifetime, exited);
      if (!accept(info)) return info;
      var known = new HashSet<int>();
      Task.Run(async () =>
      {
        while (definition.Lifetime.IsAlive)
        {
          if (!Directory.Exists($"/proc/{processId}"))
          {
            exited.Value = true;
            definition.Terminate();
            return;
          }
          foreach (var child in Children(processId).Where(known.Add))
            Follow(child, processId, definition.Lifetime, onChildProcess, onChildProcess);
          await Task.Delay(ourPollInterval);
        }
      });
      return info;
    }

    private static IEnumerable<int> Children(int processId)
    {
      try
      {
        return Directory.GetDirectories($"/proc/{processId}/task")
          .SelectMany(task => File.ReadAllText(Path.Combine(task, "children")).Split(' ', StringSplitOptions.RemoveEmptyEntries))
          .Select(int.Parse).ToList();
      }
      catch (IOException)
      {
        return Enumerable.Empty<int>();
      }
    }

    private static string ImageName(int processId)
    {
      try
      {
        return File.ReadAllText($"/proc/{processId}/comm").Trim();
      }
      catch (IOException)
      {
        return processId.ToString();
      }
    }
  }
}
