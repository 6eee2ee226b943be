namespace LANVETRO {
    /// <summary>
    /// An interface to get callbacks when a table window has opened
    /// </summary>
    public interface ITableWindowNotify {
        /// <summary>
        /// Called when a table window has opened
        /// </summary>
        void TableWindowOpened(TableWindow window);
    }
}
