/*
 * Registers a C# daemon stage that runs after the global file-structure stage and produces only
 * missing-dotCover-package highlightings.
 */
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.ReSharper.Feature.Services.CSharp.Daemon;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Psi.CSharp.Tree;

namespace JetBrains.dotCover.Ide.Core.DotCoverComments.Model
{
  [DaemonStage(Instantiation.DemandAnyThreadSafe,
    StagesBefore = new[] { typeof(GlobalFileStructureCollectorStage) },
    HighlightingTypes = new[] { typeof(MissingDotCoverMsBuildPackageHighlighting) })]
  internal class DotCoverCommentsDaemonStage : CSharpDaemonStageBase
  {
    protected override IDaemonStageProcess CreateProcess(IDaemonProcess process,
      IContextBoundSettingsStore settings,
      DaemonProcessKind processKind,
      ICSharpFile file)
    {
      // Only visible-document passes get a process, and every other process kind gets null, so the
      // stage does nothing there.
      if (processKind != DaemonProcessKind.VISIBLE_DOCUMENT)
        return null;

      return new DotCoverCommentsDaemonStageProcess(process, file);
    }
  }
}
