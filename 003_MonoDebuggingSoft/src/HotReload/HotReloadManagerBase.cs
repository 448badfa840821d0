using System;
using System.Collections.Generic;
using JetBrains.Core;
using JetBrains.Lifetimes;
using JetBrains.Util;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.DebuggerOptions;

namespace Mono.Debugging.HotReload
{
  /// <summary>A method the debuggee starts with: its type, name and parameter type names.</summary>
  public class EntryPoint
  {
    public EntryPoint(string type, string methodName, params string[] parameters)
    {
      Type = type;
      MethodName = methodName;
      Parameters = parameters;
    }

    public string Type { get; }
    public string MethodName { get; }
    public string[] Parameters { get; }

    public void Deconstruct(out string type, out string methodName, out string[] parameters)
    {
      type = Type;
      methodName = MethodName;
      parameters = Parameters;
    }

    public override string ToString() => $"{Type}.{MethodName}({string.Join(", ", Parameters)})";
  }

  public class HotReloadOptions
  {
    public bool IsEnabled { get; set; }
    public int Id { get; set; }
    public int Port { get; set; }
    public string HostAddresses { get; set; } = "127.0.0.1";
    public List<EntryPoint> EntryPoints { get; } = new List<EntryPoint>();
  }

  public interface IHotReloadSession
  {
    HotReloadOptions HotReload { get; }
  }

  public interface IHotReloadRuntimeEvents
  {
    JetBrains.Collections.Viewable.ISource<Unit> ProcessStarted { get; }
  }

  /// <summary>Helpers of the debugger in the debuggee: assemblies it loads there, per app domain state.</summary>
  public interface IDebuggingHelper<TValue>
  {
    TValue LoadAssembly(IStackFrame frame, string path);
    void RemoveAppDomain(ulong id);
  }

  /// <summary>Makes values in the debuggee.</summary>
  public interface IValueFactory<TValue>
  {
    TValue CreatePrimitive(IStackFrame frame, IEvaluationOptions options, object value);
    TValue CreateString(IStackFrame frame, IEvaluationOptions options, string value);
  }

  /// <summary>
  /// Starts the hot-reload agent in the debuggee: when the process starts, the entry points get a
  /// breakpoint; when one is hit, the agent's assemblies are loaded there and the agent is created.
  /// </summary>
  public abstract class HotReloadManagerBase<TValue>
  {
    private readonly IDebuggingHelper<TValue> myDebuggingHelper;

    protected HotReloadManagerBase(Lifetime lifetime, ILogger logger, IHotReloadSession session, IHotReloadRuntimeEvents runtimeEvents,
      IDebuggingHelper<TValue> debuggingHelper)
    {
      Logger = logger;
      myDebuggingHelper = debuggingHelper;
      runtimeEvents.ProcessStarted.Advise(lifetime, _ =>
      {
        if (session.HotReload.IsEnabled)
          SetEntryPoint(session.HotReload.EntryPoints, LoadAgentAssemblies);
      });
    }

    protected ILogger Logger { get; }

    /// <summary>Loads the agent with its dependencies into the frame's app domain; false when one fails.</summary>
    private bool LoadAgentAssemblies(IStackFrame frame)
    {
      foreach (var path in GetAssembliesToLoad())
        if (myDebuggingHelper.LoadAssembly(frame, path) == null)
        {
          Logger.Error($"Failed to load {path}");
          return false;
        }
      return true;
    }

    protected abstract void SetEntryPoint(List<EntryPoint> entryPoints, Func<IStackFrame, bool> onBreakpoint);
    protected abstract IEnumerable<string> GetAssembliesToLoad();
  }
}
