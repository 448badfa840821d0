using System;
using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

namespace DPA.Core.DataCollector.Dal.Sql
{
  /// <summary>
  /// A connection opened: the connection Guid, the uint32 thread id, then the connection string.
  /// </summary>
  public readonly struct ConnectionOpened
  {
    public ConnectionOpened(SqlProviderType sqlProviderType, IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache)
    {
      SqlProviderType = sqlProviderType;
      ConnectionId = reader.ReadGuid();
      ThreadId = reader.ReadUInt32();
      ConnectionString = reader.ReadUtf8String(ref bytesCache, ref charsCache);
    }

    public SqlProviderType SqlProviderType { get; }
    public Guid ConnectionId { get; }
    public uint ThreadId { get; }
    public string ConnectionString { get; }
  }

  public readonly struct CompoundConnectionOpened : IDisposable
  {
    public CompoundConnectionOpened(ConnectionOpened connectionOpened, CallStack callStack)
    {
      ConnectionOpened = connectionOpened;
      CallStack = callStack;
    }

    public ConnectionOpened ConnectionOpened { get; }
    public CallStack CallStack { get; }

    public CompoundConnectionOpened AllocatePooledCopy() => new CompoundConnectionOpened(ConnectionOpened, CallStack.AllocatePooledCopy());

    public void Dispose() => CallStack.Return();
  }

  /// <summary>
  /// A connection closed: the connection Guid and the uint32 thread id.
  /// </summary>
  public readonly struct ConnectionClosed
  {
    public ConnectionClosed(IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache)
    {
      ConnectionId = reader.ReadGuid();
      ThreadId = reader.ReadUInt32();
    }

    public Guid ConnectionId { get; }
    public uint ThreadId { get; }
  }

  /// <summary>
  /// A command starting: the command Guid, the uint32 thread id, then the command text.
  /// </summary>
  public readonly struct CommandExecuting
  {
    public CommandExecuting(SqlProviderType sqlProviderType, TimeSpan timestamp, IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache)
    {
      SqlProviderType = sqlProviderType;
      Timestamp = timestamp;
      CommandId = reader.ReadGuid();
      ThreadId = reader.ReadUInt32();
      CommandText = reader.ReadUtf8String(ref bytesCache, ref charsCache);
    }

    public SqlProviderType SqlProviderType { get; }
    public TimeSpan Timestamp { get; }
    public Guid CommandId { get; }
    public uint ThreadId { get; }
    public string CommandText { get; }
  }

  public readonly struct CompoundCommandExecuting : IDisposable
  {
    public CompoundCommandExecuting(CommandExecuting commandExecuting, CallStack callStack)
    {
      CommandExecuting = commandExecuting;
      CallStack = callStack;
    }

    public CommandExecuting CommandExecuting { get; }
    public CallStack CallStack { get; }

    public CompoundCommandExecuting AllocatePooledCopy() => new CompoundCommandExecuting(CommandExecuting, CallStack.AllocatePooledCopy());

    public void Dispose() => CallStack.Return();
  }

  /// <summary>
  /// A command finished: the command Guid and the uint32 thread id; both providers write the same
  /// record.
  /// </summary>
  public readonly struct CommandExecuted
  {
    private CommandExecuted(SqlProviderType sqlProviderType, TimeSpan timestamp, IStreamSection reader)
    {
      SqlProviderType = sqlProviderType;
      Timestamp = timestamp;
      CommandId = reader.ReadGuid();
      ThreadId = reader.ReadUInt32();
    }

    public static CommandExecuted ReadEfCore(TimeSpan timestamp, IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache) =>
      new CommandExecuted(SqlProviderType.EfCore, timestamp, reader);

    public static CommandExecuted ReadSqlClient(TimeSpan timestamp, IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache) =>
      new CommandExecuted(SqlProviderType.SqlClient, timestamp, reader);

    public SqlProviderType SqlProviderType { get; }
    public TimeSpan Timestamp { get; }
    public Guid CommandId { get; }
    public uint ThreadId { get; }
  }

  /// <summary>
  /// A data reader of a command disposed: the command Guid, the uint32 thread id and the int32
  /// count of reads made on it.
  /// </summary>
  public readonly struct CommandDataReaderDisposing
  {
    public CommandDataReaderDisposing(IStreamSection reader, ref byte[] bytesCache, ref char[] charsCache)
    {
      CommandId = reader.ReadGuid();
      ThreadId = reader.ReadUInt32();
      ReadCount = reader.ReadInt32();
    }

    public Guid CommandId { get; }
    public uint ThreadId { get; }
    public int ReadCount { get; }
  }
}
