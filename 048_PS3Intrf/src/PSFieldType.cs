/*
 * Kinds a packet field can have; Normal, value zero, is the default type in IPSPacket.Add.
 */
namespace PS3Intrf
{
	public enum PSFieldType
	{
		Normal = 0,

		Event = 1,

		SourceID = 2,

		DateTime = 3,

		Special = 4,
	}
}
