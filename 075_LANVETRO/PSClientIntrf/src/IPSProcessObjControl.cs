namespace PSClientIntrf
{
    /// <summary>
    /// A client view that takes the objects the server pushes to the client.
    /// </summary>
    public interface IPSProcessObjControl
    {
        void ProcessObject(object obj);
    }
}
