/*
 * Creates debug symbol readers from an assembly path or a raw byte array, choosing the reader by
 * the requested symbols kind. PDB reading is delegated to a SymManagedReaderFactory built with the
 * constructor's lifetime. MDB data is parsed here with MonoSymbolFile and wrapped in a
 * ManagedMdbSymbolReader. For Any, PDB is tried first and MDB only when that returns null. The MDB
 * readers turn read failures into null, so null means no symbols; the overload taking a separate
 * symbol file path throws NotSupportedException.
 */
using System;
using System.IO;
using Debugger.Common;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.ManagedSymbols.UnmangedSymbols;
using Debugger.Common.PathResolution;
using Debugger.Common.SymReaders;
using Debugger.Common.Utils;
using JetBrains.Annotations;
using JetBrains.Diagnostics;
using JetBrains.Lifetimes;
using JetBrains.Util;
using JetBrains.Util.Extension;
using JetBrains.Util.Logging;
using Mono.Cecil;
using Mono.CompilerServices.SymbolWriter;

namespace Mono.Debugging.Soft.MdbSymbols;

public class SoftDebuggerManagedSymbolReaderFactory : IManagedSymbolReaderFactory
{
    private readonly JetBrains.Lifetimes.Lifetime myLifetime;
    /// <summary>
    /// Handles every PDB request from this class and is always asked for the Pdb kind.
    /// </summary>
    private readonly SymManagedReaderFactory myPdbSymbolReaderFactory;
    private readonly ILogger myLogger = Logger.GetLogger<SoftDebuggerManagedSymbolReaderFactory>();

    public SoftDebuggerManagedSymbolReaderFactory(JetBrains.Lifetimes.Lifetime lifetime)
    {
        myLifetime = lifetime;
        myPdbSymbolReaderFactory = new SymManagedReaderFactory(lifetime);
    }

    /// <summary>
    /// Any falls back to MDB only when the PDB reader returns null. None yields null, and an
    /// undefined enum value throws InvalidOperationException.
    /// </summary>
    public SymbolsData CreateManagedSymbolReaderForAssembly(JetBrains.Lifetimes.Lifetime lifetime, FileSystemPath assemblyPath, DebugSymbolsKind symbolsKind, IMetadataImportHolder metadataImportHolder,
                                               IPathResolutionManager pathConverter, IFileExistenceCache fileExistenceCache)
    {
        switch (symbolsKind)
        {
            case DebugSymbolsKind.Any:
                return CreateManagedPdbSymbolReader(lifetime, assemblyPath, metadataImportHolder, pathConverter, fileExistenceCache) ?? CreateManagedMdbSymbolReader(lifetime, assemblyPath, pathConverter, metadataImportHolder);
            case DebugSymbolsKind.Pdb:
                return CreateManagedPdbSymbolReader(lifetime, assemblyPath, metadataImportHolder, pathConverter, fileExistenceCache);
            case DebugSymbolsKind.Mdb:
                return CreateManagedMdbSymbolReader(lifetime, assemblyPath, pathConverter, metadataImportHolder);
            case DebugSymbolsKind.None:
                return null;
            default:
                throw new InvalidOperationException("Invalid DebugSymbolsKind");
        }
    }
        
    /// <summary>
    /// Reading from a standalone symbol file path is not available here, and every kind throws
    /// NotSupportedException.
    /// </summary>
    public SymbolsData CreateManagedSymbolReader(JetBrains.Lifetimes.Lifetime lifetime, FileSystemPath symbolFilePath, DebugSymbolsKind symbolsKind, IMetadataImportHolder metadataImportHolder,
                                                       IPathResolutionManager pathConverter)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Uses the same selection as the path overload but works on in-memory bytes; for Any, both
    /// readers receive the same array.
    /// </summary>
    public SymbolsData CreateManagedSymbolReader(JetBrains.Lifetimes.Lifetime lifetime, byte[] symbolsArray, DebugSymbolsKind symbolsKind, IMetadataImportHolder metadataImportHolder,
                                                       IPathResolutionManager pathConverter)
    {
        switch (symbolsKind)
        {
            case DebugSymbolsKind.Any:
                return CreateManagedPdbSymbolReader(lifetime, symbolsArray, metadataImportHolder, pathConverter) ?? CreateManagedMdbSymbolReader(lifetime, symbolsArray, pathConverter, metadataImportHolder);
            case DebugSymbolsKind.Pdb:
                return CreateManagedPdbSymbolReader(lifetime, symbolsArray, metadataImportHolder, pathConverter);
            case DebugSymbolsKind.Mdb:
                return CreateManagedMdbSymbolReader(lifetime, symbolsArray, pathConverter, metadataImportHolder);
            case DebugSymbolsKind.None:
                return null;
            default:
                throw new InvalidOperationException("Invalid DebugSymbolsKind");
        }
    }

