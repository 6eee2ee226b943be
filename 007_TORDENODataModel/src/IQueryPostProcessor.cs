namespace TORDENO.DataModel
{
    /// <summary>
    /// Adjusts queries after they are built, and can be refreshed. The generic form also filters
    /// typed records.
    /// </summary>
    public interface IQueryPostProcessor
    {
        void PostProcessQuery( Query query );
        void Refresh();
    }

    public interface IQueryPostProcessor<TRecord> : IQueryPostProcessor
        where TRecord : class
    {
        bool FilterRecord( TRecord record );
    }
}
