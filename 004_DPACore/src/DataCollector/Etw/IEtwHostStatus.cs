/*
 * Reports through one boolean whether the ETW host is running.
 */
namespace DPA.Core.DataCollector.Etw {
  public interface IEtwHostStatus {
    bool EtwHostIsRunning { get; }
  }
}
