/*
 * Requests one deps.json file for the host named JetBrains.Profilers.Rider, tied to the
 * subplatform that DotMemoryRiderConstants locates.
 */
using System.Collections.Generic;
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.DepsJson;
using JetBrains.Application.BuildScript.Solution;
using JetBrains.Build;

namespace JetBrains.Profilers.Rider.BuildScript.DepsJson
{
    public static class GenerateDepsJson
    {
        [BuildStep]
        public static IEnumerable<DepsJsonFile> Get(AllAssembliesOnEverything allAssembliesOnEverything)
        {
            // The pattern match also rejects null, so a missing subplatform gives an empty
            // sequence instead of an exception.
            if (DotMemoryRiderConstants.GetSubplatform(allAssembliesOnEverything) is SubplatformOnSources subplatform)
            {
                yield return new DepsJsonFile
                {
                    Host = "JetBrains.Profilers.Rider",
                    Subplatform = subplatform.Name
                };
            }
        }
    }
}
