/*
 * Receives event calls through the _IUMS_CtrlEvents interface and relays each one to a matching
 * public delegate field, so managed code can subscribe to an event by storing a handler in that
 * field. Every interface method follows the same pattern: it reads its own delegate field, and if
 * that field is not null it invokes it with the same arguments in the same order; otherwise the
 * call does nothing and returns. Code outside the class writes the delegate fields and the int
 * m_dwCookie. A handler must be assigned before an event arrives for that event to be seen. The
 * constructor is internal and sets every field to its empty value, so a fresh instance forwards
 * nothing.
 */
namespace SelvaRo
{
    
    
    /// <summary>
    /// FHidden marks the type as hidden in a type library, and ClassInterfaceType.None stops COM
    /// interop from generating a class interface, so COM callers can reach the object only through
    /// the interfaces it implements, here _IUMS_CtrlEvents.
    /// </summary>
    [System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FHidden)]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public sealed class _IUMS_CtrlEvents_SinkHelper : SelvaRo._IUMS_CtrlEvents
    {
        
        /// <summary>
        /// A plain int that the constructor sets to 0; no method in this class reads or changes it
        /// afterward, so any meaning it carries is set and used by whatever code holds the helper.
        /// </summary>
        public int m_dwCookie;

        /// <summary>
        /// Each delegate field pairs with the interface method that has the same name without the
        /// m_ prefix and Delegate suffix. The field's delegate type must accept that method's
        /// parameters, because the method passes them straight to Invoke.
        /// </summary>
        public _IUMS_CtrlEvents_DvrConnectEventHandler m_DvrConnectDelegate;

        public _IUMS_CtrlEvents_DvrDisconnectEventHandler m_DvrDisconnectDelegate;

        public _IUMS_CtrlEvents_Ctrl_NotifyEventHandler m_Ctrl_NotifyDelegate;

        public _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler m_Ctrl_Live_CallbackDelegate;

        public _IUMS_CtrlEvents_Ctrl_ClickInEventHandler m_Ctrl_ClickInDelegate;

        public _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler m_Ctrl_DbClickInDelegate;

        public _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler m_Ctrl_Audio_CallbackDelegate;

        public _IUMS_CtrlEvents_NdHdd_InitializedEventHandler m_NdHdd_InitializedDelegate;

        public _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler m_Ctrl_Storage_DataDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler m_Ctrl_Rtsp_Connect_SuccessDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler m_Ctrl_Rtsp_DisconnectedDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler m_Ctrl_Rtsp_Stream_ReadyDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler m_Ctrl_Rtsp_Connect_FailedDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler m_Ctrl_Rtsp_Connect_DropDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler m_Ctrl_Rtsp_StorLogDateDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler m_Ctrl_Rtsp_StorLogInfoDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler m_Ctrl_Rtsp_AutoReconnectDelegate;

        /// <summary>
        /// The handler stored here receives all twelve int arguments of Ctrl_Rtsp_KeepAlive, so its
        /// signature has to take twelve ints in the order a through l.
        /// </summary>
        public _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler m_Ctrl_Rtsp_KeepAliveDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler m_Ctrl_Rtsp_LiveTransferDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler m_Ctrl_Rtsp_StreamTransferDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler m_Ctrl_Rtsp_PtzControlDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler m_Ctrl_Rtsp_PlaybackTimeDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler m_Ctrl_Rtsp_RemoteBackupTimeDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler m_Ctrl_Rtsp_RemoteBackupDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler m_Ctrl_Rtsp_AudioTransferDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler m_Ctrl_Rtsp_PermissionDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler m_Ctrl_Rtsp_ChannelNameDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler m_Ctrl_Rtsp_RobberyBackupDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler m_Ctrl_Rtsp_RobberyBackupPercentDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler m_Ctrl_Rtsp_Audio_UploadDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler m_Ctrl_Rtsp_LiveStreamTypeDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler m_Ctrl_Rtsp_LiveIFrameOnlyDelegate;

        /// <summary>
        /// The Fire_ prefix matches the interface method Fire_Ctrl_Rtsp_PlaybackKeyFrame, which
        /// forwards to this field; that method name comes from the interface, so it cannot be
        /// renamed here on its own.
        /// </summary>
        public _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler m_Fire_Ctrl_Rtsp_PlaybackKeyFrameDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler m_Ctrl_Rtsp_EventSystemLogDateDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler m_Ctrl_Rtsp_EventSystemLogDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler m_Ctrl_Rtsp_DeviceIDDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler m_Ctrl_Rtsp_RemoteExportDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler m_Ctrl_Rtsp_AbsoluteDisconnectDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler m_Ctrl_Rtsp_RemoteExeBackupStateDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler m_Ctrl_Rtsp_SpotControlDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler m_Ctrl_Rtsp_SmartSearchDelegate;

        public _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler m_Ctrl_Rtsp_SmartSearchTimeDelegate;

        /// <summary>
        /// This is the only event here that carries a string. The reference is handed to the
        /// handler as it arrives, so a null a reaches the handler unchanged.
        /// </summary>
        public void DvrConnect(string a, int b, int c, int d, int e)
        {
            // The null test turns an event with no subscriber into a no-op; without it, Invoke on
            // a null field would throw NullReferenceException back to whoever called this
            // interface method.
            if ((this.m_DvrConnectDelegate != null))
            {
                // Arguments pass through untouched and in order. If the field holds a combined
                // delegate, each handler in its invocation list runs in turn, and an exception
                // from any handler stops the rest and propagates to the caller.
                this.m_DvrConnectDelegate.Invoke(a, b, c, d, e);
            }
        }

        public void DvrDisconnect(int a)
        {
            // Uses the same guard as DvrConnect, so an unassigned handler makes the event
            // disappear with no return value or error to signal it.
            if ((this.m_DvrDisconnectDelegate != null))
            {
                this.m_DvrDisconnectDelegate.Invoke(a);
            }
        }

        public void Ctrl_Notify(int a, int b, int c)
        {
            if ((this.m_Ctrl_NotifyDelegate != null))
            {
                this.m_Ctrl_NotifyDelegate.Invoke(a, b, c);
            }
        }

        public void Ctrl_Live_Callback(int a, int b)
        {
            if ((this.m_Ctrl_Live_CallbackDelegate != null))
            {
                this.m_Ctrl_Live_CallbackDelegate.Invoke(a, b);
            }
        }

        /// <summary>
        /// ClickIn and DbClickIn are separate events with separate fields, so a handler on one
        /// never receives calls made to the other.
        /// </summary>
        public void Ctrl_ClickIn(int a, int b)
        {
            if ((this.m_Ctrl_ClickInDelegate != null))
            {
                this.m_Ctrl_ClickInDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_DbClickIn(int a, int b)
        {
            if ((this.m_Ctrl_DbClickInDelegate != null))
            {
                this.m_Ctrl_DbClickInDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Audio_Callback(int a, int b, int c)
        {
            if ((this.m_Ctrl_Audio_CallbackDelegate != null))
            {
                this.m_Ctrl_Audio_CallbackDelegate.Invoke(a, b, c);
            }
        }

        public void NdHdd_Initialized(int a)
        {
            if ((this.m_NdHdd_InitializedDelegate != null))
            {
                this.m_NdHdd_InitializedDelegate.Invoke(a);
            }
        }

        /// <summary>
        /// Three ints are forwarded as a, b, c. The helper keeps no copy and no history, so an
        /// event that arrives while the field is null cannot be replayed later.
        /// </summary>
        public void Ctrl_Storage_Data(int a, int b, int c)
        {
            if ((this.m_Ctrl_Storage_DataDelegate != null))
            {
                this.m_Ctrl_Storage_DataDelegate.Invoke(a, b, c);
            }
        }

        public void Ctrl_Rtsp_Connect_Success(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_Connect_SuccessDelegate != null))
            {
                this.m_Ctrl_Rtsp_Connect_SuccessDelegate.Invoke(a, b);
            }
        }

        /// <summary>
        /// Handlers can change between events: a new delegate assigned to
        /// m_Ctrl_Rtsp_DisconnectedDelegate replaces the old one for every later call, and nothing
        /// needs to be unregistered here.
        /// </summary>
        public void Ctrl_Rtsp_Disconnected(int a)
        {
            if ((this.m_Ctrl_Rtsp_DisconnectedDelegate != null))
            {
                this.m_Ctrl_Rtsp_DisconnectedDelegate.Invoke(a);
            }
        }

        public void Ctrl_Rtsp_Stream_Ready(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_Stream_ReadyDelegate != null))
            {
                this.m_Ctrl_Rtsp_Stream_ReadyDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_Connect_Failed(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_Connect_FailedDelegate != null))
            {
                this.m_Ctrl_Rtsp_Connect_FailedDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_Connect_Drop(int a)
        {
            if ((this.m_Ctrl_Rtsp_Connect_DropDelegate != null))
            {
                this.m_Ctrl_Rtsp_Connect_DropDelegate.Invoke(a);
            }
        }

        public void Ctrl_Rtsp_StorLogDate(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_StorLogDateDelegate != null))
            {
                this.m_Ctrl_Rtsp_StorLogDateDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_StorLogInfo(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_StorLogInfoDelegate != null))
            {
                this.m_Ctrl_Rtsp_StorLogInfoDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_AutoReconnect(int a)
        {
            if ((this.m_Ctrl_Rtsp_AutoReconnectDelegate != null))
            {
                this.m_Ctrl_Rtsp_AutoReconnectDelegate.Invoke(a);
            }
        }

        /// <summary>
        /// This is the widest signature in the interface. A call with the values 1 to 12 reaches
        /// the handler as a=1 through l=12, with nothing reordered or dropped.
        /// </summary>
        public void Ctrl_Rtsp_KeepAlive(
                    int a, 
                    int b, 
                    int c, 
                    int d, 
                    int e, 
                    int f, 
                    int g, 
                    int h, 
                    int i, 
                    int j, 
                    int k, 
                    int l)
        {
            if ((this.m_Ctrl_Rtsp_KeepAliveDelegate != null))
            {
                this.m_Ctrl_Rtsp_KeepAliveDelegate.Invoke(a, b, c, d, e, f, g, h, i, j, k, l);
            }
        }

        public void Ctrl_Rtsp_LiveTransfer(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_LiveTransferDelegate != null))
            {
                this.m_Ctrl_Rtsp_LiveTransferDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_StreamTransfer(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_StreamTransferDelegate != null))
            {
                this.m_Ctrl_Rtsp_StreamTransferDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_PtzControl(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_PtzControlDelegate != null))
            {
                this.m_Ctrl_Rtsp_PtzControlDelegate.Invoke(a, b);
            }
        }

        /// <summary>
        /// Four ints go through in order. The helper does no range checking or conversion, so any
        /// values the caller sends, including zero or negatives, reach the handler unchanged.
        /// </summary>
        public void Ctrl_Rtsp_PlaybackTime(int a, int b, int c, int d)
        {
            if ((this.m_Ctrl_Rtsp_PlaybackTimeDelegate != null))
            {
                this.m_Ctrl_Rtsp_PlaybackTimeDelegate.Invoke(a, b, c, d);
            }
        }

        /// <summary>
        /// Five ints are forwarded as they are. Pairing this method with the wrong field would
        /// compile only if the delegate types happened to match, so each method here reads only its
        /// own field.
        /// </summary>
        public void Ctrl_Rtsp_RemoteBackupTime(int a, int b, int c, int d, int e)
        {
            if ((this.m_Ctrl_Rtsp_RemoteBackupTimeDelegate != null))
            {
                this.m_Ctrl_Rtsp_RemoteBackupTimeDelegate.Invoke(a, b, c, d, e);
            }
        }

        public void Ctrl_Rtsp_RemoteBackup(int a, int b, int c)
        {
            if ((this.m_Ctrl_Rtsp_RemoteBackupDelegate != null))
            {
                this.m_Ctrl_Rtsp_RemoteBackupDelegate.Invoke(a, b, c);
            }
        }

        public void Ctrl_Rtsp_AudioTransfer(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_AudioTransferDelegate != null))
            {
                this.m_Ctrl_Rtsp_AudioTransferDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_Permission(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_PermissionDelegate != null))
            {
                this.m_Ctrl_Rtsp_PermissionDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_ChannelName(int a)
        {
            if ((this.m_Ctrl_Rtsp_ChannelNameDelegate != null))
            {
                this.m_Ctrl_Rtsp_ChannelNameDelegate.Invoke(a);
            }
        }

        public void Ctrl_Rtsp_RobberyBackup(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_RobberyBackupDelegate != null))
            {
                this.m_Ctrl_Rtsp_RobberyBackupDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_RobberyBackupPercent(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_RobberyBackupPercentDelegate != null))
            {
                this.m_Ctrl_Rtsp_RobberyBackupPercentDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_Audio_Upload(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_Audio_UploadDelegate != null))
            {
                this.m_Ctrl_Rtsp_Audio_UploadDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_LiveStreamType(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_LiveStreamTypeDelegate != null))
            {
                this.m_Ctrl_Rtsp_LiveStreamTypeDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_LiveIFrameOnly(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_LiveIFrameOnlyDelegate != null))
            {
                this.m_Ctrl_Rtsp_LiveIFrameOnlyDelegate.Invoke(a, b);
            }
        }

        /// <summary>
        /// Although its name starts with Fire_, this method receives the event just like the others
        /// do; it does not raise anything itself beyond invoking the stored delegate.
        /// </summary>
        public void Fire_Ctrl_Rtsp_PlaybackKeyFrame(int a, int b, int c)
        {
            if ((this.m_Fire_Ctrl_Rtsp_PlaybackKeyFrameDelegate != null))
            {
                this.m_Fire_Ctrl_Rtsp_PlaybackKeyFrameDelegate.Invoke(a, b, c);
            }
        }

        public void Ctrl_Rtsp_EventSystemLogDate(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_EventSystemLogDateDelegate != null))
            {
                this.m_Ctrl_Rtsp_EventSystemLogDateDelegate.Invoke(a, b);
            }
        }

        public void Ctrl_Rtsp_EventSystemLog(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_EventSystemLogDelegate != null))
            {
                this.m_Ctrl_Rtsp_EventSystemLogDelegate.Invoke(a, b);
            }
        }

        /// <summary>
        /// Single-int events such as this one forward a alone. A handler that needs more context
        /// has to get it from state outside this helper.
        /// </summary>
        public void Ctrl_Rtsp_DeviceID(int a)
        {
            if ((this.m_Ctrl_Rtsp_DeviceIDDelegate != null))
            {
                this.m_Ctrl_Rtsp_DeviceIDDelegate.Invoke(a);
            }
        }

        public void Ctrl_Rtsp_RemoteExport(int a)
        {
            if ((this.m_Ctrl_Rtsp_RemoteExportDelegate != null))
            {
                this.m_Ctrl_Rtsp_RemoteExportDelegate.Invoke(a);
            }
        }

        public void Ctrl_Rtsp_AbsoluteDisconnect(int a)
        {
            if ((this.m_Ctrl_Rtsp_AbsoluteDisconnectDelegate != null))
            {
                this.m_Ctrl_Rtsp_AbsoluteDisconnectDelegate.Invoke(a);
            }
        }

        public void Ctrl_Rtsp_RemoteExeBackupState(int a, int b, int c)
        {
            if ((this.m_Ctrl_Rtsp_RemoteExeBackupStateDelegate != null))
            {
                this.m_Ctrl_Rtsp_RemoteExeBackupStateDelegate.Invoke(a, b, c);
            }
        }

        public void Ctrl_Rtsp_SpotControl(int a)
        {
            if ((this.m_Ctrl_Rtsp_SpotControlDelegate != null))
            {
                this.m_Ctrl_Rtsp_SpotControlDelegate.Invoke(a);
            }
        }

        public void Ctrl_Rtsp_SmartSearch(int a, int b)
        {
            if ((this.m_Ctrl_Rtsp_SmartSearchDelegate != null))
            {
                this.m_Ctrl_Rtsp_SmartSearchDelegate.Invoke(a, b);
            }
        }

        /// <summary>
        /// This is the last forwarding method. Any new event in _IUMS_CtrlEvents needs a method
        /// here and a matching delegate field, and the constructor resets each field in the same
        /// sequence as the declarations above.
        /// </summary>
        public void Ctrl_Rtsp_SmartSearchTime(int a, int b, int c)
        {
            if ((this.m_Ctrl_Rtsp_SmartSearchTimeDelegate != null))
            {
                this.m_Ctrl_Rtsp_SmartSearchTimeDelegate.Invoke(a, b, c);
            }
        }

        /// <summary>
        /// The constructor is internal, so instances can be created only within this assembly, but
        /// because the fields are public, any code holding the reference can set them afterward.
        /// </summary>
        internal _IUMS_CtrlEvents_SinkHelper()
            : 
                base()
        {
            // The cookie starts at 0 and every delegate starts as null, so until a handler is
            // stored, each interface call falls into its null check and returns at once.
            this.m_dwCookie = 0;
            this.m_DvrConnectDelegate = null;
            this.m_DvrDisconnectDelegate = null;
            this.m_Ctrl_NotifyDelegate = null;
            this.m_Ctrl_Live_CallbackDelegate = null;
            this.m_Ctrl_ClickInDelegate = null;
            this.m_Ctrl_DbClickInDelegate = null;
            this.m_Ctrl_Audio_CallbackDelegate = null;
            this.m_NdHdd_InitializedDelegate = null;
            this.m_Ctrl_Storage_DataDelegate = null;
            this.m_Ctrl_Rtsp_Connect_SuccessDelegate = null;
            this.m_Ctrl_Rtsp_DisconnectedDelegate = null;
            this.m_Ctrl_Rtsp_Stream_ReadyDelegate = null;
            this.m_Ctrl_Rtsp_Connect_FailedDelegate = null;
            this.m_Ctrl_Rtsp_Connect_DropDelegate = null;
            this.m_Ctrl_Rtsp_StorLogDateDelegate = null;
            this.m_Ctrl_Rtsp_StorLogInfoDelegate = null;
            this.m_Ctrl_Rtsp_AutoReconnectDelegate = null;
            this.m_Ctrl_Rtsp_KeepAliveDelegate = null;
            this.m_Ctrl_Rtsp_LiveTransferDelegate = null;
            this.m_Ctrl_Rtsp_StreamTransferDelegate = null;
            this.m_Ctrl_Rtsp_PtzControlDelegate = null;
            this.m_Ctrl_Rtsp_PlaybackTimeDelegate = null;
            this.m_Ctrl_Rtsp_RemoteBackupTimeDelegate = null;
            this.m_Ctrl_Rtsp_RemoteBackupDelegate = null;
            this.m_Ctrl_Rtsp_AudioTransferDelegate = null;
            this.m_Ctrl_Rtsp_PermissionDelegate = null;
            this.m_Ctrl_Rtsp_ChannelNameDelegate = null;
            this.m_Ctrl_Rtsp_RobberyBackupDelegate = null;
            this.m_Ctrl_Rtsp_RobberyBackupPercentDelegate = null;
            this.m_Ctrl_Rtsp_Audio_UploadDelegate = null;
            this.m_Ctrl_Rtsp_LiveStreamTypeDelegate = null;
            this.m_Ctrl_Rtsp_LiveIFrameOnlyDelegate = null;
            this.m_Fire_Ctrl_Rtsp_PlaybackKeyFrameDelegate = null;
            this.m_Ctrl_Rtsp_EventSystemLogDateDelegate = null;
            this.m_Ctrl_Rtsp_EventSystemLogDelegate = null;
            this.m_Ctrl_Rtsp_DeviceIDDelegate = null;
            this.m_Ctrl_Rtsp_RemoteExportDelegate = null;
            this.m_Ctrl_Rtsp_AbsoluteDisconnectDelegate = null;
            this.m_Ctrl_Rtsp_RemoteExeBackupStateDelegate = null;
            this.m_Ctrl_Rtsp_SpotControlDelegate = null;
            this.m_Ctrl_Rtsp_SmartSearchDelegate = null;
            // After this last reset the instance is inert. A subscription made later takes effect
            // from the next incoming call, because each method reads its field at call time rather
            // than caching it.
            this.m_Ctrl_Rtsp_SmartSearchTimeDelegate = null;
        }
    }
}
