// Stand-in for the platform's project model (JetBrains.ProjectModel, JetBrains.Application.changes,
// JetBrains.Util.Dotnet.TargetFrameworkIds): the projects of the opened folder are its *.csproj
// files (in the folder and its direct subfolders) with their name, ProjectGuid, target frameworks
// and Analyzer items. Read again, the solution announces the analyzer references added to or removed
// from its projects through the change manager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using JetBrains.Application;
using JetBrains.Application.changes;
using JetBrains.Application.Threading;
using JetBrains.Collections.Viewable;
using JetBrains.DataFlow;
using JetBrains.RdBackend.Common.Features.ProjectModel.View.References.Impl;
using JetBrains.Util.Dotnet.TargetFrameworkIds;

namespace JetBrains.Util.Dotnet.TargetFrameworkIds
{
  public sealed class TargetFrameworkId : IEquatable<TargetFrameworkId>
  {
    private TargetFrameworkId(string name) { UniqueString = name; }
    public string UniqueString { get; }
    public static TargetFrameworkId Create(string name) => new TargetFrameworkId(name ?? "");
    public bool Equals(TargetFrameworkId other) => other != null && string.Equals(UniqueString, other.UniqueString, StringComparison.OrdinalIgnoreCase);
    public override bool Equals(object obj) => Equals(obj as TargetFrameworkId);
    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(UniqueString);
    public override string ToString() => UniqueString;
  }
}

namespace JetBrains.Application.changes
{
  public class ChangeMap
  {
    private readonly Dictionary<object, object> myChanges = new Dictionary<object, object>();
    public ChangeMap(object source, object change) { myChanges[source] = change; }
    public T GetChange<T>(object source) where T : class => myChanges.TryGetValue(source, out var change) ? change as T : null;
  }

  public class ChangeEventArgs
  {
    public ChangeEventArgs(ChangeMap changeMap) { ChangeMap = changeMap; }
    public ChangeMap ChangeMap { get; }
  }

  /// <summary>Announces a change of one provider (the solution, a document...) to every listener.</summary>
  [ShellComponent]
  public class ChangeManager
  {
    public JetBrains.Collections.Viewable.ISignal<ChangeEventArgs> Changed2 { get; } = new JetBrains.Collections.Viewable.Signal<ChangeEventArgs>();
    public void OnProviderChanged(object source, object change) => Changed2.Fire(new ChangeEventArgs(new ChangeMap(source, change)));
  }
}

namespace JetBrains.ProjectModel
{
  public interface IProjectModelElement
  {
    string Name { get; }
    IProject GetProject();
  }

  public class ProjectTargetFramework
  {
    public ProjectTargetFramework(TargetFrameworkId frameworkId) { FrameworkId = frameworkId; }
    public TargetFrameworkId FrameworkId { get; }
  }

  public interface IProject : IProjectModelElement
  {
    Guid Guid { get; }
    string Location { get; }
    IEnumerable<ProjectTargetFramework> GetAllTargetFrameworks();
    IEnumerable<IRoslynAnalyzerReference> GetAnalyzerReferences();
  }

  /// <summary>An analyzer assembly referenced by a project for one target framework.</summary>
  public interface IRoslynAnalyzerReference : IProjectModelElement
  {
    TargetFrameworkId TargetFrameworkId { get; }
  }

  public class ProjectModelChange
  {
    private readonly List<ProjectModelChange> myChildren;

    public ProjectModelChange(IProjectModelElement element, bool isAdded, bool isRemoved, params ProjectModelChange[] children)
    {
      ProjectModelElement = element;
      IsAdded = isAdded;
      IsRemoved = isRemoved;
      myChildren = children.ToList();
    }

    /// <summary>Null for the solution itself.</summary>
    public IProjectModelElement ProjectModelElement { get; }
    public bool IsAdded { get; }
    public bool IsRemoved { get; }
    public IEnumerable<ProjectModelChange> GetChildren() => myChildren;
  }

  public class ProjectImpl : IProject
  {
    private readonly List<IRoslynAnalyzerReference> myAnalyzers = new List<IRoslynAnalyzerReference>();
    private readonly List<ProjectTargetFramework> myFrameworks;

    public ProjectImpl(string name, Guid guid, string location, IEnumerable<string> frameworks)
    {
      Name = name;
      Guid = guid;
      Location = location;
      myFrameworks = frameworks.Select(f => new ProjectTargetFramework(TargetFrameworkId.Create(f))).ToList();
    }

