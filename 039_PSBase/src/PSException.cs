using System;

namespace PSBase
{
    public class PSException:Exception
    {
        /// <summary>
        /// Inner exception defaults to null, so a message alone is enough.
        /// </summary>
        public PSException(string message, Exception inner_exception = null)
            :base(message, inner_exception)
        {
        }
    }
}
