/*
 * Contract for a named, typed field owned by a packet. Its value can be read and written as an
 * untyped object or through typed accessors. MakeCopy reproduces the field under another packet.
 */
using System;

namespace PS3Intrf
{
	public interface IPSField
	{
		IPSPacket Packet { get; }
		string Name { get; }
		PSFieldType Type { get; }
		bool IsReadOnly { get; }
		object Value { get; set; }
		bool IsEmpty { get; }
		int AsInt32 { get; set; }
		long AsInt64 { get; set; }
		string AsString { get; set; }
		decimal AsDecimal { get; set; }
		DateTime AsDateTime { get; set; }
		TimeSpan AsTimeSpan { get; set; }

		IPSField MakeCopy(IPSPacket new_owner);
	}

}
