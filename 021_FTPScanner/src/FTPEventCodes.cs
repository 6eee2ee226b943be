namespace FTPScanner
{
    /// <summary>
    /// Коды событий, передаваемые в поле ActionID
    /// </summary>
    internal static class FTPEventCodes
    {
        /// <summary>
        /// These values travel in ActionID. FTPTransformer maps each one to itself, so a new code
        /// needs a matching mapping there.
        /// </summary>
        public const int TransError = 3;
        public const int StartShift = 4;
        public const int DNFError = 32;
        public const int UnknownAction = 10020;
        public const int Input = 10025;
    }
}
