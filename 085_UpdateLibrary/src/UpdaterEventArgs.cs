/*
 * Event payload: total file count, current file name, any exception.
 */
using System;

namespace UpdateLibrary
{
    public class UpdaterEventArgs : EventArgs
    {
        public int TotalFiles;
        public string CurrentProcessedFileName;
        public Exception Exception;
    }

}
