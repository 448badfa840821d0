using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Debugger.Common.ManagedSymbols.PdbSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.API;
using JetBrains.Util;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Emit;
using Mono.Debugging;
using Mono.Debugging.Autofac;
using Mono.Debugging.Client;
using Mono.Debugging.Client.CallStacks;
using Mono.Debugging.Client.ManagedSymbols.PdbSymbols.Roslyn;
using Mono.Debugging.Evaluation.NewGen.Compilation;
using Xunit;

namespace Tests.Part001
{
  public class TestDebuggerType : DebuggerType { }

  /// <summary>A debuggee assembly built from source, with its portable PDB beside it; it imports a namespace that <see cref="Runtime"/> lacks.</summary>
  public class Debuggee
  {
    /// <summary>
    /// The tracker class is declared inside the source, so the tracker calls in Gray compile
    /// against the debuggee itself.
    /// </summary>
    public const string Source = @"using System;
using Xunit;
namespace App
{
  public class Calc
  {
    public int myField = 40;
    public int Run(int a)
    {
      int local = a * 2;
      return local + myField;
    }
    public static int SafeDiv(int a, int b)
    {
      int result;
      try { result = a / b; }
      catch (DivideByZeroException) { result = -1; }
      finally { a = 0; }
      return checked(result * 1000000);
    }
    public static int Loop(int n)
    {
      int sum = 0;
      for (int i = 0; i < n; i++) sum += i % 3 == 0 ? Math.Max(i, 1) : 1;
      return sum;
    }
    public static bool Same(object a, object b) { return a == b; }
    public static object Wrap<T>(T x) { return Id<T>(x); }
    public static object Id<U>(U u) { return u; }
    public static bool WrapsLong() { Wrap(1); return Wrap(2L) is long; }
    public static unsafe int Splice()
    {
      int[] a = new int[2];
      fixed (int* p = a) *(int*)((byte*)p + 2) = 0x01020304;
      return a[1];
    }
    public static void Gray(int n, bool stop)
    {
      int[] ids = { n }, lines = { n, n + 2 };
      ___GeneratedEvaluationAssembly___Tracker.GrayOutAddAssumption_1(ids, lines, lines, lines, lines);
      if (stop) throw null;
      ___GeneratedEvaluationAssembly___Tracker.GrayOutDropAssumption_1(ids, lines, lines, lines, lines);
    }
  }
  public class Box<T> { public U Get<U>(U u) { return u; } }
}
public static class ___GeneratedEvaluationAssembly___Tracker
{
  public static void GrayOutAddAssumption_1(int[] ids, int[] sls, int[] scs, int[] els, int[] ecs) { }
  public static void GrayOutDropAssumption_1(int[] ids, int[] sls, int[] scs, int[] els, int[] ecs) { }
}";

    public Debuggee()
    {
      // Each Debuggee gets its own new directory, so tests do not share App.dll or its source
      // path.
      var directory = Directory.CreateTempSubdirectory("part001").FullName;
      DllPath = Path.Combine(directory, "App.dll");
      SourcePath = Path.Combine(directory, "Calc.cs");
      // The source path becomes the document name in the PDB. The encoding is needed because
      // Roslyn refuses to emit debug information for source text without one.
      var tree = CSharpSyntaxTree.ParseText(Source, path: SourcePath, encoding: System.Text.Encoding.UTF8);
      // The xunit assembly is added to the references because Source imports Xunit, which none of
      // the runtime assemblies provide.
      var compilation = CSharpCompilation.Create("App", new[] {tree}, Runtime.Append(typeof(FactAttribute).Assembly.Location).Select(p => MetadataReference.CreateFromFile(p)),
        new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Debug, allowUnsafe: true));
      using (var dll = File.Create(DllPath))
      using (var pdb = new MemoryStream())
      {
        // The DLL goes to disk, while the PDB is kept only as bytes for ExtendedData to parse.
        var result = compilation.Emit(dll, pdb, options: new EmitOptions(debugInformationFormat: DebugInformationFormat.PortablePdb));
        // If compilation fails, the assertion message lists Roslyn's diagnostics.
        Assert.True(result.Success, string.Join("\n", result.Diagnostics));
        Pdb = pdb.ToArray();
      }
      Loader = new MetadataLoader();
      Assembly = Loader.LoadFrom(DllPath);
    }

