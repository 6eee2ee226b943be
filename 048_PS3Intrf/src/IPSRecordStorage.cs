/*
 * Storage that inserts or updates, and deletes, records passed as plain objects.
 */
namespace PS3Intrf
{
	public interface IPSRecordStorage
	{
		void InsertOrUpdate(object obj);
		void Delete(object obj);
	}
}
