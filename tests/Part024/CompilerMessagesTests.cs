using System;
using System.Linq;
using Fantomas.FCS.Syntax;
using Fantomas.FCS.SyntaxTrivia;
using Fantomas.FCS.Text;
using FSComp;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Reflection;
using Xunit;
using Range = Fantomas.FCS.Text.Range;

namespace Tests.Part024
{
  public class CompilerMessagesTests
  {
    /// <summary>
    /// Builds test fixtures and checks F# compiler messages and syntax unions through their
    /// generated .NET API. Message functions return a tuple of message number and text. Deferred
    /// messages receive a renderer that turns RichText arguments into strings. Union tests build
    /// each case, by reflection where needed, and compare Tag, Range, Is properties and printed
    /// form.
    /// </summary>
    private static RichText Rich(string text) => RichTextModule.ofTag(TextTag.Text, text);

    /// <summary>
    /// A one-line range on the given line, columns 0 to 4, printed as (line,0--line,4).
    /// </summary>
    private static Range At(int line) => new Range("a.fs", new Position(line, 0), new Position(line, 4));

    [Fact]
    public void NumberedMessagesFillTheirStoredPatternAsItStands()
    {
      var message = SR.etTooManyStaticParameters(5, 2, 3);
      Assert.Equal(3148, message.Item1);
      // The expected text is the stored pattern with the three numbers substituted in order.
      Assert.Equal(",,,5,,,2,,,3,,,", message.Item2.ToString());

      Assert.Equal(794, CompilerMessages.tcDoBangIllegalInSequenceExpression().Item1);
      // Only the prefix is compared, so the rest of that message may change.
      Assert.StartsWith("4,,,17,,,5,,,32", CompilerMessages.chkLimitationsOfBaseKeyword().Item2.ToString());
      Assert.Equal(",,,x,,,", SR.ilDynamicInvocationNotSupported("x"));
      // A {0} placeholder with no arguments makes the formatting throw, as string.Format does.
      Assert.Throws<FormatException>(() => CompilerMessages.FormatMessage("k", ",,,{0},,,", new object[0]));
    }

    [Fact]
    public void DeferredMessagesRenderTheirRichArgumentsWhenInvoked()
    {
      var renderer = FuncConvert.FromFunc<RichText, string>(text => "<" + text + ">");
      // The RichText argument is rendered only when Invoke supplies the renderer, which wraps it
      // in angle brackets.
      var deferred = new SR.UnableToParseFormatStringMessage(Rich("%q")).Invoke(renderer);
      Assert.Equal(741, deferred.Item1);
      Assert.Equal(",,,<%q>,,,", deferred.Item2.ToString());

      var rich = SR.csMemberSignatureMismatchArity(Rich("M"), 1, 2, Rich("T"));
      var plain = SR.csMemberSignatureMismatchArity("M", 1, 2, "T");
      // The RichText overload must give the same number and text as the plain-string one.
      Assert.Equal((501, plain.Item2.ToString()), (rich.Item1, rich.Item2.ToString()));
      Assert.Equal(",,,x,,,", SR.ilDynamicInvocationNotSupported(Rich("x")).ToString());
    }

    [Fact]
    public void SynTypeConstraintCasesKeepTheirTagAndRangeAndPrintTheirName()
    {
      var cases = FSharpType.GetUnionCases(typeof(SynTypeConstraint), null);
      Assert.Equal(13, cases.Length);
      foreach (var unionCase in cases)
      {
        // Tag + 1 gives each case a distinct line, so Range can be traced to that case's own
        // field.
        var range = At(unionCase.Tag + 1);
        var args = unionCase.GetFields().Select(field => field.PropertyType switch
        {
          var t when t == typeof(Range) => range,
          var t when t == typeof(SynTypar) => SynTypar.NewSynTypar("T", At(90)),
          var t when t == typeof(SynType) => SynType.NewLongIdent("int", At(91)),
          var t when t == typeof(SynMemberSig) => SynMemberSig.NewMember("M", At(92)),
          var t when t == typeof(SynTypeConstraintWhereTyparNotSupportsNullTrivia) => new SynTypeConstraintWhereTyparNotSupportsNullTrivia(At(93), At(94)),
          _ => (object) ListModule.OfArray(new[] { SynType.NewLongIdent("int", At(91)) }),
        }).ToArray();
        var constraint = (SynTypeConstraint) FSharpValue.MakeUnion(unionCase, args, null);

        Assert.Equal(unionCase.Tag, constraint.Tag);
        // Range must come from the case's Range field, not from the ranges inside its other
        // fields.
        Assert.Equal(range, constraint.Range);
        Assert.True((bool) typeof(SynTypeConstraint).GetProperty("Is" + unionCase.Name).GetValue(constraint));
        // Newlines are flattened so multi-line printing still starts with the case name.
        Assert.StartsWith(unionCase.Name + " ", constraint.ToString().Replace("\n", " "));
      }
      var valueType = SynTypeConstraint.NewWhereTyparIsValueType(SynTypar.NewSynTypar("T", At(2)), At(1));
      Assert.Equal("WhereTyparIsValueType (SynTypar (\"T\", (2,0--2,4)), (1,0--1,4))", valueType.ToString());
    }

    [Fact]
    public void AnonRecordFieldOrSpreadTakesTheRangeOfWhatItHolds()
    {
      var separator = FSharpOption<Tuple<Range, FSharpOption<Position>>>.Some(Tuple.Create(At(3), FSharpOption<Position>.None));
      var field = SynExprAnonRecordFieldOrSpread.NewField(SynExprAnonRecordField.NewSynExprAnonRecordField("X", At(1)), separator);
      // Passing null gives an F# None separator.
      var spread = SynExprAnonRecordFieldOrSpread.NewSpread(SynExprSpread.NewSynExprSpread("r", At(2)), null);

      Assert.Equal((0, At(1), false), (field.Tag, field.Range, field.IsSpread));
      Assert.Equal((1, At(2), true), (spread.Tag, spread.Range, spread.IsSpread));
      Assert.Equal("Spread (SynExprSpread (\"r\", (2,0--2,4)), None)", spread.ToString());
      Assert.StartsWith("Field (SynExprAnonRecordField (\"X\", (1,0--1,4)), Some ((3,0--3,4), None))", field.ToString().Replace("\n", "").Replace("  ", ""));
    }

    [Fact]
    public void ParsedHashDirectiveIsOneCaseWithItsRange()
    {
      var directive = ParsedHashDirective.NewParsedHashDirective("r", ListModule.OfArray(new[] { ParsedHashDirectiveArgument.NewString("x.dll", At(1)) }), At(2));
      // The one case has tag 0 and keeps its fields as lower-case ident and range.
      Assert.Equal((0, "r", At(2)), (directive.Tag, directive.ident, directive.range));
      Assert.Equal("ParsedHashDirective (\"r\", [String (\"x.dll\", (1,0--1,4))], (2,0--2,4))", directive.ToString());
    }
  }
}
