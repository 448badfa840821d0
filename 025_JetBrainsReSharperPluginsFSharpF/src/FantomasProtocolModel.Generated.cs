/*
 * Defines the immutable value types that an Rd protocol carries for formatting F# source. Three
 * argument types share a file name, source text, config strings, parsing options, newline text and
 * an optional cursor position; the selection variant adds a range. Each type pairs a constructor
 * with static Read and Write delegates that move fields in one fixed order, so the receiving side
 * must consume them in exactly that order. Equality is by content and per concrete type, with
 * arrays compared element by element, and every hash folds fields with a multiply-by-31 scheme.
 */
namespace JetBrains.ReSharper.Plugins.FSharp.Fantomas.Client
{
  using System;
  using System.Linq;
  using JetBrains.Annotations;
  using JetBrains.Collections;
  using JetBrains.Collections.Viewable;
  using JetBrains.Diagnostics;
  using JetBrains.Lifetimes;
  using JetBrains.Rd;
  using JetBrains.Rd.Base;
  using JetBrains.Rd.Impl;
  using JetBrains.Rd.Tasks;
  using JetBrains.Rd.Util;
  using JetBrains.Serialization;
  
  /// <summary>
  /// <p>Model &#039;FantomasProtocol&#039;, please do not change.</p>
  /// </summary>
  public sealed class RdFantomasFormatArgs_Unknown : RdFantomasFormatArgs
  {
    //constructors
    public RdFantomasFormatArgs_Unknown(String fileName, String source, String[] formatConfig, RdFcsParsingOptions parsingOptions, String newLineText, RdFcsPos cursorPosition) : base(fileName, source, formatConfig, parsingOptions,newLineText,cursorPosition)
    {
    }
    
    //equals and hash code
    public override bool Equals(object obj)
    {
      // A null argument is never equal, and a reference to the same instance is equal without
      // comparing any field.
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The exact runtime type must match, so an Unknown and a Document args instance holding
      // identical fields are not equal, even though both derive from RdFantomasFormatArgs.
      if (obj.GetType() != GetType()) return false;
      return Equals((RdFantomasFormatArgs_Unknown) obj);
    }
    /// <summary>
    /// The typed overload does the field comparison and is also used directly by callers that
    /// already hold this type.
    /// </summary>
    public bool Equals(RdFantomasFormatArgs_Unknown other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      
      // Arrays are compared with SequenceEqual, so two distinct arrays holding the same strings in
      // the same order are equal, while ["a","b"] and ["b","a"] are not. The static Equals used
      // for the position treats two null cursors as equal.
      return FileName == other.FileName && Source == other.Source && FormatConfig.SequenceEqual(other.FormatConfig) && Equals(ParsingOptions, other.ParsingOptions) && NewLineText == other.NewLineText && Equals(CursorPosition, other.CursorPosition);
    }
    public override int GetHashCode()
    {
      // unchecked makes the repeated multiply-and-add wrap around on overflow instead of throwing
      // when the project compiles with overflow checking on.
      unchecked
      {
        // Each step multiplies the running value by 31 before adding the next field's hash, so
        // swapping two fields' values usually changes the result.
        var hash = 0;
        hash = hash * 31 + FileName.GetHashCode();
        hash = hash * 31 + Source.GetHashCode();
        // Equals compares this array element by element, so for equal objects to hash alike this
        // term has to depend on the contents rather than on the array reference.
        hash = hash * 31 + FormatConfig.ContentHashCode();
        hash = hash * 31 + ParsingOptions.GetHashCode();
        hash = hash * 31 + NewLineText.GetHashCode();
        // A missing cursor adds 0, so two instances that differ only by both lacking a cursor
        // still hash the same, matching Equals.
        hash = hash * 31 + (CursorPosition != null ? CursorPosition.GetHashCode() : 0);
        return hash;
      }
    }
    
