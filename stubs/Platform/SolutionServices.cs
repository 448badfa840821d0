// Stand-in for the platform's host folders, solution caches and file system tracker
// (JetBrains.Application, JetBrains.Application.BuildScript, JetBrains.ProjectModel.Caches,
// JetBrains.Application.FileSystemTracker): the host keeps its folders under the temporary folder.
using System;
using System.IO;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.Util;

namespace JetBrains.Application
{
  public enum HostFolderLifetime { BASE, Version }

  public interface IApplicationHost
  {
    FileSystemPath GetHostFolder(HostFolderLifetime lifetime, BuildScript.ApplicationHostDetails details);
  }

  [ShellComponent]
  public class ApplicationHost : IApplicationHost
  {
    public FileSystemPath Root { get; set; } = FileSystemPath.Parse(Path.Combine(Path.GetTempPath(), "JetBrainsHost"));

    /// <summary>
    /// The lifetime argument is ignored here, so BASE and Version give the same folder: the host's
    /// name under Root.
    /// </summary>
    public FileSystemPath GetHostFolder(HostFolderLifetime lifetime, BuildScript.ApplicationHostDetails details) => Root / details.Name;
  }
}

namespace JetBrains.Application.BuildScript
{
  public class ApplicationHostDetails
  {
    public static readonly ApplicationHostDetails DotCover = new ApplicationHostDetails("dotCover");
    public ApplicationHostDetails(string name) { Name = name; }
    public string Name { get; }
  }
}

namespace JetBrains.ProjectModel.Caches
{
  public interface ISolutionCaches
  {
    FileSystemPath GetCacheFolder();
  }

  [SolutionComponent]
  public class SolutionCaches : ISolutionCaches
  {
    private readonly ISolution mySolution;
    public SolutionCaches(ISolution solution) { mySolution = solution; }
    /// <summary>
    /// The cache folder depends only on the solution name, so two solutions whose folders have the
    /// same name share one cache folder.
    /// </summary>
    public FileSystemPath GetCacheFolder() => FileSystemPath.Parse(Path.Combine(Path.GetTempPath(), "JetBrainsHost", "SolutionCaches", mySolution.Name));
  }
}

namespace JetBrains.Application.FileSystemTracker
{
  public interface IFileSystemTracker
  {
    void IgnoreChangesInFolder(Lifetime lifetime, VirtualFileSystemPath folder);
  }

  /// <summary>The stand-in watches no folder, so there are no changes to ignore.</summary>
  [ShellComponent]
  public class FileSystemTracker : IFileSystemTracker
  {
    public void IgnoreChangesInFolder(Lifetime lifetime, VirtualFileSystemPath folder) { }
  }
}

namespace JetBrains.Util
{
  public static class HashCodeEx
  {
    /// <summary>The same on every platform and run: FNV-1a over the characters.</summary>
    public static int GetPlatformIndependentHashCode(this string text)
    {
      unchecked
      {
        var hash = (int) 2166136261;
        foreach (var c in text) hash = (hash ^ c) * 16777619;
        return hash;
      }
    }
  }
}

namespace JetBrains.ProjectModel.Constraints { internal static class NamespaceMarker { } }
namespace JetBrains.ProjectModel.Properties.Managed { internal static class NamespaceMarker { } }

namespace JetBrains.Application.Processes
{
  using System.Diagnostics;

  /// <summary>Adjusts how a process is started (its environment, say) before it starts.</summary>
  public interface IProcessStartInfoPatcher
  {
    ProcessStartInfo Patch(ProcessStartInfo startInfo);
  }

  public interface ISolutionProcessStartInfoPatcher : IProcessStartInfoPatcher
  {
  }

  [SolutionComponent]
  public class SolutionProcessStartInfoPatcher : ISolutionProcessStartInfoPatcher
  {
    public ProcessStartInfo Patch(ProcessStartInfo startInfo) => startInfo;
  }
}
namespace JetBrains.Util.FileSystem { internal static class NamespaceMarker { } }
namespace JetBrains.Metadata.Utils { internal static class NamespaceMarker { } }
