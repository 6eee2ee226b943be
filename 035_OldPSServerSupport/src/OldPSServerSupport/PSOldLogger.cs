/*
 * Adapts the base filter's ILogger to the driver's IPSLogWriter. Formatted calls are expanded with
 * String.Format, and every message is forwarded with 2 as the third argument.
 */
using System;

using SELRABEX;
using vmintrf;
using PS3Intrf;

namespace OldPSServerSupport
{
    public sealed class PSOldLogger:IPSLogWriter
    {
        private ILogger f_logger;
        public PSOldLogger(ILogger logger)
        {
            if (logger == null) throw new ArgumentNullException("logger");

            f_logger = logger;
        }

        #region IPSLogWriter Members

        public void Log(string sender, string format, params object[] pars)
        {
            // String.Format throws if the format references more placeholders than pars supplies.
            Log(sender, String.Format(format, pars));
        }

        public void Log(string sender, string msg)
        {
            f_logger.Log(sender, msg, 2);
        }

        #endregion
    }
}
