/*
 * Finds the subplatform that contains this class, which the build steps use to locate their own
 * subplatform.
 */
using JetBrains.Application.BuildScript;
using JetBrains.Application.BuildScript.Solution;

namespace JetBrains.Profilers.Rider.BuildScript
{
  internal class DotMemoryRiderConstants
  {
    public static Subplatform GetSubplatform(AllAssembliesOnEverything allass) =>
      allass.FindSubplatformByClass<DotMemoryRiderConstants>();

    /// <summary>
    /// Reads Name with no null check, so callers need a subplatform to exist.
    /// </summary>
    public static SubplatformName GetSubplatformName(AllAssembliesOnEverything allass) =>
      GetSubplatform(allass).Name;
  }
}
