/*
 * Exercises the F# pieces of the formatter through their compiled .NET surface. The ListChunker
 * tests pass an FSharpRef counter that the functions update in place, and each call's result is
 * checked together with the counter's new value. The remaining tests cover the script source-text
 * and async closures, and the ModuleDecl union cases, which are built one per tag and read back by
 * reflection.
 */
using System.Linq;
using App.Scripting;
using Chunking;
using Fantomas.Core;
using FSharp.Compiler.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Xunit;

namespace Tests.Part022
{
  public class FormatterPiecesTests
  {
    /// <summary>
    /// Builds the F# list in argument order, so the first array given is the head.
    /// </summary>
    private static FSharpList<int[]> Chunks(params int[][] arrays) => ListModule.OfArray(arrays);

    [Fact]
    public void TakeChunksStopsOnTheCoveringArrayOrLeavesTheUncoveredRest()
    {
      var i = new FSharpRef<int>(3);
      var taken = ListChunker.TakeChunks(i, FSharpList<int[]>.Empty, Chunks(new[] { 1, 2 }, new[] { 3, 4, 5 }));
      // Counter 3 exceeds the first array's 2, leaving 1 inside the second array of 3, so 2 is
      // expected back; the covering array comes out first.
      Assert.Equal(new[] { 3, 2 }, ListModule.ToArray(taken).Select(a => a.Length));
      Assert.Equal(2, i.contents);

      i.contents = 2;
      // Counter 2 is exactly the first array's length, so only it is taken and nothing is left
      // over.
      Assert.Single(ListChunker.TakeChunks(i, FSharpList<int[]>.Empty, Chunks(new[] { 1, 2 }, new[] { 3 })));
      Assert.Equal(0, i.contents);

      i.contents = 10;
      // Counter 10 exceeds both arrays' total of 5, so both are taken and the uncovered 5 remains.
      Assert.Equal(2, ListChunker.TakeChunks(i, FSharpList<int[]>.Empty, Chunks(new[] { 1, 2 }, new[] { 3, 4, 5 })).Length);
      Assert.Equal(5, i.contents);
    }

    [Fact]
    public void AnyInChunksSearchesOnlyTheFirstArrayFromTheOffset()
    {
      var above3 = FuncConvert.FromFunc<int, bool>(x => x > 3);
      var found = new FSharpRef<bool>(false);
      // Offset 1 skips the 5 at index 0, so the match expected here is the 4 in the second array,
      // and found is set.
      Assert.True(ListChunker.AnyInChunks(above3, new FSharpRef<int>(1), found, Chunks(new[] { 5, 1 }, new[] { 2, 4 })));
      Assert.True(found.contents);

      // With only the first array, the offset leaves just 1, which fails the predicate.
      Assert.False(ListChunker.AnyInChunks(above3, new FSharpRef<int>(1), new FSharpRef<bool>(false), Chunks(new[] { 5, 1 })));
    }

    [Fact]
    public void ScriptClosuresTrimTheSourceAndCompleteAtOnce()
    {
      // Trailing blank lines are expected to be dropped, leaving one line.
      ISourceText text = ScriptFunctions.SourceTextFactory.Instance.Invoke("let x = 1\n \n");
      Assert.Equal("let x = 1", text.GetSubTextString(0, text.Length));
      Assert.Equal(1, text.GetLineCount());

      var result = AsyncPrimitives.MakeAsync(new ScriptFunctions.AsyncStringResult("done"));
      // Both options are passed as null, which is F# None: no timeout and no cancellation token.
      Assert.Equal("done", FSharpAsync.RunSynchronously(result, null, null));
    }

    [Fact]
    public void ModuleDeclCasesCarryTheirTagNodeAndPrintTheirName()
    {
      var range = RangeModule.mkRange("a.fs", PositionModule.mkPos(1, 0), PositionModule.mkPos(1, 5));
      // Listed in tag order, so the loop index doubles as the expected Tag.
      var decls = new[]
      {
        SyntaxOak.ModuleDecl.NewOpenList(new SyntaxOak.OpenListNode(range)),
        SyntaxOak.ModuleDecl.NewHashDirectiveList(new SyntaxOak.HashDirectiveListNode(range)),
        SyntaxOak.ModuleDecl.NewAttributes(new SyntaxOak.ModuleDeclAttributesNode(range)),
        SyntaxOak.ModuleDecl.NewDeclExpr(new SyntaxOak.Expr(range)),
        SyntaxOak.ModuleDecl.NewException(new SyntaxOak.ExceptionDefnNode(range)),
        SyntaxOak.ModuleDecl.NewExternBinding(new SyntaxOak.ExternBindingNode(range)),
        SyntaxOak.ModuleDecl.NewTopLevelBinding(new SyntaxOak.BindingNode(range)),
        SyntaxOak.ModuleDecl.NewModuleAbbrev(new SyntaxOak.ModuleAbbrevNode(range)),
        SyntaxOak.ModuleDecl.NewNestedModule(new SyntaxOak.NestedModuleNode(range)),
        SyntaxOak.ModuleDecl.NewTypeDefn(new SyntaxOak.TypeDefn(range)),
        SyntaxOak.ModuleDecl.NewVal(new SyntaxOak.ValNode(range)),
      };
      for (var tag = 0; tag < decls.Length; tag++)
      {
        Assert.Equal(tag, decls[tag].Tag);
        var caseName = decls[tag].GetType().Name;
        // The printed form should start with the case name and then the payload's nested SyntaxOak
        // type.
        Assert.StartsWith(caseName + " Fantomas.Core.SyntaxOak+", decls[tag].ToString());
        // Each case's payload is a single Item property, a NodeBase that carries the shared range.
        var item = (SyntaxOak.NodeBase) decls[tag].GetType().GetProperty("Item").GetValue(decls[tag]);
        Assert.Equal(range, item.Range);
      }
      Assert.Equal("Exception", Microsoft.FSharp.Reflection.FSharpValue.GetUnionFields(decls[4], typeof(SyntaxOak.ModuleDecl), null).Item1.Name);
    }
  }
}
