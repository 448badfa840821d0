// Stand-in for the symbol readers (Debugger.Common.ManagedSymbols) as part 005's data-flow analysis
// asks them: a method's documents with the methods of each, the sequence point an IL offset is in,
// and whether a method's source spans a line.
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Metadata.Debug;

namespace Debugger.Common.ManagedSymbols
{
  /// <summary>A source document of a method, with every method of the module that has code in it.</summary>
  public class ManagedSymbolMethodDocument
  {
    public ManagedSymbolMethodDocument(string url, IEnumerable<IManagedSymbolMethod> methods)
    {
      Url = new ManagedSymbolUrl(url, null);
      Methods = methods;
    }

    public ManagedSymbolUrl Url { get; }
    public IEnumerable<IManagedSymbolMethod> Methods { get; }
  }
}

namespace Debugger.Common.Utils
{
  public static class ManagedSymbolMethodDfaEx
  {
    private static IEnumerable<DebugSequencePoint> Visible(IManagedSymbolMethod method) => method.SequencePoints.Where(p => !p.IsHidden);

    extension(IManagedSymbolMethod method)
    {
      /// <summary>The async or iterator method this state machine's MoveNext was made from, as its PDB tells.</summary>
      public uint? KickoffMethod => (method as Debugger.Common.ManagedSymbols.PdbSymbols.ManagedPdbSymbolMethod)?.KickoffMethod;

      public IReadOnlyCollection<ManagedSymbolMethodDocument> Documents => Visible(method).Select(p => p.Document.URL).Distinct()
        .Select(url => new ManagedSymbolMethodDocument(url, AllMethods(method.Reader).Where(m => Visible(m).Any(p => p.Document.URL == url))))
        .ToList();

      /// <summary>The last visible sequence point starting at or before the offset.</summary>
      public DebugSequencePoint GetCurrentSequencePoint(uint ilOffset) =>
        Visible(method).Where(p => p.IlOffset <= ilOffset).OrderBy(p => p.IlOffset).LastOrDefault();

      /// <summary>The line is between the method's first and last source lines.</summary>
      public bool IsInside(int line) => Visible(method).Any() && Visible(method).Min(p => p.StartLine) <= line && line <= Visible(method).Max(p => p.EndLine);
    }

    private static IEnumerable<IManagedSymbolMethod> AllMethods(IManagedSymbolReader reader) =>
      reader is Debugger.Common.ManagedSymbols.PdbSymbols.IManagedPdbSymbolReaderInternal pdb
        ? pdb.DebugData.Methods.Select(m => (IManagedSymbolMethod) new Debugger.Common.ManagedSymbols.PdbSymbols.ManagedPdbSymbolMethod(m, reader))
        : Enumerable.Empty<IManagedSymbolMethod>();
  }
}
