/*
 * Defines an exception whose message is composed from a format string and arguments.
 */
using System;
using System.Net.Http;
using System.Data.Common;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Collections.Concurrent;

namespace SELRABEX
{
    public class EPSUtils : Exception
    {
        /// <summary>
        /// The message comes from string.Format, so a placeholder index beyond the supplied
        /// arguments throws FormatException instead.
        /// </summary>
        public EPSUtils(string format, params object[] args) : base(string.Format(format, args))
        {
        }
    }


}
