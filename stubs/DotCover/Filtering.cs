// Stand-in for the coverage engine's filters (JetBrains.dotCover.Core.ProfilerConfigurator,
// JetBrains.dotCover.ClientCore.Filtering.Model.Interface, JetBrains.dotCover.Workspace.Contract.Filtering):
// include and exclude masks over module, class and function names ('*' matches any run of
// characters), their settings-string form "+:module=..;process=..;class=..;function=..", and the
// filters of nodes the user excludes from an open snapshot.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Application;
using JetBrains.dotCover.Core.ProfilerConfigurator;
using JetBrains.dotCover.Workspace.Contract.SnapshotCore;

namespace JetBrains.dotCover.Core.ProfilerConfigurator
{
  public class CoverageFilter
  {
    public CoverageFilter(string moduleMask, string processMask, string classMask, string functionMask, bool isInclude)
    {
      ModuleMask = moduleMask;
      ProcessMask = processMask;
      ClassMask = classMask;
      FunctionMask = functionMask;
      IsInclude = isInclude;
    }

    public string ModuleMask { get; }
    public string ProcessMask { get; }
    public string ClassMask { get; }
    public string FunctionMask { get; }
    public bool IsInclude { get; }

    public bool Matches(string module, string type, string function) =>
      Mask(ModuleMask, module) && Mask(ClassMask, type) && Mask(FunctionMask, function);

    private static bool Mask(string mask, string value) =>
      Regex.IsMatch(value ?? "", "^" + Regex.Escape(string.IsNullOrEmpty(mask) ? "*" : mask).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);

    public override string ToString() => CoverageFilterSettingsStringParser.ToSettingsString(this);
  }

  public static class CoverageFilterSettingsStringParser
  {
    public static string ToSettingsString(CoverageFilter filter) =>
      $"{(filter.IsInclude ? "+" : "-")}:module={filter.ModuleMask};process={filter.ProcessMask};class={filter.ClassMask};function={filter.FunctionMask}";

    public static bool TryParse(string text, out CoverageFilter filter)
    {
      filter = null;
      if (string.IsNullOrEmpty(text) || text.Length < 2 || text[1] != ':' || (text[0] != '+' && text[0] != '-'))
        return false;
      var parts = text.Substring(2).Split(';').Select(p => p.Split(new[] { '=' }, 2)).ToList();
      if (parts.Any(p => p.Length != 2))
        return false;
      var masks = parts.ToDictionary(p => p[0].Trim().ToLowerInvariant(), p => p[1].Trim());
      string Mask(string name) => masks.TryGetValue(name, out var mask) ? mask : "*";
      filter = new CoverageFilter(Mask("module"), Mask("process"), Mask("class"), Mask("function"), text[0] == '+');
      return true;
    }
  }

  /// <summary>Code is covered when an include filter matches it and no exclude filter does.</summary>
  public class CoverageFilterSet
  {
    public CoverageFilterSet(IEnumerable<CoverageFilter> includeFilters, IEnumerable<CoverageFilter> excludeFilters)
    {
      IncludeFilters = includeFilters.ToList();
      ExcludeFilters = excludeFilters.ToList();
    }

    public IReadOnlyList<CoverageFilter> IncludeFilters { get; }
    public IReadOnlyList<CoverageFilter> ExcludeFilters { get; }

    public bool IsCovered(string module, string type, string function) =>
      IncludeFilters.Any(f => f.Matches(module, type, function)) && !ExcludeFilters.Any(f => f.Matches(module, type, function));
  }

  /// <summary>Code marked with one of these attributes is not covered.</summary>
  public class AttributeFilterSet
  {
    public AttributeFilterSet(IEnumerable<string> attributeMasks) { AttributeMasks = attributeMasks.ToList(); }
    public IReadOnlyList<string> AttributeMasks { get; }
  }
}

namespace JetBrains.dotCover.ClientCore.Filtering.Model.Interface
{
  public interface ISystemModuleFiltersProvider
  {
    IEnumerable<CoverageFilter> GetSystemModuleFilters();
  }

