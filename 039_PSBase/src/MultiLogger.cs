/*
 * Sends each log call to every logger in a list, so one ILogger can feed several outputs at once.
 * Add, Log and Dispose all take the same lock, which keeps the list from changing while it is
 * being walked. Dispose disposes every child logger and then drops the list. After that, Add
 * throws and Log does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PS3Intrf;

namespace PSBase
{
    public sealed class MultiLogger : ILogger
    {
        private readonly object f_lock = new object();
        private List<ILogger> f_loggers = new List<ILogger>();
        private bool f_disposed;

        /// <summary>
        /// Reports the highest level any child accepts, so callers can skip building messages that
        /// no child would keep. This reads the list without the lock, and Enumerable.Max throws
        /// InvalidOperationException when no logger has been added.
        /// </summary>
        public int MaxLogLevel { get { return f_loggers.Max(i => i.MaxLogLevel); } }

        public void Add(ILogger logger)
        {
            if (logger == null)
                throw new ArgumentNullException("logger");
            lock (f_lock)
            {
                if (f_disposed)
                    throw new ObjectDisposedException("MultiLogger");
                // Adding the same logger twice is ignored, so it never receives a message twice.
                if (!f_loggers.Contains(logger))
                    f_loggers.Add(logger);
            }
        }

        public void Log(string sender, string message, int level = 0)
        {
            lock (f_lock)
            {
                if (f_disposed)
                    return;
                // Messages are passed on in the order the loggers were added, and each logger
                // applies its own level filter.
                foreach (var item in f_loggers)
                    item.Log(sender, message, level);
            }
        }

        public void Dispose()
        {
            lock (f_lock)
            {
                if (f_disposed)
                    return;
                // The flag is set before the children are disposed, so a Log call that arrives
                // later returns instead of writing to a disposed logger.
                f_disposed = true;
                foreach (var item in f_loggers)
                    item.Dispose();
                f_loggers = null;
            }
        }
    }
}
