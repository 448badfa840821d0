/*
 * Declares a contract for applying a theme to an Avalonia application, exposing the selected theme
 * as an observable property, a signal for loaded themes, and icon lookup by string key.
 */
using JetBrains.Annotations;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.Rider.Model;
using JetBrains.UI.Icons;
using Avalonia;
using JetBrains.UI.Avalonia.OldTheming;

namespace JetBrains.AvaloniaExternal.Host.Theming;

public interface IThemeLoader
{
  [PublicAPI]
  bool IsDark { get; }
  IViewableProperty<SupportedThemes> ThemeSelected { get; }
  ISimpleSignal ThemeLoaded { get; }
  void LoadTheme(Avalonia.Application application, SupportedThemes themeType);
  bool TryGetIconId(string key, out IconId iconId);
}
