/*
 * Carries the parameters of the UMS control's events to managed handlers. Each class wraps one
 * event's values in public, writable fields that its constructor sets, and the delegates give the
 * handler signature: a sender typed object plus one of these argument objects. The classes declare
 * no base type, so they derive from object rather than EventArgs and do nothing beyond holding
 * values. Many events share one shape, a channel number ch with an error_code, yet each has its
 * own class, so a handler method written for one argument type does not fit another event's
 * delegate.
 */
namespace AxSelvaRo
{
    // The AxImp event argument types and handler delegates of the UMS control's events: each argument
    // type holds the event's parameters as public fields, in the order the control passes them.

    public class _IUMS_CtrlEvents_DvrConnectEvent
    {
        /// <summary>
        /// addr is the only string field among these types; the constructor stores what it is given
        /// without a check, null included, so code reading addr has to allow for null.
        /// </summary>
        public string addr;
        public int port;
        public int video;
        public int audio;
        public int ver;

        /// <summary>
        /// Five positional parameters, four of them int: passing port, video, audio and ver in
        /// another order still compiles, so callers have to keep this order themselves.
        /// </summary>
        public _IUMS_CtrlEvents_DvrConnectEvent(string addr, int port, int video, int audio, int ver)
        {
            this.addr = addr;
            this.port = port;
            this.video = video;
            this.audio = audio;
            this.ver = ver;
        }
    }

    public class _IUMS_CtrlEvents_DvrDisconnectEvent
    {
        public int msg;

        public _IUMS_CtrlEvents_DvrDisconnectEvent(int msg)
        {
            this.msg = msg;
        }
    }

    /// <summary>
    /// The delegate returns void, and nEventType, param1 and param2 reach the handler exactly as
    /// the constructor stored them; nothing in this type interprets or checks them.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Ctrl_NotifyEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_NotifyEvent e);

    public class _IUMS_CtrlEvents_Ctrl_NotifyEvent
    {
        public int nEventType;
        public int param1;
        public int param2;

        public _IUMS_CtrlEvents_Ctrl_NotifyEvent(int nEventType, int param1, int param2)
        {
            this.nEventType = nEventType;
            this.param1 = param1;
            this.param2 = param2;
        }
    }

    /// <summary>
    /// A multicast invocation passes the same e object to every handler on the list, so a change
    /// one handler makes to param1 or param2 is seen by the handlers after it.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Live_CallbackEvent e);

    public class _IUMS_CtrlEvents_Ctrl_Live_CallbackEvent
    {
        public int param1;
        public int param2;

        public _IUMS_CtrlEvents_Ctrl_Live_CallbackEvent(int param1, int param2)
        {
            this.param1 = param1;
            this.param2 = param2;
        }
    }

    /// <summary>
    /// Each delegate name is its argument type's name with Handler appended, and that is how each
    /// handler type pairs with its argument class.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Ctrl_ClickInEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_ClickInEvent e);

