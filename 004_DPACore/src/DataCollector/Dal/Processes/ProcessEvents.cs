using DPA.Core.DataCollector.ChunkedRingBufferStreamingSection;

namespace DPA.Core.DataCollector.Dal.Processes
{
  /// <summary>
  /// A process started: uint32 process id, uint32 parent process id, then the image name.
  /// </summary>
  public readonly struct ProcessStart
  {
    public ProcessStart(ulong timestamp, IStreamSection reader)
    {
      Timestamp = timestamp;
      ProcessId = reader.ReadUInt32();
      ParentProcessId = reader.ReadUInt32();
      ImageName = reader.ReadUtf8String();
    }

    public ulong Timestamp { get; }
    public uint ProcessId { get; }
    public uint ParentProcessId { get; }
    public string ImageName { get; }
  }

  /// <summary>
  /// A process exited: uint32 process id and int32 exit code.
  /// </summary>
  public readonly struct ProcessStop
  {
    public ProcessStop(ulong timestamp, IStreamSection reader)
    {
      Timestamp = timestamp;
      ProcessId = reader.ReadUInt32();
      ExitCode = reader.ReadInt32();
    }

    public ulong Timestamp { get; }
    public uint ProcessId { get; }
    public int ExitCode { get; }
  }
}
