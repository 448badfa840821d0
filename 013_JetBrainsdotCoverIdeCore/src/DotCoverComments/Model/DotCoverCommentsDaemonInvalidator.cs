/*
 * Re-runs daemon analysis whenever the dotCover MSBuild package service signals invalidation, so
 * highlightings that depend on the package state are recomputed.
 */
using JetBrains.Application.I18n;
using JetBrains.Application.Parts;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;

namespace JetBrains.dotCover.Ide.Core.DotCoverComments.Model
{
  [SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  internal class DotCoverCommentsDaemonInvalidator
  {
    public DotCoverCommentsDaemonInvalidator(Lifetime lifetime,
      IDotCoverMsBuildPackageService dotCoverMsBuildPackageService,
      IDaemon daemon)
    {
      // The subscription lasts as long as the given lifetime, and the signal's payload is ignored.
      dotCoverMsBuildPackageService.Invalidated.Advise(lifetime,
        _ => daemon.Invalidate(nameof(DotCoverCommentsDaemonInvalidator).NON_LOCALIZABLE()));
    }
  }
}
