// Stand-in for the debugger's symbol readers (Debugger.Common.*): readers over the debug data of one
// module (from the metadata reader's portable PDB model), their methods, scopes and documents, user
// paths matched against symbol document urls, and the task helper the callers block on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.ManagedSymbols.PdbSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Reader.API;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util;

namespace Debugger.Common.ManagedSymbols
{
  public class SymbolModuleInfo
  {
    public SymbolModuleInfo(Guid mvid) { Mvid = mvid; }
    public Guid Mvid { get; }
  }

  public interface IManagedSymbolReader
  {
    IManagedSymbolMethod GetMethod(uint token);
    IManagedSymbolDocument GetDocument(IUserDebugPath path);
    /// <summary>The native reader behind this one, or null for readers of managed debug data.</summary>
    T TryGetUnmanagedReader<T>() where T : class;
  }

  public interface IManagedSymbolDocument
  {
    string Url { get; }
    IManagedSymbolReader Reader { get; }
    string Origin { get; }
  }

  public interface IManagedSymbolScope
  {
    int StartOffset { get; }
    /// <summary>Exclusive end offset.</summary>
    int EndOffset { get; }
    IReadOnlyList<IManagedSymbolScope> Children { get; }
    IReadOnlyList<DebugLocal> Locals { get; }
  }

  public class HoistedLocalScope
  {
    public HoistedLocalScope(int startOffset, int length) { StartOffset = startOffset; Length = length; }
    public int StartOffset { get; }
    public int Length { get; }
  }

  public class HoistedLocalScopes
  {
    public HoistedLocalScopes(IReadOnlyList<HoistedLocalScope> scopes) { Scopes = scopes; }
    public IReadOnlyList<HoistedLocalScope> Scopes { get; }
  }

  public interface IManagedSymbolMethod
  {
    uint Token { get; }
    IManagedSymbolReader Reader { get; }
    IReadOnlyList<DebugSequencePoint> SequencePoints { get; }
    IManagedSymbolScope RootScope { get; }
    HoistedLocalScopes StateMachineHoistedLocalScopes { get; }
    IEnumerable<DebugImport> GetImports();
  }
}

namespace Debugger.Common.ManagedSymbols.PdbSymbols
{
  /// <summary>Debug data the host sent for one assembly, with where it came from.</summary>
  public class ExtendedDebugData
  {
    public ExtendedDebugData(DebugData debugData, string origin, AssemblyId assemblyId, FileSystemPath assemblyPath)
    {
      DebugData = debugData;
      Origin = origin;
      AssemblyId = assemblyId;
      AssemblyPath = assemblyPath;
    }

    public DebugData DebugData { get; }
    public string Origin { get; }
    public AssemblyId AssemblyId { get; }
    public FileSystemPath AssemblyPath { get; }

    /// <summary>Equal when they are for the same module, come from the same origin and list the same documents.</summary>
    public static readonly IEqualityComparer<ExtendedDebugData> EqualityComparer = new Comparer();

    private class Comparer : IEqualityComparer<ExtendedDebugData>
    {
      public bool Equals(ExtendedDebugData x, ExtendedDebugData y) =>
        ReferenceEquals(x, y) || x != null && y != null && Equals(x.AssemblyId, y.AssemblyId) && x.Origin == y.Origin &&
        x.DebugData.Documents.Select(d => d.URL).SequenceEqual(y.DebugData.Documents.Select(d => d.URL));

      public int GetHashCode(ExtendedDebugData obj) => obj.AssemblyId.GetHashCode();
    }
  }

  public interface IManagedPdbSymbolReaderInternal : IManagedSymbolReader
  {
    DebugData DebugData { get; }
    SymbolModuleInfo ModuleInfo { get; }
  }

  public class ManagedPdbSymbolReader : IManagedPdbSymbolReaderInternal
  {
    private readonly string myOrigin;
    private readonly IPathResolutionManager myPathResolutionManager;

    public ManagedPdbSymbolReader(DebugData debugData, string origin, DebugInfoType debugInfoType, IPathResolutionManager pathResolutionManager,
      ILogger logger, Lifetime lifetime, SymbolModuleInfo moduleInfo)
    {
      DebugData = debugData;
      myOrigin = origin;
      myPathResolutionManager = pathResolutionManager;
      ModuleInfo = moduleInfo;
    }

    public DebugData DebugData { get; }
    public SymbolModuleInfo ModuleInfo { get; }

    public IManagedSymbolMethod GetMethod(uint token)
    {
      var method = DebugData.TryGetMethod(new MetadataToken(token));
      return method == null ? null : new ManagedPdbSymbolMethod(method, this);
    }

    public IManagedSymbolDocument GetDocument(IUserDebugPath path) =>
      DebugData.Documents.FirstOrDefault(d => path.Match(myPathResolutionManager.CreateManagedSymbolUrlFrom(d.URL, ModuleInfo)))?.ToManagedPdbDocument(this, myOrigin);

    public T TryGetUnmanagedReader<T>() where T : class => null;
  }

  public class ManagedPdbSymbolDocument : IManagedSymbolDocument
  {
    public ManagedPdbSymbolDocument(DebugDocument document, IManagedSymbolReader reader, string origin)
    {
      Document = document;
      Reader = reader;
      Origin = origin;
    }

    public DebugDocument Document { get; }
    public string Url => Document.URL;
    public IManagedSymbolReader Reader { get; }
    public string Origin { get; }
    public override string ToString() => Url;
  }

