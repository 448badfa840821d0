// Stand-in for the remote rendering of the application's windows (a renderer, not rebuilt): it
// names each window's input and render links and binds nothing over the protocols it is given.
using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host;

/// <summary>
/// Process-wide names of the links of the application's windows: each main window's input and
/// rendering links are named after the application and the window, and the ready signal lists
/// them. The protocols, the window model and the schedulers are not used: no input or rendering
/// passes. Lives until its lifetime ends.
/// </summary>
public sealed class WindowToProtocolBinder
{
  private static WindowToProtocolBinder? ourCurrent;

  public static WindowToProtocolBinder Current =>
    ourCurrent ?? throw new InvalidOperationException("Window to protocol binder has not been yet initialized");

  private WindowToProtocolBinder(string appName)
  {
    AppName = appName;
  }

  public string AppName { get; }

  public string GetInputLink(string windowId) => $"{AppName}.{windowId}.Input";
  public string GetServerLink(string windowId) => $"{AppName}.{windowId}.Render";

  public static void Initialize(string appName, IProtocol inputProtocol, IProtocol renderProtocol,
    WindowManagementModel windowManagementModel, IScheduler inputScheduler, IScheduler renderScheduler,
    Lifetime lifetime, bool isInternal)
  {
    var binder = new WindowToProtocolBinder(appName);
    ourCurrent = binder;
    lifetime.OnTermination(() =>
    {
      if (ourCurrent == binder) ourCurrent = null;
    });
  }
}
