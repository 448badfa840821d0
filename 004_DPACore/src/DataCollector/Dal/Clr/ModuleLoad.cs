/*
 * Describes a loaded module: an id, IL and native paths, two PDB Guid signatures with build paths,
 * and a trailing engine mark. The fields are read in declaration order, and the mark selects the
 * engine type. Clone rebuilds the struct through the private constructor, sharing the immutable
 * strings.
 */
using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;
using JetBrains.Util;

#nullable enable

namespace DPA.Core.DataCollector.Dal.Clr;

public readonly struct ModuleLoad : ICloneable<ModuleLoad>
{
    public ModuleLoad(StreamChunkedRingBufferSection reader)
    {
        // Order matters: UInt64 id, string, Guid, string, string, Guid, string, then a UInt16
        // mark.
        Id = reader.ReadUInt64();
        IlPath = reader.ReadUtf8String();
        ManagedPdbSignature = reader.ReadGuid();
        ManagedPdbBuildPath = reader.ReadUtf8String();
        NativePath = reader.ReadUtf8String();
        NativePdbSignature = reader.ReadGuid();
        NativePdbBuildPath = reader.ReadUtf8String();
        ushort engineMark = reader.ReadUInt16();
        // Only the exact mark 0xFFFF selects Java. Any other value, including 0, means Clr.
        if (engineMark == 0xFFFF)
            Engine = EngineType.Java;
        else
            Engine = EngineType.Clr;
    }
    
    /// <summary>
    /// Used only by Clone, taking the already resolved engine rather than the raw mark.
    /// </summary>
    private ModuleLoad(ulong id, string ilPath, Guid managedPdbSignature, string managedPdbBuildPath, string nativePath, Guid nativePdbSignature, string nativePdbBuildPath, EngineType engine)
    {
        Id = id;
        IlPath = ilPath;
        ManagedPdbSignature = managedPdbSignature;
        ManagedPdbBuildPath = managedPdbBuildPath;
        NativePath = nativePath;
        NativePdbSignature = nativePdbSignature;
        NativePdbBuildPath = nativePdbBuildPath;
        Engine = engine;
    }

    public ulong Id { get; }
    public string IlPath { get; }
    public Guid ManagedPdbSignature { get; }
    public string ManagedPdbBuildPath { get; }
    public string NativePath { get; }
    public Guid NativePdbSignature { get; }
    public string NativePdbBuildPath { get; }
    public EngineType Engine { get; }

    // ReSharper disable once NullableWarningSuppressionIsUsed
    public ModuleLoad Clone() =>
        new ModuleLoad(Id, IlPath, ManagedPdbSignature, ManagedPdbBuildPath, NativePath, NativePdbSignature, NativePdbBuildPath, Engine);

    // ReSharper disable once NullableWarningSuppressionIsUsed
    object System.ICloneable.Clone() => Clone();
}
