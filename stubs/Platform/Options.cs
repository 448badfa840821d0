// Stand-in for the platform's options dialog (JetBrains.Application.UI.Options, JetBrains.IDE.UI.Options):
// options pages are found by their attribute and created with the dialog's context and the settings.
using System;
using JetBrains.Lifetimes;

namespace JetBrains.Application.UI.Options
{
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class OptionsPageAttribute : Attribute
  {
    /// <summary>
    /// The icon argument is ignored here; the platform's attribute keeps it.
    /// </summary>
    public OptionsPageAttribute(string id, string name, Type icon)
    {
      Id = id;
      Name = name;
    }

    public string Id { get; }
    public string Name { get; }
    public string ParentId { get; set; }
    public double Sequence { get; set; }
    public string HelpKeyword { get; set; }
  }

  public class OptionsSettingsSmartContext
  {
  }
}

namespace JetBrains.IDE.UI.Options
{
  using JetBrains.Application.UI.Options;

  public class OptionsDialog
  {
    public class OptionsPageContext
    {
    }
  }

  public class BeSimpleOptionsPage
  {
    /// <summary>
    /// This constructor builds nothing, unlike the platform's page, which sets up its controls.
    /// </summary>
    public BeSimpleOptionsPage(Lifetime lifetime, OptionsDialog.OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext, bool wrapInScrollablePanel = false)
    {
    }
  }
}

namespace JetBrains.Application.UI.Options.OptionPages.CommonOptions { internal static class NamespaceMarker { } }
namespace JetBrains.ProjectModel.UI.Controls.OptionComments { internal static class NamespaceMarker { } }
namespace JetBrains.TextControl.DocumentMarkup.Adornments.Impl { internal static class NamespaceMarker { } }
namespace JetBrains.UI.Controls { internal static class NamespaceMarker { } }