    //custom toString
    public void Print(PrettyPrinter printer)
    {
      printer.Println("RdFantomasFormatArgs_Unknown (");
      // The cookie indents the field lines and restores the indentation when disposed, before the
      // closing parenthesis is printed.
      using (printer.IndentCookie()) {
        printer.Print("fileName = "); FileName.PrintEx(printer); printer.Println();
        printer.Print("source = "); Source.PrintEx(printer); printer.Println();
        printer.Print("formatConfig = "); FormatConfig.PrintEx(printer); printer.Println();
        printer.Print("parsingOptions = "); ParsingOptions.PrintEx(printer); printer.Println();
        printer.Print("newLineText = "); NewLineText.PrintEx(printer); printer.Println();
        printer.Print("cursorPosition = "); CursorPosition.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      // ToString reuses Print, so the text form lists the same fields in the same order as the
      // printed form.
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    /// <summary>
    /// Read has to consume fields in exactly the order Write emits them; moving one field on either
    /// side shifts every later field and breaks decoding.
    /// </summary>
    public static CtxReadDelegate<RdFantomasFormatArgs_Unknown> Read = (ctx, reader) =>
    {
      var fileName = reader.ReadString();
      var source = reader.ReadString();
      // ReadStringArray is a static field declared below this one. That works because the lambda
      // reads it only when invoked, after all static initializers have run; calling it directly in
      // an initializer above its declaration would find it null.
      var formatConfig = ReadStringArray(ctx, reader);
      var parsingOptions = RdFcsParsingOptions.Read(ctx, reader);
      var newLineText = reader.ReadString();
      // The cursor may be absent on the wire, so it goes through the nullable wrapper, which can
      // yield null; the other fields use plain readers.
      var cursorPosition = ReadRdFcsPosNullable(ctx, reader);
      var result = new RdFantomasFormatArgs_Unknown(fileName,source,formatConfig,parsingOptions,newLineText,cursorPosition);
      return result;
    };
    
    /// <summary>
    /// Builds an array reader from the per-element string reader, so element handling is defined
    /// once and reused.
    /// </summary>
    public static CtxReadDelegate<String[]> ReadStringArray = SerializersEx.Array(Serializers.ReadString);
    
    /// <summary>
    /// Wraps RdFcsPos.Read so the value read can be null.
    /// </summary>
    public static CtxReadDelegate<RdFcsPos> ReadRdFcsPosNullable = SerializersEx.NullableClass(RdFcsPos.Read);
    
    /// <summary>
    /// The field order here defines the wire layout: file name, source, config, parsing options,
    /// newline text, then the optional cursor.
    /// </summary>
    public static CtxWriteDelegate<RdFantomasFormatArgs_Unknown> Write = (ctx, writer, value) =>
    {
      writer.Write(value.FileName);
      writer.Write(value.Source);
      WriteStringArray(ctx, writer, value.FormatConfig);
      RdFcsParsingOptions.Write(ctx, writer, value.ParsingOptions);
      writer.Write(value.NewLineText);
      // The nullable writer must be paired with ReadRdFcsPosNullable on the reading side; mixing
      // it with the plain RdFcsPos reader would misread the stream.
      WriteRdFcsPosNullable(ctx, writer, value.CursorPosition);
    };
    
    /// <summary>
    /// Array writer built from the per-element string writer; it mirrors ReadStringArray.
    /// </summary>
    public static CtxWriteDelegate<String[]> WriteStringArray = SerializersEx.Array(Serializers.WriteString);
    
    /// <summary>
    /// Counterpart of ReadRdFcsPosNullable, used so a null cursor can be written.
    /// </summary>
    public static CtxWriteDelegate<RdFcsPos> WriteRdFcsPosNullable = SerializersEx.NullableClass(RdFcsPos.Write);
  }
}
namespace JetBrains.ReSharper.Plugins.FSharp.Fantomas.Client
{
  using System;
  using System.Linq;
  using JetBrains.Annotations;
  using JetBrains.Collections;
  using JetBrains.Collections.Viewable;
  using JetBrains.Diagnostics;
  using JetBrains.Lifetimes;
  using JetBrains.Rd;
  using JetBrains.Rd.Base;
  using JetBrains.Rd.Impl;
  using JetBrains.Rd.Tasks;
  using JetBrains.Rd.Util;
  using JetBrains.Serialization;
  
  /// <summary>
  /// <p>Model &#039;FantomasProtocol&#039;, please do not change.</p>
  /// </summary>
  public sealed class RdFantomasFormatDocumentArgs : RdFantomasFormatArgs
  {
    //constructors
    public RdFantomasFormatDocumentArgs(String fileName, String source, String[] formatConfig, RdFcsParsingOptions parsingOptions, String newLineText, RdFcsPos cursorPosition) : base(fileName, source, formatConfig, parsingOptions,newLineText,cursorPosition)
    {
    }
    
