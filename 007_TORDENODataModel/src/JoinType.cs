namespace TORDENO.DataModel
{
    /// <summary>
    /// Join kinds: Auto, Root, Inner and Left.
    /// </summary>
    public enum JoinType
    {
        Auto,
        Root,
        Inner,
        Left
    }
}
