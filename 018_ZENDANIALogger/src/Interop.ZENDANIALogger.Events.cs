namespace ZENDANIALogger
{
    using System;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// The coclass interface: what "new ZENDANIALogFile()" creates, the log file with its events.
    /// </summary>
    [Guid("1D0E75E0-881B-430F-8F8E-EE3114F03ACF")]
    [CoClass(typeof(ZENDANIALogFileClass))]
    [ComImport()]
    public interface ZENDANIALogFile : INLBLogFile, INLBLogFileEvents_Event
    {
    }

    /// <summary>
    /// The events of INLBLogFileEvents as .NET events, served by INLBLogFileEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(INLBLogFileEvents), typeof(INLBLogFileEvents_EventProvider))]
    [ComVisible(false)]
    public interface INLBLogFileEvents_Event
    {
        event INLBLogFileEvents_OnNewRecordsEventHandler OnNewRecords;
    }

    internal sealed partial class INLBLogFileEvents_EventProvider
    {
        event INLBLogFileEvents_OnNewRecordsEventHandler INLBLogFileEvents_Event.OnNewRecords
        {
            add { add_OnNewRecords(value); }
            remove { remove_OnNewRecords(value); }
        }

        /// <summary>
        /// Unadvises every sink still attached and lets the connection point go.
        /// </summary>
        private void ReleaseEventSinks()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this, ref lockTaken);
                if (m_ConnectionPoint == null)
                    return;
                foreach (INLBLogFileEvents_SinkHelper sinkHelper in m_aEventSinkHelpers)
                    m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                Marshal.ReleaseComObject(m_ConnectionPoint);
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(this);
            }
        }
    }
}