    //equals and hash code
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The exact type check keeps this type distinct from RdFantomasFormatArgs_Unknown, whose
      // fields and comparison are identical.
      if (obj.GetType() != GetType()) return false;
      return Equals((RdFantomasFormatDocumentArgs) obj);
    }
    public bool Equals(RdFantomasFormatDocumentArgs other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      
      // Same field-by-field rule as the Unknown variant: config arrays compared by content, and
      // the cursor compared through static Equals so that null matches null.
      return FileName == other.FileName && Source == other.Source && FormatConfig.SequenceEqual(other.FormatConfig) && Equals(ParsingOptions, other.ParsingOptions) && NewLineText == other.NewLineText && Equals(CursorPosition, other.CursorPosition);
    }
    public override int GetHashCode()
    {
      // Hash terms are folded in the same field order that Equals compares them, with arithmetic
      // allowed to wrap.
      unchecked
      {
        var hash = 0;
        hash = hash * 31 + FileName.GetHashCode();
        hash = hash * 31 + Source.GetHashCode();
        hash = hash * 31 + FormatConfig.ContentHashCode();
        hash = hash * 31 + ParsingOptions.GetHashCode();
        hash = hash * 31 + NewLineText.GetHashCode();
        // A null cursor contributes 0 instead of calling GetHashCode on null.
        hash = hash * 31 + (CursorPosition != null ? CursorPosition.GetHashCode() : 0);
        return hash;
      }
    }
    
    //custom toString
    public void Print(PrettyPrinter printer)
    {
      printer.Println("RdFantomasFormatDocumentArgs (");
      // The field lines print inside the indent cookie; the closing parenthesis prints after it is
      // disposed.
      using (printer.IndentCookie()) {
        printer.Print("fileName = "); FileName.PrintEx(printer); printer.Println();
        printer.Print("source = "); Source.PrintEx(printer); printer.Println();
        printer.Print("formatConfig = "); FormatConfig.PrintEx(printer); printer.Println();
        printer.Print("parsingOptions = "); ParsingOptions.PrintEx(printer); printer.Println();
        printer.Print("newLineText = "); NewLineText.PrintEx(printer); printer.Println();
        printer.Print("cursorPosition = "); CursorPosition.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    /// <summary>
    /// Produces the same byte layout as RdFantomasFormatArgs_Unknown.Write. Nothing in these bytes
    /// tells the two types apart, so which Read runs is decided by whoever selects the delegate.
    /// </summary>
    public static CtxReadDelegate<RdFantomasFormatDocumentArgs> Read = (ctx, reader) =>
    {
      var fileName = reader.ReadString();
      var source = reader.ReadString();
      var formatConfig = ReadStringArray(ctx, reader);
      var parsingOptions = RdFcsParsingOptions.Read(ctx, reader);
      var newLineText = reader.ReadString();
      // The cursor is read through the nullable wrapper because Write may have emitted a null.
      var cursorPosition = ReadRdFcsPosNullable(ctx, reader);
      var result = new RdFantomasFormatDocumentArgs(fileName,source,formatConfig,parsingOptions,newLineText,cursorPosition);
      return result;
    };
    
    /// <summary>
    /// Each class keeps its own copies of these helper delegates, so changing the array format here
    /// does not change the sibling types.
    /// </summary>
    public static CtxReadDelegate<String[]> ReadStringArray = SerializersEx.Array(Serializers.ReadString);
    
    public static CtxReadDelegate<RdFcsPos> ReadRdFcsPosNullable = SerializersEx.NullableClass(RdFcsPos.Read);
    
    /// <summary>
    /// Field order must stay in step with Read above.
    /// </summary>
    public static CtxWriteDelegate<RdFantomasFormatDocumentArgs> Write = (ctx, writer, value) =>
    {
      writer.Write(value.FileName);
      writer.Write(value.Source);
      WriteStringArray(ctx, writer, value.FormatConfig);
      RdFcsParsingOptions.Write(ctx, writer, value.ParsingOptions);
      writer.Write(value.NewLineText);
      WriteRdFcsPosNullable(ctx, writer, value.CursorPosition);
    };
    
    public static CtxWriteDelegate<String[]> WriteStringArray = SerializersEx.Array(Serializers.WriteString);
    
    public static CtxWriteDelegate<RdFcsPos> WriteRdFcsPosNullable = SerializersEx.NullableClass(RdFcsPos.Write);
  }
}
namespace JetBrains.ReSharper.Plugins.FSharp.Fantomas.Client
{
  using System;
  using System.Linq;
  using JetBrains.Annotations;
  using JetBrains.Collections;
  using JetBrains.Collections.Viewable;
  using JetBrains.Diagnostics;
  using JetBrains.Lifetimes;
  using JetBrains.Rd;
  using JetBrains.Rd.Base;
  using JetBrains.Rd.Impl;
  using JetBrains.Rd.Tasks;
  using JetBrains.Rd.Util;
  using JetBrains.Serialization;
  
