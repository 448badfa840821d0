namespace JetBrains.ReSharper.Plugins.FSharp.Fantomas.Client
{
  using System;
  using System.Collections.Generic;
  using JetBrains.Lifetimes;
  using JetBrains.Rd;
  using JetBrains.Rd.Base;
  using JetBrains.Rd.Impl;
  using JetBrains.Rd.Tasks;
  using JetBrains.Rd.Util;

  /// <summary>
  /// What every format request carries. A request is written with its type, then the fields of
  /// this class, then its own; a request type the reader does not know is read as
  /// RdFantomasFormatArgs_Unknown from the fields of this class.
  /// </summary>
  public abstract class RdFantomasFormatArgs
  {
    public String FileName {get; private set;}
    public String Source {get; private set;}
    public String[] FormatConfig {get; private set;}
    public RdFcsParsingOptions ParsingOptions {get; private set;}
    public String NewLineText {get; private set;}
    public RdFcsPos CursorPosition {get; private set;}

    protected RdFantomasFormatArgs(String fileName, String source, String[] formatConfig, RdFcsParsingOptions parsingOptions, String newLineText, RdFcsPos cursorPosition)
    {
      // Only the cursor may be missing: Equals, GetHashCode and Write of every request type use
      // the other fields without a null check.
      if (fileName == null) throw new ArgumentNullException("fileName");
      if (source == null) throw new ArgumentNullException("source");
      if (formatConfig == null) throw new ArgumentNullException("formatConfig");
      if (parsingOptions == null) throw new ArgumentNullException("parsingOptions");
      if (newLineText == null) throw new ArgumentNullException("newLineText");

      FileName = fileName;
      Source = source;
      FormatConfig = formatConfig;
      ParsingOptions = parsingOptions;
      NewLineText = newLineText;
      CursorPosition = cursorPosition;
    }

    public static CtxReadDelegate<RdFantomasFormatArgs> Read = (ctx, reader) => ctx.Serializers.ReadPolymorphic<RdFantomasFormatArgs>(ctx, reader);

    public static CtxWriteDelegate<RdFantomasFormatArgs> Write = (ctx, writer, value) => ctx.Serializers.WritePolymorphic(ctx, writer, value);
  }

  /// <summary>
  /// <p>Model 'FantomasProtocol': the formatter process answers formatCode with the formatted
  /// text.</p>
  /// </summary>
  public class FantomasProtocolModel : RdExtBase
  {
    private readonly RdCall<RdFantomasFormatArgs, String> _FormatCode;
    public IRdCall<RdFantomasFormatArgs, String> FormatCode => _FormatCode;

    public FantomasProtocolModel(Lifetime lifetime, IProtocol protocol)
    {
      _FormatCode = new RdCall<RdFantomasFormatArgs, String>(RdFantomasFormatArgs.Read, RdFantomasFormatArgs.Write, Serializers.ReadString, Serializers.WriteString);
      BindableChildren.Add(new KeyValuePair<string, object>("formatCode", _FormatCode));
      BindProtocolModel(protocol, "FantomasProtocolModel", lifetime);
    }

    protected override Action<ISerializers> Register => RegisterDeclaredTypesSerializers;

    public static void RegisterDeclaredTypesSerializers(ISerializers serializers)
    {
      serializers.Register(RdFantomasFormatDocumentArgs.Read, RdFantomasFormatDocumentArgs.Write);
      serializers.Register(RdFantomasFormatSelectionArgs.Read, RdFantomasFormatSelectionArgs.Write);
      serializers.Register(RdFantomasFormatArgs_Unknown.Read, RdFantomasFormatArgs_Unknown.Write);
    }

    public override void Print(PrettyPrinter printer)
    {
      printer.Println("FantomasProtocolModel (");
      using (printer.IndentCookie()) {
        printer.Print("formatCode = "); _FormatCode.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
  }
}
