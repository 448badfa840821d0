using System;
using JetBrains.Collections.Viewable;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rider.Model;

namespace JetBrains.AvaloniaExternal.Host;

/// <summary>
/// Process-wide binding of the application's windows to the IDE: each main window's input comes
/// over the IDE protocol and its rendering goes over the render protocol, under links named after
/// the application and the window; the IDE binds those links when the ready signal lists the
/// window. Lives until its lifetime ends.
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
