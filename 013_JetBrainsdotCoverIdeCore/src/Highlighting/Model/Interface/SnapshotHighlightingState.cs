using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;

namespace JetBrains.dotCover.Ide.Core.Highlighting.Model.Interface
{
  public enum HighlightingMode
  {
    OnlyMarkers,
    MarkersAndBackground
  }

  /// <summary>
  /// Whether coverage highlighting is shown for an open snapshot.
  /// </summary>
  public interface ISnapshotHighlightingState
  {
    IProperty<bool> HighlightingEnabled { get; }
  }

  /// <summary>
  /// The state of the open snapshot starts from the stored HighlightingEnabled setting; changing it
  /// leaves the setting as it is.
  /// </summary>
  [SnapshotClientModelComponent]
  internal class SnapshotHighlightingState : ISnapshotHighlightingState
  {
    public SnapshotHighlightingState(ISettingsStore settingsStore)
    {
      HighlightingEnabled = new Property<bool>(nameof(SnapshotHighlightingState) + "." + nameof(HighlightingEnabled),
        settingsStore.BindToContextTransient(ContextRange.ApplicationWide).GetValue(HighlightingSettings.HighlightingEnabledExpression));
    }

    public IProperty<bool> HighlightingEnabled { get; }
  }
}
