/*
 * Holds a shell-level hook for adding extra content to the dotTrace general options page.
 */
using JetBrains.Application;
using JetBrains.Application.UI.Options;
using JetBrains.IDE.UI.Extensions;
using JetBrains.IDE.UI.Options;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel.UI.Controls.OptionComments;
using JetBrains.TextControl.DocumentMarkup.Adornments.Impl;
using JetBrains.UI.Controls;
using JetBrains.Util;

namespace JetBrains.DotTrace.Ide.Core.Common.Options
{
  [ShellComponent]
  public class DotTraceIdeSpecificGeneralOptions
  {
    /// <summary>
    /// The base Append does nothing, so the page stays unchanged unless a derived component
    /// overrides this method.
    /// </summary>
    public virtual void Append(DotTraceIdeGeneralOptionsPage @this)
    {
    }
  }
}
