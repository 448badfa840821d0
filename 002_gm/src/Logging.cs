/*
 * Keeps a shared static integer and a Serilog logger for the program.
 */
using Serilog;

namespace g.m;
static class Logging
{
    internal static int counter;
    internal static readonly ILogger logger;

    static Logging()
    {
        // Copied once, so later replacement of Log.Logger isn't seen here.
        logger = Log.Logger;
    }
}
