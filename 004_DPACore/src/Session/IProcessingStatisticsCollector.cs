/*
 * Each method returns an IDisposable scope, and the six names mirror the six TimeSpan parameters
 * of LogProcessingPerformance.
 */
using System;

namespace DPA.Core.Session
{
  public interface IProcessingStatisticsCollector
  {
    IDisposable ProcessingThread();
    IDisposable Outdating();
    IDisposable IlHashCalculation();
    IDisposable AsyncResolver();
    
    IDisposable Loading();
    IDisposable Cleaning();
  }
}
