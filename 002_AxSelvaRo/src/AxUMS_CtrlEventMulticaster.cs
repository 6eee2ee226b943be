/*
 * Turns each callback of the _IUMS_CtrlEvents interface into an event on the AxUMS_Ctrl passed to
 * the constructor. Every method takes the same two steps. It wraps its arguments, unchanged and in
 * the same order, in a matching _IUMS_CtrlEvents_*Event object. It then calls the parent's RaiseOn
 * method of the same name, passing the parent as the sender. The only state is the parent
 * reference set in the constructor, so a working parent must be supplied before any callback
 * arrives; no method returns a value, filters a call or alters an argument.
 */
using System;
using System.Runtime.InteropServices;
using SelvaRo;
using System.Windows.Forms;
using AxSelvaRo;


namespace AxSelvaRo
{
    /// <summary>
    /// ClassInterfaceType.None stops a class interface from being generated, so COM callers reach
    /// this object only through the interfaces it implements, here _IUMS_CtrlEvents. Every public
    /// method below therefore has to keep the name and signature of the interface member it
    /// implements.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxUMS_CtrlEventMulticaster : _IUMS_CtrlEvents
    {
        /// <summary>
        /// The control that every callback is forwarded to; it is assigned only in the constructor,
        /// so one multicaster serves exactly one control for its whole life.
        /// </summary>
        private AxUMS_Ctrl parent;

        /// <summary>
        /// The parent is stored without a null check, so a null here does not fail at construction;
        /// the first callback would instead throw NullReferenceException at its RaiseOn call.
        /// </summary>
        public AxUMS_CtrlEventMulticaster(AxUMS_Ctrl parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// The five values go into the event object in the order received and are neither parsed
        /// nor checked. For example, a call with port 9000, video 4 and audio 1 reaches
        /// RaiseOnDvrConnect as an object built from those same numbers.
        /// </summary>
        public virtual void DvrConnect(String addr, int port, int video, int audio, int ver)
        {
            _IUMS_CtrlEvents_DvrConnectEvent e = new _IUMS_CtrlEvents_DvrConnectEvent(addr, port, video, audio, ver);
            // Passing parent rather than this as the sender means handlers see the control itself
            // as the source of the event, not this forwarding helper.
            parent.RaiseOnDvrConnect(parent, e);
        }

        public virtual void DvrDisconnect(int msg)
        {
            _IUMS_CtrlEvents_DvrDisconnectEvent e = new _IUMS_CtrlEvents_DvrDisconnectEvent(msg);
            parent.RaiseOnDvrDisconnect(parent, e);
        }

        /// <summary>
        /// nEventType is not inspected here, so every event type value, whether known or not, is
        /// forwarded in the same way along with both parameters.
        /// </summary>
        public virtual void Ctrl_Notify(int nEventType, int param1, int param2)
        {
            _IUMS_CtrlEvents_Ctrl_NotifyEvent e = new _IUMS_CtrlEvents_Ctrl_NotifyEvent(nEventType, param1, param2);
            parent.RaiseOnCtrl_Notify(parent, e);
        }

        /// <summary>
        /// All these methods are virtual, so a derived class can override one to inspect or drop a
        /// callback; an override that skips the base call means the parent's event is never raised
        /// for it.
        /// </summary>
        public virtual void Ctrl_Live_Callback(int param1, int param2)
        {
            _IUMS_CtrlEvents_Ctrl_Live_CallbackEvent e = new _IUMS_CtrlEvents_Ctrl_Live_CallbackEvent(param1, param2);
            parent.RaiseOnCtrl_Live_Callback(parent, e);
        }

        /// <summary>
        /// Example: Ctrl_ClickIn(120, 45) builds a _IUMS_CtrlEvents_Ctrl_ClickInEvent with x = 120
        /// and y = 45 and raises it on the parent; the coordinates are neither translated nor
        /// clamped.
        /// </summary>
        public virtual void Ctrl_ClickIn(int x, int y)
        {
            _IUMS_CtrlEvents_Ctrl_ClickInEvent e = new _IUMS_CtrlEvents_Ctrl_ClickInEvent(x, y);
            parent.RaiseOnCtrl_ClickIn(parent, e);
        }

        /// <summary>
        /// Double clicks go through their own event class and RaiseOn method, separate from the
        /// Ctrl_ClickIn path above.
        /// </summary>
        public virtual void Ctrl_DbClickIn(int x, int y)
        {
            _IUMS_CtrlEvents_Ctrl_DbClickInEvent e = new _IUMS_CtrlEvents_Ctrl_DbClickInEvent(x, y);
            parent.RaiseOnCtrl_DbClickIn(parent, e);
        }

        /// <summary>
        /// ch, size and buf are plain ints stored as given; the multicaster reads nothing through
        /// them and adds nothing to them.
        /// </summary>
        public virtual void Ctrl_Audio_Callback(int ch, int size, int buf)
        {
            _IUMS_CtrlEvents_Ctrl_Audio_CallbackEvent e = new _IUMS_CtrlEvents_Ctrl_Audio_CallbackEvent(ch, size, buf);
            parent.RaiseOnCtrl_Audio_Callback(parent, e);
        }

        /// <summary>
        /// Carries only the single result code, forwarded as is.
        /// </summary>
        public virtual void NdHdd_Initialized(int result)
        {
            _IUMS_CtrlEvents_NdHdd_InitializedEvent e = new _IUMS_CtrlEvents_NdHdd_InitializedEvent(result);
            parent.RaiseOnNdHdd_Initialized(parent, e);
        }

        public virtual void Ctrl_Storage_Data(int param1, int param2, int param3)
        {
            _IUMS_CtrlEvents_Ctrl_Storage_DataEvent e = new _IUMS_CtrlEvents_Ctrl_Storage_DataEvent(param1, param2, param3);
            parent.RaiseOnCtrl_Storage_Data(parent, e);
        }

        public virtual void Ctrl_Rtsp_Connect_Success(int ch, int login)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEvent(ch, login);
            parent.RaiseOnCtrl_Rtsp_Connect_Success(parent, e);
        }

        public virtual void Ctrl_Rtsp_Disconnected(int ch)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEvent(ch);
            parent.RaiseOnCtrl_Rtsp_Disconnected(parent, e);
        }

