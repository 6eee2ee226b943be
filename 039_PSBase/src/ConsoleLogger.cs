/*
 * Writes log lines to the console's standard output through the queued TextLogger, without taking
 * ownership of that writer.
 */
using System;
using PS3Intrf;

namespace PSBase
{
    public sealed class ConsoleLogger : TextLogger
    {
        public ConsoleLogger(int max_log_level)
            : base(Console.Out, false, max_log_level)
        {
        }
    }
}