  /// <summary>
  /// <p>Model &#039;FantomasProtocol&#039;, please do not change.</p>
  /// </summary>
  public sealed class RdFantomasFormatSelectionArgs : RdFantomasFormatArgs
  {
    /// <summary>
    /// The only field beyond the inherited ones. Its setter is private, so it is fixed once the
    /// constructor sets it.
    /// </summary>
    public RdFcsRange Range {get; private set;}
    
    //constructors
    public RdFantomasFormatSelectionArgs(RdFcsRange range, String fileName, String source, String[] formatConfig, RdFcsParsingOptions parsingOptions, String newLineText, RdFcsPos cursorPosition) : base(fileName, source, formatConfig, parsingOptions,newLineText,cursorPosition)
    {
      // Only the range is checked here; the inherited fields are passed on to the base constructor
      // unchanged.
      if (range == null) throw new ArgumentNullException("range");
      
      Range = range;
    }
    
    //equals and hash code
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != GetType()) return false;
      return Equals((RdFantomasFormatSelectionArgs) obj);
    }
    public bool Equals(RdFantomasFormatSelectionArgs other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      
      // The range is compared first, so two selections over different ranges short-circuit before
      // any source text is compared.
      return Equals(Range, other.Range) && FileName == other.FileName && Source == other.Source && FormatConfig.SequenceEqual(other.FormatConfig) && Equals(ParsingOptions, other.ParsingOptions) && NewLineText == other.NewLineText && Equals(CursorPosition, other.CursorPosition);
    }
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        // The range is the first hash term, so it is multiplied by 31 once for each of the six
        // fields that follow.
        hash = hash * 31 + Range.GetHashCode();
        hash = hash * 31 + FileName.GetHashCode();
        hash = hash * 31 + Source.GetHashCode();
        hash = hash * 31 + FormatConfig.ContentHashCode();
        hash = hash * 31 + ParsingOptions.GetHashCode();
        hash = hash * 31 + NewLineText.GetHashCode();
        hash = hash * 31 + (CursorPosition != null ? CursorPosition.GetHashCode() : 0);
        return hash;
      }
    }
    