    public delegate void _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_DbClickInEvent e);

    /// <summary>
    /// Audio callback handler; its argument object carries ch, size and buf as plain ints.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Audio_CallbackEvent e);

    public class _IUMS_CtrlEvents_Ctrl_Audio_CallbackEvent
    {
        public int ch;
        public int size;
        /// <summary>
        /// buf is an int like the other fields; nothing in this type reads it or relates it to
        /// size, so any use of the two together is left to the handler.
        /// </summary>
        public int buf;

        public _IUMS_CtrlEvents_Ctrl_Audio_CallbackEvent(int ch, int size, int buf)
        {
            this.ch = ch;
            this.size = size;
            this.buf = buf;
        }
    }

    public class _IUMS_CtrlEvents_NdHdd_InitializedEvent
    {
        public int result;

        public _IUMS_CtrlEvents_NdHdd_InitializedEvent(int result)
        {
            this.result = result;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Storage_DataEvent
    {
        public int param1;
        public int param2;
        public int param3;

        public _IUMS_CtrlEvents_Ctrl_Storage_DataEvent(int param1, int param2, int param3)
        {
            this.param1 = param1;
            this.param2 = param2;
            this.param3 = param3;
        }
    }

    /// <summary>
    /// login is a second int beside ch, and there is no error_code, unlike most of the Rtsp event
    /// types here.
    /// </summary>
    public class _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEvent
    {
        public int ch;
        public int login;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEvent(int ch, int login)
        {
            this.ch = ch;
            this.login = login;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEvent
    {
        public int ch;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEvent(int ch)
        {
            this.ch = ch;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEvent
    {
        public int info;
        public int data;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEvent(int info, int data)
        {
            this.info = info;
            this.data = data;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEvent
    {
        public int ch;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEvent(int ch)
        {
            this.ch = ch;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    /// <summary>
    /// AutoReconnect carries only the channel number, with no error code, like Disconnected and
    /// Connect_Drop.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEvent e);

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEvent
    {
        public int ch;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEvent(int ch)
        {
            this.ch = ch;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEvent
    {
        public int ch;
        public int dvr_time;
        public int video;
        public int select;
        public int sensor;
        public int motion;
        public int audio;
        public int alarm;
        public int record;
        public int hdd_space;
        public int error_code;
        public int covert;

        /// <summary>
        /// Twelve int parameters, the longest list in this file. Any two can be swapped without a
        /// compile error, so a change to the field set has to keep this signature and the
        /// assignments below in the same order.
        /// </summary>
        public _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEvent(int ch, int dvr_time, int video, int select, int sensor, int motion, int audio, int alarm, int record, int hdd_space, int error_code, int covert)
        {
            this.ch = ch;
            this.dvr_time = dvr_time;
            this.video = video;
            this.select = select;
            this.sensor = sensor;
            this.motion = motion;
            this.audio = audio;
            this.alarm = alarm;
            this.record = record;
            this.hdd_space = hdd_space;
            this.error_code = error_code;
            this.covert = covert;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEvent
    {
        public int ch;
        /// <summary>
        /// ltime and msec arrive as two separate ints; nothing in this type combines them into a
        /// single time value.
        /// </summary>
        public int ltime;
        public int msec;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEvent(int ch, int ltime, int msec, int error_code)
        {
            this.ch = ch;
            this.ltime = ltime;
            this.msec = msec;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEvent
    {
        /// <summary>
        /// Same fields as PlaybackTime plus type, so a handler for one of these two events can't
        /// take the other's argument object.
        /// </summary>
        public int ch;
        public int ltime;
        public int msec;
        public int type;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEvent(int ch, int ltime, int msec, int type, int error_code)
        {
            this.ch = ch;
            this.ltime = ltime;
            this.msec = msec;
            this.type = type;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEvent
    {
        public int ch;
        public int type;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEvent(int ch, int type, int error_code)
        {
            this.ch = ch;
            this.type = type;
            this.error_code = error_code;
        }
    }

    /// <summary>
    /// Handler for the audio transfer result; its argument object holds ch and error_code only.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEvent e);

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    /// <summary>
    /// ChannelNameEvent holds just ch; no text travels in this type.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEvent e);

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEvent
    {
        public int ch;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEvent(int ch)
        {
            this.ch = ch;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    /// <summary>
    /// Progress comes in its own event type with ch and percent and no error_code; nothing here
    /// checks that percent stays within any range.
    /// </summary>
    public class _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEvent
    {
        public int ch;
        public int percent;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEvent(int ch, int percent)
        {
            this.ch = ch;
            this.percent = percent;
        }
    }

    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEvent e);

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    /// <summary>
    /// Unlike its neighbours, its name has Fire_ after _IUMS_CtrlEvents_; code that refers to it
    /// must use the name as it stands.
    /// </summary>
    public class _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent
    {
        public int ch;
        public int time;
        public int error_code;

        public _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent(int ch, int time, int error_code)
        {
            this.ch = ch;
            this.time = time;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEvent
    {
        /// <summary>
        /// DeviceIDEvent has no ch field; error_code is its only value.
        /// </summary>
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEvent(int error_code)
        {
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEvent
    {
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEvent(int error_code)
        {
            this.error_code = error_code;
        }
    }

    /// <summary>
    /// Like DeviceID, RemoteExport and SpotControl, the argument object has no channel number at
    /// all, only error_code.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEvent e);

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEvent
    {
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEvent(int error_code)
        {
            this.error_code = error_code;
        }
    }

    /// <summary>
    /// percent and error_code come together in one event here, unlike RobberyBackup, where progress
    /// and result arrive as two separate types.
    /// </summary>
    public class _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEvent
    {
        public int ch;
        public int percent;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEvent(int ch, int percent, int error_code)
        {
            this.ch = ch;
            this.percent = percent;
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEvent
    {
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEvent(int error_code)
        {
            this.error_code = error_code;
        }
    }

    public class _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEvent
    {
        public int ch;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEvent(int ch, int error_code)
        {
            this.ch = ch;
            this.error_code = error_code;
        }
    }

    /// <summary>
    /// time is a single int here, while PlaybackTime uses ltime with msec, so the two shapes are
    /// not interchangeable.
    /// </summary>
    public class _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEvent
    {
        public int ch;
        public int time;
        public int error_code;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEvent(int ch, int time, int error_code)
        {
            this.ch = ch;
            this.time = time;
            this.error_code = error_code;
        }
    }
}
