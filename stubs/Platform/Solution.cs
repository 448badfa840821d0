// Stand-in for the platform's solution and shell (JetBrains.ProjectModel, JetBrains.Application):
// a solution is a folder with its own component container under the shell's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Application.Components;
using JetBrains.Application.Parts;
using JetBrains.Lifetimes;

namespace JetBrains.ProjectModel
{
  public sealed class SolutionComponentAttribute : PartAttribute
  {
    public SolutionComponentAttribute(Instantiation instantiation = Instantiation.DemandAnyThreadSafe) : base(instantiation) { }
  }

  public interface ISolution : IComponentContainer
  {
    string Name { get; }
    string SolutionDirectory { get; }
    JetBrains.Util.FileSystemPath SolutionFilePath { get; }
  }

  public class SolutionImpl : ISolution
  {
    public SolutionImpl(Lifetime lifetime, string directory, ComponentContainer shell)
    {
      SolutionDirectory = Path.GetFullPath(directory);
      Name = Path.GetFileName(SolutionDirectory.TrimEnd(Path.DirectorySeparatorChar));
      // The platform reads the solution file, but here only its path is picked: the first .sln
      // file found in the folder, or else the folder name plus .sln, which need not exist.
      SolutionFilePath = JetBrains.Util.FileSystemPath.Parse(Directory.EnumerateFiles(SolutionDirectory, "*.sln").FirstOrDefault() ?? Path.Combine(SolutionDirectory, Name + ".sln"));
      Container = new ComponentContainer(lifetime, "Solution " + Name, shell).RegisterValue(this);
    }

    public string Name { get; }
    public string SolutionDirectory { get; }
    public JetBrains.Util.FileSystemPath SolutionFilePath { get; }
    public ComponentContainer Container { get; }

    public T GetComponent<T>() where T : class => Container.GetComponent<T>();
    public T TryGetComponent<T>() where T : class => Container.TryGetComponent<T>();
    public IEnumerable<T> GetComponents<T>() where T : class => Container.GetComponents<T>();
  }
}

namespace JetBrains.Application
{
  using JetBrains.ProjectModel;

  /// <summary>The running shell: shell components, and the solution opened in it.</summary>
  public class Shell
  {
    /// <summary>A shell whose components also get the given values, and the container itself.</summary>
    public Shell(Lifetime lifetime, IEnumerable<Assembly> assemblies, params object[] values)
    {
      Lifetime = lifetime;
      Assemblies = assemblies.ToList();
      Container = new ComponentContainer(lifetime, "Shell").RegisterValue(this).RegisterParts<ShellComponentAttribute>(Assemblies);
      Container.RegisterValue(Container);
      foreach (var value in values) Container.RegisterValue(value);
      Container.ComposeAll();
    }

    public Lifetime Lifetime { get; }
    public IReadOnlyList<Assembly> Assemblies { get; }
    public ComponentContainer Container { get; }

    public SolutionImpl OpenSolution(Lifetime lifetime, string directory)
    {
      var solution = new SolutionImpl(lifetime, directory, Container);
      solution.Container.RegisterParts<SolutionComponentAttribute>(Assemblies);
      solution.Container.ComposeAll();
      JetBrains.ProjectModel.Tasks.SolutionLoadTasks.RunLateListeners(solution, lifetime);
      return solution;
    }
  }
}
