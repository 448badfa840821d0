// Stand-in for the IDE's C# syntax tree and code analysis daemon (JetBrains.ReSharper.Psi.*,
// JetBrains.ReSharper.Feature.Services.Daemon, JetBrains.ReSharper.Daemon.CSharp.Stages,
// JetBrains.DocumentModel): a C# file is parsed with Roslyn, its nodes and comments become tree
// nodes, and the daemon runs every [DaemonStage] of the loaded parts over a file of the solution.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using JetBrains.Application;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Application.Settings;
using JetBrains.DocumentModel;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Psi;
using JetBrains.ReSharper.Psi.CSharp.Tree;
using JetBrains.ReSharper.Psi.Tree;
using JetBrains.Util.dataStructures.TypedIntrinsics;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace JetBrains.DocumentModel
{
  public class Document
  {
    public Document(string text) { Text = text; }
    public string Text { get; }
    public int GetLineByOffset(int offset) => Text.Take(Math.Min(offset, Text.Length)).Count(c => c == '\n');
  }

  public readonly struct DocumentCoords
  {
    public DocumentCoords(int line) { Line = new Int32<DocLine>(line); }
    public Int32<DocLine> Line { get; }
  }

  public readonly struct DocumentOffset
  {
    public DocumentOffset(Document document, int offset)
    {
      Document = document;
      Offset = offset;
    }

    public Document Document { get; }
    public int Offset { get; }
    public DocumentCoords ToDocumentCoords() => new DocumentCoords(Document.GetLineByOffset(Offset));
  }

  public readonly struct DocumentRange
  {
    public DocumentRange(DocumentOffset start, DocumentOffset end)
    {
      StartOffset = start;
      EndOffset = end;
    }

    public DocumentOffset StartOffset { get; }
    public DocumentOffset EndOffset { get; }
  }
}

namespace JetBrains.ProjectModel
{
  public static class ProjectSolutionEx
  {
    private static readonly ConditionalWeakTable<IProject, ISolution> ourSolutions = new ConditionalWeakTable<IProject, ISolution>();

    /// <summary>The solution the project was found in (by the daemon); null before.</summary>
    public static ISolution GetSolution(this IProject project) => ourSolutions.TryGetValue(project, out var solution) ? solution : null;

    /// <summary>
    /// Unlike the IDE, where a project knows its solution from the start, the link here is made
    /// when CSharpDaemon.Highlight matches a file's path to the project. It replaces any earlier
    /// entry for the same project.
    /// </summary>
    internal static void SetSolution(IProject project, ISolution solution)
    {
      ourSolutions.Remove(project);
      ourSolutions.Add(project, solution);
    }
  }
}

namespace JetBrains.ReSharper.Psi
{
  public interface IPsiSourceFile
  {
    string Path { get; }
    Document Document { get; }
    IProject GetProject();
  }

  public static class PsiTreeEx
  {
    public static IProject GetProject(this ITreeNode node) => node.GetSourceFile()?.GetProject();

    /// <summary>Walks the node's subtree in document order.</summary>
    public static void ProcessDescendants<TContext>(this ITreeNode node, IRecursiveElementProcessor<TContext> processor, TContext context)
    {
      foreach (var child in node.Children())
      {
        if (processor.ProcessingIsFinished) return;
        processor.ProcessBeforeInterior(child, context);
        if (processor.InteriorShouldBeProcessed(child, context)) child.ProcessDescendants(processor, context);
        processor.ProcessAfterInterior(child, context);
      }
    }
  }
}

namespace JetBrains.ReSharper.Psi.Tree
{
  public enum CommentType { END_OF_LINE_COMMENT, MULTILINE_COMMENT, DOC_COMMENT, MULTILINE_DOC_COMMENT }

  public interface ITreeNode
  {
    IEnumerable<ITreeNode> Children();
    DocumentRange GetDocumentRange();
    IPsiSourceFile GetSourceFile();
  }

