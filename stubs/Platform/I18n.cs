// Stand-in for the platform's localization (JetBrains.Application.I18n): resource managers that look a
// name up in the assembly's resources for the current culture and fall back to the name itself.
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;

namespace JetBrains.Application.I18n
{
  public class JetResourceManager
  {
    private readonly ResourceManager myManager;

    public JetResourceManager(string baseName, Assembly assembly)
    {
      if (baseName != null && assembly != null) myManager = new ResourceManager(baseName, assembly);
    }

    public virtual IFormatProvider ChoiceFormatter => CultureInfo.CurrentUICulture;

    public virtual string GetString(string name, CultureInfo culture)
    {
      try
      {
        return myManager?.GetString(name, culture ?? CultureInfo.CurrentUICulture) ?? name;
      }
      catch (MissingManifestResourceException)
      {
        return name;
      }
    }
  }

  /// <summary>Used while no culture is set: every name stands for itself, and plurals cannot be formatted.</summary>
  public class ErrorJetResourceManager : JetResourceManager
  {
    public static readonly ErrorJetResourceManager Instance = new ErrorJetResourceManager();
    private ErrorJetResourceManager() : base(null, null) { }
    public override IFormatProvider ChoiceFormatter => null;
  }

  /// <summary>The current culture context; resource accessors follow <see cref="Instance"/>.</summary>
  [ShellComponent]
  public class CultureContextComponent
  {
    public static readonly IProperty<CultureContextComponent> Instance = new Property<CultureContextComponent>("CultureContextComponent.Instance");

    public CultureContextComponent(Lifetime lifetime)
    {
      Instance.SetValue(this);
      lifetime.OnTermination(() => Instance.SetValue(null));
    }

    public JetResourceManager CreateResourceManager(string baseName, Assembly assembly) => new JetResourceManager(baseName, assembly);
  }

  public static class LocalizationEx
  {
    /// <summary>Marks a string that is not shown to the user.</summary>
    public static string NON_LOCALIZABLE(this string text) => text;
  }
}

namespace JetBrains.Application.I18n.Plurals { internal static class NamespaceMarker { } }
