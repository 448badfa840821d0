// Stand-in for the debugger's symbol reader factories (Debugger.Common.SymReaders and the symbols
// data they hand out), as parts 003 and 005 use them: a portable PDB is read from bytes or from
// beside the assembly into the common debug data model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.ManagedSymbols.PdbSymbols;
using Debugger.Common.ManagedSymbols.UnmangedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util;
using JetBrains.Util.Logging;

namespace Debugger.Common
{
  public interface IFileExistenceCache
  {
    bool Exists(FileSystemPath path);
  }
}

namespace Debugger.Common.ManagedSymbols.UnmangedSymbols
{
  /// <summary>The module whose metadata a native symbol reader would read along.</summary>
  public interface IMetadataImportHolder
  {
  }
}

namespace Debugger.Common.ManagedSymbols
{
  public enum DebugSymbolsKind { Any, Pdb, Mdb, None }

  public enum SymbolsType { Pdb, PortablePdb, Mdb }

  public class SymbolsData
  {
    public SymbolsData(IManagedSymbolReader reader, byte[] symbols, SymbolsType type)
    {
      Reader = reader;
      Symbols = symbols;
      Type = type;
    }

    public IManagedSymbolReader Reader { get; }
    public byte[] Symbols { get; }
    public SymbolsType Type { get; }
  }

  public interface IManagedSymbolReaderFactory
  {
    SymbolsData CreateManagedSymbolReaderForAssembly(Lifetime lifetime, FileSystemPath assemblyPath, DebugSymbolsKind symbolsKind,
      IMetadataImportHolder metadataImportHolder, IPathResolutionManager pathConverter, IFileExistenceCache fileExistenceCache);

    SymbolsData CreateManagedSymbolReader(Lifetime lifetime, FileSystemPath symbolFilePath, DebugSymbolsKind symbolsKind,
      IMetadataImportHolder metadataImportHolder, IPathResolutionManager pathConverter);

    SymbolsData CreateManagedSymbolReader(Lifetime lifetime, byte[] symbolsArray, DebugSymbolsKind symbolsKind,
      IMetadataImportHolder metadataImportHolder, IPathResolutionManager pathConverter);
  }

  public static class ManagedSymbolReaderEx
  {
    public static IEnumerable<IManagedSymbolDocument> GetDocuments(this IManagedSymbolReader reader) =>
      reader is IManagedPdbSymbolReaderInternal pdb
        ? pdb.DebugData.Documents.Select(d => (IManagedSymbolDocument) d.ToManagedPdbDocument(reader, null))
        : Enumerable.Empty<IManagedSymbolDocument>();

    /// <summary>The methods with debug information, for readers over the common debug data.</summary>
    public static IEnumerable<IManagedSymbolMethod> GetMethods(this IManagedSymbolReader reader) =>
      reader is IManagedPdbSymbolReaderInternal pdb
        ? pdb.DebugData.Methods.Select(m => reader.GetMethod(m.Token.Value))
        : Enumerable.Empty<IManagedSymbolMethod>();

    /// <summary>Each method with code on the line of the file, with its first sequence point there; paths compare as user paths do.</summary>
    public static IEnumerable<(IManagedSymbolMethod Method, DebugSequencePoint Point)> GetLinePoints(this IManagedSymbolReader reader, string file, int line) =>
      reader.GetMethods().Select(m => (m, m.SequencePoints.FirstOrDefault(p => p.StartLine == line &&
        UserDebugPathEqualityComparer.Normalize(p.Document.URL) == UserDebugPathEqualityComparer.Normalize(file)))).Where(x => x.Item2 != null);
  }
}

namespace Debugger.Common.SymReaders
{
  /// <summary>
  /// Reads portable PDBs. A Windows PDB or anything else that is not a portable PDB gives no reader.
  /// </summary>
  public class SymManagedReaderFactory : IManagedSymbolReaderFactory
  {
    private readonly ILogger myLogger = Logger.GetLogger<SymManagedReaderFactory>();

    public SymManagedReaderFactory(Lifetime lifetime)
    {
    }

    public SymbolsData CreateManagedSymbolReaderForAssembly(Lifetime lifetime, FileSystemPath assemblyPath, DebugSymbolsKind symbolsKind,
      IMetadataImportHolder metadataImportHolder, IPathResolutionManager pathConverter, IFileExistenceCache fileExistenceCache)
    {
      if (symbolsKind != DebugSymbolsKind.Any && symbolsKind != DebugSymbolsKind.Pdb || assemblyPath.IsEmpty)
        return null;
      var pdbPath = assemblyPath.ChangeExtension("pdb");
      if (!(fileExistenceCache?.Exists(pdbPath) ?? pdbPath.ExistsFile))
        return null;
      return CreateManagedSymbolReader(lifetime, pdbPath, symbolsKind, metadataImportHolder, pathConverter);
    }

    public SymbolsData CreateManagedSymbolReader(Lifetime lifetime, FileSystemPath symbolFilePath, DebugSymbolsKind symbolsKind,
      IMetadataImportHolder metadataImportHolder, IPathResolutionManager pathConverter)
    {
      try
      {
        return CreateManagedSymbolReader(lifetime, File.ReadAllBytes(symbolFilePath.FullPath), symbolsKind, metadataImportHolder, pathConverter);
      }
      catch (IOException e)
      {
        myLogger.Warn(e, $"Failed to read {symbolFilePath}");
        return null;
      }
    }

    public SymbolsData CreateManagedSymbolReader(Lifetime lifetime, byte[] symbolsArray, DebugSymbolsKind symbolsKind,
      IMetadataImportHolder metadataImportHolder, IPathResolutionManager pathConverter)
    {
      if (symbolsKind != DebugSymbolsKind.Any && symbolsKind != DebugSymbolsKind.Pdb)
        return null;
      try
      {
        var debugData = DebugData.ReadPortablePdb(symbolsArray);
        var reader = new ManagedPdbSymbolReader(debugData, "pdb", DebugInfoType.Portable, pathConverter ?? new PathResolutionManager(),
          myLogger, lifetime, new SymbolModuleInfo(Guid.Empty));
        return new SymbolsData(reader, symbolsArray, SymbolsType.PortablePdb);
      }
      catch (Exception e) when (e is BadImageFormatException || e is InvalidOperationException)
      {
        myLogger.Warn(e, "Not a portable pdb");
        return null;
      }
    }
  }
}
