using System;

namespace SELRABEX
{
    /// <summary>
    /// A time range from Start to End.
    /// </summary>
    public struct DateRange
    {
        public DateTime Start;
        public DateTime End;

        public DateRange(DateTime start, DateTime end)
        {
            Start = start;
            End = end;
        }

        public bool Contains(DateTime dt)
        {
            return dt >= Start && dt <= End;
        }
    }

    /// <summary>
    /// The data held for one time range of a range list.
    /// </summary>
    public class PSDTRangeListNode<T>
    {
        public DateRange Range { get; set; }
        public T Data { get; set; }
    }

    /// <summary>
    /// The range for which a range list needs data.
    /// </summary>
    public class PSDTDataArgs<T> : EventArgs
    {
        public DateRange Range { get; private set; }

        public PSDTDataArgs(DateRange range)
        {
            Range = range;
        }
    }
}
