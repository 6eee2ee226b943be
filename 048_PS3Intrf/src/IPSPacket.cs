/*
 * Contract for a cloneable, enumerable set of fields with event, source and timestamp header
 * values. Fields are reached by name or by index, and each is added with a name, an optional value
 * and a type. The whole packet can be copied, optionally as read-only.
 */
using System;
using System.Collections.Generic;

namespace PS3Intrf
{
	public interface IPSPacket : ICloneable, IEnumerable<IPSField>
	{
		int Event { get; set; }

		int SouceID { get; set; }

		DateTime DateTime { get; set; }

		int Count { get; }
		IPSField this[string ident] { get; }
		IPSField this[int index] { get; }

		bool ContainsField(string ident);

		IPSField Add(string name, object value = null, PSFieldType type = PSFieldType.Normal);

		bool IsReadOnly { get; set; }
		IPSPacket MakeCopy(bool make_read_only = false);
	}
}
