/*
 * Declares the dispatch-only COM event interface through which a native control reports
 * connection, RTSP stream, playback, backup, search and mouse-input events, plus one managed
 * delegate type per event. The native side raises an event by calling IDispatch::Invoke with a
 * DISPID, so a managed class implementing _IUMS_CtrlEvents receives the call on the method
 * carrying that DispId. The delegates repeat each event's parameter list so that one event can be
 * handled against its own typed signature. No state is kept here, but the two halves must keep
 * identical parameter lists.
 */
namespace SelvaRo
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// The Guid is the IID a connection point asks a sink for during Advise, so it must stay equal
    /// to the source interface the control publishes. InterfaceType 2 is
    /// ComInterfaceType.InterfaceIsIDispatch, so calls arrive only through Invoke and method order
    /// in this declaration does not matter. TypeLibType 0x1000 is TypeLibTypeFlags.FDispatchable.
    /// </summary>
    [ComImport, Guid("BE4D21C7-0F2B-4D32-A494-5E99592F2655"), TypeLibType((short) 0x1000), InterfaceType((short) 2)]
    public interface _IUMS_CtrlEvents
    {
        /// <summary>
        /// Dispatch is keyed by DispId, not by method name, so renaming a member is harmless but
        /// changing a number breaks the routing of that event. The addr argument arrives as a BSTR
        /// and is marshaled to a managed string before the method runs.
        /// </summary>
        [DispId(1)]
        void DvrConnect([MarshalAs(UnmanagedType.BStr)] string addr, int port, int video, int audio, int ver);
        [DispId(2)]
        void DvrDisconnect(int msg);
        [DispId(3)]
        void Ctrl_Notify(int nEventType, int param1, int param2);
        [DispId(4)]
        void Ctrl_Live_Callback(int param1, int param2);
        [DispId(5)]
        void Ctrl_ClickIn(int x, int y);
        [DispId(6)]
        void Ctrl_DbClickIn(int x, int y);
        [DispId(7)]
        void Ctrl_Audio_Callback(int ch, int size, int buf);
        [DispId(8)]
        void NdHdd_Initialized(int result);
        [DispId(9)]
        void Ctrl_Storage_Data(int param1, int param2, int param3);
        [DispId(10)]
        void Ctrl_Rtsp_Connect_Success(int ch, int login);
        [DispId(11)]
        void Ctrl_Rtsp_Disconnected(int ch);
        [DispId(12)]
        void Ctrl_Rtsp_Stream_Ready(int info, int data);
        [DispId(13)]
        void Ctrl_Rtsp_Connect_Failed(int ch, int error_code);
        [DispId(14)]
        void Ctrl_Rtsp_Connect_Drop(int ch);
        [DispId(15)]
        void Ctrl_Rtsp_StorLogDate(int ch, int error_code);
        /// <summary>
        /// The numbers run without gaps from 1 to 42 but are written in both bases: 0x10 is 16 and
        /// follows 15, and 0x11 and 0x12 are 17 and 18. A new event needs a value that is not
        /// already in use so that each Invoke maps to exactly one method.
        /// </summary>
        [DispId(0x10)]
        void Ctrl_Rtsp_StorLogInfo(int ch, int error_code);
        [DispId(0x11)]
        void Ctrl_Rtsp_AutoReconnect(int ch);
        /// <summary>
        /// Twelve int arguments are bound by position. A reordering would still compile and would
        /// silently hand one value to another parameter, for example hdd_space to record.
        /// </summary>
        [DispId(0x12)]
        void Ctrl_Rtsp_KeepAlive(int ch, int dvr_time, int video, int select, int sensor, int motion, int audio, int alarm, int record, int hdd_space, int error_code, int covert);
        [DispId(0x13)]
        void Ctrl_Rtsp_LiveTransfer(int ch, int error_code);
        /// <summary>
        /// DispId(20) is decimal and sits between 0x13 (19) and 0x15 (21), so it keeps the sequence
        /// unbroken.
        /// </summary>
        [DispId(20)]
        void Ctrl_Rtsp_StreamTransfer(int ch, int error_code);
        [DispId(0x15)]
        void Ctrl_Rtsp_PtzControl(int ch, int error_code);
        [DispId(0x16)]
        void Ctrl_Rtsp_PlaybackTime(int ch, int ltime, int msec, int error_code);
        [DispId(0x17)]
        void Ctrl_Rtsp_RemoteBackupTime(int ch, int ltime, int msec, int type, int error_code);
        [DispId(0x18)]
        void Ctrl_Rtsp_RemoteBackup(int ch, int type, int error_code);
        [DispId(0x19)]
        void Ctrl_Rtsp_AudioTransfer(int ch, int error_code);
        [DispId(0x1a)]
        void Ctrl_Rtsp_Permission(int ch, int error_code);
        [DispId(0x1b)]
        void Ctrl_Rtsp_ChannelName(int ch);
        [DispId(0x1c)]
        void Ctrl_Rtsp_RobberyBackup(int ch, int error_code);
        [DispId(0x1d)]
        void Ctrl_Rtsp_RobberyBackupPercent(int ch, int percent);
        [DispId(30)]
        void Ctrl_Rtsp_Audio_Upload(int ch, int error_code);
        [DispId(0x1f)]
        void Ctrl_Rtsp_LiveStreamType(int ch, int error_code);
        [DispId(0x20)]
        void Ctrl_Rtsp_LiveIFrameOnly(int ch, int error_code);
        /// <summary>
        /// Unlike its neighbours, this member carries a Fire_ prefix, but only DispId 0x21 (33)
        /// decides which event reaches it, so the prefix has no effect on dispatch.
        /// </summary>
        [DispId(0x21)]
        void Fire_Ctrl_Rtsp_PlaybackKeyFrame(int ch, int time, int error_code);
        [DispId(0x22)]
        void Ctrl_Rtsp_EventSystemLogDate(int ch, int error_code);
        [DispId(0x23)]
        void Ctrl_Rtsp_EventSystemLog(int ch, int error_code);
        [DispId(0x24)]
        void Ctrl_Rtsp_DeviceID(int error_code);
        [DispId(0x25)]
        void Ctrl_Rtsp_RemoteExport(int error_code);
        [DispId(0x26)]
        void Ctrl_Rtsp_AbsoluteDisconnect(int error_code);
        [DispId(0x27)]
        void Ctrl_Rtsp_RemoteExeBackupState(int ch, int percent, int error_code);
        [DispId(40)]
        void Ctrl_Rtsp_SpotControl(int error_code);
        [DispId(0x29)]
        void Ctrl_Rtsp_SmartSearch(int ch, int error_code);
        /// <summary>
        /// 0x2a is 42, the highest DispId on the interface.
        /// </summary>
        [DispId(0x2a)]
        void Ctrl_Rtsp_SmartSearchTime(int ch, int time, int error_code);
    }

    /// <summary>
    /// Each delegate is named _IUMS_CtrlEvents_ plus the interface method name plus EventHandler,
    /// and has that method's exact parameter list. ComVisible(false) keeps these managed-only types
    /// out of COM exposure.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler(int ch, int size, int buf);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_ClickInEventHandler(int x, int y);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler(int x, int y);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler(int param1, int param2);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_NotifyEventHandler(int nEventType, int param1, int param2);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler(int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler(int ch);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler(int ch);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler(int ch);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler(int ch, int login);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler(int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler(int ch);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler(int ch, int error_code);

    /// <summary>
    /// Mirrors the twelve-int KeepAlive signature in the same order. A change to either declaration
    /// has to be made in both places.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler(int ch, int dvr_time, int video, int select, int sensor, int motion, int audio, int alarm, int record, int hdd_space, int error_code, int covert);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler(int ch, int ltime, int msec, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler(int ch, int type, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler(int ch, int ltime, int msec, int type, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler(int ch, int percent, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler(int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler(int ch, int percent);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler(int ch, int time, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler(int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler(int ch, int error_code);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler(int info, int data);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler(int param1, int param2, int param3);

    /// <summary>
    /// The BStr attribute mirrors the interface parameter. It only affects marshaling when this
    /// delegate crosses into native code. A managed invocation just passes the string.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_DvrConnectEventHandler([MarshalAs(UnmanagedType.BStr)] string addr, int port, int video, int audio, int ver);

    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_DvrDisconnectEventHandler(int msg);

    /// <summary>
    /// Keeps the Fire_ prefix of the interface member so the delegate name still follows the
    /// interface name plus EventHandler pattern.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler(int ch, int time, int error_code);

    /// <summary>
    /// Mirrors NdHdd_Initialized, DispId 8, which reports a single int result.
    /// </summary>
    [ComVisible(false)]
    public delegate void _IUMS_CtrlEvents_NdHdd_InitializedEventHandler(int result);
}
