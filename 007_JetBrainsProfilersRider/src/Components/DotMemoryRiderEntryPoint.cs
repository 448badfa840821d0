/*
 * Starts the dotMemory Rider application when the component container creates this shell
 * component. The constructor opens a child lifetime and builds a global scope from the platform
 * container. It then takes the theme loader and threading services and launches the app with the
 * process arguments. The launcher's exit callback runs active services, ends the child lifetime
 * and then requests shutdown. If launching throws, shutdown is requested directly.
 */
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Host.Theming;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Environment;
using JetBrains.Application.Threading;
using JetBrains.Diagnostics;
using JetBrains.DotMemory.Rider.GUI.Assembling;
using JetBrains.dotMemory.Presentation.Standalone;
using JetBrains.Lifetimes;
using JetBrains.Platform.RdFramework;
using JetBrains.Profilers.Rider.Gui;
using JetBrains.UI.Avalonia.Ide.Application.Rider;
using JetBrains.Util;
using JetBrains.Util.Logging;


namespace JetBrains.Profilers.Rider.Components
{
  [ShellComponent]
  public sealed class DotMemoryRiderEntryPoint
  {
    private const string DebugId = "DotMemoryRiderEntryPoint";
    private const string PROFILERS_LOG_PATH_ENV_VAR = "PROFILERS_LOG_PATH";

    public DotMemoryRiderEntryPoint(
      Lifetime lifetime,
      RiderProfilerProcessArguments processArguments,
      [NotNull] ILogger logger,
      [NotNull] IComponentContainer platformComponentContainer,
      [NotNull] ApplicationShutdownRequests shutdowner)
    {
      logger.Info("Launch Rider DotMemory components");
      // A nested lifetime lets the exit callback end everything bound to the global scope without
      // ending the outer lifetime.
      var globalLifetime = Lifetime.Define(lifetime, $"{DebugId}.Global");
      var globalScopeFactory = new RiderGlobalScope(globalLifetime.Lifetime, platformComponentContainer,
        new DotMemoryRider(shutdowner), new DotMemoryRiderGuiScope());

      var themeLoader = platformComponentContainer.GetComponent<IThemeLoader>();
      var threading = platformComponentContainer.GetComponent<IThreading>();

      try
      {
        var riderDotMemory = new DotMemoryAppLauncher(globalScopeFactory, themeLoader, threading,
          () =>
          {
            // Active services run while the global lifetime is still alive; termination follows,
            // and the shutdown request comes last.
            globalScopeFactory.RunActiveServices();
            globalLifetime.Terminate();
            shutdowner.ShutdownRequested();
          });

        riderDotMemory.Launch(processArguments, globalLifetime.Lifetime);
      }
      catch
      {
        shutdowner.ShutdownRequested();
      }
    }

    /// <summary>
    /// Resets logging to a fresh XML config model. When path parses to a non-empty file path, it
    /// also adds a file listener at INFO level for the eternal lifetime.
    /// </summary>
    private static void InitLogger(string path)
    {
      LogManager.Instance.SetConfig(new XmlLogConfigModel(), testConfig: false);

      var filePath = FileSystemPath.TryParse(path);
      if (filePath.IsEmpty) return;

      var fileListener = new FileLogEventListener(filePath);
      LogManager.Instance.AddOmnipresentLogger(Lifetime.Eternal, fileListener, LoggingLevel.INFO);
    }
  }

}
