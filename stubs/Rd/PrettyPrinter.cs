// Stand-in for the pretty printer of the protocol framework (JetBrains.Rd.Util): indented text
// that models and values print themselves into, on many lines or on one.
using System;
using System.Collections;
using System.Text;

namespace JetBrains.Rd.Util
{
  public interface IPrintable
  {
    void Print(PrettyPrinter printer);
  }

  public class PrettyPrinter
  {
    private readonly StringBuilder myBuilder = new StringBuilder();
    private int myIndent;
    private bool myLineStart = true;

    public void Print(string text)
    {
      if (myLineStart && text.Length > 0)
      {
        myBuilder.Append(' ', IndentWidth * myIndent);
        myLineStart = false;
      }
      myBuilder.Append(text);
    }

    public void Println(string text = "")
    {
      Print(text);
      myBuilder.Append(LineBreak);
      myLineStart = true;
    }

    public IDisposable IndentCookie()
    {
      myIndent++;
      return new Lifetimes.DisposeAction(() => myIndent--);
    }

    protected virtual int IndentWidth => 2;
    protected virtual string LineBreak => Environment.NewLine;
    public override string ToString() => myBuilder.ToString();
  }

  /// <summary>Prints everything on one line: line breaks become spaces, no indent.</summary>
  public class SingleLinePrettyPrinter : PrettyPrinter
  {
    protected override int IndentWidth => 0;
    protected override string LineBreak => " ";
  }

  public static class PrintableEx
  {
    public static void PrintEx<T>(this T value, PrettyPrinter printer)
    {
      switch (value)
      {
        case null: printer.Print("<null>"); break;
        case IPrintable printable: printable.Print(printer); break;
        case string text: printer.Print("\"" + text + "\""); break;
        case IEnumerable items:
          printer.Print("[");
          var first = true;
          foreach (var item in items)
          {
            if (!first) printer.Print(", ");
            first = false;
            item.PrintEx(printer);
          }
          printer.Print("]");
          break;
        default: printer.Print(value.ToString()); break;
      }
    }

    public static string PrintToString(this IPrintable printable)
    {
      var printer = new PrettyPrinter();
      printable.Print(printer);
      return printer.ToString();
    }
  }
}
