/*
 * Declares the COM interfaces, identified by GUID and using IUnknown-based layout, through which a
 * native driver and its managed host call each other. The host drives the driver through
 * INLBDriver, and the driver calls back into INLBVMHost with INLBVMPacket objects.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace vmintrf
{
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("190242F3-0793-4AB6-8BA7-53718B705318")]
    public interface INLBVMHost
    {
        /// <summary>
        /// The packet arrives as a COM interface pointer owned by the native side.
        /// </summary>
        void ProcessPacket([In, MarshalAs(UnmanagedType.Interface)] INLBVMPacket p);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("CA37D7B0-769B-4D4F-9D4D-68FDADBC652C")]
    public interface INLBLogWriter
    {
        /// <summary>
        /// Both strings are marshaled as BSTRs.
        /// </summary>
        void Log([In, MarshalAs(UnmanagedType.BStr)] string sender, [In, MarshalAs(UnmanagedType.BStr)] string msg);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("D6C628AD-1CD3-421C-93EE-8397F3501222")]
    public interface INLBDriver
    {
        void RegisterHost([In, MarshalAs(UnmanagedType.Interface)] INLBVMHost host);
        void LoadConfig([In, MarshalAs(UnmanagedType.Interface)] INLBConfiguration config);
        void Start();
        void Stop();
        void SetLogger([In, MarshalAs(UnmanagedType.Interface)] INLBLogWriter logger);
    }

    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("7A9B9A91-2549-4B06-88CE-1223DF1B52C6")]
    public interface INLBVMPacket
    {
        [DispId(1)]
        int FieldCount { get; }

        [DispId(2)]
        [IndexerName("Fields")]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object index]
        {
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        [SpecialName]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_FieldNames([In] int index);
    }
}
