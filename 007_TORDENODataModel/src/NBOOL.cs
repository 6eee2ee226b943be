namespace TORDENO.DataModel
{
    /// <summary>
    /// A three-state boolean: Null, False or True.
    /// </summary>
    public enum NBOOL
    {
        Null,
        False,
        True
    }
}
