/*
 * Declares the dotTrace options page with no controls of its own, all behaviour coming from
 * BeSimpleOptionsPage.
 */
using JetBrains.Application.UI.Components;
using JetBrains.Application.UI.Options;
using JetBrains.Application.UI.Options.OptionPages.CommonOptions;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Core.Common.Options
{
  [OptionsPage(PageId, "dotTrace", null, Sequence = 5.4, HelpKeyword = "Reference__Dialog_Boxes__Options")]
  public class DotTraceOptionsPage : BeSimpleOptionsPage
  {
    /// <summary>
    /// The attribute above reads this constant, so the registered page id and the code-visible id
    /// cannot drift apart.
    /// </summary>
    public const string PageId = "dotTrace";

    /// <summary>
    /// Forwards every argument unchanged to the base; wrapInScrollablePanel is false unless the
    /// caller passes true.
    /// </summary>
    public DotTraceOptionsPage(Lifetime lifetime, OptionsDialog.OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext, bool wrapInScrollablePanel = false) : base(lifetime,
      optionsPageContext, optionsSettingsSmartContext, wrapInScrollablePanel)
    {
    }
  }
}
