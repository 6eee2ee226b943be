/*
 * Declares the .NET face of a COM control: UMS_Ctrl joins the control's methods from IUMS_Ctrl
 * with 42 events, and its CoClass attribute makes "new UMS_Ctrl()" create a UMS_CtrlClass. The
 * same 42 events appear three times, with the same names, delegate types and order: on
 * _IUMS_CtrlEvents_Event, as extern events of UMS_CtrlClass, and as explicit accessors of
 * _IUMS_CtrlEvents_EventProvider that pass each subscription to its add_ or remove_ method. Each
 * delegate is named _IUMS_CtrlEvents_ plus the event name plus EventHandler, so an added or
 * renamed event is kept in step across all three lists.
 */
namespace SelvaRo
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The coclass interface: what "new UMS_Ctrl()" creates, the control's methods with its events.
    /// </summary>
    [ComImport, Guid("E110797D-0E45-42CF-92BD-010D1296BA0F"), CoClass(typeof(UMS_CtrlClass))]
    public interface UMS_Ctrl : IUMS_Ctrl, _IUMS_CtrlEvents_Event
    {
    }

    /// <summary>
    /// The events of _IUMS_CtrlEvents as .NET events, served by _IUMS_CtrlEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(_IUMS_CtrlEvents), typeof(_IUMS_CtrlEvents_EventProvider)), ComVisible(false)]
    public interface _IUMS_CtrlEvents_Event
    {
        /// <summary>
        /// ComEventInterface ties this interface to the COM source interface _IUMS_CtrlEvents and
        /// to its provider. When code adds a handler to a UMS_Ctrl object, the runtime creates the
        /// provider for that object and calls the provider's matching accessor. ComVisible(false)
        /// keeps this .NET-side interface out of what is exposed to COM. The interface declares
        /// only events; the control's methods reach callers through IUMS_Ctrl.
        /// </summary>
        event _IUMS_CtrlEvents_DvrConnectEventHandler DvrConnect;
        /// <summary>
        /// DvrConnect and DvrDisconnect are separate events with separate delegate types, so code
        /// that follows both subscribes to each.
        /// </summary>
        event _IUMS_CtrlEvents_DvrDisconnectEventHandler DvrDisconnect;
        event _IUMS_CtrlEvents_Ctrl_NotifyEventHandler Ctrl_Notify;
        event _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler Ctrl_Live_Callback;
        event _IUMS_CtrlEvents_Ctrl_ClickInEventHandler Ctrl_ClickIn;
        event _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler Ctrl_DbClickIn;
        event _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler Ctrl_Audio_Callback;
        /// <summary>
        /// NdHdd_Initialized lacks the Ctrl_ prefix of its neighbours; the name is used as it
        /// stands, and the delegate, the class event and the provider methods copy it exactly.
        /// </summary>
        event _IUMS_CtrlEvents_NdHdd_InitializedEventHandler NdHdd_Initialized;
        event _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler Ctrl_Storage_Data;
        /// <summary>
        /// From here to the end of the list every event name starts with Ctrl_Rtsp_, except
        /// Fire_Ctrl_Rtsp_PlaybackKeyFrame, which keeps a leading Fire_.
        /// </summary>
        event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler Ctrl_Rtsp_Connect_Success;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler Ctrl_Rtsp_Disconnected;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler Ctrl_Rtsp_Stream_Ready;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler Ctrl_Rtsp_Connect_Failed;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler Ctrl_Rtsp_Connect_Drop;
        /// <summary>
        /// Ctrl_Rtsp_StorLogDate and Ctrl_Rtsp_StorLogInfo are distinct events, like the
        /// Ctrl_Rtsp_EventSystemLogDate and Ctrl_Rtsp_EventSystemLog pair further down; a handler
        /// on one is not called for the other.
        /// </summary>
        event _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler Ctrl_Rtsp_StorLogDate;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler Ctrl_Rtsp_StorLogInfo;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler Ctrl_Rtsp_AutoReconnect;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler Ctrl_Rtsp_KeepAlive;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler Ctrl_Rtsp_LiveTransfer;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler Ctrl_Rtsp_StreamTransfer;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler Ctrl_Rtsp_PtzControl;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler Ctrl_Rtsp_PlaybackTime;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler Ctrl_Rtsp_RemoteBackupTime;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler Ctrl_Rtsp_RemoteBackup;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler Ctrl_Rtsp_AudioTransfer;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler Ctrl_Rtsp_Permission;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler Ctrl_Rtsp_ChannelName;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler Ctrl_Rtsp_RobberyBackup;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler Ctrl_Rtsp_RobberyBackupPercent;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler Ctrl_Rtsp_Audio_Upload;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler Ctrl_Rtsp_LiveStreamType;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler Ctrl_Rtsp_LiveIFrameOnly;
        /// <summary>
        /// This is the only event name with a Fire_ prefix, and its delegate type carries the
        /// prefix too. Dropping the prefix here alone breaks the match with the class event and the
        /// provider.
        /// </summary>
        event _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler Fire_Ctrl_Rtsp_PlaybackKeyFrame;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler Ctrl_Rtsp_EventSystemLogDate;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler Ctrl_Rtsp_EventSystemLog;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler Ctrl_Rtsp_DeviceID;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler Ctrl_Rtsp_RemoteExport;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler Ctrl_Rtsp_AbsoluteDisconnect;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler Ctrl_Rtsp_RemoteExeBackupState;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler Ctrl_Rtsp_SpotControl;
        event _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler Ctrl_Rtsp_SmartSearch;
        /// <summary>
        /// This is the last of the 42 events. A new one goes in the same place here, in
        /// UMS_CtrlClass and in the provider, so the three lists keep one order.
        /// </summary>
        event _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler Ctrl_Rtsp_SmartSearchTime;
    }

    public partial class UMS_CtrlClass
    {
        /// <summary>
        /// Only a get accessor is declared, so SelectChannel is read-only from .NET. DispId(15)
        /// marks both the property and its getter with dispatch id 15, the number by which a
        /// late-bound IDispatch caller reaches this member; the two attributes carry the same
        /// value.
        /// </summary>
        [DispId(15)]
        public virtual extern int SelectChannel { [DispId(15)] get; }

        /// <summary>
        /// Same pattern with dispatch id 49 on both the property and the getter. No setter is
        /// declared, so SplitMode cannot be assigned through UMS_CtrlClass.
        /// </summary>
        [DispId(49)]
        public virtual extern int SplitMode { [DispId(49)] get; }

        /// <summary>
        /// These events are declared extern, so they have no C# add or remove bodies; the runtime's
        /// COM interop supplies them. virtual lets a derived class override them. They mirror the
        /// 42 events of _IUMS_CtrlEvents_Event one for one, with the same names, delegate types and
        /// order.
        /// </summary>
        public virtual extern event _IUMS_CtrlEvents_DvrConnectEventHandler DvrConnect;
        public virtual extern event _IUMS_CtrlEvents_DvrDisconnectEventHandler DvrDisconnect;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_NotifyEventHandler Ctrl_Notify;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler Ctrl_Live_Callback;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_ClickInEventHandler Ctrl_ClickIn;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler Ctrl_DbClickIn;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler Ctrl_Audio_Callback;
        /// <summary>
        /// NdHdd_Initialized keeps the same unprefixed name as in the event interface. A handler
        /// attached here has the same delegate type as one attached through UMS_Ctrl.
        /// </summary>
        public virtual extern event _IUMS_CtrlEvents_NdHdd_InitializedEventHandler NdHdd_Initialized;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler Ctrl_Storage_Data;
        /// <summary>
        /// The Ctrl_Rtsp_ events start here, in the same position as in the event interface.
        /// </summary>
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler Ctrl_Rtsp_Connect_Success;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler Ctrl_Rtsp_Disconnected;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler Ctrl_Rtsp_Stream_Ready;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler Ctrl_Rtsp_Connect_Failed;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler Ctrl_Rtsp_Connect_Drop;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler Ctrl_Rtsp_StorLogDate;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler Ctrl_Rtsp_StorLogInfo;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler Ctrl_Rtsp_AutoReconnect;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler Ctrl_Rtsp_KeepAlive;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler Ctrl_Rtsp_LiveTransfer;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler Ctrl_Rtsp_StreamTransfer;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler Ctrl_Rtsp_PtzControl;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler Ctrl_Rtsp_PlaybackTime;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler Ctrl_Rtsp_RemoteBackupTime;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler Ctrl_Rtsp_RemoteBackup;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler Ctrl_Rtsp_AudioTransfer;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler Ctrl_Rtsp_Permission;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler Ctrl_Rtsp_ChannelName;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler Ctrl_Rtsp_RobberyBackup;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler Ctrl_Rtsp_RobberyBackupPercent;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler Ctrl_Rtsp_Audio_Upload;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler Ctrl_Rtsp_LiveStreamType;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler Ctrl_Rtsp_LiveIFrameOnly;
        /// <summary>
        /// The Fire_ prefix is kept here as in the event interface and the provider; all three
        /// declarations of this event share one delegate type.
        /// </summary>
        public virtual extern event _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler Fire_Ctrl_Rtsp_PlaybackKeyFrame;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler Ctrl_Rtsp_EventSystemLogDate;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler Ctrl_Rtsp_EventSystemLog;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler Ctrl_Rtsp_DeviceID;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler Ctrl_Rtsp_RemoteExport;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler Ctrl_Rtsp_AbsoluteDisconnect;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler Ctrl_Rtsp_RemoteExeBackupState;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler Ctrl_Rtsp_SpotControl;
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler Ctrl_Rtsp_SmartSearch;
        /// <summary>
        /// This is the last extern event; the class list ends where the event interface's list
        /// ends.
        /// </summary>
        public virtual extern event _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler Ctrl_Rtsp_SmartSearchTime;
    }

    internal sealed partial class _IUMS_CtrlEvents_EventProvider
    {
        /// <summary>
        /// These are explicit implementations, reachable only through a _IUMS_CtrlEvents_Event
        /// reference, which is how the runtime reaches them once it has built the provider for a
        /// control. Each add passes the handler to add_ plus the event name, and each remove passes
        /// it to remove_ plus the event name. A renamed event therefore needs its accessor methods
        /// renamed with it, or the class no longer compiles.
        /// </summary>
        event _IUMS_CtrlEvents_DvrConnectEventHandler _IUMS_CtrlEvents_Event.DvrConnect { add { add_DvrConnect(value); } remove { remove_DvrConnect(value); } }
        event _IUMS_CtrlEvents_DvrDisconnectEventHandler _IUMS_CtrlEvents_Event.DvrDisconnect { add { add_DvrDisconnect(value); } remove { remove_DvrDisconnect(value); } }
        event _IUMS_CtrlEvents_Ctrl_NotifyEventHandler _IUMS_CtrlEvents_Event.Ctrl_Notify { add { add_Ctrl_Notify(value); } remove { remove_Ctrl_Notify(value); } }
        event _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler _IUMS_CtrlEvents_Event.Ctrl_Live_Callback { add { add_Ctrl_Live_Callback(value); } remove { remove_Ctrl_Live_Callback(value); } }
        event _IUMS_CtrlEvents_Ctrl_ClickInEventHandler _IUMS_CtrlEvents_Event.Ctrl_ClickIn { add { add_Ctrl_ClickIn(value); } remove { remove_Ctrl_ClickIn(value); } }
        event _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler _IUMS_CtrlEvents_Event.Ctrl_DbClickIn { add { add_Ctrl_DbClickIn(value); } remove { remove_Ctrl_DbClickIn(value); } }
        event _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler _IUMS_CtrlEvents_Event.Ctrl_Audio_Callback { add { add_Ctrl_Audio_Callback(value); } remove { remove_Ctrl_Audio_Callback(value); } }
        /// <summary>
        /// add_NdHdd_Initialized and remove_NdHdd_Initialized keep the unprefixed event name.
        /// </summary>
        event _IUMS_CtrlEvents_NdHdd_InitializedEventHandler _IUMS_CtrlEvents_Event.NdHdd_Initialized { add { add_NdHdd_Initialized(value); } remove { remove_NdHdd_Initialized(value); } }
        event _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler _IUMS_CtrlEvents_Event.Ctrl_Storage_Data { add { add_Ctrl_Storage_Data(value); } remove { remove_Ctrl_Storage_Data(value); } }
        /// <summary>
        /// The accessors for the Ctrl_Rtsp_ events follow, in the same order as in the event
        /// interface.
        /// </summary>
        event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_Connect_Success { add { add_Ctrl_Rtsp_Connect_Success(value); } remove { remove_Ctrl_Rtsp_Connect_Success(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_Disconnected { add { add_Ctrl_Rtsp_Disconnected(value); } remove { remove_Ctrl_Rtsp_Disconnected(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_Stream_Ready { add { add_Ctrl_Rtsp_Stream_Ready(value); } remove { remove_Ctrl_Rtsp_Stream_Ready(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_Connect_Failed { add { add_Ctrl_Rtsp_Connect_Failed(value); } remove { remove_Ctrl_Rtsp_Connect_Failed(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_Connect_Drop { add { add_Ctrl_Rtsp_Connect_Drop(value); } remove { remove_Ctrl_Rtsp_Connect_Drop(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_StorLogDate { add { add_Ctrl_Rtsp_StorLogDate(value); } remove { remove_Ctrl_Rtsp_StorLogDate(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_StorLogInfo { add { add_Ctrl_Rtsp_StorLogInfo(value); } remove { remove_Ctrl_Rtsp_StorLogInfo(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_AutoReconnect { add { add_Ctrl_Rtsp_AutoReconnect(value); } remove { remove_Ctrl_Rtsp_AutoReconnect(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_KeepAlive { add { add_Ctrl_Rtsp_KeepAlive(value); } remove { remove_Ctrl_Rtsp_KeepAlive(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_LiveTransfer { add { add_Ctrl_Rtsp_LiveTransfer(value); } remove { remove_Ctrl_Rtsp_LiveTransfer(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_StreamTransfer { add { add_Ctrl_Rtsp_StreamTransfer(value); } remove { remove_Ctrl_Rtsp_StreamTransfer(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_PtzControl { add { add_Ctrl_Rtsp_PtzControl(value); } remove { remove_Ctrl_Rtsp_PtzControl(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_PlaybackTime { add { add_Ctrl_Rtsp_PlaybackTime(value); } remove { remove_Ctrl_Rtsp_PlaybackTime(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_RemoteBackupTime { add { add_Ctrl_Rtsp_RemoteBackupTime(value); } remove { remove_Ctrl_Rtsp_RemoteBackupTime(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_RemoteBackup { add { add_Ctrl_Rtsp_RemoteBackup(value); } remove { remove_Ctrl_Rtsp_RemoteBackup(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_AudioTransfer { add { add_Ctrl_Rtsp_AudioTransfer(value); } remove { remove_Ctrl_Rtsp_AudioTransfer(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_Permission { add { add_Ctrl_Rtsp_Permission(value); } remove { remove_Ctrl_Rtsp_Permission(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_ChannelName { add { add_Ctrl_Rtsp_ChannelName(value); } remove { remove_Ctrl_Rtsp_ChannelName(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_RobberyBackup { add { add_Ctrl_Rtsp_RobberyBackup(value); } remove { remove_Ctrl_Rtsp_RobberyBackup(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_RobberyBackupPercent { add { add_Ctrl_Rtsp_RobberyBackupPercent(value); } remove { remove_Ctrl_Rtsp_RobberyBackupPercent(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_Audio_Upload { add { add_Ctrl_Rtsp_Audio_Upload(value); } remove { remove_Ctrl_Rtsp_Audio_Upload(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_LiveStreamType { add { add_Ctrl_Rtsp_LiveStreamType(value); } remove { remove_Ctrl_Rtsp_LiveStreamType(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_LiveIFrameOnly { add { add_Ctrl_Rtsp_LiveIFrameOnly(value); } remove { remove_Ctrl_Rtsp_LiveIFrameOnly(value); } }
        /// <summary>
        /// The accessor methods carry the full Fire_ name: add_Fire_Ctrl_Rtsp_PlaybackKeyFrame and
        /// remove_Fire_Ctrl_Rtsp_PlaybackKeyFrame.
        /// </summary>
        event _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler _IUMS_CtrlEvents_Event.Fire_Ctrl_Rtsp_PlaybackKeyFrame { add { add_Fire_Ctrl_Rtsp_PlaybackKeyFrame(value); } remove { remove_Fire_Ctrl_Rtsp_PlaybackKeyFrame(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_EventSystemLogDate { add { add_Ctrl_Rtsp_EventSystemLogDate(value); } remove { remove_Ctrl_Rtsp_EventSystemLogDate(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_EventSystemLog { add { add_Ctrl_Rtsp_EventSystemLog(value); } remove { remove_Ctrl_Rtsp_EventSystemLog(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_DeviceID { add { add_Ctrl_Rtsp_DeviceID(value); } remove { remove_Ctrl_Rtsp_DeviceID(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_RemoteExport { add { add_Ctrl_Rtsp_RemoteExport(value); } remove { remove_Ctrl_Rtsp_RemoteExport(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_AbsoluteDisconnect { add { add_Ctrl_Rtsp_AbsoluteDisconnect(value); } remove { remove_Ctrl_Rtsp_AbsoluteDisconnect(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_RemoteExeBackupState { add { add_Ctrl_Rtsp_RemoteExeBackupState(value); } remove { remove_Ctrl_Rtsp_RemoteExeBackupState(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_SpotControl { add { add_Ctrl_Rtsp_SpotControl(value); } remove { remove_Ctrl_Rtsp_SpotControl(value); } }
        event _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_SmartSearch { add { add_Ctrl_Rtsp_SmartSearch(value); } remove { remove_Ctrl_Rtsp_SmartSearch(value); } }
        /// <summary>
        /// This is the last accessor. Every event of _IUMS_CtrlEvents_Event needs a line like this,
        /// because an interface event left without one stops the provider from compiling.
        /// </summary>
        event _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler _IUMS_CtrlEvents_Event.Ctrl_Rtsp_SmartSearchTime { add { add_Ctrl_Rtsp_SmartSearchTime(value); } remove { remove_Ctrl_Rtsp_SmartSearchTime(value); } }
    }
}
