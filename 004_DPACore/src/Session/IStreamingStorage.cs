/*
 * Exposes only the storage file, as a SafeFileHandle.
 */
using Microsoft.Win32.SafeHandles;

namespace DPA.Core.Session
{
  public interface IStreamingStorage
  {
    SafeFileHandle StorageFileHandle { get; }
  }
}
