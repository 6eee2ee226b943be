/*
 * Raised when a server XML reply reports failure; it keeps the parsed reply for inspection.
 */
using System;

namespace PSNVDMacroscop
{
    public class MCXmlException : Exception
    {
        public MCXmlResponse Response { get; private set; }

        public MCXmlException(MCXmlResponse response, String message) : base(message)
        {
            Response = response;
        }
    }
}
