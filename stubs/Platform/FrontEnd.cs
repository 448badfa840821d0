// Stand-in for the IDE front end's dialogs (JetBrains.Application.UI.Controls.FileSystem and the
// message boxes): a dialog prints its question to the host's output and takes the next line of the
// host's input as the answer; an empty line or the end of the input cancels it.
using System;
using System.IO;
using JetBrains.Util;

namespace JetBrains.Application.UI.Controls
{
  [ShellComponent]
  public class FrontEndDialogs
  {
    public TextReader Input { get; set; } = Console.In;
    public TextWriter Output { get; set; } = Console.Out;

    /// <summary>The answer, or null when the dialog is cancelled.</summary>
    public string Ask(string question)
    {
      Output.WriteLine($"[dialog] {question}");
      var answer = Input.ReadLine()?.Trim();
      return string.IsNullOrEmpty(answer) ? null : answer;
    }

    public bool AskYesNo(string question) => Ask(question + " (y/n)")?.StartsWith("y", StringComparison.OrdinalIgnoreCase) == true;

    public void ShowError(string message) => Output.WriteLine($"[error] {message}");
  }
}

namespace JetBrains.Application.UI.Components
{
  public interface IWindowOwner
  {
  }
}

namespace JetBrains.Application.UI.Controls.FileSystem
{
  using System.Collections.Generic;
  using System.Linq;
  using JetBrains.Application.UI.Components;

  public class ChooseFileType
  {
    public ChooseFileType(string displayName, params string[] extensions)
    {
      DisplayName = displayName;
      Extensions = extensions;
    }

    public string DisplayName { get; }
    public string[] Extensions { get; }

    public static readonly ChooseFileType[] AllFilesOnly = { new ChooseFileType("All files", "*.*") };
    public static ChooseFileType[] Add(string extension, string displayName) => new[] { new ChooseFileType(displayName, extension) };
    public override string ToString() => $"{DisplayName} ({string.Join(", ", Extensions)})";
  }

  public static class ICommonFileDialogsEx
  {
    /// <summary>The extension without its "*" and dot: "*.txt" gives "txt".</summary>
    public static string GetTrimmedExtension(string extension) => extension.TrimStart('*').TrimStart('.');
  }

  /// <summary>The file dialogs; each returns null when cancelled.</summary>
  public interface ICommonFileDialogs
  {
    FileSystemPath BrowseForFolder(string title = "Select Folder", FileSystemPath initialFolder = null, IWindowOwner windowOwner = null);
    IEnumerable<string> BrowseForFoldersWithMultiselect(string title = "Select Folders", FileSystemPath initialFolder = null, IWindowOwner windowOwner = null);
    FileSystemPath BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath initialDirectory = null);
    ICollection<FileSystemPath> BrowseForOpenMultipleFiles(string windowtitle, ChooseFileType[] filetypes, FileSystemPath initialDirectory = null);
    FileSystemPath BrowseForSaveFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath initialDirectory = null, string fileName = null);
  }

  /// <summary>The dialogs answered by the host: a path relative to the initial folder is taken in it.</summary>
  [ShellComponent]
  public class CommonFileDialogs : ICommonFileDialogs
  {
    private readonly FrontEndDialogs myDialogs;

    public CommonFileDialogs(FrontEndDialogs dialogs) { myDialogs = dialogs; }

    private FileSystemPath Browse(string title, IEnumerable<ChooseFileType> types, FileSystemPath initialDirectory, string fileName)
    {
      var answer = myDialogs.Ask($"{title} [{string.Join("; ", types ?? new ChooseFileType[0])}] in '{initialDirectory}' as '{fileName}'");
      return answer == null ? null : FileSystemPath.Parse(Path.Combine(initialDirectory?.FullPath ?? "", answer));
    }

    public FileSystemPath BrowseForFolder(string title = "Select Folder", FileSystemPath initialFolder = null, IWindowOwner windowOwner = null) =>
      Browse(title, null, initialFolder, null);

    public IEnumerable<string> BrowseForFoldersWithMultiselect(string title = "Select Folders", FileSystemPath initialFolder = null, IWindowOwner windowOwner = null) =>
      myDialogs.Ask(title)?.Split(';');

    public FileSystemPath BrowseForOpenFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath initialDirectory = null) =>
      Browse(windowtitle, filetypes, initialDirectory, null);

    public ICollection<FileSystemPath> BrowseForOpenMultipleFiles(string windowtitle, ChooseFileType[] filetypes, FileSystemPath initialDirectory = null) =>
      myDialogs.Ask(windowtitle)?.Split(';').Select(FileSystemPath.Parse).ToList();

    public FileSystemPath BrowseForSaveFile(string windowtitle, ChooseFileType[] filetypes, FileSystemPath initialDirectory = null, string fileName = null) =>
      Browse(windowtitle, filetypes, initialDirectory, fileName);
  }
}