    [CanBeNull]
    public SymbolsData CreateManagedMdbSymbolReader(JetBrains.Lifetimes.Lifetime lifetime, byte[] symbolsArray, IPathResolutionManager pathConverter, IMetadataImportHolder metadataImportHolder)
    {
        // Any exception while parsing is logged and turned into null, so for Any a corrupt MDB
        // after a missing PDB gives null overall.
        try
        {
            var memstr = new MemoryStream(symbolsArray);
                
            // The stream is not disposed here. It is tied to the given lifetime and closed when
            // that lifetime terminates, so it stays open for the reader created under it.
            lifetime.OnTermination(memstr);
                
            var reader = new ManagedMdbSymbolReader(MonoSymbolFile.ReadSymbolFile(memstr), pathConverter, lifetime, myLogger, metadataImportHolder);
            myLogger.Verbose("The reader is successfully created for stream");
            // The result keeps the original bytes together with the reader and marks them as Mdb.
            return new SymbolsData(reader, symbolsArray, SymbolsType.Mdb);
        }
        catch (Exception e)
        {
            myLogger.Warn(e, $"Failed to read debug info from binary {symbolsArray}");
            return null;
        }
    }

    [CanBeNull]
    public SymbolsData CreateManagedMdbSymbolReader(JetBrains.Lifetimes.Lifetime lifetime, FileSystemPath assemblyPath, IPathResolutionManager pathConverter, IMetadataImportHolder metadataImportHolder)
    {
        try
        {
            // Only a non-empty, absolute path that is valid on this OS and points to an existing
            // file is considered; anything else returns null without logging.
            if (!assemblyPath.IsEmpty && assemblyPath.IsAbsolute && assemblyPath.IsValidOnCurrentOS && assemblyPath.ExistsFile)
            {
                // The symbols file is looked for next to the assembly, with .mdb appended to the
                // whole file name, so app.exe gives app.exe.mdb.
                var symbolsFilePath = assemblyPath.AddSuffix(".mdb");
                if (symbolsFilePath.ExistsFile)
                {
                    var bytes = symbolsFilePath.ReadAllBytes();
                    var symbolsData =  CreateManagedMdbSymbolReader(lifetime, bytes , pathConverter, metadataImportHolder);
                    myLogger.Verbose($"The reader is successfully created for {symbolsFilePath}");
                    return symbolsData;
                }

                // The assembly exists but has no .mdb file beside it, so there are no symbols.
                return null;
            }

            return null;
        }
        catch (Exception e)
        {
            myLogger.Warn(e, $"Failed to read debug info from binary {assemblyPath}");
            return null;
        }
    }

    /// <summary>
    /// Forwards to the PDB factory with the Pdb kind; null means no PDB reader could be built for
    /// this assembly.
    /// </summary>
    [CanBeNull]
    public SymbolsData CreateManagedPdbSymbolReader(JetBrains.Lifetimes.Lifetime lifetime, FileSystemPath assemblyPath, IMetadataImportHolder metadataImportHolder, 
                                               IPathResolutionManager converter, IFileExistenceCache fileExistenceCache)
    {
        return myPdbSymbolReaderFactory.CreateManagedSymbolReaderForAssembly(lifetime, assemblyPath, DebugSymbolsKind.Pdb, metadataImportHolder, converter, fileExistenceCache);
    }

    /// <summary>
    /// Forwards the byte array to the PDB factory with the Pdb kind; a null result lets the Any
    /// case fall back to MDB.
    /// </summary>
    [CanBeNull]
    public SymbolsData CreateManagedPdbSymbolReader(JetBrains.Lifetimes.Lifetime lifetime, byte[] symbolsArray, IMetadataImportHolder metadataImportHolder, IPathResolutionManager converter)
    {
        return myPdbSymbolReaderFactory.CreateManagedSymbolReader(lifetime, symbolsArray, DebugSymbolsKind.Pdb, metadataImportHolder, converter);
    }
}
