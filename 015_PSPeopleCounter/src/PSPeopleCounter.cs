/*
 * Defines what a people counter returns and how it is identified: an IPSPeopleCounter device
 * answers Request for a moment in time with entry and exit counts.
 */
using System;
using PSDeviceIntrf;

namespace PSPeopleCounter
{
    public struct PSPeopleCounterResult
    {
        public int In { get; private set; }
        public int Out { get; private set; }

        /// <summary>
        /// Calling this() first lets the struct's auto-property setters run on a fully assigned
        /// value.
        /// </summary>
        public PSPeopleCounterResult(int _in, int _out)
            : this()
        {
            In = _in;
            Out = _out;
        }

        public override string ToString()
        {
            return string.Format("Вошло: {0}; Вышло {1}", In, Out);
        }

    }

    public static class PSPeopleCounterType
    { 
         /// <summary>
         /// Parsed once, when the class is first used.
         /// </summary>
         public readonly static Guid ID = Guid.Parse("30A56035-281C-41C9-A9D2-693B65D88040");
    }

    public interface IPSPeopleCounter : IPSDevice
    {
        PSPeopleCounterResult Request(DateTime position);
    }
}
