/*
 * An exception type that carries a message and an optional wrapped cause.
 */
using System;

namespace PSSDB
{
    public class PSDBException : Exception
    {
        /// <summary>
        /// If inner_exception is omitted, null is passed and InnerException stays null.
        /// </summary>
        public PSDBException(string message, Exception inner_exception = null) :base(message, inner_exception)
        {
        }
    }
}
