/*
 * Tests the debugger's expression and class compilers against the Debuggee assembly, stopped in
 * Calc.Run, and tests free-name lookup on user objects. Paused builds a session in which
 * TestReferences supplies the compiler references and TestTypeDebugInfoProvider supplies the
 * portable PDB. It then reads the method's symbols into the MethodInfoForCompilation that the
 * expression compiler takes. Each test defines its own lifetime, and the using declaration ends
 * that lifetime when the test returns.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autofac;
using Debugger.Common.MetadataAndPdb;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Mono.Debugging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Backend.DFA;
using Mono.Debugging.Client.DebuggerOptions;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using System;
using JetBrains.Util.Logging;
using Mono.Debugging.Backend.CallStacks;
using Mono.Debugging.Backend.TypeArguments;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.Values.Render;
using Mono.Debugging.MetadataLite.API;
using Mono.Debugging.MetadataLite.JetMetadataLite;
using Mono.Debugging.TypeSystem;
using Xunit;

namespace Tests.Part001
{
  public class CompilerTests
  {
    public static (DebuggerSession session, TestFrame frame, MethodInfoForCompilation info) Paused(Debuggee debuggee, Lifetime lifetime, string type, string method)
    {
      // Answer is the method group ExtendedData, so every request to the host parses the PDB bytes
      // again.
      var host = new TestTypeDebugInfoProvider {Answer = debuggee.ExtendedData};
      var session = Debuggee.Session(lifetime, b =>
      {
        b.RegisterInstance(new TestReferences(debuggee)).As<IRoslynReferencesProvider>();
        b.RegisterInstance(host).As<ITypeDebugInfoProvider>();
      });
      // Compilation does not happen without this token: the symbol reader is asked for the method
      // by it.
      var token = debuggee.Method(type, method).Token.Value;
      var reader = session.GetComponent<IDebugDataProviderInternal>().GetSymbolReader(FileSystemPath.Parse(debuggee.DllPath), debuggee.Mvid, true);
      var symbols = reader.GetMethod(token);
      // The IL offset of the method's last sequence point places the compile position at the end
      // of Run, where local has been declared.
      var info = new MethodInfoForCompilation(new DebuggerModuleMetadata(debuggee.Assembly), (int) token, symbols.SequencePoints.Last().IlOffset, null,
        symbols, reader, new List<AdditionalCreatedObject>());
      return (session, new TestFrame(session), info);
    }

    [Fact]
    public void CompilesWatchExpressionOnceAndFailsWithMessage()
    {
      var debuggee = new Debuggee();
      using var definition = Lifetime.Define();
      var (session, frame, info) = Paused(debuggee, definition.Lifetime, "App.Calc", "Run");
      var compiler = session.GetComponent<IDebuggerExpressionCompiler>();

      // The text after the comma is split off as a format specifier, and only "local + myField" is
      // compiled.
      var result = Assert.IsType<SuccessResult>(compiler.CompileExpression(frame, info, "local + myField, d", session.EvaluationOptions));
      Assert.Equal(new[] {"d"}, result.FormatSpecifiers);
      // Compiling the same text a second time gives back the very same result object, which shows
      // that results are cached.
      Assert.Same(result, compiler.CompileExpression(frame, info, "local + myField, d", session.EvaluationOptions));
      // The emitted assembly is reopened to find the generated method. Its return type is Int32
      // because local and myField are both int.
      var method = new MetadataLoader().LoadFrom(result.Assembly).GetTypeInfoFromQualifiedName(result.TypeName, true).GetMethods().Single(m => m.Name == result.MethodName);
      Assert.Equal("System.Int32", method.ReturnValue.Type.FullName);

      // An unknown identifier gives a FailedResult whose message quotes the name.
      var failed = Assert.IsType<FailedResult>(compiler.CompileExpression(frame, info, "local + missing", session.EvaluationOptions));
      Assert.Contains("'missing'", failed.ErrorMessage);
    }

    [Fact]
    public void CompilesClassAfterTryFixRemovesUnknownUsing()
    {
      var debuggee = new Debuggee();
      using var definition = Lifetime.Define();
      var (session, frame, _) = Paused(debuggee, definition.Lifetime, "App.Calc", "Run");
      var compiler = session.GetComponent<IDebuggerClassCompiler>();
      var info = new TypeRepresentationInfoForDFA
      {
        PreparedCurrentFileClassInfo = "using Missing.Namespace;\nnamespace App { public class Calc2 { public int Run(int a) { return a + 1; } } }",
        RemappedLine = 1, RemappedColumn = 61, LastNodeId = 2
      };
      var method = new MethodSpecification(debuggee.Method("App.Calc", "Run"));
      var image = compiler.CompileClass(method, frame, session.EvaluationOptions, info, 0,
        new DfaCollectedAssembliesResult(new HashSet<IMetadataAssembly>(), new HashSet<JetBrains.Metadata.Utils.AssemblyNameInfo>()),
        definition.Lifetime, () => { }, out var pdb, out var currentPoint);

      // Calc2 is present in the image, so the class compiled even with the unresolved using in its
      // text.
      var types = new MetadataLoader().LoadFrom(image).GetTypes().Select(t => t.FullyQualifiedName).ToList();
      Assert.Contains("App.Calc2", types);
      // The tracker text asked for is node 2, the LastNodeId given above, and it names a tracker
      // method that the debuggee source declares.
      Assert.Contains("GrayOutAddAssumption_1", compiler.GetTrackerText(2));
      Assert.Equal("return", currentPoint.SourceTree.GetText().ToString(currentPoint.SourceSpan));
      Assert.True(pdb.Length > 0);
    }
  }

  public class UserObjectsTests
  {
    /// <summary>
    /// Only the names obj0 and obj1 resolve to a reference; any other name gives null, which the
    /// lookup treats as free.
    /// </summary>
    private class Objects : IUserObjects<object>
    {
      public IEnumerable<Mono.Debugging.Backend.Values.ValueReferences.IValueReference<object>> GetAllObjects(Mono.Debugging.Client.Values.Render.IValueFetchOptions options) => null;
      public Mono.Debugging.Backend.Values.ValueReferences.IValueReference<object> GetObject(string name, IEvaluationOptions options) =>
        name is "obj0" or "obj1" ? new ActiveReference() : null;
    }

    private class ActiveReference : Mono.Debugging.Backend.Threads.ActiveExceptionValueReference<object>
    {
      /// <summary>
      /// The null arguments suffice here: the lookup only checks whether a reference is returned at
      /// all.
      /// </summary>
      public ActiveReference() : base(null, null, null) { }
    }

    [Fact]
    public void FirstFreeNameSkipsTakenNames()
    {
      // obj0 and obj1 are taken, so the first free name is obj2. For x nothing is taken, so
      // numbering starts at x0.
      Assert.Equal("obj2", new Objects().GetFirstFreeName("obj", new EvaluationOptions()));
      Assert.Equal("x0", new Objects().GetFirstFreeName("x", new EvaluationOptions()));
    }
  }
}
