using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using DPA.Core.ControllerScope;
using DPA.Core.Util;
using JetBrains.Collections.Viewable;
using JetBrains.Common.MemoryMappedStorage;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.Session.Impl
{
  /// <summary>
  /// A temporary file a collector streams a session into, laid out as memory-mapped storage whose
  /// first section is the global one: its header takes the session header and its data the
  /// collector's sections. The file goes away with the lifetime.
  /// </summary>
  public class StreamingStorage : IStreamingStorage
  {
    public const long StorageSize = 64L << 20;
    public const int GlobalHeaderCapacity = 64;

    public StreamingStorage(Lifetime lifetime)
    {
      var path = Path.Combine(Path.GetTempPath(), $"dpa-{Guid.NewGuid():N}.mms");
      StorageFileHandle = File.OpenHandle(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete, FileOptions.DeleteOnClose);
      lifetime.OnTermination(StorageFileHandle.Dispose);
      using var layout = new LifetimeDefinition();
      var storage = MemoryMappedStorageFactory.Create(layout.Lifetime, StorageFileHandle, StorageSize);
      storage.AddSection(0, GlobalHeaderCapacity, StorageSize - 1024);
    }

    public SafeFileHandle StorageFileHandle { get; }
  }

  /// <summary>
  /// The event by which the profiler in a process is asked to detach; the process creates it, the
  /// mediator sets it.
  /// </summary>
  public class Detacher : IDetacher
  {
    public Detacher(Lifetime lifetime, MediatorSessionId sessionId) => EventName = GetName(sessionId);

    public static string GetName(MediatorSessionId sessionId) => $"JetBrains.Dpa.Detach.{Process.GetCurrentProcess().Id}.{sessionId}";

    public string EventName { get; }

    public void Detach() => ProfilerEventMonitor.ProfilerEvent.Signal(EventName);
  }

  /// <summary>
  /// Watches the event a profiler sets when it attaches to a process that the analysis monitors.
  /// </summary>
  public static class ProfilerEventMonitor
  {
    public static class ProfilerEvent
    {
      /// <summary>
      /// Sets the named event (a wait handle on Windows, a UnixEventWaitHandle elsewhere); false
      /// when nobody has created it.
      /// </summary>
      public static bool Signal(string name)
      {
        if (PlatformUtil.IsRunningUnderWindows)
        {
          if (!EventWaitHandle.TryOpenExisting(name, out var handle)) return false;
          using (handle) handle.Set();
          return true;
        }
        if (!UnixEventWaitHandle.TryOpenExisting(name, out var unixHandle)) return false;
        using (unixHandle) unixHandle.Set();
        return true;
      }
    }

    /// <summary>
    /// Creates the process's profiler-attached event and a property that gets true once a profiler
    /// sets it. False, with no property, when the event exists already: a profiler got there first.
    /// </summary>
    public static bool TryGetProfilerAttachedEvent(Lifetime lifetime, int processId, ILogger logger, out IReadonlyProperty<bool> profilerAttached)
    {
      var name = DpaModeDetector.GetProfilerAttachedEventName(processId);
      profilerAttached = null;
      if (!DisableMonitor.EventTaskFactory.TryCreateMonitoringTask(name, lifetime, out var task))
      {
        logger.Verbose($"Profiler attached event already exists: {name}");
        return false;
      }
      // No value until a profiler attaches, so that watching it waits for the attach.
      var property = new ViewableProperty<bool>();
      task.ContinueWith(t =>
      {
        if (t.IsCompletedSuccessfully && lifetime.IsAlive) property.Value = true;
      });
      profilerAttached = property;
      return true;
    }
  }
}
