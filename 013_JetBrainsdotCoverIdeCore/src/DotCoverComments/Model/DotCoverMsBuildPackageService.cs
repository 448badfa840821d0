using System.Linq;
using System.Xml.Linq;
using JetBrains.Application.changes;
using JetBrains.DataFlow;
using JetBrains.DocumentModel;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ReSharper.Feature.Services.Daemon;
using JetBrains.ReSharper.Psi.CSharp.Tree;

namespace JetBrains.dotCover.Ide.Core.DotCoverComments.Model
{
  /// <summary>
  /// Whether a project references the build package that applies coverage comments.
  /// </summary>
  public interface IDotCoverMsBuildPackageService
  {
    bool IsReady { get; }
    bool IsPackageInstalled(IProject project);
    /// <summary>Fires when the answers may have changed.</summary>
    ISignal<object> Invalidated { get; }
  }

  /// <summary>
  /// Reads the package references of the project file; the answers change with the project model.
  /// </summary>
  [SolutionComponent]
  internal class DotCoverMsBuildPackageService : IDotCoverMsBuildPackageService
  {
    public const string PackageId = "JetBrains.dotCover.MSBuild";

    public DotCoverMsBuildPackageService(Lifetime lifetime, ChangeManager changeManager)
    {
      changeManager.Changed2.Advise(lifetime, args => Invalidated.Fire(args));
    }

    public bool IsReady => true;

    public ISignal<object> Invalidated { get; } = new Signal<object>(nameof(DotCoverMsBuildPackageService) + "." + nameof(Invalidated));

    public bool IsPackageInstalled(IProject project) =>
      XDocument.Load(project.Location).Descendants().Any(e => e.Name.LocalName == "PackageReference"
                                                              && string.Equals((string) e.Attribute("Include"), PackageId, System.StringComparison.OrdinalIgnoreCase));
  }

  /// <summary>
  /// A coverage comment in a project that cannot apply it.
  /// </summary>
  public class MissingDotCoverMsBuildPackageHighlighting : IHighlighting
  {
    private readonly ICSharpCommentNode myComment;

    public MissingDotCoverMsBuildPackageHighlighting(ICSharpCommentNode comment) { myComment = comment; }

    public string ToolTip => $"Coverage comments take effect only in projects that reference the {DotCoverMsBuildPackageService.PackageId} package";
    public DocumentRange CalculateRange() => myComment.GetDocumentRange();
  }
}