  /// <summary>The runtime's own modules are never covered.</summary>
  [ShellComponent]
  public class SystemModuleFiltersProvider : ISystemModuleFiltersProvider
  {
    private static readonly string[] ourModules = { "mscorlib", "System", "System.*", "Microsoft.*", "netstandard" };

    public IEnumerable<CoverageFilter> GetSystemModuleFilters() => ourModules.Select(m => new CoverageFilter(m, "*", "*", "*", false));
  }
}

namespace JetBrains.dotCover.Workspace.Contract.Filtering
{
  /// <summary>A node of the coverage tree: a module, a type of it or a method of that.</summary>
  public class CoverageNodeId
  {
    public CoverageNodeId(string module, string type = null, string method = null)
    {
      Module = module;
      Type = type;
      Method = method;
    }

    public string Module { get; }
    public string Type { get; }
    public string Method { get; }
  }

  public interface IManualNodesFilterConfigurator
  {
    /// <summary>The exclude filters that leave the nodes out.</summary>
    IReadOnlyCollection<CoverageFilter> CreateExcludeFilters(IEnumerable<CoverageNodeId> nodes);
    /// <summary>Drops the data of the nodes from the open snapshot.</summary>
    void ExcludeNodes(IEnumerable<CoverageNodeId> nodes);
  }

  public class ManualNodesFilterConfigurator : IManualNodesFilterConfigurator
  {
    private readonly CoverageSnapshot mySnapshot;

    public ManualNodesFilterConfigurator(CoverageSnapshot snapshot) { mySnapshot = snapshot; }

    public IReadOnlyCollection<CoverageFilter> CreateExcludeFilters(IEnumerable<CoverageNodeId> nodes) =>
      nodes.Select(n => new CoverageFilter(n.Module, "*", n.Type ?? "*", n.Method ?? "*", false)).ToList();

    public void ExcludeNodes(IEnumerable<CoverageNodeId> nodes)
    {
      var filters = CreateExcludeFilters(nodes);
      mySnapshot.RemoveWhere(s => filters.Any(f => f.Matches(s.Module, s.Type, s.Method)));
    }
  }
}

namespace JetBrains.dotCover.Workspace.Contract.SolutionBasedCoverageTree
{
  public class OutputAssembly
  {
    public OutputAssembly(string assemblyName) { AssemblyName = assemblyName; }
    public string AssemblyName { get; }
  }

  public class SolutionFolderNode
  {
    public SolutionFolderNode(string name) { Name = name; }
    public string Name { get; }
  }

  /// <summary>A project of the solution tree, with the assemblies it builds.</summary>
  public class ProjectNode
  {
    public ProjectNode(string id, string name, IEnumerable<OutputAssembly> outputAssemblies)
    {
      Id = id;
      Name = name;
      OutputAssemblies = outputAssemblies.ToList();
    }

    public string Id { get; }
    public string Name { get; }
    public IReadOnlyList<OutputAssembly> OutputAssemblies { get; }
  }

  public class ProjectNodeChangedArgs
  {
    public ProjectNodeChangedArgs(ProjectNode node) { Node = node; }
    public string Id => Node.Id;
    public ProjectNode Node { get; }
  }
}

namespace JetBrains.dotCover.Core.CommentFilters
{
  public enum DotCoverCommentKind { Disable, Enable }

  /// <summary>
  /// Coverage comments switch coverage off and on in the code between them: "dotCover disable"
  /// and "dotCover enable" (any case), alone in a comment; end-of-line ones may be followed by more words.
  /// </summary>
  public static class DotCoverCommentsDetector
  {
    public static bool IsDotCoverComment(string commentText, bool isEndOfLineComment, out DotCoverCommentKind kind)
    {
      kind = DotCoverCommentKind.Disable;
      var words = (commentText ?? "").Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);
      if (words.Length < 2 || !words[0].Equals("dotCover", StringComparison.OrdinalIgnoreCase) || (words.Length > 2 && !isEndOfLineComment))
        return false;
      if (words[1].Equals("disable", StringComparison.OrdinalIgnoreCase))
        return true;
      kind = DotCoverCommentKind.Enable;
      return words[1].Equals("enable", StringComparison.OrdinalIgnoreCase);
    }
  }
}
