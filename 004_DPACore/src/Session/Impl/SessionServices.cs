using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using DPA.Core.DataCollector.Dal.Sql;
using DPA.Core.Model;
using DPA.Core.Model.Id;
using DPA.Core.Model.Session;
using DPA.Core.Session.Impl.Inspections.Sql;
using JetBrains.DataFlow;
using JetBrains.Lifetimes;
using JetBrains.Metadata.Access;
using CommandExecuting = DPA.Core.Session.Impl.Inspections.Sql.CommandExecuting;

namespace DPA.Core.Session.Impl
{
  /// <summary>
  /// The modules and compiled methods of a session, as the runtime reports their loads.
  /// </summary>
  public class SessionModules : ISessionModules
  {
    private readonly Dictionary<ulong, MetadataMethod> myMethods = new Dictionary<ulong, MetadataMethod>();

    public SessionModules(Lifetime lifetime, IClrEvents clrEvents)
    {
      Modules = new DictionaryEvents<ulong, MetadataModule>(lifetime, nameof(SessionModules));
      OnRuntimeModule = new Signal<MetadataModule>(nameof(OnRuntimeModule));

      clrEvents.OnModuleLoad.Advise(lifetime, load =>
      {
        if (Modules.ContainsKey(load.Id)) return;
        var module = new MetadataModule(load.Id, new Model.Module(ModuleId.Empty, load.IlPath, ReadMvid(load.IlPath)));
        Modules.Add(load.Id, module);
        OnRuntimeModule.Fire(module);
      });
      clrEvents.OnMethodLoad.Advise(lifetime, load =>
      {
        if (!Modules.TryGetValue(load.ModuleId, out var module)) return;
        var method = new MetadataMethod(load.Id, module, new MetadataToken(load.Token),
          new Method(MethodId.Empty, module.Module, new MethodNameParts(load.NamespaceAndType, load.Name, load.Signature)),
          load.StartAddress, load.Size);
        lock (myMethods) myMethods[load.Id] = method;
        module.Methods[load.Id] = method;
      });
      clrEvents.OnMethodOffsets.Advise(lifetime, offsets =>
      {
        MetadataMethod method;
        lock (myMethods)
          if (!myMethods.TryGetValue(offsets.MethodId, out method)) return;
        method.IlOffsets = offsets.IlOffsets;
        method.NativeOffsets = offsets.NativeOffsets;
      });
    }

    public IDictionaryEvents<ulong, MetadataModule> Modules { get; }
    public ISignal<MetadataModule> OnRuntimeModule { get; }

    /// <summary>
    /// The module version id from the file's metadata; empty when the file cannot be read.
    /// </summary>
    private static Guid ReadMvid(string path)
    {
      try
      {
        using var stream = File.OpenRead(path);
        using var reader = new PEReader(stream);
        var metadata = reader.GetMetadataReader();
        return metadata.GetGuid(metadata.GetModuleDefinition().Mvid);
      }
      catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is BadImageFormatException || e is InvalidOperationException || e is ArgumentException)
      {
        return Guid.Empty;
      }
    }
  }

  /// <summary>
  /// Remembers, per thread, the last SQL command and connection reported, so that a provider's
  /// repeats of one call count once until the thread's command or connection ends.
  /// </summary>
  public class EventsDeduplicator
  {
    private readonly Dictionary<uint, (SqlProviderType Provider, string Text)> myCommands = new Dictionary<uint, (SqlProviderType, string)>();
    private readonly Dictionary<uint, (SqlProviderType Provider, string Text)> myConnections = new Dictionary<uint, (SqlProviderType, string)>();

    /// <summary>
    /// False when the thread already reported a command of the same provider and text.
    /// </summary>
    public bool CheckDuplicateCommand(uint threadId, SqlProviderType providerType, string commandText) =>
      Check(myCommands, threadId, providerType, commandText);

    public bool CheckDuplicateConnection(uint threadId, SqlProviderType providerType, string connectionString) =>
      Check(myConnections, threadId, providerType, connectionString);

    private static bool Check(Dictionary<uint, (SqlProviderType Provider, string Text)> last, uint threadId, SqlProviderType providerType, string text)
    {
      lock (last)
      {
        if (last.TryGetValue(threadId, out var previous) && previous.Provider == providerType && previous.Text == text)
          return false;
        last[threadId] = (providerType, text);
        return true;
      }
    }

    public void Reset(uint threadId)
    {
      lock (myCommands) myCommands.Remove(threadId);
      lock (myConnections) myConnections.Remove(threadId);
    }
  }

  /// <summary>
  /// The commands started in the session, by id, for the events that name only the id.
  /// </summary>
  public class ExecutingCommandCache : IExecutingCommandCache
  {
    private readonly Dictionary<Guid, CommandExecuting> myCommands = new Dictionary<Guid, CommandExecuting>();

    public CommandExecuting Add(CommandExecuting commandExecuting)
    {
      lock (myCommands) myCommands[commandExecuting.CommandId] = commandExecuting;
      return commandExecuting;
    }

    public bool TryGet(Guid commandId, out CommandExecuting commandExecuting)
    {
      lock (myCommands) return myCommands.TryGetValue(commandId, out commandExecuting);
    }
  }
}
