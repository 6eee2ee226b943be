/*
 * Declares managed bindings for a COM log-file component, so .NET code can open a log, write
 * messages, read its index and records, and be told when new records arrive. INLBLogFile carries
 * the calls, and ZENDANIALogFileClass is the creatable COM class that exposes them along with an
 * OnNewRecords event. The component raises that event through INLBLogFileEvents, and
 * INLBLogFileEvents_SinkHelper receives it and passes it on to a managed delegate. LOG_OPEN_MODE
 * gives read and write modes fixed integer values.
 */
namespace ZENDANIALogger
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Receives OnNewRecords callbacks from the COM object and hands each one to the stored
    /// delegate. It is hidden in the type library and exposes no class interface of its own.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class INLBLogFileEvents_SinkHelper : INLBLogFileEvents
    {
        
        /// <summary>
        /// Delegate invoked on each callback; while it is null, notifications are dropped without
        /// error.
        /// </summary>
        public INLBLogFileEvents_OnNewRecordsEventHandler m_OnNewRecordsDelegate;
        
        public int m_dwCookie;
        
        public void OnNewRecords()
        {
            if ((m_OnNewRecordsDelegate != null))
            {
                m_OnNewRecordsDelegate();
                return;
            }
        }
        
        /// <summary>
        /// Because the constructor is internal, only code in this assembly creates sinks, and each
        /// starts with no delegate and a zero cookie.
        /// </summary>
        internal INLBLogFileEvents_SinkHelper()
        {
            m_dwCookie = 0;
            m_OnNewRecordsDelegate = null;
        }
    }

    /// <summary>
    /// Calls made through IDispatch identify each method by its DispId rather than by its position,
    /// so these numbers must match the component's.
    /// </summary>
    [Guid("1D0E75E0-881B-430F-8F8E-EE3114F03ACF")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport()]
    public interface INLBLogFile
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void Open([In()] [MarshalAs(UnmanagedType.BStr)] string file_name);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        void Close();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        void Log([In()] int mode, [In()] [MarshalAs(UnmanagedType.BStr)] string sender, [In()] [MarshalAs(UnmanagedType.BStr)] string msg);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void ReadIndex();
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void ReadRecord([In()] int index);
    }

    [Guid("CACAB4CB-6F7A-48D6-8F46-4B684C2C3587")]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComImport()]
    public interface INLBLogFileEvents
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnNewRecords();
    }

    [ComVisible(false)]
    public delegate void INLBLogFileEvents_OnNewRecordsEventHandler();

    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [Guid("AA57B375-9CC4-42D7-A5F8-68AACBB44E4F")]
    [ComSourceInterfaces("ZENDANIALogger.INLBLogFileEvents\0\0")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComImport()]
    public class ZENDANIALogFileClass : INLBLogFile, ZENDANIALogFile, INLBLogFileEvents_Event
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        public virtual extern void Open([In()] [MarshalAs(UnmanagedType.BStr)] string file_name);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void Close();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        public virtual extern void Log([In()] int mode, [In()] [MarshalAs(UnmanagedType.BStr)] string sender, [In()] [MarshalAs(UnmanagedType.BStr)] string msg);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void ReadIndex();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        public virtual extern void ReadRecord([In()] int index);
        public virtual extern event INLBLogFileEvents_OnNewRecordsEventHandler OnNewRecords;
    }

    /// <summary>
    /// The explicit values are the integers a COM caller sees for each mode.
    /// </summary>
    [Guid("B763F569-97F2-423D-B812-4EA4A5E1BF78")]
    public enum LOG_OPEN_MODE
    {
        LOM_READ = 0,
        LOM_WRITE = 1,
        LOM_WRITE_EXCLUSIVE = 2,
    }
}