  public interface IFile : ITreeNode
  {
  }

  public interface IRecursiveElementProcessor<TContext>
  {
    bool ProcessingIsFinished { get; }
    bool InteriorShouldBeProcessed(ITreeNode element, TContext context);
    void ProcessBeforeInterior(ITreeNode element, TContext context);
    void ProcessAfterInterior(ITreeNode element, TContext context);
  }
}

namespace JetBrains.ReSharper.Psi.CSharp.Tree
{
  public interface ICSharpFile : IFile
  {
  }

  public interface ICSharpCommentNode : ITreeNode
  {
    CommentType CommentType { get; }
    /// <summary>The text between the comment's delimiters.</summary>
    string CommentText { get; }
  }

  /// <summary>A Roslyn syntax node; its children are its child nodes and the comments around its tokens.</summary>
  internal class CSharpTreeNode : ICSharpFile
  {
    private readonly SyntaxNode myNode;
    private readonly IPsiSourceFile mySourceFile;

    public CSharpTreeNode(SyntaxNode node, IPsiSourceFile sourceFile)
    {
      myNode = node;
      mySourceFile = sourceFile;
    }

    public IEnumerable<ITreeNode> Children()
    {
      foreach (var child in myNode.ChildNodesAndTokens())
      {
        if (child.IsNode)
          yield return new CSharpTreeNode(child.AsNode(), mySourceFile);
        else
          foreach (var trivia in child.AsToken().LeadingTrivia.Concat(child.AsToken().TrailingTrivia))
            if (CommentNode.Kind(trivia) is CommentType type)
              yield return new CommentNode(trivia, type, mySourceFile);
      }
    }

    public DocumentRange GetDocumentRange() => Range(mySourceFile, myNode.Span.Start, myNode.Span.End);
    public IPsiSourceFile GetSourceFile() => mySourceFile;

    internal static DocumentRange Range(IPsiSourceFile file, int start, int end) =>
      new DocumentRange(new DocumentOffset(file.Document, start), new DocumentOffset(file.Document, end));

    public static ICSharpFile Parse(IPsiSourceFile file) =>
      new CSharpTreeNode(CSharpSyntaxTree.ParseText(file.Document.Text, new CSharpParseOptions(documentationMode: DocumentationMode.Parse)).GetRoot(), file);
  }

  internal class CommentNode : ICSharpCommentNode
  {
    private readonly SyntaxTrivia myTrivia;
    private readonly IPsiSourceFile mySourceFile;

    public CommentNode(SyntaxTrivia trivia, CommentType type, IPsiSourceFile sourceFile)
    {
      myTrivia = trivia;
      CommentType = type;
      mySourceFile = sourceFile;
    }

    public static CommentType? Kind(SyntaxTrivia trivia)
    {
      switch (trivia.Kind())
      {
        case SyntaxKind.SingleLineCommentTrivia: return CommentType.END_OF_LINE_COMMENT;
        case SyntaxKind.MultiLineCommentTrivia: return CommentType.MULTILINE_COMMENT;
        case SyntaxKind.SingleLineDocumentationCommentTrivia: return CommentType.DOC_COMMENT;
        case SyntaxKind.MultiLineDocumentationCommentTrivia: return CommentType.MULTILINE_DOC_COMMENT;
        default: return null;
      }
    }

    public CommentType CommentType { get; }

    public string CommentText
    {
      get
      {
        var text = myTrivia.ToFullString();
        switch (CommentType)
        {
          case CommentType.END_OF_LINE_COMMENT: return text.Substring(2);
          case CommentType.MULTILINE_COMMENT: return text.Substring(2, Math.Max(0, text.Length - 4));
          default: return text.TrimStart('/', '*').TrimEnd('*', '/');
        }
      }
    }

