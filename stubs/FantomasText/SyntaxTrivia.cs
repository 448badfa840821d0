// Stand-in for the trivia records of Fantomas' copy of the F# compiler (Fantomas.FCS.SyntaxTrivia):
// hands on to FSharp.Compiler.Service's record of the same name.
using Fantomas.FCS.Text;

namespace Fantomas.FCS.SyntaxTrivia
{
  public sealed class SynTypeConstraintWhereTyparNotSupportsNullTrivia
  {
    public readonly FSharp.Compiler.SyntaxTrivia.SynTypeConstraintWhereTyparNotSupportsNullTrivia Fcs;

    public SynTypeConstraintWhereTyparNotSupportsNullTrivia(Range colonRange, Range notRange) =>
      Fcs = new FSharp.Compiler.SyntaxTrivia.SynTypeConstraintWhereTyparNotSupportsNullTrivia(colonRange.Fcs, notRange.Fcs);

    public override string ToString() => Fcs.ToString();
  }
}
