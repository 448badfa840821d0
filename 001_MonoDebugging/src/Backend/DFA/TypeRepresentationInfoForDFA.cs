using System.Collections.Generic;

namespace Mono.Debugging.Backend.DFA
{
  /// <summary>
  /// The IDE's prepared source for data-flow analysis: the paused file's class (with tracker calls
  /// at node ids) and the other classes it needs, and where the paused point is in that text.
  /// Lines and columns are zero-based.
  /// </summary>
  public class TypeRepresentationInfoForDFA
  {
    public string PreparedCurrentFileClassInfo { get; set; }
    public IReadOnlyList<string> PreparedOtherClassInfo { get; set; } = new string[0];
    public IReadOnlyList<string> PreprocessorSymbols { get; set; } = new string[0];
    public ICollection<string> InternalsVisibleToAssemblies { get; set; } = new string[0];
    public int RemappedLine { get; set; }
    public int RemappedColumn { get; set; }
    public int StartMethodLineInOriginalFile { get; set; }
    public int[] CurrentNodeIds { get; set; } = new int[0];
    public int LastNodeId { get; set; }
    public bool IsTopLevelStatement { get; set; }
  }
}