    //custom toString
    public void Print(PrettyPrinter printer)
    {
      printer.Println("RdFantomasFormatSelectionArgs (");
      using (printer.IndentCookie()) {
        // Range is printed first, matching its position in Equals and GetHashCode, not its
        // position on the wire.
        printer.Print("range = "); Range.PrintEx(printer); printer.Println();
        printer.Print("fileName = "); FileName.PrintEx(printer); printer.Println();
        printer.Print("source = "); Source.PrintEx(printer); printer.Println();
        printer.Print("formatConfig = "); FormatConfig.PrintEx(printer); printer.Println();
        printer.Print("parsingOptions = "); ParsingOptions.PrintEx(printer); printer.Println();
        printer.Print("newLineText = "); NewLineText.PrintEx(printer); printer.Println();
        printer.Print("cursorPosition = "); CursorPosition.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    /// <summary>
    /// The range comes last on the wire even though the constructor takes it first; the order here
    /// follows Write, not the constructor's parameter list.
    /// </summary>
    public static CtxReadDelegate<RdFantomasFormatSelectionArgs> Read = (ctx, reader) =>
    {
      var fileName = reader.ReadString();
      var source = reader.ReadString();
      var formatConfig = ReadStringArray(ctx, reader);
      var parsingOptions = RdFcsParsingOptions.Read(ctx, reader);
      var newLineText = reader.ReadString();
      var cursorPosition = ReadRdFcsPosNullable(ctx, reader);
      // Reading the range before the cursor would decode the cursor bytes as range fields, so it
      // must stay after the inherited fields.
      var range = RdFcsRange.Read(ctx, reader);
      // A null range cannot come from the reader, but the constructor would throw
      // ArgumentNullException if one did.
      var result = new RdFantomasFormatSelectionArgs(range,fileName,source,formatConfig,parsingOptions,newLineText,cursorPosition);
      return result;
    };
    
    public static CtxReadDelegate<String[]> ReadStringArray = SerializersEx.Array(Serializers.ReadString);
    
    public static CtxReadDelegate<RdFcsPos> ReadRdFcsPosNullable = SerializersEx.NullableClass(RdFcsPos.Read);
    
    /// <summary>
    /// The inherited fields are written first, in the same order as the other argument types, and
    /// the range is appended at the end.
    /// </summary>
    public static CtxWriteDelegate<RdFantomasFormatSelectionArgs> Write = (ctx, writer, value) =>
    {
      writer.Write(value.FileName);
      writer.Write(value.Source);
      WriteStringArray(ctx, writer, value.FormatConfig);
      RdFcsParsingOptions.Write(ctx, writer, value.ParsingOptions);
      writer.Write(value.NewLineText);
      WriteRdFcsPosNullable(ctx, writer, value.CursorPosition);
      // The range is written after the cursor; RdFcsRange.Read at the matching point of Read must
      // stay last as well.
      RdFcsRange.Write(ctx, writer, value.Range);
    };
    
    public static CtxWriteDelegate<String[]> WriteStringArray = SerializersEx.Array(Serializers.WriteString);
    
    public static CtxWriteDelegate<RdFcsPos> WriteRdFcsPosNullable = SerializersEx.NullableClass(RdFcsPos.Write);
  }
}
namespace JetBrains.ReSharper.Plugins.FSharp.Fantomas.Client
{
  using System;
  using System.Linq;
  using JetBrains.Annotations;
  using JetBrains.Collections;
  using JetBrains.Collections.Viewable;
  using JetBrains.Diagnostics;
  using JetBrains.Lifetimes;
  using JetBrains.Rd;
  using JetBrains.Rd.Base;
  using JetBrains.Rd.Impl;
  using JetBrains.Rd.Tasks;
  using JetBrains.Rd.Util;
  using JetBrains.Serialization;
  
  /// <summary>
  /// <p>Model &#039;FantomasProtocol&#039;, please do not change.</p>
  /// </summary>
  public sealed class RdFcsParsingOptions : IPrintable, IEquatable<RdFcsParsingOptions>
  {
    /// <summary>
    /// Properties are set only in the constructor, so an instance stays unchanged after creation
    /// apart from the contents of the defines array.
    /// </summary>
    public String LastSourceFile {get; private set;}
    /// <summary>
    /// A three-state flag: true, false or unset. Unset survives serialization through the nullable
    /// struct reader and writer.
    /// </summary>
    public bool? LightSyntax {get; private set;}
    public String[] ConditionalCompilationDefines {get; private set;}
    public bool IsExe {get; private set;}
    public String LangVersion {get; private set;}
    
    //constructors
    public RdFcsParsingOptions(String lastSourceFile, bool? lightSyntax, String[] conditionalCompilationDefines, bool isExe, String langVersion)
    {
      // The three reference arguments are required and a null one throws at construction,
      // including during Read; lightSyntax is a nullable value and may be null.
      if (lastSourceFile == null) throw new ArgumentNullException("lastSourceFile");
      if (conditionalCompilationDefines == null) throw new ArgumentNullException("conditionalCompilationDefines");
      if (langVersion == null) throw new ArgumentNullException("langVersion");
      
      LastSourceFile = lastSourceFile;
      LightSyntax = lightSyntax;
      ConditionalCompilationDefines = conditionalCompilationDefines;
      IsExe = isExe;
      LangVersion = langVersion;
    }
    /// <summary>
    /// Lets callers unpack all five fields with tuple syntax, in constructor order.
    /// </summary>
    public void Deconstruct(out String lastSourceFile, out bool? lightSyntax, out String[] conditionalCompilationDefines, out bool isExe, out String langVersion)
    {
      lastSourceFile = LastSourceFile;
      lightSyntax = LightSyntax;
      conditionalCompilationDefines = ConditionalCompilationDefines;
      isExe = IsExe;
      langVersion = LangVersion;
    }
    
