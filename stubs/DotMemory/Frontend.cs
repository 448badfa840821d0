// Stand-in for the IDE front end that shows an off-screen application (a host program): it listens
// on three loopback ports, binds the application's models on its ends, records what the
// application reports (ready windows, log entries, background tasks) and answers its dialogs.
using System;
using System.Collections.Generic;
using JetBrains.Collections.Viewable;
using JetBrains.DotMemory.Rider.GUI.Assembling;
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rider.Model;
using JetBrains.Rider.Model.BackgroundTask;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Rider.Model.MessageBox;
using JetBrains.Rider.Model.Notifications;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.Avalonia.Ide.Application.Rider;

namespace JetBrains.Rider.Frontend
{
  public class ExternalAppFrontend
  {
    public ExternalAppFrontend(Lifetime lifetime, string appName)
    {
      Protocol Listen(string name, out int port)
      {
        var wire = new SocketWire.Server(lifetime, null, 0, name);
        port = wire.Port;
        return new Protocol(name, new Serializers(), new Identities(IdKind.Server), null, wire, lifetime);
      }

      var backend = Listen("Backend", out var backendPort);
      var rider = Listen("Rider", out var riderPort);
      Listen("Render", out var renderPort);
      Arguments = new RiderProfilerProcessArguments
      {
        AppName = appName, BackendProtocolPort = backendPort, RiderProtocolPort = riderPort, RenderProtocolPort = renderPort
      };
      WindowManagement.BindProtocolModel(rider, Arguments.WindowManagementModelLink, lifetime);
      Readiness.BindProtocolModel(backend, Arguments.ProcessReadinessModelLink, lifetime);
      BackendApp.BindProtocolModel(backend, Arguments.BackendAppModelLink, lifetime);
      new DotMemoryRiderModel().BindProtocolModel(rider, Arguments.RiderAppModelLink, lifetime);
      new ExternalActionBackendModel().BindProtocolModel(backend, Arguments.BackendActionModelLink, lifetime);
      BackgroundTasks.BindProtocolModel(rider, Arguments.BackgroundTasksModelLink, lifetime);
      Logger.BindProtocolModel(backend, nameof(ExternalAppLoggerModel), lifetime);
      Dialogs = new DialogModel(lifetime, rider);
      new NotificationsModel(lifetime, rider);
      new MessageBoxModel(lifetime, rider);

      Readiness.Ready.Advise(lifetime, ready => Ready.Value = ready);
      Logger.Message.Advise(lifetime, entry => { lock (LogEntries) LogEntries.Add(entry); });
      Dialogs.BrowseForOpenFolder.Set(request => Answer(request) ?? new RdFileSystemPath(""));
      Dialogs.BrowseForOpenFile.Set(Answer);
      Dialogs.BrowseForSaveFile.Set(Answer);
      Dialogs.BrowseForOpenMultipleFiles.Set(request => Answer(request) is { } path ? new List<RdFileSystemPath> { path } : null);
    }

    /// <summary>The arguments to start the application with.</summary>
    public RiderProfilerProcessArguments Arguments { get; }

    public WindowManagementModel WindowManagement { get; } = new WindowManagementModel();
    public ExternalProcessReadinessModel Readiness { get; } = new ExternalProcessReadinessModel();
    public DotMemoryBackendModel BackendApp { get; } = new DotMemoryBackendModel();
    public BackgroundTasksModel BackgroundTasks { get; } = new BackgroundTasksModel();
    public ExternalAppLoggerModel Logger { get; } = new ExternalAppLoggerModel();
    public DialogModel Dialogs { get; }

    public IViewableProperty<ProcessIsReady> Ready { get; } = new ViewableProperty<ProcessIsReady>(null);
    public List<ExternalLogEntry> LogEntries { get; } = new List<ExternalLogEntry>();

    /// <summary>Answers a dialog: the path chosen, or null to cancel (a folder dialog is cancelled
    /// with an empty path). Each request is kept.</summary>
    public Func<FileDialogParams, string> AnswerDialog { get; set; } = _ => null;
    public List<FileDialogParams> DialogRequests { get; } = new List<FileDialogParams>();

    private RdFileSystemPath Answer(FileDialogParams request)
    {
      lock (DialogRequests) DialogRequests.Add(request);
      return AnswerDialog(request) is { } path ? new RdFileSystemPath(path) : null;
    }
  }
}
