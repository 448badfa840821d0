/*
 * Speaks a binary request and answer protocol over a pair of pipe streams to a collector process.
 * Handshake writes the protocol version and reads back the collector's pid and log path. Each
 * command writes a one-byte command code and its arguments, then reads a one-byte answer;
 * HandleAnswer turns a Fail answer into a CollectorException carrying the collector's code and
 * message. Every method shares the same reader and writer and nothing here synchronizes them, so
 * one command's writes and answer read must finish before the next command starts.
 */
using System;
using System.IO;
using JetBrains.Annotations;
using JetBrains.Util;
using JetBrains.Util.Logging;
using System.Text;

namespace DPA.Core.DataCollector.Etw
{
  public class EtwCollectorProtocol
  {
    private readonly BinaryReader myPipeStreamReader;
    private readonly BinaryWriter myPipeStreamWriter;
    private static readonly ILogger ourLogger = Logger.GetLogger<EtwCollectorProtocol>();
    /// <summary>
    /// Sent as a four-byte unsigned value at the start of Handshake; a Fail answer to it is
    /// reported as a version mismatch.
    /// </summary>
    private const uint ProtocolVersion = 7;

    
    /// <summary>
    /// Read as a single byte; any byte other than 2 counts as success, both in Handshake and in
    /// HandleAnswer.
    /// </summary>
    private enum Answer
    {
      Ok = 1,
      Fail = 2
    }

    /// <summary>
    /// Written as one byte by WriteCommand, ahead of the command's own arguments.
    /// </summary>
    private enum Commands
    {
      StartCollectingClr = 3,
      StartCollectingProcesses = 4,
      StopCollecting = 5,
      Stop = 6,
      WriteCancelHeader = 7
    }

    public EtwCollectorProtocol([NotNull] BinaryReader pipeStreamReader, [NotNull] BinaryWriter pipeStreamWriter)
    {
      myPipeStreamReader = pipeStreamReader ?? throw new ArgumentNullException(nameof(pipeStreamReader));
      myPipeStreamWriter = pipeStreamWriter ?? throw new ArgumentNullException(nameof(pipeStreamWriter));
    }

    /// <summary>
    /// Unlike HandleAnswer, a Fail answer here reads no code or message before throwing. The pid
    /// arrives as an unsigned value and is cast to int.
    /// </summary>
    public void Handshake(out int pid, out string logPath)
    {
      ourLogger.Verbose("Write protocol version: {0}", ProtocolVersion);
      myPipeStreamWriter.Write(ProtocolVersion);
      var commandResult = (Answer) myPipeStreamReader.ReadByte();
      ourLogger.Verbose("Read answer: {0}", commandResult);

      if (commandResult == Answer.Fail)
        throw new ApplicationException("DPA Collector protocol version mismatch");
      
      pid = (int) myPipeStreamReader.ReadUInt32();
      uint pathSize = myPipeStreamReader.ReadUInt32();
      // pathSize counts bytes, not characters: Encoding.Unicode uses two bytes per character, so a
      // size of 20 yields a 10-character path.
      logPath = Encoding.Unicode.GetString(myPipeStreamReader.ReadBytes((int) pathSize));
    }

    /// <summary>
    /// Wire layout is the command byte, then pid, handle owner pid and file handle as four-byte
    /// values, then a 0 or 1 rundown byte and the flags byte. The returned session id is read only
    /// after a success answer and is the value StopCollecting expects.
    /// </summary>
    public uint StartCollectingClr(CollectFlags flags, uint pid, uint handleOwnerPid, uint streamingFileHandle, bool withRundown)
    {
      ourLogger.Verbose("Write start collecting clr: pid:{0} handle owner pid: {1}, flags:{2}, rundown:{3}", pid, handleOwnerPid, flags, withRundown);
      WriteCommand(Commands.StartCollectingClr);
      myPipeStreamWriter.Write(pid);
      myPipeStreamWriter.Write(handleOwnerPid);
      myPipeStreamWriter.Write(streamingFileHandle);
      myPipeStreamWriter.Write((byte) (withRundown ? 1 : 0));
      // Only the low eight bits of the flags go on the wire.
      myPipeStreamWriter.Write((byte) flags);
      HandleAnswer();
      uint sessionId = myPipeStreamReader.ReadUInt32();
      ourLogger.Verbose("Collecting started, session id:{0}", sessionId);

      return sessionId;
    }

