/*
 * Packages two runtime-configuration JSON files as subplatform files, one general and one for
 * Windows. Both come from the subplatform's Avalonia/Scripts folder under the product home
 * directory. The step yields nothing when the subplatform found for DotMemoryRiderConstants is not
 * a SubplatformOnSources.
 */
using System.Collections.Generic;
using JetBrains.Application.BuildScript.Compile;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;
using JetBrains.Util;
using JetBrains.Util.Dotnet.TargetFrameworkIds;
using JetBrains.Util.Storage;

namespace JetBrains.Profilers.Rider.BuildScript
{
  public static class CopyRuntimeConfig
  {
    [BuildStep]
    public static IEnumerable<SubplatformFileForPackagingFast> ToSubplatformPackage(AllAssembliesOnSources aas, AllAssembliesOnEverything allAssembliesOnEverything)
    {
      // The as-cast gives null for a missing subplatform or any other subplatform kind, and the
      // next check turns that into an empty result.
      var subplatform = DotMemoryRiderConstants.GetSubplatform(allAssembliesOnEverything) as SubplatformOnSources;
      if (subplatform == null)
        yield break;
      
      var runtimeConfig = aas.ProductHomeDir / subplatform.Name.RelativePath / "Avalonia/Scripts" / "JetBrains.Profilers.Rider.runtimeconfig.json";  
      yield return new SubplatformFileForPackagingFast(subplatform.Name,
        ImmutableFileItem.CreateFromDisk(runtimeConfig), PackageFileRole.Other); 
      
      var runtimeConfigWindows = aas.ProductHomeDir / subplatform.Name.RelativePath / "Avalonia/Scripts" /  "JetBrains.Profilers.Rider.windows.runtimeconfig.json";
      yield return new SubplatformFileForPackagingFast(subplatform.Name,
        ImmutableFileItem.CreateFromDisk(runtimeConfigWindows), PackageFileRole.Other);
    }
  }
}
