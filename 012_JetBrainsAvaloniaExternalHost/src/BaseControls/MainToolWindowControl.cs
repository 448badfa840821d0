using Avalonia.Controls;

namespace JetBrains.AvaloniaExternal.Host.BaseControls;

/// <summary>
/// A main view of the application, shown by the IDE as a tool window: the window binder names its
/// input and rendering protocol links, which the ready signal reports; no input or rendering passes.
/// </summary>
public class MainToolWindowControl : UserControl
{
  public MainToolWindowControl(string id)
  {
    Id = id;
    InputProtocolLink = WindowToProtocolBinder.Current.GetInputLink(id);
    ServerProtocolLink = WindowToProtocolBinder.Current.GetServerLink(id);
  }

  public string Id { get; }
  public string InputProtocolLink { get; }
  public string ServerProtocolLink { get; }
}
