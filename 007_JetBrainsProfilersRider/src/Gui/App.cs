/*
 * Avalonia application whose Initialize loads its matching XAML markup into this instance.
 */
using Avalonia;
using Avalonia.Markup.Xaml;

namespace JetBrains.Profilers.Rider.Gui
{
  public class App : Avalonia.Application
  {
    public override void Initialize()
    {
      AvaloniaXamlLoader.Load(this);
    }
  }
}
