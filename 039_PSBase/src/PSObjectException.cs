/*
 * Carries the IPSObject an error is about along with the exception. The read-only variant builds
 * its message from that object's string form, and a null instance formats as an empty string.
 */
using System;
using PS3Intrf;

namespace PSBase
{
    public class PSObjectException : PSException
    {
        public IPSObject  Instance { get; private set; }

        public PSObjectException(IPSObject instance, string message, Exception inner_exception = null)
            : base(message, inner_exception)
        {
            Instance = instance;
		}
    }

    public class PSObjectReadOnlyException : PSObjectException
    {
        public PSObjectReadOnlyException(IPSObject instance)
            : base(instance, String.Format("Объект {0} предназначен только для чтения.", instance))
        {
        }
    }
}
