/*
 * Sends every message to System.Diagnostics.Trace with its level and sender. It does no level
 * filtering itself, always reports 3 as its maximum level, and has nothing to release on Dispose.
 */
using System;
using System.Diagnostics;
using PS3Intrf;

namespace PSBase
{
    public sealed class TraceLogger : ILogger
    {
        public int MaxLogLevel { get { return 3; } }

        public void Log(string sender, string message, int level = 0)
        {
            Trace.WriteLine(String.Format("[{0}] {1}: {2}", level, sender, message));
        }

        public void Dispose()
        {
        }
    }
}
