/*
 * Scans a C# file and flags comments recognized as dotCover comments when the dotCover MSBuild
 * package is not installed in the file's project. Execute first decides whether to scan at all. It
 * then visits every descendant node through VisitNode, which filters comments and records at most
 * one highlighting per document line in a set owned by this process.
 */
using System;
using System.Collections.Generic;
using JetBrains.dotCover.Core.CommentFilters;
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Daemon.CSharp.Stages;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.Util;
using JetBrains.Util.dataStructures.TypedIntrinsics;

namespace JetBrains.dotCover.Ide.Core.DotCoverComments.Model
{
  internal class DotCoverCommentsDaemonStageProcess : CSharpDaemonStageProcessBase
  {
    /// <summary>
    /// Lines already highlighted in this run, so a second dotCover comment on the same line adds
    /// nothing.
    /// </summary>
    private readonly ISet<Int32<DocLine>> myHighlightedLines;

    public DotCoverCommentsDaemonStageProcess(IDaemonProcess process, ICSharpFile file)
      : base(process, file)
    {
      myHighlightedLines = new HashSet<Int32<DocLine>>();
    }

    public override void Execute(Action<DaemonStageResult> committer)
    {
      var project = File.GetProject();
      var service = project?.GetSolution()?.TryGetComponent<IDotCoverMsBuildPackageService>();
      // A missing service, a service that is not ready, or an installed package all commit an
      // empty result, so nothing is highlighted.
      if (service == null || !service.IsReady || service.IsPackageInstalled(project))
      {
        committer(new DaemonStageResult(EmptyList<HighlightingInfo>.Instance));
        return;
      }

      HighlightInFile((file, consumer) => file.ProcessDescendants(this, consumer), committer, DaemonProcess.ContextBoundSettingsStore);
    }

    public override void VisitNode(ITreeNode node, IHighlightingConsumer consumer)
    {
      if (!(node is ICSharpCommentNode commentNode)) return;
      // Doc comments, single-line or multiline, are never treated as dotCover comments.
      if (commentNode.CommentType == CommentType.DOC_COMMENT
          || commentNode.CommentType == CommentType.MULTILINE_DOC_COMMENT)
        return;
      // The detector is told whether the comment is end-of-line, and its parsed output is
      // discarded.
      if (!DotCoverCommentsDetector.IsDotCoverComment(commentNode.CommentText,
        commentNode.CommentType == CommentType.END_OF_LINE_COMMENT,
        out _))
        return;
      // The key is the start line, so a comment spanning several lines counts only for its first
      // line.
      var line = commentNode.GetDocumentRange().StartOffset.ToDocumentCoords().Line;
      if (myHighlightedLines.Add(line))
        consumer.AddHighlighting(new MissingDotCoverMsBuildPackageHighlighting(commentNode));
    }
  }
}
