/*
 * Caches compiled expression and display-string results in one concurrent dictionary keyed by a
 * string. The key joins every input that decides a compilation. A leading kind marker keeps
 * expression entries apart from display entries, so the same text under the same token can be held
 * for both.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace Mono.Debugging.Evaluation.NewGen.Compilation.Cache
{
  /// <summary>
  /// Compilation results by everything that decides them: the text, where it is compiled, the
  /// aliases and imports in scope and the references used. Null sets count as empty.
  /// </summary>
  public class RoslynCompilationResultsCache
  {
    /// <summary>
    /// Both kinds of result share this map, and adding under an existing key replaces the earlier
    /// result rather than failing.
    /// </summary>
    private readonly ConcurrentDictionary<string, ICompilationResult> myResults = new ConcurrentDictionary<string, ICompilationResult>();

    public bool TryGetExpressionCompilationResult(string exp, int methodToken, Guid mvid, int ilOffset, HashSet<string> aliases, HashSet<string> namespaces,
      HashSet<AssemblyIdentity> references, out ICompilationResult result) =>
      myResults.TryGetValue(Key("e", exp, methodToken, mvid, ilOffset, aliases, namespaces, references), out result);

    public void AddExpressionCompilationResult(string exp, int methodToken, Guid mvid, int ilOffset, HashSet<string> aliases, HashSet<string> namespaces,
      HashSet<AssemblyIdentity> references, ICompilationResult result) =>
      myResults[Key("e", exp, methodToken, mvid, ilOffset, aliases, namespaces, references)] = result;

    /// <summary>
    /// Display strings are keyed by type, not by location, so the offset is fixed at 0 and aliases
    /// and imports are passed as null.
    /// </summary>
    public bool TryGetDisplayCompilationResult(string exp, int typeToken, Guid mvid, HashSet<AssemblyIdentity> references, out ICompilationResult result) =>
      myResults.TryGetValue(Key("d", exp, typeToken, mvid, 0, null, null, references), out result);

    public void AddDisplayCompilationResult(string exp, int typeToken, Guid mvid, HashSet<AssemblyIdentity> references, ICompilationResult result) =>
      myResults[Key("d", exp, typeToken, mvid, 0, null, null, references)] = result;

    /// <summary>
    /// Parts are joined with newlines in a fixed order. For example, kind "e", text "x+1", token 5
    /// and offset 12 give "e\nx+1\n5\n" followed by the mvid, "\n12\n" and the three set strings.
    /// </summary>
    private static string Key(string kind, string exp, int token, Guid mvid, int ilOffset, IEnumerable<string> aliases, IEnumerable<string> namespaces, IEnumerable<AssemblyIdentity> references) =>
      string.Join("\n", kind, exp, token, mvid, ilOffset, Set(aliases), Set(namespaces), Set(references?.Select(r => r.GetDisplayName())));

    /// <summary>
    /// Ordinal sorting makes the key independent of set order, so {"b","a"} and {"a","b"} both give
    /// "a;b". Null and empty both give "", so they share keys.
    /// </summary>
    private static string Set(IEnumerable<string> items) => items == null ? "" : string.Join(";", items.OrderBy(x => x, StringComparer.Ordinal));
  }
}
