using System;

namespace SELRABEX
{
    public static class PSStringUtils
    {
        /// <summary>
        /// The lines of a text: split at '\n', '\r' dropped (as the titler takes its lines).
        /// </summary>
        public static string[] SplitLF(this string s)
        {
            return s.Replace("\r", "").Split('\n');
        }
    }
}
