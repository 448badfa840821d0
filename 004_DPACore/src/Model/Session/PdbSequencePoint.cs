namespace DPA.Core.Model.Session
{
  /// <summary>
  /// A sequence point as a module's debug information lists it: the IL offset it starts at and its
  /// source range in the document of the given index.
  /// </summary>
  public readonly struct SequencePoint
  {
    public SequencePoint(int ilOffset, int documentIndex, int startLine, int startColumn, int endLine, int endColumn)
    {
      IlOffset = ilOffset;
      DocumentIndex = documentIndex;
      StartLine = startLine;
      StartColumn = startColumn;
      EndLine = endLine;
      EndColumn = endColumn;
    }

    public int IlOffset { get; }
    public int DocumentIndex { get; }
    public int StartLine { get; }
    public int StartColumn { get; }
    public int EndLine { get; }
    public int EndColumn { get; }
  }
}
