namespace PSClientIntrf
{
    /// <summary>
    /// A client view that reloads its data on request.
    /// </summary>
    public interface IPSReloadControl
    {
        void Reload();
    }
}
