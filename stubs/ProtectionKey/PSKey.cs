// Stands in for the hardware protection key and its SDK: there is no key here, so it always reports that none is connected.
namespace ProtectionKey
{
	/// <summary>
	/// The protection key as the server's licence reads it.
	/// </summary>
	public static class PSKey
	{
		/// <summary>
		/// The licence terms kept in the connected key ("name=value" lines), or null when no key is
		/// connected. No key can be connected to this stand-in: always null.
		/// </summary>
		public static string ReadLicense()
		{
			return null;
		}
	}
}
