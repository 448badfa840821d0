/*
 * Converts a Mono .mdb symbol file into the DebugData that the PDB reader base class consumes, so
 * the debugger can query .mdb symbols through the same reader interface. ReadDebugData runs before
 * the base constructor, and the file's GUID serves as the module identity.
 */
using System.Collections.Generic;
using System.Linq;
using Debugger.Common.ManagedSymbols;
using Debugger.Common.ManagedSymbols.PdbSymbols;
using Debugger.Common.ManagedSymbols.UnmangedSymbols;
using Debugger.Common.PathResolution;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using JetBrains.Metadata.Debug;
using JetBrains.Metadata.Utils.PE.Directories;
using JetBrains.Util;
using Mono.CompilerServices.SymbolWriter;

namespace Mono.Debugging.Soft.MdbSymbols;

/// <summary>
/// Symbols of Mono's .mdb format, turned into the same documents and sequence points a PDB gives.
/// </summary>
public class ManagedMdbSymbolReader : ManagedPdbSymbolReader
{
    /// <summary>
    /// With no path converter given, a fresh PathResolutionManager is used; the symbols are
    /// labelled as portable debug info.
    /// </summary>
    public ManagedMdbSymbolReader(MonoSymbolFile symbolFile, IPathResolutionManager pathConverter, Lifetime lifetime, ILogger logger,
                                  IMetadataImportHolder metadataImportHolder)
        : base(ReadDebugData(symbolFile), "mdb", DebugInfoType.Portable, pathConverter ?? new PathResolutionManager(), logger, lifetime,
               new SymbolModuleInfo(symbolFile.Guid))
    {
    }

    /// <summary>
    /// Builds one DebugDocument per source, keyed by source index, then one DebugMethod per method
    /// from its line number table; scopes and imports are always empty lists.
    /// </summary>
    private static DebugData ReadDebugData(MonoSymbolFile symbolFile)
    {
        var documents = symbolFile.Sources.ToDictionary(source => source.Index, source => new DebugDocument(source.FileName));
        var methods = new List<DebugMethod>();
        foreach (var method in symbolFile.Methods)
        {
            // Entries whose file index has no source are dropped, so the lookup below cannot miss.
            // For example, an entry with File 3 when only sources 1 and 2 exist yields no point.
            // Hidden entries get 0xFEEFEE as start and end row, and their columns pass through
            // unchanged.
            var points = method.GetLineNumberTable().LineNumbers
                .Where(entry => documents.ContainsKey(entry.File))
                .Select(entry => new DebugSequencePoint(documents[entry.File], entry.Offset, entry.IsHidden ? 0xFEEFEE : entry.Row,
                                                        entry.Column, entry.IsHidden ? 0xFEEFEE : entry.EndRow, entry.EndColumn))
                .ToList();
            // The .mdb token is an int and is reinterpreted as the uint metadata token.
            methods.Add(new DebugMethod(new MetadataToken((uint) method.Token), points, new List<DebugScope>(), new List<DebugImport>()));
        }
        return new DebugData(documents.Values.ToList(), methods);
    }
}