    //equals and hash code
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      // The exact type must match, and then the typed overload compares the fields.
      if (obj.GetType() != GetType()) return false;
      return Equals((RdFcsParsingOptions) obj);
    }
    public bool Equals(RdFcsParsingOptions other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      
      // The static Equals boxes both bool? values: null matches null, and null never matches true
      // or false. The defines are compared in order, so the same symbols in another order count as
      // different.
      return LastSourceFile == other.LastSourceFile && Equals(LightSyntax, other.LightSyntax) && ConditionalCompilationDefines.SequenceEqual(other.ConditionalCompilationDefines) && IsExe == other.IsExe && LangVersion == other.LangVersion;
    }
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        hash = hash * 31 + LastSourceFile.GetHashCode();
        // An unset flag adds 0. A set flag adds the bool's hash, so true and false give different
        // terms.
        hash = hash * 31 + (LightSyntax != null ? LightSyntax.GetHashCode() : 0);
        // The content hash pairs with the ordered SequenceEqual in Equals.
        hash = hash * 31 + ConditionalCompilationDefines.ContentHashCode();
        hash = hash * 31 + IsExe.GetHashCode();
        hash = hash * 31 + LangVersion.GetHashCode();
        return hash;
      }
    }
    
    //custom toString
    public void Print(PrettyPrinter printer)
    {
      printer.Println("RdFcsParsingOptions (");
      // The field lines are indented between the opening and closing lines.
      using (printer.IndentCookie()) {
        printer.Print("lastSourceFile = "); LastSourceFile.PrintEx(printer); printer.Println();
        printer.Print("lightSyntax = "); LightSyntax.PrintEx(printer); printer.Println();
        printer.Print("conditionalCompilationDefines = "); ConditionalCompilationDefines.PrintEx(printer); printer.Println();
        printer.Print("isExe = "); IsExe.PrintEx(printer); printer.Println();
        printer.Print("langVersion = "); LangVersion.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    /// <summary>
    /// Fields are read in the same order that Write emits them: file, flag, defines, exe flag,
    /// language version.
    /// </summary>
    public static CtxReadDelegate<RdFcsParsingOptions> Read = (ctx, reader) =>
    {
      var lastSourceFile = reader.ReadString();
      // The flag goes through the nullable struct reader because Write may have emitted the unset
      // state.
      var lightSyntax = ReadBoolNullable(ctx, reader);
      var conditionalCompilationDefines = ReadStringArray(ctx, reader);
      // A plain bool, always present on the wire, unlike the nullable flag before it.
      var isExe = reader.ReadBool();
      var langVersion = reader.ReadString();
      var result = new RdFcsParsingOptions(lastSourceFile,lightSyntax,conditionalCompilationDefines,isExe,langVersion);
      return result;
    };
    
    /// <summary>
    /// Builds a bool? reader from the plain bool reader so that an unset flag can round-trip.
    /// </summary>
    public static CtxReadDelegate<bool?> ReadBoolNullable = SerializersEx.NullableStruct(Serializers.ReadBool);
    
    public static CtxReadDelegate<String[]> ReadStringArray = SerializersEx.Array(Serializers.ReadString);
    
    /// <summary>
    /// Any change to this order must be mirrored in Read, or every field after the change is
    /// misread.
    /// </summary>
    public static CtxWriteDelegate<RdFcsParsingOptions> Write = (ctx, writer, value) =>
    {
      writer.Write(value.LastSourceFile);
      WriteBoolNullable(ctx, writer, value.LightSyntax);
      WriteStringArray(ctx, writer, value.ConditionalCompilationDefines);
      writer.Write(value.IsExe);
      writer.Write(value.LangVersion);
    };
    
    /// <summary>
    /// Counterpart of ReadBoolNullable; the two must stay paired.
    /// </summary>
    public static CtxWriteDelegate<bool?> WriteBoolNullable = SerializersEx.NullableStruct(Serializers.WriteBool);
    
    /// <summary>
    /// Array writer matching ReadStringArray above.
    /// </summary>
    public static CtxWriteDelegate<String[]> WriteStringArray = SerializersEx.Array(Serializers.WriteString);
  }
}
namespace JetBrains.ReSharper.Plugins.FSharp.Fantomas.Client
{
  using System;
  using System.Linq;
  using JetBrains.Annotations;
  using JetBrains.Collections;
  using JetBrains.Collections.Viewable;
  using JetBrains.Diagnostics;
  using JetBrains.Lifetimes;
  using JetBrains.Rd;
  using JetBrains.Rd.Base;
  using JetBrains.Rd.Impl;
  using JetBrains.Rd.Tasks;
  using JetBrains.Rd.Util;
  using JetBrains.Serialization;
  
