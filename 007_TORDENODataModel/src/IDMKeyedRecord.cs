namespace TORDENO.DataModel
{
	/// <summary>
	/// Implemented by records that expose a key as an untyped object.
	/// </summary>
	public interface IDMKeyedRecord
	{
		object Key { get; }
	}
}
