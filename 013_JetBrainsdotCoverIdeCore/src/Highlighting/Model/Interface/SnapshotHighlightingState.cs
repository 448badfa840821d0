using JetBrains.Application.Settings;
using JetBrains.DataFlow;
using JetBrains.dotCover.ClientCore.Workspaces.Model.Interface;
using JetBrains.Lifetimes;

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
  /// The state follows the stored HighlightingEnabled setting both ways while the snapshot is open.
  /// </summary>
  [SnapshotClientModelComponent]
  internal class SnapshotHighlightingState : ISnapshotHighlightingState
  {
    public SnapshotHighlightingState(Lifetime lifetime, ISettingsStore settingsStore)
    {
      HighlightingEnabled = settingsStore.BindToContextLive(lifetime, ContextRange.ApplicationWide)
        .GetValueProperty(lifetime, HighlightingSettings.HighlightingEnabledExpression);
    }

    public IProperty<bool> HighlightingEnabled { get; }
  }
}
