// Stand-in for the text types of Fantomas' copy of the F# compiler (Fantomas.FCS.Text): positions,
// ranges and tags hand on to FSharp.Compiler.Service's own ones; rich text is a list of its tagged texts.
using System;
using System.Linq;
using FSharp.Compiler.Text;
using Microsoft.FSharp.Core;

namespace Fantomas.FCS.Text
{
  public readonly struct Position
  {
    public readonly FSharp.Compiler.Text.Position Fcs;

    public Position(int line, int column) => Fcs = PositionModule.mkPos(line, column);

    public override string ToString() => Fcs.ToString();
  }

  public readonly struct Range
  {
    public readonly FSharp.Compiler.Text.Range Fcs;

    public Range(string fileName, Position start, Position end) => Fcs = RangeModule.mkRange(fileName, start.Fcs, end.Fcs);

    public override string ToString() => Fcs.ToString();
  }

  public readonly struct TextTag
  {
    public readonly FSharp.Compiler.Text.TextTag Fcs;

    private TextTag(FSharp.Compiler.Text.TextTag fcs) => Fcs = fcs;

    public static TextTag Text => new TextTag(FSharp.Compiler.Text.TextTag.Text);
  }

  /// <summary>
  /// A message as tagged fragments; printed, the fragments' texts joined.
  /// </summary>
  public sealed class RichText
  {
    public readonly TaggedText[] Fragments;

    public RichText(params TaggedText[] fragments) => Fragments = fragments;

    public override string ToString() => string.Concat(Fragments.Select(fragment => fragment.Text));
  }

  public static class RichTextModule
  {
    public static RichText ofTag(TextTag tag, string text) => new RichText(new TaggedText(tag.Fcs, text));
  }

  /// <summary>
  /// Builds a deferred message: gives it a renderer that prints each rich argument as its plain text.
  /// </summary>
  public static class RichMessage
  {
    private static readonly FSharpFunc<RichText, string> ourRenderer = FuncConvert.FromFunc<RichText, string>(text => text.ToString());

    public static Tuple<int, RichText> numbered(FSharpFunc<FSharpFunc<RichText, string>, Tuple<int, RichText>> message) => message.Invoke(ourRenderer);

    public static RichText text(FSharpFunc<FSharpFunc<RichText, string>, string> message) => RichTextModule.ofTag(TextTag.Text, message.Invoke(ourRenderer));
  }
}
