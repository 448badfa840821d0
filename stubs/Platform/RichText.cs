// Stand-in for the platform's rich text (JetBrains.UI.RichText): text kept as plain strings, a block
// being its lines; markdown is taken as plain text.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace JetBrains.UI.RichText
{
  public class RichText
  {
    private readonly StringBuilder myText = new StringBuilder();

    public RichText() { }
    public RichText(string text) { myText.Append(text); }

    public string Text => myText.ToString();
    public bool IsEmpty => myText.Length == 0;

    public RichText Append(string text)
    {
      myText.Append(text);
      return this;
    }

    public RichText Append(RichText text) => Append(text?.Text);

    public static implicit operator RichText(string text) => new RichText(text);
    public override string ToString() => Text;
  }

  public class RichTextBlock
  {
    private readonly List<RichText> myLines = new List<RichText>();

    public RichTextBlock() { }
    public RichTextBlock(RichText text) { Add(text); }

    public IReadOnlyList<RichText> Lines => myLines;

    public RichTextBlock Add(RichText line)
    {
      myLines.Add(line);
      return this;
    }

    public void AddEmptyLine() => myLines.Add(new RichText());

    public override string ToString() => string.Join("\n", myLines.Select(l => l.Text));
  }

  public static class RichTextEx
  {
    public static RichText FromMarkdown(this string markdown, params object[] args) => new RichText(args.Length == 0 ? markdown : string.Format(markdown, args));

    /// <summary>The text followed by the other one, the separator between them.</summary>
    public static RichText With(this RichText text, RichText other, string separator) => new RichText(text.Text).Append(separator).Append(other);
  }
}
