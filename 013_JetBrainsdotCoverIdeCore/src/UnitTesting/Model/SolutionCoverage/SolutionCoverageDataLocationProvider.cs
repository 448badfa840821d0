/*
 * Computes once and caches the folder for solution coverage data, under the dotCover host folder's
 * CoverageData directory. The folder name is an underscore, the solution name, a dot and a
 * platform-independent hash of the solution file path. A suffix is appended when the solution
 * caches folder ends in a dot plus two digits other than ".00". On first use the folder is also
 * registered so the file system tracker ignores its changes for the component's lifetime.
 */
using System;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using JetBrains.Application;
using JetBrains.Application.BuildScript;
using JetBrains.Application.FileSystemTracker;
using JetBrains.Application.Parts;
using JetBrains.dotCover.Ide.Core.UnitTesting.Model.Interface.SolutionCoverage;
using JetBrains.Lifetimes;
using JetBrains.ProjectModel;
using JetBrains.ProjectModel.Caches;
using JetBrains.Util;

namespace JetBrains.dotCover.Ide.Core.UnitTesting.Model.SolutionCoverage
{
  [SolutionComponent(Instantiation.ContainerAsyncAnyThreadSafe)]
  internal class SolutionCoverageDataLocationProvider : ISolutionCoverageDataLocationProvider
  {
    private readonly Lazy<FileSystemPath> myDirectory;
    /// <summary>
    /// Matches a dot followed by exactly two digits at the end of the path.
    /// </summary>
    private readonly Regex myIndexedSolutionCacheFolderRegex = new Regex(@"\.\d{2}$");

    public SolutionCoverageDataLocationProvider(
      Lifetime lifetime,
      [NotNull] ISolution solution,
      [NotNull] ISolutionCaches solutionCaches,
      [NotNull] IApplicationHost applicationHost,
      [NotNull] IFileSystemTracker fileSystemTracker)
    {
      myDirectory = new Lazy<FileSystemPath>(() =>
      {
        var name = $"_{solution.Name}.{solution.SolutionFilePath.FullPath.GetPlatformIndependentHashCode()}";
        var matches = myIndexedSolutionCacheFolderRegex.Matches(solutionCaches.GetCacheFolder().FullPath);
        // Example: a caches folder ending in ".03" gives "_Name.<hash>.03"; one ending in ".00" or
        // without such a suffix keeps "_Name.<hash>".
        if (matches.Count > 0 && !string.Equals(matches[0].Value, ".00"))
        {
          name += matches[0].Value;
        }

        var rootPath = applicationHost.GetHostFolder(HostFolderLifetime.BASE, ApplicationHostDetails.DotCover) / "CoverageData" / name;
        // Runs inside the Lazy factory, so the ignore registration happens once, when GetDirectory
        // is first called.
        fileSystemTracker.IgnoreChangesInFolder(lifetime, rootPath.ToVirtualFileSystemPath());
        return rootPath;
      });
    }

    public FileSystemPath GetDirectory()
    {
      return myDirectory.Value;
    }
  }
}