  /// <summary>
  /// <p>Model &#039;FantomasProtocol&#039;, please do not change.</p>
  /// </summary>
  public sealed class RdFcsPos : IPrintable, IEquatable<RdFcsPos>
  {
    /// <summary>
    /// Row and Column are plain ints; nothing here checks their range, so negative values are
    /// stored and sent unchanged.
    /// </summary>
    public int Row {get; private set;}
    public int Column {get; private set;}
    
    //constructors
    public RdFcsPos(int row, int column)
    {
      Row = row;
      Column = column;
    }
    /// <summary>
    /// Allows var (row, column) = pos.
    /// </summary>
    public void Deconstruct(out int row, out int column)
    {
      row = Row;
      column = Column;
    }
    
    //equals and hash code
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != GetType()) return false;
      // Cast only after the exact type check above has passed.
      return Equals((RdFcsPos) obj);
    }
    public bool Equals(RdFcsPos other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      
      // Both coordinates must match; a position is never equal to one that differs only in column.
      return Row == other.Row && Column == other.Column;
    }
    /// <summary>
    /// For Row 2 and Column 5: 0*31+2 = 2, then 2*31+5 = 67, since an int's hash is its own value.
    /// Row 0 with Column 67 gives 67 as well; equal hashes need not mean equal positions.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        hash = hash * 31 + Row.GetHashCode();
        hash = hash * 31 + Column.GetHashCode();
        return hash;
      }
    }
    
    //custom toString
    public void Print(PrettyPrinter printer)
    {
      printer.Println("RdFcsPos (");
      using (printer.IndentCookie()) {
        // The values are printed on indented lines between the opening and closing lines.
        printer.Print("row = "); Row.PrintEx(printer); printer.Println();
        printer.Print("column = "); Column.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    /// <summary>
    /// Two ints, row then column, with no length prefix or presence marker; a missing position is
    /// handled by the nullable wrappers in the argument types.
    /// </summary>
    public static CtxReadDelegate<RdFcsPos> Read = (ctx, reader) =>
    {
      var row = reader.ReadInt();
      var column = reader.ReadInt();
      var result = new RdFcsPos(row,column);
      return result;
    };
    
    /// <summary>
    /// Must emit row before column to match Read.
    /// </summary>
    public static CtxWriteDelegate<RdFcsPos> Write = (ctx, writer, value) =>
    {
      writer.Write(value.Row);
      writer.Write(value.Column);
    };
  }
}
namespace JetBrains.ReSharper.Plugins.FSharp.Fantomas.Client
{
  using System;
  using System.Linq;
  using JetBrains.Annotations;
  using JetBrains.Collections;
  using JetBrains.Collections.Viewable;
  using JetBrains.Diagnostics;
  using JetBrains.Lifetimes;
  using JetBrains.Rd;
  using JetBrains.Rd.Base;
  using JetBrains.Rd.Impl;
  using JetBrains.Rd.Tasks;
  using JetBrains.Rd.Util;
  using JetBrains.Serialization;
  
