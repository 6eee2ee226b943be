namespace TORDENO.DataModel
{
	/// <summary>
	/// Implemented by records that initialize themselves through InitRecord.
	/// </summary>
	public interface IDMInitRecord
	{
		void InitRecord();
	}
}
