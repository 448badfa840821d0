/*
 * Implements the common file dialogs by sending each request over the DialogModel protocol and
 * waiting synchronously for the answer. Each method turns its arguments into FileDialogParams.
 * When no initial directory is given, it falls back to a folder remembered in application-wide
 * settings. After a pick, a folder is written back to that setting. Open dialogs share one
 * remembered folder and save dialogs use another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using JetBrains.Application.Settings;
using JetBrains.Application.UI.Components;
using JetBrains.Application.UI.Controls.FileSystem;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Profilers.Rider.Settings;
using JetBrains.Rd;
using JetBrains.Rd.Tasks;
using JetBrains.Rider.Model.Dialog;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TimeSpans;
using ChooseFileType = JetBrains.Application.UI.Controls.FileSystem.ChooseFileType;


namespace JetBrains.Profilers.Rider.Components
{
  public class RiderFileDialog : ICommonFileDialogs
  {
    public RiderFileDialog(Lifetime lifetime, [NotNull] DialogModel dialogModel, ISettingsStore settings)
    {
      myDialogModel = dialogModel ?? throw new ArgumentNullException(nameof(dialogModel));
      // Both properties are live bindings to application-wide settings for the given lifetime, so
      // setting Value writes through to the stored folder.
      myOpenFolder = settings.BindToContextLive(lifetime, ContextRange.ApplicationWide).GetValueProperty(lifetime, (CommonFileDialogsSettings s) => s.OpenFolder);
      mySaveFolder = settings.BindToContextLive(lifetime, ContextRange.ApplicationWide).GetValueProperty(lifetime, (CommonFileDialogsSettings s) => s.SaveFolder);
    }

    private readonly DialogModel myDialogModel;
    private readonly IProperty<string> mySaveFolder;
    private readonly IProperty<string> myOpenFolder;
    /// <summary>
    /// Both timeouts are TimeSpan.MaxValue, so a Sync call waits for as long as the frontend takes
    /// to answer.
    /// </summary>
    private RpcTimeouts myEndlessTimeout { get; } = new RpcTimeouts(TimeSpan.MaxValue, TimeSpan.MaxValue);

    public FileSystemPath? BrowseForFolder(string title = "Select Folder",
      FileSystemPath? initialFolder = null, IWindowOwner? windowOwner = null)
    {
      var filetypes = ChooseFileType.AllFilesOnly;

      var p = GetParams(title, filetypes, initialFolder ?? FileSystemPath.TryParse(myOpenFolder.Value));
      var result = myDialogModel.BrowseForOpenFolder.Sync(p, myEndlessTimeout);
      var resultPath = FileSystemPath.TryParse(result.Path);
      // An empty parsed path returns null and leaves the remembered open folder unchanged.
      if (resultPath == FileSystemPath.Empty) return null;
      myOpenFolder.Value = GetFolderPath(resultPath);
      return FileSystemPath.Parse(result.Path);
    }

    /// <summary>
    /// Converts each file type to the protocol type, trimming its extensions with
    /// GetTrimmedExtension; a null initial directory becomes an empty protocol path.
    /// </summary>
    private static FileDialogParams GetParams(string windowTitle,
      IEnumerable<ChooseFileType> filetypes, FileSystemPath? initialDirectory = null,
      string? fileName = null) =>
      new FileDialogParams(windowTitle,
        filetypes.Select(x => new JetBrains.Rider.Model.Dialog.ChooseFileType(x.DisplayName,
          x.Extensions.Select(ICommonFileDialogsEx.GetTrimmedExtension).ToList())).ToList(),
        new RdFileSystemPath((initialDirectory)?.ToString() ?? ""), fileName);

    public IEnumerable<string>? BrowseForFoldersWithMultiselect(string title = "Select Folders",
      FileSystemPath? initialFolder = null, IWindowOwner? windowOwner = null)
    {
      return null;
    }

    public FileSystemPath? BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes,
      FileSystemPath? initialDirectory = null)
    {
      var p = GetParams(windowtitle, filetypes, initialDirectory ?? FileSystemPath.TryParse(myOpenFolder.Value));
      var result =
        myDialogModel.BrowseForOpenFile.Sync(p, myEndlessTimeout);
      if (result == null) return null;
      // Stores the chosen file path itself as the open folder, without passing it through
      // GetFolderPath.
      myOpenFolder.Value = result.Path;
      return FileSystemPath.Parse(result.Path);
    }

    public ICollection<FileSystemPath>? BrowseForOpenMultipleFiles(string windowtitle,
      ChooseFileType[] filetypes, FileSystemPath? initialDirectory = null)
    {
      var p = GetParams(windowtitle, filetypes, initialDirectory ?? FileSystemPath.TryParse(myOpenFolder.Value));
      var result =
        myDialogModel.BrowseForOpenMultipleFiles.Sync(p, myEndlessTimeout);
      // Only the first selected file's path is remembered. A null or empty result leaves the
      // setting unchanged, and a null result also makes the method return null.
      if (result != null && result.Count > 0)
      {
        myOpenFolder.Value = result[0].Path;
      }

      return result?.Select(path => FileSystemPath.TryParse(path.Path)).ToArray();
    }

    /// <summary>
    /// Example: for an existing file C:\a\b.txt, which is not a directory, this returns C:\a; for
    /// an existing directory C:\a, it returns C:\a itself.
    /// </summary>
    private static string GetFolderPath(FileSystemPath fsPath)
    {
      return !fsPath.ExistsDirectory ? fsPath.Parent.FullPath : fsPath.FullPath;
    }

    public FileSystemPath? BrowseForSaveFile(string windowtitle, ChooseFileType[] filetypes,
      FileSystemPath? initialDirectory = null, string? fileName = null)
    {
      // Save dialogs start from the separately remembered save folder and pass the suggested file
      // name through.
      var p = GetParams(windowtitle, filetypes, initialDirectory ?? FileSystemPath.TryParse(mySaveFolder.Value), fileName);
      var result =
        myDialogModel.BrowseForSaveFile.Sync(p, myEndlessTimeout);
      var resultPath = FileSystemPath.TryParse(result?.Path);
      // An empty parsed path returns null and keeps the save folder as it was.
      if (resultPath == FileSystemPath.Empty) return null;
      mySaveFolder.Value = GetFolderPath(resultPath);
      return FileSystemPath.Parse(result.Path);
    }
  }
}