  public class ManagedPdbSymbolMethod : IManagedSymbolMethod
  {
    private readonly DebugMethod myMethod;

    public ManagedPdbSymbolMethod(DebugMethod method, IManagedSymbolReader reader)
    {
      myMethod = method;
      Reader = reader;
      RootScope = BuildScopes(method.Scopes);
    }

    public uint Token => myMethod.Token.Value;
    public uint? KickoffMethod => myMethod.KickoffMethod;
    public IManagedSymbolReader Reader { get; }
    public IReadOnlyList<DebugSequencePoint> SequencePoints => myMethod.SequencePoints;
    public IManagedSymbolScope RootScope { get; }
    public HoistedLocalScopes StateMachineHoistedLocalScopes => null;
    public IEnumerable<DebugImport> GetImports() => myMethod.Imports;

    private class Scope : IManagedSymbolScope
    {
      public Scope(int start, int end, IReadOnlyList<DebugLocal> locals) { StartOffset = start; EndOffset = end; Locals = locals; }
      public int StartOffset { get; }
      public int EndOffset { get; }
      public List<Scope> ChildList { get; } = new List<Scope>();
      public IReadOnlyList<IManagedSymbolScope> Children => ChildList;
      public IReadOnlyList<DebugLocal> Locals { get; }
    }

    /// <summary>Nests the flat scope list by containment under one root spanning the method.</summary>
    private static IManagedSymbolScope BuildScopes(IReadOnlyList<DebugScope> scopes)
    {
      var root = new Scope(0, scopes.Count == 0 ? 0 : scopes.Max(s => s.EndOffset), new List<DebugLocal>());
      var open = new List<Scope> {root};
      foreach (var scope in scopes.OrderBy(s => s.StartOffset).ThenByDescending(s => s.EndOffset))
      {
        var created = new Scope(scope.StartOffset, scope.EndOffset, scope.Locals);
        var parent = open.Last(s => s.StartOffset <= scope.StartOffset && scope.EndOffset <= s.EndOffset);
        parent.ChildList.Add(created);
        open.Add(created);
      }
      return root;
    }
  }

  public static class ManagedPdbDocumentEx
  {
    public static ManagedPdbSymbolDocument ToManagedPdbDocument(this DebugDocument document, IManagedSymbolReader reader, string origin) =>
      new ManagedPdbSymbolDocument(document, reader, origin);
  }
}

namespace Debugger.Common.PathResolution
{
  /// <summary>A document url from symbols, bound to the module it came from.</summary>
  public class ManagedSymbolUrl
  {
    public ManagedSymbolUrl(string url, SymbolModuleInfo module) { Url = url; Module = module; }
    public string Url { get; }
    public string OriginUrl => Url;
    public SymbolModuleInfo Module { get; }
    public override string ToString() => Url;
  }

  /// <summary>A document path as the user (the IDE) names it.</summary>
  public interface IUserDebugPath
  {
    string Path { get; }
    bool Match(ManagedSymbolUrl url);
  }

  public interface IPathResolutionManager
  {
    IUserDebugPath CreateUserPathFrom(string path);
    ManagedSymbolUrl CreateManagedSymbolUrlFrom(string url, SymbolModuleInfo module);
  }

  /// <summary>Paths compare with either separator and ignoring case.</summary>
  public class PathResolutionManager : IPathResolutionManager
  {
    public IUserDebugPath CreateUserPathFrom(string path) => new UserDebugPath(path);
    public ManagedSymbolUrl CreateManagedSymbolUrlFrom(string url, SymbolModuleInfo module) => new ManagedSymbolUrl(url, module);

    private class UserDebugPath : IUserDebugPath
    {
      public UserDebugPath(string path) { Path = path; }
      public string Path { get; }
      public bool Match(ManagedSymbolUrl url) => UserDebugPathEqualityComparer.Normalize(url.Url) == UserDebugPathEqualityComparer.Normalize(Path);
      public override string ToString() => Path;
    }
  }

  public class UserDebugPathEqualityComparer : IEqualityComparer<IUserDebugPath>
  {
    public static readonly UserDebugPathEqualityComparer Instance = new UserDebugPathEqualityComparer();
    internal static string Normalize(string path) => path?.Replace('\\', '/').ToLowerInvariant();
    public bool Equals(IUserDebugPath x, IUserDebugPath y) => Normalize(x?.Path) == Normalize(y?.Path);
    public int GetHashCode(IUserDebugPath obj) => Normalize(obj.Path)?.GetHashCode() ?? 0;
  }
}

namespace Debugger.Common.ManagedSymbols.SymReader
{
  internal static class NamespaceMarker { }
}

namespace Debugger.Common.Utils
{
  public static class TaskHelper
  {
    /// <summary>Waits for the task; a failed or cancelled task gives default after the handler saw the error.</summary>
    public static T GetTaskResult<T>(Task<T> task, Action<Exception> onError)
    {
      try
      {
        return task.GetAwaiter().GetResult();
      }
      catch (Exception e)
      {
        onError(e);
        return default;
      }
    }
  }
}

namespace Debugger.Common.MetadataAndPdb
{
  /// <summary>A module loaded in the debuggee, with its metadata.</summary>
  public class DebuggerModuleMetadata
  {
    public DebuggerModuleMetadata(IMetadataAssembly metadataAssembly) { MetadataAssembly = metadataAssembly; }
    public IMetadataAssembly MetadataAssembly { get; }
  }
}