        public virtual void Ctrl_Rtsp_Stream_Ready(int info, int data)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEvent(info, data);
            parent.RaiseOnCtrl_Rtsp_Stream_Ready(parent, e);
        }

        /// <summary>
        /// The RTSP callbacks from here on share one shape: a channel and/or an error code
        /// forwarded untouched. None of them compares error_code with a success value, so successes
        /// and failures alike reach the parent.
        /// </summary>
        public virtual void Ctrl_Rtsp_Connect_Failed(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_Connect_Failed(parent, e);
        }

        public virtual void Ctrl_Rtsp_Connect_Drop(int ch)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEvent(ch);
            parent.RaiseOnCtrl_Rtsp_Connect_Drop(parent, e);
        }

        public virtual void Ctrl_Rtsp_StorLogDate(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_StorLogDate(parent, e);
        }

        public virtual void Ctrl_Rtsp_StorLogInfo(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_StorLogInfo(parent, e);
        }

        public virtual void Ctrl_Rtsp_AutoReconnect(int ch)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEvent(ch);
            parent.RaiseOnCtrl_Rtsp_AutoReconnect(parent, e);
        }

        /// <summary>
        /// All twelve int arguments go to the event constructor by position. Because they share one
        /// type, swapping two of them in this call or in the constructor would still compile, so
        /// the order here must follow the constructor's parameter order exactly.
        /// </summary>
        public virtual void Ctrl_Rtsp_KeepAlive(int ch, int dvr_time, int video, int select, int sensor, int motion, int audio, int alarm, int record, int hdd_space, int error_code, int covert)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEvent(ch, dvr_time, video, select, sensor, motion, audio, alarm, record, hdd_space, error_code, covert);
            parent.RaiseOnCtrl_Rtsp_KeepAlive(parent, e);
        }

        public virtual void Ctrl_Rtsp_LiveTransfer(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_LiveTransfer(parent, e);
        }

        public virtual void Ctrl_Rtsp_StreamTransfer(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_StreamTransfer(parent, e);
        }

        public virtual void Ctrl_Rtsp_PtzControl(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_PtzControl(parent, e);
        }

        /// <summary>
        /// ltime and msec arrive as separate ints and are passed on separately; they are not
        /// combined into one time value here.
        /// </summary>
        public virtual void Ctrl_Rtsp_PlaybackTime(int ch, int ltime, int msec, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEvent(ch, ltime, msec, error_code);
            parent.RaiseOnCtrl_Rtsp_PlaybackTime(parent, e);
        }

        /// <summary>
        /// Same layout as PlaybackTime with type added, giving five ints in the order ch, ltime,
        /// msec, type, error_code.
        /// </summary>
        public virtual void Ctrl_Rtsp_RemoteBackupTime(int ch, int ltime, int msec, int type, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEvent(ch, ltime, msec, type, error_code);
            parent.RaiseOnCtrl_Rtsp_RemoteBackupTime(parent, e);
        }

        public virtual void Ctrl_Rtsp_RemoteBackup(int ch, int type, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEvent(ch, type, error_code);
            parent.RaiseOnCtrl_Rtsp_RemoteBackup(parent, e);
        }

        public virtual void Ctrl_Rtsp_AudioTransfer(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_AudioTransfer(parent, e);
        }

        public virtual void Ctrl_Rtsp_Permission(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_Permission(parent, e);
        }

        public virtual void Ctrl_Rtsp_ChannelName(int ch)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEvent(ch);
            parent.RaiseOnCtrl_Rtsp_ChannelName(parent, e);
        }

        public virtual void Ctrl_Rtsp_RobberyBackup(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_RobberyBackup(parent, e);
        }

        /// <summary>
        /// percent is forwarded as received with no range check, so a value outside 0 to 100 would
        /// reach handlers unchanged.
        /// </summary>
        public virtual void Ctrl_Rtsp_RobberyBackupPercent(int ch, int percent)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEvent(ch, percent);
            parent.RaiseOnCtrl_Rtsp_RobberyBackupPercent(parent, e);
        }

        public virtual void Ctrl_Rtsp_Audio_Upload(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_Audio_Upload(parent, e);
        }

        public virtual void Ctrl_Rtsp_LiveStreamType(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_LiveStreamType(parent, e);
        }

        public virtual void Ctrl_Rtsp_LiveIFrameOnly(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_LiveIFrameOnly(parent, e);
        }

        /// <summary>
        /// Unlike its neighbours, this callback's name begins with Fire_, and its event class and
        /// RaiseOn method carry the same prefix. The method name has to stay as it is to match the
        /// interface member it implements.
        /// </summary>
        public virtual void Fire_Ctrl_Rtsp_PlaybackKeyFrame(int ch, int time, int error_code)
        {
            _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent e = new _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent(ch, time, error_code);
            parent.RaiseOnFire_Ctrl_Rtsp_PlaybackKeyFrame(parent, e);
        }

        public virtual void Ctrl_Rtsp_EventSystemLogDate(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_EventSystemLogDate(parent, e);
        }

        public virtual void Ctrl_Rtsp_EventSystemLog(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_EventSystemLog(parent, e);
        }

        /// <summary>
        /// Takes no channel, so the event object carries the error code alone; RemoteExport,
        /// AbsoluteDisconnect and SpotControl below follow the same form.
        /// </summary>
        public virtual void Ctrl_Rtsp_DeviceID(int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEvent(error_code);
            parent.RaiseOnCtrl_Rtsp_DeviceID(parent, e);
        }

        public virtual void Ctrl_Rtsp_RemoteExport(int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEvent(error_code);
            parent.RaiseOnCtrl_Rtsp_RemoteExport(parent, e);
        }

        public virtual void Ctrl_Rtsp_AbsoluteDisconnect(int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEvent(error_code);
            parent.RaiseOnCtrl_Rtsp_AbsoluteDisconnect(parent, e);
        }

        /// <summary>
        /// Three ints in the order ch, percent, error_code; as with RobberyBackupPercent, percent
        /// is not range-checked.
        /// </summary>
        public virtual void Ctrl_Rtsp_RemoteExeBackupState(int ch, int percent, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEvent(ch, percent, error_code);
            parent.RaiseOnCtrl_Rtsp_RemoteExeBackupState(parent, e);
        }

        public virtual void Ctrl_Rtsp_SpotControl(int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEvent(error_code);
            parent.RaiseOnCtrl_Rtsp_SpotControl(parent, e);
        }

        public virtual void Ctrl_Rtsp_SmartSearch(int ch, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEvent(ch, error_code);
            parent.RaiseOnCtrl_Rtsp_SmartSearch(parent, e);
        }

        /// <summary>
        /// Adds a time int between ch and error_code compared with SmartSearch; as elsewhere, the
        /// time is forwarded without conversion.
        /// </summary>
        public virtual void Ctrl_Rtsp_SmartSearchTime(int ch, int time, int error_code)
        {
            _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEvent e = new _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEvent(ch, time, error_code);
            parent.RaiseOnCtrl_Rtsp_SmartSearchTime(parent, e);
        }
    }
}
