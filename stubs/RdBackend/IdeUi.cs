// Stand-in for the IDE backend's UI helpers (JetBrains.IDE.UI): icons turned into the protocol's icon
// models, and the transformer of the front end's action model.
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;

namespace JetBrains.IDE.UI
{
  [JetBrains.Application.ShellComponent]
  public class IconHostBase
  {
    public IconModel Transform(IconId icon) => icon == null ? null : new IconModel(icon.Name);
  }

  public class ActionModelTransformer
  {
  }
}
