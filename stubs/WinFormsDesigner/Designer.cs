// Stand-in for the form-designer host (JetBrains.ReSharper.Features.WinForms.Designer.*): its protocol
// values, the assembly loader that finds assemblies in the project's directories, the routing of
// types to extended designers, and the factory used for designers that cannot be found.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using JetBrains.Util;

namespace JetBrains.ReSharper.Features.WinForms.Designer.Protocol.Model
{
  public enum DesignerMode { AUTO, STANDARD, EXTENDED }

  public class FilePath
  {
    public FilePath(string path, bool isDirectory)
    {
      Path = path;
      IsDirectory = isDirectory;
    }

    public string Path { get; }
    public bool IsDirectory { get; }
    public override string ToString() => Path;
  }
}

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers.Fallback
{
  /// <summary>Stands for a designer whose type could not be resolved.</summary>
  public class FallbackDesignerFactory
  {
  }
}

namespace JetBrains.ReSharper.Features.WinForms.Designer.External.Core.Designers
{
  public interface IAssemblyLoader
  {
    Assembly SafeGetAssemblyByName(string name);
  }

  /// <summary>
  /// Loads assemblies by name from the output directories first, then the other directories; every
  /// lookup answers null instead of throwing.
  /// </summary>
  public class WinFormsDesignerAssemblyLoader : IAssemblyLoader
  {
    private readonly List<FileSystemPath> myDirectories = new List<FileSystemPath>();
    private readonly List<FileSystemPath> myOutputDirectories = new List<FileSystemPath>();
    private readonly Dictionary<string, Assembly> myLoaded = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);

    public void AddDirectory(FileSystemPath directory) => myDirectories.Add(directory);
    public void AddDirectories(FileSystemPath[] directories) => myDirectories.AddRange(directories);
    public void AddOutputDirectories(FileSystemPath[] directories) => myOutputDirectories.AddRange(directories);

    /// <summary>Adds the directories and loads every assembly file in them.</summary>
    public IList<Assembly> AddAndLoadDirectories(FileSystemPath[] directories)
    {
      AddDirectories(directories);
      return directories.SelectMany(d => Directory.GetFiles(d.FullPath, "*.dll"))
        .Select(f => SafeGetAssemblyByName(Path.GetFileNameWithoutExtension(f))).Where(a => a != null).ToList();
    }

    /// <summary>A full or simple assembly name; an assembly already in the domain is reused.</summary>
    public Assembly SafeGetAssemblyByName(string name)
    {
      try
      {
        var simpleName = new AssemblyName(name).Name;
        if (myLoaded.TryGetValue(simpleName, out var assembly))
          return assembly;
        assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == simpleName);
        if (assembly == null)
        {
          var file = myOutputDirectories.Concat(myDirectories)
            .SelectMany(d => new[] {d / (simpleName + ".dll"), d / (simpleName + ".exe")})
            .FirstOrDefault(f => f.ExistsFile);
          if (file == null)
            return null;
          assembly = Assembly.LoadFrom(file.FullPath);
        }
        return myLoaded[simpleName] = assembly;
      }
      catch (Exception e) when (e is IOException || e is BadImageFormatException || e is ArgumentException)
      {
        return null;
      }
    }

    public Type SafeGetType(string typeName, Assembly assembly)
    {
      try
      {
        return assembly?.GetType(typeName, false);
      }
      catch (Exception e) when (e is TypeLoadException || e is IOException || e is BadImageFormatException)
      {
        return null;
      }
    }

    /// <summary>The file of an assembly this loader loaded, or null.</summary>
    public FileSystemPath GetLoadedAssemblyPath(string fullName)
    {
      var simpleName = new AssemblyName(fullName).Name;
      return myLoaded.TryGetValue(simpleName, out var assembly) && !string.IsNullOrEmpty(assembly.Location)
        ? FileSystemPath.Parse(assembly.Location)
        : null;
    }
  }

  public class RoutedDefinition
  {
    public RoutedDefinition(Type targetType) { TargetType = targetType; }
    public Type TargetType { get; }
  }

  /// <summary>Routes type names to the types of the same full name in extended designer assemblies.</summary>
  public class RoutedDefinitions
  {
    private readonly Dictionary<string, RoutedDefinition> myDefinitions = new Dictionary<string, RoutedDefinition>();

    public void AddRoutingFrom(Assembly[] assemblies)
    {
      foreach (var type in assemblies.SelectMany(a => a.GetExportedTypes()))
        myDefinitions[type.FullName] = new RoutedDefinition(type);
    }

    public bool TryGetDefinition(string typeName, out RoutedDefinition definition) =>
      myDefinitions.TryGetValue(typeName, out definition);
  }
}
