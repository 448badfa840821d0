/*
 * Tests the FantomasProtocolModel over a real client and server pair and through raw serializers.
 * A call sent from the client should reach the server handler as the same derived argument type
 * with equal values. A reader that lacks the derived type's serializer should fall back to the
 * Unknown type.
 */
using JetBrains.Lifetimes;
using JetBrains.Rd;
using JetBrains.Rd.Impl;
using JetBrains.Rd.Tasks;
using JetBrains.Rd.Util;
using JetBrains.ReSharper.Plugins.FSharp.Fantomas.Client;
using JetBrains.Serialization;
using Xunit;

namespace Tests.Part025
{
  public class FantomasProtocolModelTests
  {
    /// <summary>
    /// Shared parsing options, reused so the equality checks compare them as values.
    /// </summary>
    private static readonly RdFcsParsingOptions ourOptions = new RdFcsParsingOptions("Program.fs", null, new[] { "DEBUG" }, true, "8.0");

    [Fact]
    public void SelectionArgsCrossToTheFormatterWithTheirTypeAndValues()
    {
      using var definition = Lifetime.Define();
      // Both models are bound to the definition's lifetime, so disposing it at the end of the test
      // ends the pair.
      var (client, server) = Protocol.CreatePair(definition.Lifetime);
      var formatter = new FantomasProtocolModel(definition.Lifetime, server);
      RdFantomasFormatArgs received = null;
      ((IRdEndpoint<RdFantomasFormatArgs, string>) formatter.FormatCode).Set(args => { received = args; return args.Source.Trim(); });
      var args = new RdFantomasFormatSelectionArgs(new RdFcsRange("Program.fs", 1, 0, 1, 9), "Program.fs", "  let x=1  ", new[] { "indent_size=2" }, ourOptions, "\n", null);

      Assert.Equal("let x=1", new FantomasProtocolModel(definition.Lifetime, client).FormatCode.Sync(args));
      Assert.IsType<RdFantomasFormatSelectionArgs>(received);
      // Equal value and hash show the args crossed by value, not only by type.
      Assert.Equal(args, received);
      Assert.Equal(args.GetHashCode(), received.GetHashCode());
      Assert.Contains("formatCode = RdCall `FantomasProtocolModel.formatCode`", formatter.PrintToString());
    }

    [Fact]
    public void ArgsOfATypeTheReaderDoesNotKnowAreReadAsUnknownWithTheCommonFields()
    {
      var writing = new Serializers();
      FantomasProtocolModel.RegisterDeclaredTypesSerializers(writing);
      var reading = new Serializers();
      // Only the Unknown fallback is registered for reading, so the concrete document type cannot
      // be resolved.
      reading.Register(RdFantomasFormatArgs_Unknown.Read, RdFantomasFormatArgs_Unknown.Write);
      var args = new RdFantomasFormatDocumentArgs("A.fs", "let a = 1", new string[0], ourOptions, "\r\n", new RdFcsPos(1, 4));
      var writer = new UnsafeWriter();
      RdFantomasFormatArgs.Write(new SerializationCtx(writing), writer, args);

      var read = RdFantomasFormatArgs.Read(new SerializationCtx(reading), new UnsafeReader(writer.ToArray()));

      // The Unknown value is expected to keep all six values the writer sent, including the cursor
      // position.
      Assert.Equal(new RdFantomasFormatArgs_Unknown("A.fs", "let a = 1", new string[0], ourOptions, "\r\n", new RdFcsPos(1, 4)), read);
      Assert.Contains("cursorPosition = RdFcsPos ( row = 1 column = 4 )", read.ToString());
    }
  }
}
