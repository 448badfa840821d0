/*
 * Starts an offscreen Avalonia application and connects it to its host over three socket
 * protocols. Launch creates two schedulers and the protocols, builds and binds the protocol
 * models, and registers log forwarding and the shutdown handler. It then sets up RemoteAction and
 * the window binder and maps incoming theme changes. Next it calls the subclass hooks to configure
 * models and create main views, and finally reports readiness with those views. Subclasses supply
 * the backend and app models through the abstract members.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Input.Platform;
using Avalonia.Threading;
using JetBrains.Annotations;
using JetBrains.AvaloniaExternal.Host.BaseControls;
using JetBrains.AvaloniaExternal.Host.Extensions;
using JetBrains.AvaloniaExternal.Host.Theming;
using JetBrains.Collections.Viewable;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Base;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.BackgroundTask;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Rider.Model.MessageBox;
using JetBrains.Rider.Model.Notifications;
using JetBrains.UI.Avalonia.Ide.Application.Rider;
using JetBrains.UI.Avalonia.OldTheming;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace JetBrains.AvaloniaExternal.Host.Startup;

public abstract class OffscreenApplicationLauncher<TBackendAppModel, TRiderAppModel>
  where TBackendAppModel : RdExtBase
  where TRiderAppModel : RdExtBase
{
  private const int TargetFps = 30;

  private readonly IThemeLoader myThemeLoader;
  private readonly Action myTerminationCleanup;
  private readonly bool myIsInternal;

  /// <summary>
  /// Assigned at the start of Launch and null before that; every logging call in this class runs
  /// after that point.
  /// </summary>
  protected ILogger Logger { get; private set; }

  public OffscreenApplicationLauncher([NotNull] IThemeLoader themeLoader,
    [NotNull] Action terminationCleanup,
    bool isInternal)
  {
    myThemeLoader = themeLoader ?? throw new ArgumentNullException(nameof(themeLoader));
    myTerminationCleanup = terminationCleanup ?? throw new ArgumentNullException(nameof(terminationCleanup));
    myIsInternal = isInternal;
  }

  /// <summary>
  /// This and CreateRiderAppModel are each called once per launch, before the returned models are
  /// bound to their protocols.
  /// </summary>
  protected abstract TBackendAppModel CreateBackendAppModel();

  protected abstract TRiderAppModel CreateRiderAppModel();

  /// <summary>
  /// Called after every model is bound and after RemoteAction and the window binder are
  /// initialized, but before CreateMainViews.
  /// </summary>
  protected abstract void ConfigureModels([NotNull] TBackendAppModel backendAppModel,
    [NotNull] TRiderAppModel riderAppModel,
    [NotNull] DialogModel dialogModel,
    [NotNull] NotificationsModel notificationsModel,
    [NotNull] MessageBoxModel messageBoxModel,
    [NotNull] BackgroundTasksModel backgroundTasksModel,
    Lifetime lifetime);

  /// <summary>
  /// The returned views are enumerated once, after ConfigureModels, to build the readiness message.
  /// </summary>
  protected abstract IEnumerable<MainToolWindowControl> CreateMainViews(
    [NotNull] TBackendAppModel backendAppModel,
    [NotNull] TRiderAppModel riderAppModel,
    Lifetime lifetime);

  /// <summary>
  /// Called twice per launch: once for the input scheduler and once for the render-server
  /// scheduler.
  /// </summary>
  protected virtual IScheduler CreateScheduler(Lifetime lifetime, string name)
  {
    return new AvaloniaScheduler(lifetime, name);
  }

  public void Launch(RiderProfilerProcessArguments processArgs, Lifetime processLifetime)
  {
    var name = this.GetType().Name;
    Logger = JetBrains.Util.Logging.Logger.GetLogger(name);

    // A startup failure is logged here and rethrown unchanged to the caller.
    try
    {
      LaunchInternal(processArgs, processLifetime);
    }
    catch (Exception ex)
    {
      Logger.Error(ex);
      throw;
    }
  }

  /// <summary>
  /// A failing cleanup callback is logged, not thrown, so it cannot escape the UI-thread dispatch
  /// that runs it.
  /// </summary>
  private void ShutdownApplication()
  {
    Logger.Info("Lifetime termination. Process is going to be terminated.");

    try
    {
      myTerminationCleanup();
    }
    catch (Exception ex)
    {
      Logger.Error(ex, "User termination cleanup callback invocation has been failed");
    }
  }

  private void LaunchInternal(RiderProfilerProcessArguments args, Lifetime processLifetime)
  {
    Logger.Info("Starting application");

    // This is a child of Eternal, not of processLifetime, so the window binder can be stopped as
    // soon as the termination signal arrives, before the process lifetime itself ends.
    var windowToProtocolBinderLifetimeDef = Lifetime.Define(Lifetime.Eternal);
    // The input scheduler drives the backend protocol, riderProtocol and log forwarding; the
    // render protocol gets its own server scheduler.
    var inputScheduler = CreateScheduler(processLifetime, "RemoteInputScheduler");

    var serverScheduler = CreateScheduler(processLifetime, "RemoteServerScheduler");

    var backendProtocol = CreateProtocol("Backend Protocol", args.BackendProtocolPort, inputScheduler, processLifetime);
    var riderProtocol = CreateProtocol("Rider Protocol", args.RiderProtocolPort, inputScheduler, processLifetime);
    var renderProtocol =
      CreateProtocol("Render Protocol", args.RenderProtocolPort, serverScheduler, processLifetime);

    var windowManagementModel = new WindowManagementModel();
    var processReadinessModel = new ExternalProcessReadinessModel();
    var backendAppModel = CreateBackendAppModel();
    var riderAppModel = CreateRiderAppModel();
    var backendActionModel = new ExternalActionBackendModel();
    var dialogModel = new DialogModel(processLifetime, riderProtocol);
    var notificationsModel = new NotificationsModel(processLifetime, riderProtocol);
    var messageBoxModel = new MessageBoxModel(processLifetime, riderProtocol);
    var backgroundTasksModel = new BackgroundTasksModel();
    var customLoggersModel = new ExternalAppLoggerModel();

    // Runs before any binding, so the clipboard, which wraps windowManagementModel on Windows, is
    // already registered and Application.Current already holds the theme loader resource.
    var avaloniaApp = InitializeAvaloniaMachinery(windowManagementModel);

    windowManagementModel.BindProtocolModel(riderProtocol, args.WindowManagementModelLink, processLifetime);
    processReadinessModel.BindProtocolModel(backendProtocol, args.ProcessReadinessModelLink, processLifetime);
    backendAppModel.BindProtocolModel(backendProtocol, args.BackendAppModelLink, processLifetime);
    riderAppModel.BindProtocolModel(riderProtocol, args.RiderAppModelLink, processLifetime);
    backendActionModel.BindProtocolModel(backendProtocol, args.BackendActionModelLink, processLifetime);
    backgroundTasksModel.BindProtocolModel(riderProtocol, args.BackgroundTasksModelLink, processLifetime);
    // This model is bound under a link equal to its type name, not under a link from args.
    customLoggersModel.BindProtocolModel(backendProtocol, nameof(ExternalAppLoggerModel), processLifetime);
    var sendToFrontendLogEventListener = new SendToFrontendLogEventListener(customLoggersModel, inputScheduler);
    // Registered at INFO, but the listener's own filter lets only error-level events through.
    LogManager.Instance.AddOmnipresentLogger(processLifetime, sendToFrontendLogEventListener, LoggingLevel.INFO);

    // The binder lifetime ends at once on the signal's thread. Shutdown then runs on the UI
    // thread, and is skipped if processLifetime has already ended by then.
    processReadinessModel.TerminateLifetime.Advise(processLifetime, () => 
    {
      windowToProtocolBinderLifetimeDef.Terminate();
      InvokeOnUiThread(() =>
      {
        if (processLifetime.IsAlive)
        {
          ShutdownApplication();
        }
      });
    });

    // From here on RemoteAction.Instance no longer throws, which covers everything ConfigureModels
    // and CreateMainViews do.
    RemoteAction.Initialize(backendActionModel);
    WindowToProtocolBinder.Initialize(args.AppName, riderProtocol, renderProtocol, 
      windowManagementModel, inputScheduler, serverScheduler, windowToProtocolBinderLifetimeDef.Lifetime, myIsInternal);

    windowManagementModel.CurrentTheme.AdviseOnUiThread(processLifetime, newTheme =>
    {
      // Each protocol theme maps to one SupportedThemes value; an unknown value throws
      // NotSupportedException inside the handler.
      SupportedThemes selectedTheme = newTheme switch
      {
        ExternalAppTheme.LightContrast => SupportedThemes.LightContrast,
        ExternalAppTheme.DarkContrast => SupportedThemes.DarkContrast,
        ExternalAppTheme.Darcula => SupportedThemes.Darcula,
        ExternalAppTheme.HighContrast => SupportedThemes.HighContrast,
        ExternalAppTheme.Light => SupportedThemes.Light,
        ExternalAppTheme.FollowSystem => SupportedThemes.Follow,
        _ => throw new NotSupportedException("Not supported theme: " + newTheme)
      };
      // HandleThemeChangesBehavior, attached below, reacts to this value by loading the theme into
      // the application.
      myThemeLoader.ThemeSelected.Value = selectedTheme;
    });

    new HandleThemeChangesBehavior(myThemeLoader).Attach(avaloniaApp);

    Logger.Info($"""
     Rider protocol has been bound with the given links:
             {args.WindowManagementModelLink} 
             {args.ProcessReadinessModelLink} 
             {args.BackendAppModelLink} 
             {args.RiderAppModelLink}
             {args.BackendActionModelLink}
             {dialogModel.Location.LocalName}
             {notificationsModel.Location.LocalName}
     """);

    ConfigureModels(backendAppModel, riderAppModel, dialogModel, notificationsModel, messageBoxModel,
      backgroundTasksModel, processLifetime);

    var mainViews = CreateMainViews(backendAppModel, riderAppModel, processLifetime);
    AppIsReadyToRender(mainViews, processReadinessModel);
  }

  /// <summary>
  /// Runs the action inline when already on the UI thread; otherwise it posts the action and
  /// returns before it has run.
  /// </summary>
  private static void InvokeOnUiThread(Action act)
  {
    if (Dispatcher.UIThread.CheckAccess())
    {
      act();
    }
    else
    {
      Dispatcher.UIThread.Post(act);
    }
  }

  /// <summary>
  /// Builds one startup-window entry per view from its id and its two protocol links, then fires
  /// Ready once with all of them.
  /// </summary>
  private void AppIsReadyToRender(IEnumerable<MainToolWindowControl> mainViews, ExternalProcessReadinessModel processReadinessModel)
  {
    Logger.Info("Process has been fully initialized");
    var backendStartupWindows = new List<BackendStartupWindow>();
    foreach (var mainView in mainViews)
    {
      backendStartupWindows.Add(new BackendStartupWindow(mainView.Id, mainView.InputProtocolLink, mainView.ServerProtocolLink));
    }
    processReadinessModel.Ready.Fire(new ProcessIsReady(backendStartupWindows.ToArray()));
  }

  private Avalonia.Application InitializeAvaloniaMachinery(WindowManagementModel model)
  {
    // ClipboardFactory.Create is evaluated before the binding, so on Linux and macOS it returns
    // the clipboard registered until now and rebinds that clipboard as a constant.
    AvaloniaLocator.CurrentMutable.Bind<IClipboard>().ToConstant(ClipboardFactory.Create(model));
    Avalonia.Application.Current.Resources.Add("ThemeLoader", myThemeLoader);
    return Avalonia.Application.Current;
  }

  /// <summary>
  /// Each protocol uses a client socket wire to the given port, shares one scheduler between wire
  /// and protocol, and uses client-kind identities.
  /// </summary>
  private Protocol CreateProtocol(string name, int port, IScheduler scheduler, Lifetime lifetime)
  {
    var wire = new Rd.Impl.SocketWire.Client(lifetime, scheduler, port, GetType().Name);
    return new Protocol(name, new Serializers(), new Identities(IdKind.Client), scheduler, wire, lifetime);
  }
}
