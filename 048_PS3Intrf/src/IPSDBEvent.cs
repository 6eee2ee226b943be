/*
 * Database record for a dated event, carrying both the cash's ID and the cash itself.
 */
using System;

namespace PS3Intrf
{
	public interface IPSDBEvent : IPSDBRecord
	{
		Guid CashID { get; }
		IPSDBCash Cash { get; }
		DateTime Date { get; }
	}
}
