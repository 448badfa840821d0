/*
 * Checks that the logger held by Logging stays the first Serilog logger after Log.Logger is later
 * replaced with Logger.None.
 */
using Serilog;
using Serilog.Core;
using Xunit;

namespace Tests.Part002
{
  public class LoggingTests
  {
    [Fact]
    public void CapturesTheGlobalLoggerOnceAndMissesLaterReassignments()
    {
      var first = new LoggerConfiguration().CreateLogger();
      Log.Logger = first;
      Assert.Same(first, g.m.Logging.logger);

      Log.Logger = Logger.None;
      Assert.Same(first, g.m.Logging.logger);
    }
  }
}
