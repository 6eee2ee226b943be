/*
 * Declares a collection of PSDTRangeListNode<T> that finds a node by DateTime, and a contract that
 * parses a string into an object.
 */
using System;
using System.Collections.Generic;

namespace SELRABEX {
	public interface IArchiveRangeSearcher<T> : ICollection<PSDTRangeListNode<T>>
    {
        PSDTRangeListNode<T> SearchRange(DateTime dt, bool exact);

        DateRange Range
        { get; }
    }

    public interface IPSParser
    {
        Object Parse(String input);
    }

}
