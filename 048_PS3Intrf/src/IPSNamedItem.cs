/*
 * Item with settable name, friendly name and description strings.
 */
namespace PS3Intrf
{
	public interface IPSNamedItem
	{
		string Name { get; set; }
		string FriendlyName { get; set; }
		string Description { get; set; }
	}
}
