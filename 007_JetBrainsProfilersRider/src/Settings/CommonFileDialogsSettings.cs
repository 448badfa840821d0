using JetBrains.Application.Settings;
using JetBrains.Application.Settings.WellKnownRootKeys;

namespace JetBrains.Profilers.Rider.Settings
{
  /// <summary>
  /// The folders the file dialogs opened last, one for opening and one for saving.
  /// </summary>
  [SettingsKey(typeof(EnvironmentSettings), "Folders last used by the file dialogs")]
  public class CommonFileDialogsSettings
  {
    [SettingsEntry("", "Folder last used to open a file")]
    public string OpenFolder;

    [SettingsEntry("", "Folder last used to save a file")]
    public string SaveFolder;
  }
}