    /// <summary>
    /// TRUSTED_PLATFORM_ASSEMBLIES holds the paths of the runtime's framework assemblies, joined by
    /// the path separator. Only five of them are kept, matched by file name.
    /// </summary>
    public static IEnumerable<string> Runtime =>
      ((string) AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator)
      .Where(p => Path.GetFileName(p) is "System.Private.CoreLib.dll" or "System.Runtime.dll" or "System.Console.dll" or "System.Linq.dll" or "netstandard.dll");

    public string DllPath { get; }
    public string SourcePath { get; }
    public byte[] Pdb { get; }
    public MetadataLoader Loader { get; }
    public IMetadataAssembly Assembly { get; }
    /// <summary>
    /// The module id is read from the loaded metadata, and tests compare it against what the
    /// provider returns.
    /// </summary>
    public Guid Mvid => Assembly.Id.Mvid;

    /// <summary>
    /// Each call parses Pdb again and returns a new object, labelled with the fixed name host.
    /// </summary>
    public ExtendedDebugData ExtendedData() =>
      new ExtendedDebugData(DebugData.ReadPortablePdb(Pdb), "host", Assembly.Id, FileSystemPath.Parse(DllPath));

    public IMetadataMethod Method(string type, string name) =>
      Assembly.GetTypeInfoFromQualifiedName(type, true).GetMethods().Single(m => m.Name == name);

    /// <summary>
    /// register may be null, in which case only the components found by scanning the two assemblies
    /// are used.
    /// </summary>
    public static DebuggerSession Session(Lifetime lifetime, Action<Autofac.ContainerBuilder> register = null) =>
      new DebuggerSession(lifetime, new TestDebuggerType(), new[] {typeof(DebugDataProvider).Assembly, typeof(Debuggee).Assembly}, register);
  }

  /// <summary>A paused frame of the debuggee: only its session and app domain are asked for.</summary>
  public class TestFrame : Mono.Debugging.Backend.CallStacks.IStackFrameInternal
  {
    public TestFrame(IDebuggerSession session) { DebuggerSession = session; }
    public IDebuggerSession DebuggerSession { get; }
    public Mono.Debugging.Backend.CallStacks.IFramePhysicalAdapter PhysicalAdapter { get; set; }
    /// <summary>
    /// The app domain id is fixed at 1.
    /// </summary>
    public ulong GetAppDomainId() => 1;
  }

  /// <summary>The debuggee's assembly and the runtime's, as compiler references.</summary>
  public class TestReferences : IRoslynReferencesProvider
  {
    private readonly MetadataReferenceForRoslyn myCurrent;
    private readonly MetadataReferenceForRoslyn[] myAll;

    public TestReferences(Debuggee debuggee)
    {
      myCurrent = new MetadataReferenceForRoslyn(MetadataReference.CreateFromFile(debuggee.DllPath));
      myAll = Debuggee.Runtime.Select(p => new MetadataReferenceForRoslyn(MetadataReference.CreateFromFile(p))).Append(myCurrent).ToArray();
    }

    /// <summary>
    /// Claims references for every frame.
    /// </summary>
    public bool HasReferences(IStackFrame frame) => true;
    public IReadOnlyCollection<MetadataReferenceForRoslyn> GetReferences(IStackFrame frame) => myAll;

    public IReadOnlyCollection<MetadataReferenceForRoslyn> GetStaticReferences(IStackFrame frame, out MetadataReferenceForRoslyn currentAssembly)
    {
      currentAssembly = myCurrent;
      // Static references leave out the debuggee's own assembly, which is handed back through
      // currentAssembly instead.
      return myAll.Where(r => r != myCurrent).ToList();
    }
  }

  /// <summary>The IDE's debug data source: answers with the debuggee's PDB, counting the questions.</summary>
  public class TestTypeDebugInfoProvider : ITypeDebugInfoProvider
  {
    public Func<ExtendedDebugData> Answer { get; set; }
    public int Requests { get; private set; }

    /// <summary>
    /// Both lookups ignore their arguments and give the same answer.
    /// </summary>
    public Task<ExtendedDebugData> GetTypeDebugInfoFromToken(FileSystemPath modulePath, uint token) => Ask();
    public Task<ExtendedDebugData> GetTypeDebugInfoFromDocument(IUserDebugPath userPath) => Ask();

    private Task<ExtendedDebugData> Ask()
    {
      Requests++;
      // Requests is counted before Answer runs. Because Answer runs inside Task.Run, an exception
      // from it faults the task instead of throwing from Ask.
      return Task.Run(Answer);
    }
  }
}
