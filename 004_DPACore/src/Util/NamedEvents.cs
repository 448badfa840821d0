using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace DPA.Core.Util
{
  /// <summary>
  /// A named event that other processes of the machine can open and set, for systems without named
  /// wait handles: a one-byte file in the temporary directory, set while the byte is 1. Waiting on it
  /// means checking the byte.
  /// </summary>
  public sealed class UnixEventWaitHandle : IDisposable
  {
    private readonly string myPath;
    private readonly bool myAutoReset;
    private readonly bool myOwner;
    private FileStream myFile;

    private UnixEventWaitHandle(string path, FileStream file, bool autoReset, bool owner)
    {
      myPath = path;
      myFile = file;
      myAutoReset = autoReset;
      myOwner = owner;
    }

    public static string GetPath(string name) =>
      Path.Combine(Path.GetTempPath(), ".jb-event-" + new string(name.Select(c => char.IsLetterOrDigit(c) || c == '.' || c == '-' ? c : '_').ToArray()));

    /// <summary>
    /// Creates the event, or opens it when it exists already; only the creator removes it on close.
    /// </summary>
    public static UnixEventWaitHandle Create(bool initialState, EventResetMode mode, string name, out bool createdNew)
    {
      var path = GetPath(name);
      try
      {
        var file = new FileStream(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete, 0);
        createdNew = true;
        var handle = new UnixEventWaitHandle(path, file, mode == EventResetMode.AutoReset, true);
        handle.Write(initialState);
        return handle;
      }
      catch (IOException) when (File.Exists(path))
      {
        createdNew = false;
        return OpenExisting(name, mode);
      }
    }

    public static UnixEventWaitHandle OpenExisting(string name, EventResetMode mode = EventResetMode.ManualReset)
    {
      var path = GetPath(name);
      return new UnixEventWaitHandle(path, new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite | FileShare.Delete, 0),
        mode == EventResetMode.AutoReset, false);
    }

    public static bool TryOpenExisting(string name, out UnixEventWaitHandle handle)
    {
      handle = File.Exists(GetPath(name)) ? OpenExisting(name) : null;
      return handle != null;
    }

    public void Set() => Write(true);

    /// <summary>
    /// Checks the event now, and again until the timeout passes; an auto-reset event is reset by a
    /// successful wait.
    /// </summary>
    public bool WaitOne(int millisecondsTimeout)
    {
      var deadline = Environment.TickCount64 + Math.Max(millisecondsTimeout, 0);
      while (true)
      {
        lock (myPath)
        {
          if (myFile == null) throw new ObjectDisposedException(myPath);
          myFile.Position = 0;
          if (myFile.ReadByte() == 1)
          {
            if (myAutoReset) Write(false);
            return true;
          }
        }
        if (Environment.TickCount64 >= deadline) return false;
        Thread.Sleep(10);
      }
    }

    private void Write(bool state)
    {
      lock (myPath)
      {
        if (myFile == null) throw new ObjectDisposedException(myPath);
        myFile.Position = 0;
        myFile.WriteByte(state ? (byte) 1 : (byte) 0);
        myFile.Flush(true);
      }
    }

    public void Close()
    {
      lock (myPath)
      {
        if (myFile == null) return;
        myFile.Dispose();
        myFile = null;
        if (myOwner) File.Delete(myPath);
      }
    }

    public void Dispose() => Close();
  }

  /// <summary>
  /// Names of the events by which a profiler and the analysis agree on who instruments a process.
  /// </summary>
  public static class DpaModeDetector
  {
    /// <summary>
    /// The process start time is part of the name, so that a later process with a reused id does
    /// not find the event of an earlier one.
    /// </summary>
    public static string GetDpaDisableEventName(int processId, DateTime processStartTime) =>
      $"JetBrains.Dpa.Disable.{processId}.{processStartTime.ToUniversalTime().Ticks}";

    public static string GetProfilerAttachedEventName(int processId) => $"JetBrains.Dpa.ProfilerAttached.{processId}";
  }
}
