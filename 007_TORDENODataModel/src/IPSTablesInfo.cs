namespace TORDENO.DataModel
{
    /// <summary>
    /// Lists table names and returns the PSTableInfo for one table.
    /// </summary>
    public interface IPSTablesInfo
    {
        string[] GetTables();
        PSTableInfo GetTableInfo( string table );
    }
}
