using JetBrains.Application;
using JetBrains.Application.UI.Controls;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.dotCover.Interactive.Core.Reporting.Presenters.Interface;
using JetBrains.Util;

namespace JetBrains.dotCover.Interactive.Core.Reporting.Presenters
{
  /// <summary>
  /// The export dialogs shown by the IDE: the save-file dialog starts in the remembered folder with
  /// the workspace name as the file name.
  /// </summary>
  [ShellComponent]
  internal class ReportDialogsPresenter : IReportDialogsPresenter
  {
    private readonly ICommonFileDialogs myFileDialogs;
    private readonly FrontEndDialogs myDialogs;

    public ReportDialogsPresenter(ICommonFileDialogs fileDialogs, FrontEndDialogs dialogs)
    {
      myFileDialogs = fileDialogs;
      myDialogs = dialogs;
    }

    public string ShowExportDialog(string formatName, string presentableName, string initialDirectory, string defaultExtension)
    {
      var path = myFileDialogs.BrowseForSaveFile(formatName, ChooseFileType.Add(defaultExtension, formatName),
        FileSystemPath.TryParse(initialDirectory), presentableName);
      return path?.FullPath;
    }

    public bool ShowYesNoDialog(string text) => myDialogs.AskYesNo(text);

    public void ShowErrorDialog(string text) => myDialogs.ShowError(text);
  }
}
