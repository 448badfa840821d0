/*
 * Fixed-layout issue payload for SQL record count, keyed by the command text id, with the same
 * Size as the other SQL issue payloads.
 */
using System.Runtime.InteropServices;
using DPA.Core.Model.Id;

namespace DPA.Core.Storage.Dal.Issues
{
  [StructLayout(LayoutKind.Explicit, Size = Size)]
  public readonly struct SqlRecordCountDalIssuePayload
  {
    [FieldOffset(0)] public readonly StringId CommandText;

    public const int Size = 32 + 4;

    public SqlRecordCountDalIssuePayload(StringId commandText) => CommandText = commandText;
  }
}