    public IEnumerable<ITreeNode> Children() => Enumerable.Empty<ITreeNode>();
    public DocumentRange GetDocumentRange() => CSharpTreeNode.Range(mySourceFile, myTrivia.Span.Start, myTrivia.Span.End);
    public IPsiSourceFile GetSourceFile() => mySourceFile;
  }
}

namespace JetBrains.ReSharper.Feature.Services.Daemon
{
  public enum DaemonProcessKind { VISIBLE_DOCUMENT, GLOBAL_WARNINGS, OTHER }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class DaemonStageAttribute : PartAttribute
  {
    public DaemonStageAttribute(Instantiation instantiation = Instantiation.DemandAnyThreadSafe) : base(instantiation) { }
    public Type[] StagesBefore { get; set; }
    public Type[] HighlightingTypes { get; set; }
  }

  public interface IHighlighting
  {
    string ToolTip { get; }
    DocumentRange CalculateRange();
  }

  public class HighlightingInfo
  {
    public HighlightingInfo(DocumentRange range, IHighlighting highlighting)
    {
      Range = range;
      Highlighting = highlighting;
    }

    public DocumentRange Range { get; }
    public IHighlighting Highlighting { get; }
  }

  public class DaemonStageResult
  {
    public DaemonStageResult(IReadOnlyList<HighlightingInfo> highlightings) { Highlightings = highlightings; }
    public IReadOnlyList<HighlightingInfo> Highlightings { get; }
  }

  public interface IHighlightingConsumer
  {
    void AddHighlighting(IHighlighting highlighting);
  }

  public interface IDaemonProcess
  {
    IPsiSourceFile SourceFile { get; }
    IContextBoundSettingsStore ContextBoundSettingsStore { get; }
  }

  public interface IDaemonStageProcess
  {
    IDaemonProcess DaemonProcess { get; }
    void Execute(Action<DaemonStageResult> committer);
  }

  public interface IDaemonStage
  {
    IEnumerable<IDaemonStageProcess> CreateProcess(IDaemonProcess process, IContextBoundSettingsStore settings, DaemonProcessKind processKind);
  }

  /// <summary>
  /// Runs the daemon stages of the loaded parts over a C# file of the solution, as for a document
  /// shown in an editor, and returns what they highlight.
  /// </summary>
  [SolutionComponent]
  public class CSharpDaemon
  {
    private readonly Shell myShell;
    private readonly ISolution mySolution;
    private readonly ISettingsStore mySettingsStore;

    public CSharpDaemon(Shell shell, ISolution solution, ISettingsStore settingsStore)
    {
      myShell = shell;
      mySolution = solution;
      mySettingsStore = settingsStore;
    }

    public IReadOnlyList<HighlightingInfo> Highlight(string path, DaemonProcessKind kind = DaemonProcessKind.VISIBLE_DOCUMENT)
    {
      var fullPath = Path.GetFullPath(path);
      var project = mySolution.GetAllProjects().FirstOrDefault(p => fullPath.StartsWith(Path.GetDirectoryName(p.Location) + Path.DirectorySeparatorChar));
      if (project != null) ProjectSolutionEx.SetSolution(project, mySolution);
      var process = new DaemonProcess(new PsiSourceFile(fullPath, project), mySettingsStore.BindToContextTransient(ContextRange.ApplicationWide));
      var stages = new ComponentContainer(Lifetimes.Lifetime.Eternal, "Daemon stages", ((SolutionImpl) mySolution).Container)
        .RegisterParts<DaemonStageAttribute>(myShell.Assemblies);
      var result = new List<HighlightingInfo>();
      // Stages run in the order the container yields them, and StagesBefore is not consulted,
      // unlike the IDE's daemon, which orders stages by it.
      foreach (var stage in stages.GetComponents<IDaemonStage>())
        foreach (var stageProcess in stage.CreateProcess(process, process.ContextBoundSettingsStore, kind))
          stageProcess.Execute(stageResult => result.AddRange(stageResult.Highlightings));
      return result;
    }

