using System.Collections.Generic;
using JetBrains.DataFlow;
using JetBrains.dotCover.Interactive.Core.Filtering.Model.Interface;

namespace JetBrains.dotCover.Ide.Core.Filtering.Model.Interface
{
  /// <summary>
  /// Filters for covering the solution's startup project.
  /// </summary>
  public interface ICoverStartupProjectFiltersProvider : IFiltersProvider
  {
  }
}

namespace JetBrains.dotCover.Ide.Core.Filtering.Model
{
  /// <summary>
  /// The names of the assemblies the solution's projects build.
  /// </summary>
  public interface ISolutionAssemblyNamesTracker
  {
    IEnumerable<string> AssemblyNames { get; }
    ISimpleSignal AssemblyNamesChanged { get; }
  }
}
