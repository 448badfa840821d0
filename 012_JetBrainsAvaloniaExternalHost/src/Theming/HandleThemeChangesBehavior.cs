/*
 * An application behavior that, once attached, loads every theme the loader selects into its
 * application until it is detached.
 */
using System;
using Avalonia;
using Avalonia.Xaml.Interactivity;
using JetBrains.Annotations;
using JetBrains.Lifetimes;
using JetBrains.UI.Avalonia.OldTheming;

namespace JetBrains.AvaloniaExternal.Host.Theming;

public class HandleThemeChangesBehavior : Behavior<Avalonia.Application>
{
  private readonly IThemeLoader _themeLoader;
  private LifetimeDefinition? _lifetimeDef;

  public HandleThemeChangesBehavior([NotNull] IThemeLoader themeLoader)
  {
    _themeLoader = themeLoader ?? throw new ArgumentNullException(nameof(themeLoader));
  }

  protected override void OnAttached()
  {
    if (AssociatedObject == null || _themeLoader == null)
    {
      return;
    }

    // A nested lifetime owned by this behavior scopes the subscription. OnDetaching terminates it,
    // which stops any further theme loads.
    _lifetimeDef = Lifetime.Eternal.CreateNested();
    // The application is captured once, so the handler never reads AssociatedObject later.
    var application = AssociatedObject;
    _themeLoader.ThemeSelected.Advise(_lifetimeDef.Lifetime, selectedTheme => _themeLoader.LoadTheme(application, selectedTheme));
  }

  protected override void OnDetaching()
  {
    if (AssociatedObject == null)
    {
      return;
    }
    
    _lifetimeDef!.Terminate();
  }
}