    private class PsiSourceFile : IPsiSourceFile
    {
      private readonly IProject myProject;

      public PsiSourceFile(string path, IProject project)
      {
        Path = path;
        myProject = project;
        Document = new Document(File.ReadAllText(path));
      }

      public string Path { get; }
      public Document Document { get; }
      public IProject GetProject() => myProject;
    }

    private class DaemonProcess : IDaemonProcess
    {
      public DaemonProcess(IPsiSourceFile sourceFile, IContextBoundSettingsStore settings)
      {
        SourceFile = sourceFile;
        ContextBoundSettingsStore = settings;
      }

      public IPsiSourceFile SourceFile { get; }
      public IContextBoundSettingsStore ContextBoundSettingsStore { get; }
    }
  }
}

namespace JetBrains.ReSharper.Feature.Services.CSharp.Daemon
{
  public abstract class CSharpDaemonStageBase : IDaemonStage
  {
    public IEnumerable<IDaemonStageProcess> CreateProcess(IDaemonProcess process, IContextBoundSettingsStore settings, DaemonProcessKind processKind)
    {
      if (!process.SourceFile.Path.EndsWith(".cs", StringComparison.OrdinalIgnoreCase))
        return Enumerable.Empty<IDaemonStageProcess>();
      var stageProcess = CreateProcess(process, settings, processKind, CSharpTreeNode.Parse(process.SourceFile));
      return stageProcess == null ? Enumerable.Empty<IDaemonStageProcess>() : new[] { stageProcess };
    }

    protected abstract IDaemonStageProcess CreateProcess(IDaemonProcess process, IContextBoundSettingsStore settings, DaemonProcessKind processKind, ICSharpFile file);
  }

  /// <summary>The stage that collects the file's structure; other stages run after it.</summary>
  public class GlobalFileStructureCollectorStage
  {
  }
}

namespace JetBrains.ReSharper.Daemon.CSharp.Stages
{
  public abstract class CSharpDaemonStageProcessBase : IDaemonStageProcess, IRecursiveElementProcessor<IHighlightingConsumer>
  {
    protected CSharpDaemonStageProcessBase(IDaemonProcess process, ICSharpFile file)
    {
      DaemonProcess = process;
      File = file;
    }

    public IDaemonProcess DaemonProcess { get; }
    protected ICSharpFile File { get; }
    /// <summary>
    /// The walk here is never cut short. The IDE's base class stops it when the daemon process is
    /// interrupted.
    /// </summary>
    public bool ProcessingIsFinished => false;

    public abstract void Execute(Action<DaemonStageResult> committer);

    public virtual void VisitNode(ITreeNode node, IHighlightingConsumer consumer) { }

    public bool InteriorShouldBeProcessed(ITreeNode element, IHighlightingConsumer context) => true;
    public void ProcessBeforeInterior(ITreeNode element, IHighlightingConsumer context) => VisitNode(element, context);
    public void ProcessAfterInterior(ITreeNode element, IHighlightingConsumer context) { }

    /// <summary>Runs the highlighter over the file and commits what it adds.</summary>
    protected void HighlightInFile(Action<ICSharpFile, IHighlightingConsumer> fileHighlighter, Action<DaemonStageResult> committer, IContextBoundSettingsStore settings)
    {
      // The settings argument is unused here, so no highlighting is filtered out by severity
      // settings, unlike the IDE, whose consumer drops the ones the settings turn off.
      var consumer = new Consumer();
      fileHighlighter(File, consumer);
      committer(new DaemonStageResult(consumer.Highlightings));
    }

    private class Consumer : IHighlightingConsumer
    {
      public List<HighlightingInfo> Highlightings { get; } = new List<HighlightingInfo>();
      public void AddHighlighting(IHighlighting highlighting) => Highlightings.Add(new HighlightingInfo(highlighting.CalculateRange(), highlighting));
    }
  }
}
