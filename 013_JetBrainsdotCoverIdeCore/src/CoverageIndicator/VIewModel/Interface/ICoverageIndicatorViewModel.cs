/*
 * Declares the status bar indicator view model: observable properties for enablement, state,
 * tooltip and an optional custom header control, plus actions for navigating to issues and to the
 * continuous testing session.
 */
using JetBrains.Annotations;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ReSharper.UnitTestFramework.Session;
using JetBrains.Rider.Model.UIAutomation;
using JetBrains.UI.RichText;

namespace JetBrains.dotCover.Ide.Core.CoverageIndicator.ViewModel.Interface
{
  /// <summary>
  /// Respresents ViewModel for StatusBar indicator
  /// </summary>
  public interface ICoverageIndicatorViewModel
  {
    IProperty<bool> Enable { get; }
    IProperty<CoverageIndicatorState> State { get; }
    IProperty<RichTextBlock> Tooltip { get; }

    IProperty<bool> UseCustomHeader { get; }
    IProperty<BeControl> CustomHeader { get; }

    bool NavigateToNextIssue();
    void NavigateToContinuousTestingSession();
  }
}
