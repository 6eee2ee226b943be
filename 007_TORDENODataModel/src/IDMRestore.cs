namespace TORDENO.DataModel
{
    /// <summary>
    /// Implemented by objects that restore themselves from a DMRestoreContext.
    /// </summary>
    public interface IDMRestore
    {
        void Restore( DMRestoreContext ctx );
    }
}
