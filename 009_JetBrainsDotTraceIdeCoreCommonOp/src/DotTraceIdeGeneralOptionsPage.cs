using JetBrains.Application.UI.Options;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;

namespace JetBrains.DotTrace.Ide.Core.Common.Options
{
  /// <summary>
  /// General page under the dotTrace root page; the environment-specific options component adds its
  /// settings to it.
  /// </summary>
  [OptionsPage(PID, "General", null, ParentId = DotTraceOptionsPage.PageId, Sequence = 1)]
  public class DotTraceIdeGeneralOptionsPage : BeSimpleOptionsPage
  {
    public const string PID = "DotTraceIdeGeneralOptionsPage";

    public DotTraceIdeGeneralOptionsPage(Lifetime lifetime, OptionsDialog.OptionsPageContext optionsPageContext,
      OptionsSettingsSmartContext optionsSettingsSmartContext, DotTraceIdeSpecificGeneralOptions specificOptions)
      : base(lifetime, optionsPageContext, optionsSettingsSmartContext)
    {
      specificOptions.Append(this);
    }
  }
}
