/*
 * Chooses the clipboard for the current operating system. Windows gets one routed through the
 * window-management model, Linux and macOS get whatever clipboard the Avalonia locator already
 * holds, and any other platform throws ArgumentOutOfRangeException.
 */
using System;
using Avalonia;
using Avalonia.Input.Platform;
using JetBrains.Annotations;
using JetBrains.Rider.Model;
using JetBrains.Util;

namespace JetBrains.AvaloniaExternal.Host;

public static class ClipboardFactory
{
  public static IClipboard Create([NotNull] WindowManagementModel model)
  {
    if (model == null) throw new ArgumentNullException(nameof(model));

    return PlatformUtil.RuntimePlatform switch
    {
      HabitatDetector.JetPlatform.Windows => new OffscreenClipboard(model),
      HabitatDetector.JetPlatform.Linux or HabitatDetector.JetPlatform.MacOsX => AvaloniaLocator.CurrentMutable.GetService<IClipboard>(),
      _ => throw new ArgumentOutOfRangeException(PlatformUtil.RuntimePlatform.ToString())
    };
  }
}