    /// <summary>
    /// Shares the prefix of StartCollectingClr, but a four-byte error code replaces the flags byte,
    /// and no session id is read back.
    /// </summary>
    public void WriteCancelHeaderClr(uint errorCode, uint pid, uint handleOwnerPid, uint streamingFileHandle, bool withRundown)
    {
      ourLogger.Verbose("Write start collecting clr: pid:{0} handle owner pid: {1}", pid, handleOwnerPid);
      WriteCommand(Commands.WriteCancelHeader);
      myPipeStreamWriter.Write(pid);
      myPipeStreamWriter.Write(handleOwnerPid);
      myPipeStreamWriter.Write(streamingFileHandle);
      myPipeStreamWriter.Write((byte) (withRundown ? 1 : 0));
      myPipeStreamWriter.Write(errorCode);
      HandleAnswer();
      ourLogger.Verbose("Cancel header written");
    }

    /// <summary>
    /// Sends no target pid, only the handle owner pid and the file handle, and returns the new
    /// session id.
    /// </summary>
    public uint StartCollectingProcesses(uint handleOwnerPid, uint streamingFileHandle)
    {
      ourLogger.Verbose("Write start collecting processes: handle owner pid: {0}", handleOwnerPid);
      WriteCommand(Commands.StartCollectingProcesses);
      myPipeStreamWriter.Write(handleOwnerPid);
      myPipeStreamWriter.Write(streamingFileHandle);
      HandleAnswer();
      uint sessionId = myPipeStreamReader.ReadUInt32();
      ourLogger.Verbose("Collecting started, sessionId:{0}", sessionId);

      return sessionId;
    }

    /// <summary>
    /// Takes a session id returned by one of the start commands.
    /// </summary>
    public void StopCollecting(uint sessionId)
    {
      ourLogger.Verbose("Write stop collecting sessionId:{0}", sessionId);
      WriteCommand(Commands.StopCollecting);
      myPipeStreamWriter.Write(sessionId);
      HandleAnswer();
    }
    
    /// <summary>
    /// Sends the bare command byte with no arguments.
    /// </summary>
    public void Stop()
    {
      ourLogger.Verbose("Write stop");
      WriteCommand(Commands.Stop);
      HandleAnswer();
    }
    
    /// <summary>
    /// When writing the command byte throws an IOException, a pending answer is read instead. A
    /// Fail answer surfaces as a CollectorException, and any other error while reading rethrows the
    /// original IOException.
    /// </summary>
    private void WriteCommand(Commands command)
    {
      try
      {
        myPipeStreamWriter.Write((byte) command);
      }
      catch (IOException e)
      {
        // that can be caused with the following:
        // (1) agent already collecting data for the process (e.g. clr attach + subscribe thread)
        // (2) agent session about to be disposed because of the situation another agent connection is active
        // (3) agent process already finished (race condition, cause not known)
        // this can also happen if the previous command failed (i.e. StartCollecting*) and two exceptions got in a row
        try {
          HandleAnswer();
        }
        catch (CollectorException) {
          throw; // notify the top level so it will display a notification about required actions to launch the ETWCollector as admin
        }
        catch {
          throw e; // prevent from any other exceptions from reading to thrown from here
        }
      }
    }

    /// <summary>
    /// A Fail answer is followed by a four-byte code, a four-byte message length, and that many
    /// ASCII bytes; a length of 5 reads a five-character message.
    /// </summary>
    private void HandleAnswer()
    {
      var answer = (Answer) myPipeStreamReader.ReadByte();
      ourLogger.Verbose("Read answer: {0}", answer);

      if (answer == Answer.Fail)
      {
        var code = myPipeStreamReader.ReadInt32();

        var failReasonLength = myPipeStreamReader.ReadInt32();

        var failReasonMessage = Encoding.ASCII.GetString(myPipeStreamReader.ReadBytes(failReasonLength));

        throw new CollectorException(code, failReasonMessage);
      }
    }
  }
}