  /// <summary>
  /// <p>Model &#039;FantomasProtocol&#039;, please do not change.</p>
  /// </summary>
  public sealed class RdFcsRange : IPrintable, IEquatable<RdFcsRange>
  {
    /// <summary>
    /// The range stores its own file name, separate from the file name carried by the argument
    /// types.
    /// </summary>
    public String FileName {get; private set;}
    /// <summary>
    /// The four coordinates are unchecked ints; a start after the end is accepted as given.
    /// </summary>
    public int StartLine {get; private set;}
    public int StartCol {get; private set;}
    public int EndLine {get; private set;}
    public int EndCol {get; private set;}
    
    //constructors
    public RdFcsRange(String fileName, int startLine, int startCol, int endLine, int endCol)
    {
      // Only the file name can be null, so it is the only argument that is checked.
      if (fileName == null) throw new ArgumentNullException("fileName");
      
      FileName = fileName;
      StartLine = startLine;
      StartCol = startCol;
      EndLine = endLine;
      EndCol = endCol;
    }
    /// <summary>
    /// Unpacks the five fields in constructor order.
    /// </summary>
    public void Deconstruct(out String fileName, out int startLine, out int startCol, out int endLine, out int endCol)
    {
      fileName = FileName;
      startLine = StartLine;
      startCol = StartCol;
      endLine = EndLine;
      endCol = EndCol;
    }
    
    //equals and hash code
    public override bool Equals(object obj)
    {
      if (obj == null) return false;
      if (ReferenceEquals(this, obj)) return true;
      if (obj.GetType() != GetType()) return false;
      return Equals((RdFcsRange) obj);
    }
    public bool Equals(RdFcsRange other)
    {
      if (other == null) return false;
      if (ReferenceEquals(this, other)) return true;
      
      // The file name and all four coordinates must match. The same span in another file is a
      // different range.
      return FileName == other.FileName && StartLine == other.StartLine && StartCol == other.StartCol && EndLine == other.EndLine && EndCol == other.EndCol;
    }
    /// <summary>
    /// With file hash h and coordinates 1,2,3,4, the result is h*31^4 + 1*31^3 + 2*31^2 + 3*31 + 4,
    /// modulo 2^32 because arithmetic wraps.
    /// </summary>
    public override int GetHashCode()
    {
      unchecked
      {
        var hash = 0;
        hash = hash * 31 + FileName.GetHashCode();
        hash = hash * 31 + StartLine.GetHashCode();
        hash = hash * 31 + StartCol.GetHashCode();
        hash = hash * 31 + EndLine.GetHashCode();
        hash = hash * 31 + EndCol.GetHashCode();
        return hash;
      }
    }
    
    //custom toString
    public void Print(PrettyPrinter printer)
    {
      // Fields print in declaration order between the opening and closing lines.
      printer.Println("RdFcsRange (");
      using (printer.IndentCookie()) {
        printer.Print("fileName = "); FileName.PrintEx(printer); printer.Println();
        printer.Print("startLine = "); StartLine.PrintEx(printer); printer.Println();
        printer.Print("startCol = "); StartCol.PrintEx(printer); printer.Println();
        printer.Print("endLine = "); EndLine.PrintEx(printer); printer.Println();
        printer.Print("endCol = "); EndCol.PrintEx(printer); printer.Println();
      }
      printer.Print(")");
    }
    public override string ToString()
    {
      var printer = new SingleLinePrettyPrinter();
      Print(printer);
      return printer.ToString();
    }
    /// <summary>
    /// Reads the file name, then start line, start column, end line and end column; Write must keep
    /// that sequence.
    /// </summary>
    public static CtxReadDelegate<RdFcsRange> Read = (ctx, reader) =>
    {
      var fileName = reader.ReadString();
      var startLine = reader.ReadInt();
      var startCol = reader.ReadInt();
      var endLine = reader.ReadInt();
      var endCol = reader.ReadInt();
      // Construction repeats the null check on the file name for values that come off the wire.
      var result = new RdFcsRange(fileName,startLine,startCol,endLine,endCol);
      return result;
    };
    
    /// <summary>
    /// Emits the fields in exactly the order Read consumes them; reordering the coordinates would
    /// swap values silently with no error, since all four are ints.
    /// </summary>
    public static CtxWriteDelegate<RdFcsRange> Write = (ctx, writer, value) =>
    {
      writer.Write(value.FileName);
      writer.Write(value.StartLine);
      writer.Write(value.StartCol);
      writer.Write(value.EndLine);
      writer.Write(value.EndCol);
    };
  }
}
