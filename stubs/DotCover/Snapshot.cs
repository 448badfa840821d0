// Stand-in for the coverage engine's snapshot data (JetBrains.dotCover.Workspace.Contract.SnapshotCore):
// statements of methods with their hit counts and the tests that covered them. A snapshot file holds
// one statement a line: module, type, method, statement index, hits, covering tests (comma-separated),
// separated by tabs. Raw snapshots that the profiler writes have the same form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JetBrains.Collections.Viewable;
using JetBrains.Core;

namespace JetBrains.dotCover.Workspace.Contract.SnapshotCore
{
  public class StatementCoverage
  {
    public StatementCoverage(string module, string type, string method, int index)
    {
      Module = module;
      Type = type;
      Method = method;
      Index = index;
    }

    public string Module { get; }
    public string Type { get; }
    public string Method { get; }
    public int Index { get; }
    public long Hits { get; set; }
    public ISet<string> Tests { get; } = new SortedSet<string>(StringComparer.Ordinal);
    public bool Covered => Hits > 0;
  }

  public class CoverageSnapshot
  {
    private readonly Dictionary<(string, string, string, int), StatementCoverage> myStatements = new Dictionary<(string, string, string, int), StatementCoverage>();

    /// <summary>Fires after data is added.</summary>
    public ISignal<Unit> Changed { get; } = new Signal<Unit>();

    public IReadOnlyList<StatementCoverage> Statements
    {
      // Each read builds a new sorted copy, so TotalStatements and CoveredStatements each sort
      // again.
      get { lock (myStatements) return myStatements.Values.OrderBy(s => s.Module).ThenBy(s => s.Type).ThenBy(s => s.Method).ThenBy(s => s.Index).ToList(); }
    }

    public int TotalStatements => Statements.Count;
    public int CoveredStatements => Statements.Count(s => s.Covered);

    public StatementCoverage Add(string module, string type, string method, int index, long hits, IEnumerable<string> tests)
    {
      var statement = AddCore(module, type, method, index, hits, tests);
      Changed.Fire(Unit.Instance);
      return statement;
    }

    private StatementCoverage AddCore(string module, string type, string method, int index, long hits, IEnumerable<string> tests)
    {
      lock (myStatements)
      {
        if (!myStatements.TryGetValue((module, type, method, index), out var statement))
          myStatements[(module, type, method, index)] = statement = new StatementCoverage(module, type, method, index);
        // Hits of the same statement add up across lines and files, and its tests are merged.
        statement.Hits += hits;
        foreach (var test in tests) statement.Tests.Add(test);
        return statement;
      }
    }

    public void RemoveWhere(Func<StatementCoverage, bool> predicate)
    {
      lock (myStatements)
        foreach (var key in myStatements.Where(p => predicate(p.Value)).Select(p => p.Key).ToList())
          myStatements.Remove(key);
      Changed.Fire(Unit.Instance);
    }

    /// <summary>Adds the statements of a snapshot file; a malformed line fails the whole file.</summary>
    public void AddFile(string path, Func<string, string> mapTest = null)
    {
      var lines = File.ReadAllLines(path).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToList();
      var bad = lines.FirstOrDefault(parts => parts.Length < 5 || !int.TryParse(parts[3], out _) || !long.TryParse(parts[4], out _));
      if (bad != null) throw new InvalidDataException($"Not a coverage snapshot: '{path}' has the line '{string.Join("\t", bad)}'");
      foreach (var parts in lines)
      {
        var tests = parts.Length > 5 ? parts[5].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
        AddCore(parts[0], parts[1], parts[2], int.Parse(parts[3]), long.Parse(parts[4]), tests.Select(mapTest ?? (t => t)));
      }
      Changed.Fire(Unit.Instance);
    }

    public void Save(string path) =>
      File.WriteAllLines(path, Statements.Select(s => string.Join("\t", s.Module, s.Type, s.Method, s.Index, s.Hits, string.Join(",", s.Tests))));

    public static CoverageSnapshot Load(string path)
    {
      var snapshot = new CoverageSnapshot();
      snapshot.AddFile(path);
      return snapshot;
    }
  }
}
