/*
 * Custom exception carrying a message and an optional underlying cause.
 */
using System;

namespace PSReport
{
    public class PSReportException : Exception
    {
        public PSReportException(string message, Exception inner_exception = null )
            : base(message, inner_exception)
        {
        }
    }
}