    public string Name { get; }
    public Guid Guid { get; }
    public string Location { get; }
    public IProject GetProject() => this;
    public IEnumerable<ProjectTargetFramework> GetAllTargetFrameworks() => myFrameworks;
    public IEnumerable<IRoslynAnalyzerReference> GetAnalyzerReferences() => myAnalyzers;
    internal void Add(IRoslynAnalyzerReference reference) => myAnalyzers.Add(reference);
    internal void Remove(IRoslynAnalyzerReference reference) => myAnalyzers.Remove(reference);
    public override string ToString() => Name;
  }

  /// <summary>The projects of the solution folder, read on first use.</summary>
  [SolutionComponent]
  public class SolutionProjects
  {
    private readonly ISolution mySolution;
    private readonly ChangeManager myChangeManager;
    private List<ProjectImpl> myProjects;

    public SolutionProjects(ISolution solution, ChangeManager changeManager)
    {
      mySolution = solution;
      myChangeManager = changeManager;
    }

    public IReadOnlyList<IProject> Projects => myProjects ??= Load();

    /// <summary>Reads the projects again and announces the analyzer references added to or removed
    /// from each open project (projects added or removed on disk are not followed).</summary>
    public void Reload()
    {
      string Key(IRoslynAnalyzerReference reference) => reference.TargetFrameworkId + "/" + reference.Name;
      var changes = new List<ProjectModelChange>();
      foreach (var read in Load())
      {
        if (Projects.FirstOrDefault(p => p.Guid == read.Guid) is not ProjectImpl project) continue;
        var readKeys = read.GetAnalyzerReferences().Select(Key).ToList();
        var removed = project.GetAnalyzerReferences().Where(r => !readKeys.Contains(Key(r))).ToList();
        var added = read.GetAnalyzerReferences().Where(r => project.GetAnalyzerReferences().All(old => Key(old) != Key(r)))
          .Select(r => new RoslynAnalyzerReference(project, r.TargetFrameworkId, r.Name)).ToList();
        removed.ForEach(project.Remove);
        added.ForEach(project.Add);
        var children = removed.Select(r => new ProjectModelChange(r, false, true)).Concat(added.Select(r => new ProjectModelChange(r, true, false))).ToArray();
        if (children.Length > 0) changes.Add(new ProjectModelChange(project, false, false, children));
      }
      if (changes.Count > 0) myChangeManager.OnProviderChanged(mySolution, new ProjectModelChange(null, false, false, changes.ToArray()));
    }

    private List<ProjectImpl> Load()
    {
      var directory = mySolution.SolutionDirectory;
      var files = Directory.EnumerateFiles(directory, "*.csproj")
        .Concat(Directory.EnumerateDirectories(directory).SelectMany(d => Directory.EnumerateFiles(d, "*.csproj")));
      var projects = new List<ProjectImpl>();
      foreach (var file in files.OrderBy(f => f, StringComparer.Ordinal))
      {
        XDocument document;
        try { document = XDocument.Load(file); }
        catch (Exception e) when (e is System.Xml.XmlException || e is IOException || e is UnauthorizedAccessException) { continue; }
        string Property(string name) => document.Descendants().FirstOrDefault(e => e.Name.LocalName == name)?.Value.Trim();
        var name = Path.GetFileNameWithoutExtension(file);
        var guid = Guid.TryParse(Property("ProjectGuid"), out var g) ? g : new Guid(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(name)));
        var frameworks = (Property("TargetFrameworks") ?? Property("TargetFramework") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        var project = new ProjectImpl(name, guid, file, frameworks);
        foreach (var analyzer in document.Descendants().Where(e => e.Name.LocalName == "Analyzer"))
          foreach (var framework in project.GetAllTargetFrameworks())
            project.Add(new RoslynAnalyzerReference(project, framework.FrameworkId, Path.GetFileNameWithoutExtension((string) analyzer.Attribute("Include") ?? "")));
        projects.Add(project);
      }
      return projects;
    }
  }

  public static class SolutionProjectsEx
  {
    public static IEnumerable<IProject> GetAllProjects(this ISolution solution) => solution.GetComponent<SolutionProjects>().Projects;
    public static IProject GetProjectByGuid(this ISolution solution, Guid guid) => solution.GetProjectsByGuid(guid).FirstOrDefault();
    public static IEnumerable<IProject> GetProjectsByGuid(this ISolution solution, Guid guid) => solution.GetAllProjects().Where(p => p.Guid == guid);

    extension(ISolution solution)
    {
      public IShellLocks Locks => solution.GetComponent<IShellLocks>();
    }
  }
}

namespace JetBrains.ProjectModel.Impl
{
  public abstract class SolutionElement
  {
    public IProperty<bool> IsBeingLoadedFromCache { get; } = new Property<bool>("IsBeingLoadedFromCache", false);
  }
}
