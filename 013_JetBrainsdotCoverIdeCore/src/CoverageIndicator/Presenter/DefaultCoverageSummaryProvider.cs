/*
 * Provides an inert coverage summary source. Both properties are new Property instances named from
 * the class and property names and hold their type's default value, and nothing in this class
 * changes them.
 */
using JetBrains.Annotations;
using JetBrains.Application.Parts;
using JetBrains.DataFlow;
using JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter.Interface;
using JetBrains.ProjectModel;

namespace JetBrains.dotCover.Ide.Core.CoverageIndicator.Presenter
{
  /// <summary>
  /// Defatult no-op implementation of <see cref="ICoverageSummaryProvider"/>
  /// </summary>
  [SolutionComponent(Instantiation.DemandAnyThreadSafe), UsedImplicitly]
  internal class DefaultCoverageSummaryProvider : ICoverageSummaryProvider
  {
    public IProperty<bool> Enable { get; } = new Property<bool>(nameof(DefaultCoverageSummaryProvider) + "." + nameof(Enable));
    public IProperty<CoverageSummary> CoverageSummary { get; } = new Property<CoverageSummary>(nameof(DefaultCoverageSummaryProvider) + "." + nameof(CoverageSummary));
  }
}
