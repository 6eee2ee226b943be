#pragma warning disable 1591

namespace AxSelvaRo
{
    /// <summary>
    /// DefaultEvent makes DvrConnect the event the Windows Forms designer wires up when the control
    /// is double-clicked. ClsidAttribute carries the same CLSID string that the constructor passes
    /// to AxHost, and DesignTimeVisible(true) keeps the control visible to designers.
    /// </summary>
    [System.ComponentModel.DefaultEvent("DvrConnect")]
    [System.Windows.Forms.AxHost.ClsidAttribute("{3d6f2dba-f4e5-40a6-8725-e99bc96cc23a}")]
    [System.ComponentModel.DesignTimeVisible(true)]
    public class AxUMS_Ctrl : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Typed reference to the hosted control, assigned only in AttachInterfaces. It stays null
        /// before that call and also when the cast there fails, because that failure is caught and
        /// discarded. Every public member tests this field first, so a call made in that state
        /// raises InvalidActiveXStateException rather than a NullReferenceException.
        /// </summary>
        private SelvaRo.IUMS_Ctrl ocx;
        
        /// <summary>
        /// Sink object created in CreateSink with a reference back to this host. It is the object
        /// the ConnectionPointCookie registers with the control. Holding it in a field keeps it
        /// reachable for as long as the host itself is reachable.
        /// </summary>
        private AxUMS_CtrlEventMulticaster eventMulticaster;
        
        /// <summary>
        /// Registration handle that the ConnectionPointCookie constructor returns in CreateSink,
        /// and that DetachSink disconnects. It stays null until a CreateSink call succeeds.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
        
        /// <summary>
        /// Backing delegates for the 42 public events, one field per event. A field is null while
        /// the event has no subscribers. The event's add and remove accessors replace the field
        /// atomically, and the matching RaiseOn method reads it to call the subscribers.
        /// </summary>
        private _IUMS_CtrlEvents_DvrConnectEventHandler DvrConnectEvent;
        
        private _IUMS_CtrlEvents_DvrDisconnectEventHandler DvrDisconnectEvent;
        
        private _IUMS_CtrlEvents_Ctrl_NotifyEventHandler Ctrl_NotifyEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler Ctrl_Live_CallbackEvent;
        
        private _IUMS_CtrlEvents_Ctrl_ClickInEventHandler Ctrl_ClickInEvent;
        
        private _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler Ctrl_DbClickInEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler Ctrl_Audio_CallbackEvent;
        
        private _IUMS_CtrlEvents_NdHdd_InitializedEventHandler NdHdd_InitializedEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler Ctrl_Storage_DataEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler Ctrl_Rtsp_Connect_SuccessEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler Ctrl_Rtsp_DisconnectedEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler Ctrl_Rtsp_Stream_ReadyEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler Ctrl_Rtsp_Connect_FailedEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler Ctrl_Rtsp_Connect_DropEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler Ctrl_Rtsp_StorLogDateEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler Ctrl_Rtsp_StorLogInfoEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler Ctrl_Rtsp_AutoReconnectEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler Ctrl_Rtsp_KeepAliveEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler Ctrl_Rtsp_LiveTransferEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler Ctrl_Rtsp_StreamTransferEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler Ctrl_Rtsp_PtzControlEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler Ctrl_Rtsp_PlaybackTimeEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler Ctrl_Rtsp_RemoteBackupTimeEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler Ctrl_Rtsp_RemoteBackupEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler Ctrl_Rtsp_AudioTransferEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler Ctrl_Rtsp_PermissionEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler Ctrl_Rtsp_ChannelNameEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler Ctrl_Rtsp_RobberyBackupEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler Ctrl_Rtsp_RobberyBackupPercentEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler Ctrl_Rtsp_Audio_UploadEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler Ctrl_Rtsp_LiveStreamTypeEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler Ctrl_Rtsp_LiveIFrameOnlyEvent;
        
        /// <summary>
        /// Unlike the other fields, this field, its public event, its handler and argument types
        /// and RaiseOnFire_Ctrl_Rtsp_PlaybackKeyFrame all carry a Fire_ prefix. Subscribers have to
        /// use the prefixed event name.
        /// </summary>
        private _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler Ctrl_Rtsp_EventSystemLogDateEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler Ctrl_Rtsp_EventSystemLogEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler Ctrl_Rtsp_DeviceIDEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler Ctrl_Rtsp_RemoteExportEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler Ctrl_Rtsp_AbsoluteDisconnectEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler Ctrl_Rtsp_RemoteExeBackupStateEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler Ctrl_Rtsp_SpotControlEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler Ctrl_Rtsp_SmartSearchEvent;
        
        private _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler Ctrl_Rtsp_SmartSearchTimeEvent;
        
        /// <summary>
        /// Hands the control's CLSID, the same GUID as in ClsidAttribute, to AxHost, which uses it
        /// to create the ActiveX instance. Nothing else is set up here. ocx, eventMulticaster and
        /// cookie remain null until AxHost's later AttachInterfaces and CreateSink calls fill them
        /// in.
        /// </summary>
        public AxUMS_Ctrl() : 
                base("3d6f2dba-f4e5-40a6-8725-e99bc96cc23a")
        {
        }
        
        /// <summary>
        /// Hidden serialization stops the designer from writing this value into generated
        /// initialisation code, where reading it without a live control would throw. DispId 15 is
        /// the dispatch ID recorded for the property.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        public virtual int SelectChannel
        {
            // There is no setter, so the property is read-only at this level. A read before ocx is
            // set throws InvalidActiveXStateException tagged PropertyGet, which marks the failure
            // as a property read rather than a method call. The only shown member that takes a
            // channel together with a split value is SetSelectChannel.
            get
            {
                if ((this.ocx == null))
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SelectChannel", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SelectChannel;
            }
        }
        
        /// <summary>
        /// Follows the same read-only pattern as SelectChannel, under dispatch ID 49. Each read
        /// goes to the control again, because the wrapper caches nothing.
        /// </summary>
        [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [System.Runtime.InteropServices.DispIdAttribute(49)]
        public virtual int SplitMode
        {
            get
            {
                if ((this.ocx == null))
                {
                    throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SplitMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SplitMode;
            }
        }
        
        /// <summary>
        /// Explicit add and remove accessors update DvrConnectEvent with a compare-and-swap loop
        /// instead of a lock. Handlers receive the sender and a _IUMS_CtrlEvents_DvrConnectEvent
        /// object when RaiseOnDvrConnect runs.
        /// </summary>
        public event _IUMS_CtrlEvents_DvrConnectEventHandler DvrConnect
        {
            add
            {
                // Takes a snapshot of the current list. The loop below builds the new list from
                // this snapshot and starts again from a fresh value whenever another thread
                // changed the field in the meantime.
                _IUMS_CtrlEvents_DvrConnectEventHandler handler = this.DvrConnectEvent;
                _IUMS_CtrlEvents_DvrConnectEventHandler handler2;
                do
                {
                    handler2 = handler;
                    // Delegate.Combine builds a new multicast delegate and leaves handler2 as it
                    // was. When handler2 is null the result is value itself, and when value is
                    // null the result is handler2, so subscribing null changes nothing.
                    _IUMS_CtrlEvents_DvrConnectEventHandler handler3 = ((_IUMS_CtrlEvents_DvrConnectEventHandler)(System.Delegate.Combine(handler2, value)));
                    // CompareExchange stores handler3 only if the field still holds handler2, and
                    // it returns whatever the field held. Example: the field holds A, this thread
                    // snapshots A and builds A+B, and meanwhile another thread stores A+C. The
                    // exchange finds A+C, stores nothing and returns A+C, so the loop runs again
                    // from A+C and publishes A+C+B, losing neither subscription.
                    handler = System.Threading.Interlocked.CompareExchange(ref this.DvrConnectEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            // Mirrors add but uses Delegate.Remove. Removing a handler that was never added leaves
            // the list alone: Remove returns the same reference, the exchange writes it back, and
            // the loop ends on its first pass.
            remove
            {
                _IUMS_CtrlEvents_DvrConnectEventHandler handler = this.DvrConnectEvent;
                _IUMS_CtrlEvents_DvrConnectEventHandler handler2;
                do
                {
                    handler2 = handler;
                    // Delegate.Remove drops the last occurrence of value. With A+B+A subscribed,
                    // removing A leaves A+B. Removing the only subscriber yields null, which puts
                    // the field back into its no-subscriber state, so RaiseOnDvrConnect then skips
                    // the call.
                    _IUMS_CtrlEvents_DvrConnectEventHandler handler3 = ((_IUMS_CtrlEvents_DvrConnectEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.DvrConnectEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same lock-free accessors as DvrConnect, over DvrDisconnectEvent. Adding the
        /// same handler twice stores it twice, so it runs twice for each raise until it has been
        /// removed twice.
        /// </summary>
        public event _IUMS_CtrlEvents_DvrDisconnectEventHandler DvrDisconnect
        {
            add
            {
                _IUMS_CtrlEvents_DvrDisconnectEventHandler handler = this.DvrDisconnectEvent;
                _IUMS_CtrlEvents_DvrDisconnectEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_DvrDisconnectEventHandler handler3 = ((_IUMS_CtrlEvents_DvrDisconnectEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.DvrDisconnectEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_DvrDisconnectEventHandler handler = this.DvrDisconnectEvent;
                _IUMS_CtrlEvents_DvrDisconnectEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_DvrDisconnectEventHandler handler3 = ((_IUMS_CtrlEvents_DvrDisconnectEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.DvrDisconnectEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Can be subscribed from any thread. The compare-and-swap loop takes no lock, so add and
        /// remove never block, although under contention a thread may go round the loop several
        /// times before its exchange succeeds.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_NotifyEventHandler Ctrl_Notify
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_NotifyEventHandler handler = this.Ctrl_NotifyEvent;
                _IUMS_CtrlEvents_Ctrl_NotifyEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_NotifyEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_NotifyEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_NotifyEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_NotifyEventHandler handler = this.Ctrl_NotifyEvent;
                _IUMS_CtrlEvents_Ctrl_NotifyEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_NotifyEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_NotifyEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_NotifyEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Subscribing null does no harm here. Combine returns the existing list unchanged, the
        /// exchange writes the same reference back, and the loop exits.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler Ctrl_Live_Callback
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler handler = this.Ctrl_Live_CallbackEvent;
                _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Live_CallbackEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler handler = this.Ctrl_Live_CallbackEvent;
                _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Live_CallbackEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Live_CallbackEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Combine appends the new handler at the end of the list, so handlers run in the order
        /// they were added when RaiseOnCtrl_ClickIn is called.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_ClickInEventHandler Ctrl_ClickIn
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_ClickInEventHandler handler = this.Ctrl_ClickInEvent;
                _IUMS_CtrlEvents_Ctrl_ClickInEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_ClickInEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_ClickInEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_ClickInEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_ClickInEventHandler handler = this.Ctrl_ClickInEvent;
                _IUMS_CtrlEvents_Ctrl_ClickInEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_ClickInEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_ClickInEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_ClickInEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Delegate.Remove matches delegates by target object and method rather than by reference.
        /// Unsubscribing with a newly built delegate for the same instance method therefore removes
        /// the earlier subscription.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler Ctrl_DbClickIn
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler handler = this.Ctrl_DbClickInEvent;
                _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_DbClickInEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_DbClickInEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler handler = this.Ctrl_DbClickInEvent;
                _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_DbClickInEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_DbClickInEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_DbClickInEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Unsubscribing from inside a handler while RaiseOnCtrl_Audio_Callback is running does not
        /// change the list being invoked. Remove publishes a new delegate object and does not edit
        /// the one already in use.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler Ctrl_Audio_Callback
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler handler = this.Ctrl_Audio_CallbackEvent;
                _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Audio_CallbackEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler handler = this.Ctrl_Audio_CallbackEvent;
                _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Audio_CallbackEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Audio_CallbackEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// A handler added while RaiseOnNdHdd_Initialized is running is not called during that
        /// raise. The raise invokes the delegate it read from the field before the add replaced it.
        /// </summary>
        public event _IUMS_CtrlEvents_NdHdd_InitializedEventHandler NdHdd_Initialized
        {
            add
            {
                _IUMS_CtrlEvents_NdHdd_InitializedEventHandler handler = this.NdHdd_InitializedEvent;
                _IUMS_CtrlEvents_NdHdd_InitializedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_NdHdd_InitializedEventHandler handler3 = ((_IUMS_CtrlEvents_NdHdd_InitializedEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.NdHdd_InitializedEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_NdHdd_InitializedEventHandler handler = this.NdHdd_InitializedEvent;
                _IUMS_CtrlEvents_NdHdd_InitializedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_NdHdd_InitializedEventHandler handler3 = ((_IUMS_CtrlEvents_NdHdd_InitializedEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.NdHdd_InitializedEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// The do-while always makes at least one attempt, so even an add with no contention costs
        /// one Combine and one CompareExchange.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler Ctrl_Storage_Data
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler handler = this.Ctrl_Storage_DataEvent;
                _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Storage_DataEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler handler = this.Ctrl_Storage_DataEvent;
                _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Storage_DataEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same scheme over Ctrl_Rtsp_Connect_SuccessEvent. A pass that fails its exchange
        /// has no side effect: the candidate list is thrown away and built again from the newer
        /// snapshot.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler Ctrl_Rtsp_Connect_Success
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler handler = this.Ctrl_Rtsp_Connect_SuccessEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_Connect_SuccessEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler handler = this.Ctrl_Rtsp_Connect_SuccessEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_Connect_SuccessEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Removing from an event with no subscribers calls Delegate.Remove(null, value), which
        /// returns null. The field stays null and no exception is thrown.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler Ctrl_Rtsp_Disconnected
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler handler = this.Ctrl_Rtsp_DisconnectedEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_DisconnectedEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler handler = this.Ctrl_Rtsp_DisconnectedEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_DisconnectedEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// A subscription keeps the handler's target object reachable for as long as this host is
        /// reachable. Removing the handler is what releases that reference.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler Ctrl_Rtsp_Stream_Ready
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler handler = this.Ctrl_Rtsp_Stream_ReadyEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_Stream_ReadyEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler handler = this.Ctrl_Rtsp_Stream_ReadyEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_Stream_ReadyEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Example: with A+B subscribed, removing B leaves a list whose only entry is A, and the
        /// field then holds A itself rather than a one-element multicast delegate.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler Ctrl_Rtsp_Connect_Failed
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler handler = this.Ctrl_Rtsp_Connect_FailedEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_Connect_FailedEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler handler = this.Ctrl_Rtsp_Connect_FailedEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_Connect_FailedEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// The loop has no retry limit. It only repeats after another thread has stored a new value
        /// in the field, so at least one thread moves forward on every round.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler Ctrl_Rtsp_Connect_Drop
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler handler = this.Ctrl_Rtsp_Connect_DropEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_Connect_DropEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler handler = this.Ctrl_Rtsp_Connect_DropEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_Connect_DropEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Combining with a multicast delegate concatenates the two lists. Adding B+C to A gives
        /// A+B+C, and all three handlers run on every raise.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler Ctrl_Rtsp_StorLogDate
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler handler = this.Ctrl_Rtsp_StorLogDateEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_StorLogDateEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler handler = this.Ctrl_Rtsp_StorLogDateEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_StorLogDateEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Removing a multicast delegate works only when its whole invocation list appears in the
        /// field's list as a consecutive run. From A+B+C, removing B+C leaves A, while removing C+B
        /// leaves A+B+C unchanged.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler Ctrl_Rtsp_StorLogInfo
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler handler = this.Ctrl_Rtsp_StorLogInfoEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_StorLogInfoEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler handler = this.Ctrl_Rtsp_StorLogInfoEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_StorLogInfoEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// When several threads add at the same time, the final list holds every added handler.
        /// Their order follows the order in which the exchanges succeeded, not the order in which
        /// add was called.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler Ctrl_Rtsp_AutoReconnect
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler handler = this.Ctrl_Rtsp_AutoReconnectEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_AutoReconnectEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler handler = this.Ctrl_Rtsp_AutoReconnectEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_AutoReconnectEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// The event accessors never touch ocx, so handlers can be attached before the control
        /// exists. They are called once RaiseOnCtrl_Rtsp_KeepAlive runs.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler Ctrl_Rtsp_KeepAlive
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler handler = this.Ctrl_Rtsp_KeepAliveEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_KeepAliveEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler handler = this.Ctrl_Rtsp_KeepAliveEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_KeepAliveEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// The cast after Combine restores the specific handler type, because Delegate.Combine and
        /// Delegate.Remove are declared to return the base Delegate type.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler Ctrl_Rtsp_LiveTransfer
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler handler = this.Ctrl_Rtsp_LiveTransferEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_LiveTransferEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler handler = this.Ctrl_Rtsp_LiveTransferEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_LiveTransferEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Because this event has explicit accessors, code in the class cannot invoke
        /// Ctrl_Rtsp_StreamTransfer by name. It has to call the backing field, as
        /// RaiseOnCtrl_Rtsp_StreamTransfer does.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler Ctrl_Rtsp_StreamTransfer
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler handler = this.Ctrl_Rtsp_StreamTransferEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_StreamTransferEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler handler = this.Ctrl_Rtsp_StreamTransferEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_StreamTransferEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same compare-and-swap accessors over Ctrl_Rtsp_PtzControlEvent. The handler
        /// delivered for this event is _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler, which
        /// RaiseOnCtrl_Rtsp_PtzControl calls with a _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEvent
        /// argument.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler Ctrl_Rtsp_PtzControl
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler handler = this.Ctrl_Rtsp_PtzControlEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_PtzControlEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler handler = this.Ctrl_Rtsp_PtzControlEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_PtzControlEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// In these accessors, handler is the latest value seen, handler2 is the snapshot this pass
        /// expects, and handler3 is the candidate to publish. The loop ends once the exchange
        /// returns the value that was expected.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler Ctrl_Rtsp_PlaybackTime
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler handler = this.Ctrl_Rtsp_PlaybackTimeEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_PlaybackTimeEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler handler = this.Ctrl_Rtsp_PlaybackTimeEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_PlaybackTimeEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// If two threads remove the same single handler at once, one exchange succeeds. The other
        /// thread retries, finds the handler already gone, and writes the list back unchanged.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler Ctrl_Rtsp_RemoteBackupTime
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler handler = this.Ctrl_Rtsp_RemoteBackupTimeEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RemoteBackupTimeEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler handler = this.Ctrl_Rtsp_RemoteBackupTimeEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RemoteBackupTimeEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Example: with A+B subscribed, one thread removes A while another adds C. If the remove
        /// lands first, the add retries on B and stores B+C. If the add lands first, the remove
        /// retries on A+B+C and stores B+C. The result is B+C either way.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler Ctrl_Rtsp_RemoteBackup
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler handler = this.Ctrl_Rtsp_RemoteBackupEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RemoteBackupEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler handler = this.Ctrl_Rtsp_RemoteBackupEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RemoteBackupEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Subscribers to this event and to Ctrl_Audio_Callback live in separate fields. Adding or
        /// removing on one never touches the other.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler Ctrl_Rtsp_AudioTransfer
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler handler = this.Ctrl_Rtsp_AudioTransferEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_AudioTransferEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler handler = this.Ctrl_Rtsp_AudioTransferEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_AudioTransferEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Each add builds a new delegate whose invocation list holds every current subscriber plus
        /// the new one. The cost of one add therefore grows in line with the number of handlers
        /// already attached.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler Ctrl_Rtsp_Permission
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler handler = this.Ctrl_Rtsp_PermissionEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_PermissionEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler handler = this.Ctrl_Rtsp_PermissionEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_PermissionEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Each handler receives the sender and a _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEvent
        /// object exactly as they were passed to RaiseOnCtrl_Rtsp_ChannelName.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler Ctrl_Rtsp_ChannelName
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler handler = this.Ctrl_Rtsp_ChannelNameEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_ChannelNameEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler handler = this.Ctrl_Rtsp_ChannelNameEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_ChannelNameEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Ctrl_Rtsp_RobberyBackup and Ctrl_Rtsp_RobberyBackupPercent are separate events with
        /// separate fields and handler types, so code that needs both must subscribe to each.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler Ctrl_Rtsp_RobberyBackup
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler handler = this.Ctrl_Rtsp_RobberyBackupEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RobberyBackupEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler handler = this.Ctrl_Rtsp_RobberyBackupEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RobberyBackupEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same lock-free add and remove as the events above, storing into
        /// Ctrl_Rtsp_RobberyBackupPercentEvent and delivered through
        /// RaiseOnCtrl_Rtsp_RobberyBackupPercent.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler Ctrl_Rtsp_RobberyBackupPercent
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler handler = this.Ctrl_Rtsp_RobberyBackupPercentEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RobberyBackupPercentEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler handler = this.Ctrl_Rtsp_RobberyBackupPercentEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RobberyBackupPercentEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Subscribing only changes the Ctrl_Rtsp_Audio_UploadEvent field. The accessors send
        /// nothing to the control and do not need ocx.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler Ctrl_Rtsp_Audio_Upload
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler handler = this.Ctrl_Rtsp_Audio_UploadEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_Audio_UploadEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler handler = this.Ctrl_Rtsp_Audio_UploadEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_Audio_UploadEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same scheme over Ctrl_Rtsp_LiveStreamTypeEvent. Attaching a handler does not
        /// call rtsp_getlivestreamtype or rtsp_setlivestreamtype; the accessors touch only the
        /// field.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler Ctrl_Rtsp_LiveStreamType
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler handler = this.Ctrl_Rtsp_LiveStreamTypeEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_LiveStreamTypeEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler handler = this.Ctrl_Rtsp_LiveStreamTypeEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_LiveStreamTypeEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same compare-and-swap accessors, storing into Ctrl_Rtsp_LiveIFrameOnlyEvent and
        /// delivered through RaiseOnCtrl_Rtsp_LiveIFrameOnly.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler Ctrl_Rtsp_LiveIFrameOnly
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler handler = this.Ctrl_Rtsp_LiveIFrameOnlyEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_LiveIFrameOnlyEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler handler = this.Ctrl_Rtsp_LiveIFrameOnlyEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_LiveIFrameOnlyEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// The public name keeps its Fire_ prefix. The accessors follow the same add and remove
        /// pattern over Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent.
        /// </summary>
        public event _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler Fire_Ctrl_Rtsp_PlaybackKeyFrame
        {
            add
            {
                _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler handler = this.Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent;
                _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler handler3 = ((_IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler handler = this.Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent;
                _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler handler3 = ((_IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same pattern over Ctrl_Rtsp_EventSystemLogDateEvent. It is a separate event
        /// from Ctrl_Rtsp_EventSystemLog, with its own handler type and field.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler Ctrl_Rtsp_EventSystemLogDate
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler handler = this.Ctrl_Rtsp_EventSystemLogDateEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_EventSystemLogDateEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler handler = this.Ctrl_Rtsp_EventSystemLogDateEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_EventSystemLogDateEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same lock-free accessors, storing into Ctrl_Rtsp_EventSystemLogEvent and
        /// delivered by RaiseOnCtrl_Rtsp_EventSystemLog.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler Ctrl_Rtsp_EventSystemLog
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler handler = this.Ctrl_Rtsp_EventSystemLogEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_EventSystemLogEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler handler = this.Ctrl_Rtsp_EventSystemLogEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_EventSystemLogEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same pattern over Ctrl_Rtsp_DeviceIDEvent. Subscribing does not request
        /// anything from the control; rtsp_reqDeviceID and rtsp_getDeviceID are ordinary method
        /// calls that the caller makes separately.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler Ctrl_Rtsp_DeviceID
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler handler = this.Ctrl_Rtsp_DeviceIDEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_DeviceIDEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler handler = this.Ctrl_Rtsp_DeviceIDEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_DeviceIDEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same compare-and-swap accessors, storing into Ctrl_Rtsp_RemoteExportEvent and
        /// delivered through RaiseOnCtrl_Rtsp_RemoteExport.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler Ctrl_Rtsp_RemoteExport
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler handler = this.Ctrl_Rtsp_RemoteExportEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RemoteExportEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler handler = this.Ctrl_Rtsp_RemoteExportEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RemoteExportEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same scheme over Ctrl_Rtsp_AbsoluteDisconnectEvent. It is kept apart from
        /// DvrDisconnect and Ctrl_Rtsp_Disconnected, so each of the three needs its own
        /// subscription.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler Ctrl_Rtsp_AbsoluteDisconnect
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler handler = this.Ctrl_Rtsp_AbsoluteDisconnectEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_AbsoluteDisconnectEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler handler = this.Ctrl_Rtsp_AbsoluteDisconnectEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_AbsoluteDisconnectEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same lock-free add and remove, storing into Ctrl_Rtsp_RemoteExeBackupStateEvent
        /// and delivered by RaiseOnCtrl_Rtsp_RemoteExeBackupState.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler Ctrl_Rtsp_RemoteExeBackupState
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler handler = this.Ctrl_Rtsp_RemoteExeBackupStateEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RemoteExeBackupStateEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler handler = this.Ctrl_Rtsp_RemoteExeBackupStateEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_RemoteExeBackupStateEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same pattern over Ctrl_Rtsp_SpotControlEvent, delivered through
        /// RaiseOnCtrl_Rtsp_SpotControl.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler Ctrl_Rtsp_SpotControl
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler handler = this.Ctrl_Rtsp_SpotControlEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_SpotControlEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler handler = this.Ctrl_Rtsp_SpotControlEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_SpotControlEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Uses the same compare-and-swap accessors over Ctrl_Rtsp_SmartSearchEvent.
        /// Ctrl_Rtsp_SmartSearchTime, which follows, is a separate event.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler Ctrl_Rtsp_SmartSearch
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler handler = this.Ctrl_Rtsp_SmartSearchEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_SmartSearchEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler handler = this.Ctrl_Rtsp_SmartSearchEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_SmartSearchEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// This is the last of the 42 events. It uses the same accessors over
        /// Ctrl_Rtsp_SmartSearchTimeEvent and is delivered through
        /// RaiseOnCtrl_Rtsp_SmartSearchTime.
        /// </summary>
        public event _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler Ctrl_Rtsp_SmartSearchTime
        {
            add
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler handler = this.Ctrl_Rtsp_SmartSearchTimeEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler)(System.Delegate.Combine(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_SmartSearchTimeEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
            remove
            {
                _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler handler = this.Ctrl_Rtsp_SmartSearchTimeEvent;
                _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler handler2;
                do
                {
                    handler2 = handler;
                    _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler handler3 = ((_IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler)(System.Delegate.Remove(handler2, value)));
                    handler = System.Threading.Interlocked.CompareExchange(ref this.Ctrl_Rtsp_SmartSearchTimeEvent, handler3, handler2);
                }
                while ((handler != handler2));
            }
        }
        
        /// <summary>
        /// Sends a channel index to the control and returns its string result. Like every public
        /// method here, it first throws InvalidActiveXStateException, naming the method and
        /// ActiveXInvokeKind.MethodInvoke, if ocx is still null; nothing reaches the control until
        /// that check passes.
        /// </summary>
        public virtual string rtsp_getipbyokddns(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getipbyokddns", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            // The string comes back through COM interop and is returned without trimming or
            // checking. A null result reaches the caller as null, not as an empty string.
            string retVal = this.ocx.rtsp_getipbyokddns(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's int for channel ch unchanged. The wrapper gives no meaning to
        /// particular values, so callers have to interpret them.
        /// </summary>
        public virtual int rtsp_isnoauthority(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_isnoauthority", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_isnoauthority(ch);
            return retVal;
        }
        
        /// <summary>
        /// Passes ch and type in that order and returns the control's int. Neither argument is
        /// range-checked here, so out-of-range values reach the control as given.
        /// </summary>
        public virtual int rtsp_setlivestreamtype(int ch, int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_setlivestreamtype", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_setlivestreamtype(ch, type);
            return retVal;
        }
        
        /// <summary>
        /// The getter that takes only ch. Its value comes from the control on each call and is not
        /// a stored copy of what rtsp_setlivestreamtype was last given.
        /// </summary>
        public virtual int rtsp_getlivestreamtype(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getlivestreamtype", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getlivestreamtype(ch);
            return retVal;
        }
        
        /// <summary>
        /// Passes ch and cmd straight through. cmd is a plain int, so the control decides what its
        /// values mean.
        /// </summary>
        public virtual int rtsp_setliveiframeonly(int ch, int cmd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_setliveiframeonly", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_setliveiframeonly(ch, cmd);
            return retVal;
        }
        
        /// <summary>
        /// Both arguments are 32-bit ints and are forwarded without conversion. The wrapper does
        /// not turn a DateTime or a long into the time argument.
        /// </summary>
        public virtual int rtsp_reqplaybackkeyframe(int ch, int time)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_reqplaybackkeyframe", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_reqplaybackkeyframe(ch, time);
            return retVal;
        }
        
        /// <summary>
        /// Takes a single int and no channel, so this signature applies one value to the whole
        /// control.
        /// </summary>
        public virtual int rtsp_needthumbnailimage(int yesno)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_needthumbnailimage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_needthumbnailimage(yesno);
            return retVal;
        }
        
        /// <summary>
        /// All five arguments are passed by value as ints, and the int return value is the only
        /// thing that comes back. zennomex_GetImageData, by contrast, returns its buffer and sizes
        /// through out parameters.
        /// </summary>
        public virtual int rtsp_getthumbnailimage(int ch, int buffer, int width, int height, int bpp)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getthumbnailimage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getthumbnailimage(ch, buffer, width, height, bpp);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's string for ch unchanged, including null.
        /// </summary>
        public virtual string rtsp_getIpCamWebSetupAddress(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getIpCamWebSetupAddress", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.rtsp_getIpCamWebSetupAddress(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns a string rather than an int, unlike rtsp_getwebport. Callers who need a number
        /// must parse it and deal with null or non-numeric text themselves.
        /// </summary>
        public virtual string rtsp_getIpCamWebSetupPort(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getIpCamWebSetupPort", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.rtsp_getIpCamWebSetupPort(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's int for ch with no conversion to bool, so callers must compare it
        /// against the control's own values.
        /// </summary>
        public virtual int rtsp_isIPDVR(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_isIPDVR", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_isIPDVR(ch);
            return retVal;
        }
        
        /// <summary>
        /// The four out arguments are assigned by the ocx call and flow straight into the caller's
        /// variables; buffer is a single out byte, not an array. When ocx is null the method throws
        /// before the call, so nothing is written to those variables.
        /// </summary>
        public virtual int zennomex_GetImageData(int ch, out byte buffer, out int width, out int height, out int bpp)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("zennomex_GetImageData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.zennomex_GetImageData(ch, out buffer, out width, out height, out bpp);
            return retVal;
        }
        
        /// <summary>
        /// Receives one out byte from the control together with the int result. It passes both
        /// through in the same way as zennomex_GetImageData, but has no size outputs.
        /// </summary>
        public virtual int zennomex_GetAudioData(out byte buffer)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("zennomex_GetAudioData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.zennomex_GetAudioData(out buffer);
            return retVal;
        }
        
        /// <summary>
        /// Forwards onoff unchanged. The wrapper keeps no record of the setting and has no matching
        /// getter.
        /// </summary>
        public virtual int zennomex_SetRGB32Render(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("zennomex_SetRGB32Render", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.zennomex_SetRGB32Render(onoff);
            return retVal;
        }
        
        /// <summary>
        /// Forwards type and time and returns as soon as the control's method returns, with that
        /// method's int. The wrapper does not wait for any later reply.
        /// </summary>
        public virtual int zennomex_reqEventSystemLogDate(int type, int time)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("zennomex_reqEventSystemLogDate", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.zennomex_reqEventSystemLogDate(type, time);
            return retVal;
        }
        
        /// <summary>
        /// Forwards four ints in the order type, count, offset, date. count and offset are not
        /// validated here, so negative values reach the control as given.
        /// </summary>
        public virtual int zennomex_reqEventSystemLog(int type, int count, int offset, int date)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("zennomex_reqEventSystemLog", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.zennomex_reqEventSystemLog(type, count, offset, date);
            return retVal;
        }
        
        /// <summary>
        /// A parameterless call that returns an int. The wrapper does not link it to
        /// rtsp_getDeviceID; the two are separate calls to the control.
        /// </summary>
        public virtual int rtsp_reqDeviceID()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_reqDeviceID", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_reqDeviceID();
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's string as is and caches nothing, so each call goes to the control
        /// again.
        /// </summary>
        public virtual string rtsp_getDeviceID()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getDeviceID", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.rtsp_getDeviceID();
            return retVal;
        }
        
        /// <summary>
        /// ch_mask is a 32-bit int here, as in rtsp_remoteexebackup and rtsp_setPopup, while
        /// rtsp_searchtransfer2 takes a 64-bit long. Arguments are passed by position, so their
        /// order must match the control method's.
        /// </summary>
        public virtual int rtsp_remoteexport(int ch_mask, int begin_time, int end_time, int start)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_remoteexport", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_remoteexport(ch_mask, begin_time, end_time, start);
            return retVal;
        }
        
        /// <summary>
        /// Has the same eight parameters, in the same order, as rtsp_connect_login, but calls a
        /// different control method. user_id and user_pwd are passed to the control and are not
        /// stored in any field of this class.
        /// </summary>
        public virtual int rtsp_forceconnect_login(string user_id, string user_pwd, string rtsp_addr, int rtsp_port, int rtp_proto, int device, int islive, int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_forceconnect_login", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_forceconnect_login(user_id, user_pwd, rtsp_addr, rtsp_port, rtp_proto, device, islive, ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards the single high_normal int as is. No enum restricts its values.
        /// </summary>
        public virtual int zennomex_setscreenquality(int high_normal)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("zennomex_setscreenquality", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.zennomex_setscreenquality(high_normal);
            return retVal;
        }
        
        /// <summary>
        /// Returns an int, as SetOSD_NoVideo does. The SetOSD_ methods for Record, Sensor, Motion,
        /// Alarm and VideoLoss return void.
        /// </summary>
        public virtual int SetOSD_Resolution(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOSD_Resolution", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetOSD_Resolution(onoff);
            return retVal;
        }
        
        /// <summary>
        /// Takes seven arguments in the order ch_mask, begin_time, end_time, path, dls_type,
        /// dls_time, start. path is marshalled from a .NET string and is not checked for null here.
        /// </summary>
        public virtual int rtsp_remoteexebackup(int ch_mask, int begin_time, int end_time, string path, int dls_type, int dls_time, int start)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_remoteexebackup", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_remoteexebackup(ch_mask, begin_time, end_time, path, dls_type, dls_time, start);
            return retVal;
        }
        
        /// <summary>
        /// Takes only ch and returns the control's int.
        /// </summary>
        public virtual int rtsp_spotcontrol(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_spotcontrol", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_spotcontrol(ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards type unchanged and returns the control's int.
        /// </summary>
        public virtual int zennomex_setscreentransitiontype(int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("zennomex_setscreentransitiontype", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.zennomex_setscreentransitiontype(type);
            return retVal;
        }
        
        /// <summary>
        /// Forwards seven ints in the order they are declared. zone, sensitivity and interval are
        /// not range-checked at this level.
        /// </summary>
        public virtual int rtsp_smartsearch(int ch, int zone, int sensitivity, int interval, int begin_time, int end_time, int cmd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_smartsearch", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_smartsearch(ch, zone, sensitivity, interval, begin_time, end_time, cmd);
            return retVal;
        }
        
        /// <summary>
        /// Has the same shape as rtsp_getthumbnailimage and GetSnapshot: five by-value ints in and
        /// one int result out.
        /// </summary>
        public virtual int rtsp_getmotionimage(int ch, int buffer, int width, int height, int bpp)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getmotionimage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getmotionimage(ch, buffer, width, height, bpp);
            return retVal;
        }
        
        /// <summary>
        /// buffer and osd are plain ints and are forwarded exactly as the caller supplies them.
        /// </summary>
        public virtual int zennomex_setlogoimage(int buffer, int osd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("zennomex_setlogoimage", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.zennomex_setlogoimage(buffer, osd);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch_mask and port as ints. port is not checked against the 0 to 65535 range
        /// here.
        /// </summary>
        public virtual int rtsp_setPopup(int ch_mask, int port)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_setPopup", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_setPopup(ch_mask, port);
            return retVal;
        }
        
        /// <summary>
        /// Takes no arguments and returns the control's int as soon as the control's method
        /// returns. The only guard the wrapper adds is the null check on ocx.
        /// </summary>
        public virtual int rcmd_reboot()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rcmd_reboot", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rcmd_reboot();
            return retVal;
        }
        
        /// <summary>
        /// Parameterless like rcmd_reboot, and likewise guarded only by the ocx null check before
        /// the call goes through.
        /// </summary>
        public virtual int rcmd_shutdown()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rcmd_shutdown", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rcmd_shutdown();
            return retVal;
        }
        
        /// <summary>
        /// Takes a single int time. No DateTime conversion happens in the wrapper.
        /// </summary>
        public virtual int rcmd_setdatetime(int time)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rcmd_setdatetime", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rcmd_setdatetime(time);
            return retVal;
        }
        
        /// <summary>
        /// A parameterless int getter that goes to the control on every call; nothing is cached
        /// here.
        /// </summary>
        public virtual int GetFirstDrawCh()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetFirstDrawCh", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetFirstDrawCh();
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's int as is. Reading it as a set of bits is left to the caller.
        /// </summary>
        public virtual int GetMaskOfDisplayCh()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetMaskOfDisplayCh", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetMaskOfDisplayCh();
            return retVal;
        }
        
        /// <summary>
        /// Applies to the whole control, unlike rtsp_getoemtype and rtsp_set_accessonly_oem, which
        /// also take a channel.
        /// </summary>
        public virtual int SetOEMType(int oem)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOEMType", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetOEMType(oem);
            return retVal;
        }
        
        /// <summary>
        /// Returns whatever the control reports. The wrapper keeps no copy of the value last passed
        /// to SetOEMType.
        /// </summary>
        public virtual int GetOEMType()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetOEMType", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetOEMType();
            return retVal;
        }
        
        /// <summary>
        /// Forwards size unchanged, with no bounds applied.
        /// </summary>
        public virtual int SetTitleFontSize(int size)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetTitleFontSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetTitleFontSize(size);
            return retVal;
        }
        
        /// <summary>
        /// Same shape as SetTitleFontSize: one int forwarded, the control's int returned.
        /// </summary>
        public virtual int SetVersionFontSize(int size)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetVersionFontSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetVersionFontSize(size);
            return retVal;
        }
        
        /// <summary>
        /// Forwards onoff and, unlike most of the other SetOSD_ setters, returns the control's int.
        /// </summary>
        public virtual int SetOSD_NoVideo(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOSD_NoVideo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetOSD_NoVideo(onoff);
            return retVal;
        }
        
        /// <summary>
        /// The string form of the model name query. GetModelName returns an int instead, and the
        /// two are independent calls to the control.
        /// </summary>
        public virtual string GetModelNameBSTR()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetModelNameBSTR", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.GetModelNameBSTR();
            return retVal;
        }
        
        /// <summary>
        /// Forwards onoff and init in that order.
        /// </summary>
        public virtual int SetSequence(int onoff, int init)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSequence", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetSequence(onoff, init);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's int on each call and caches nothing.
        /// </summary>
        public virtual int GetSequence()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSequence", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetSequence();
            return retVal;
        }
        
        /// <summary>
        /// Forwards onoff and returns the control's int.
        /// </summary>
        public virtual int SetDrawTitle(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDrawTitle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetDrawTitle(onoff);
            return retVal;
        }
        
        /// <summary>
        /// Passes begin and end through without checking that begin is not later than end.
        /// </summary>
        public virtual int GetEventLog(int begin, int end)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetEventLog", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetEventLog(begin, end);
            return retVal;
        }
        
        /// <summary>
        /// Same two-int shape as GetEventLog, sent to the control's GetSystemLog.
        /// </summary>
        public virtual int GetSystemLog(int begin, int end)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSystemLog", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetSystemLog(begin, end);
            return retVal;
        }
        
        /// <summary>
        /// Returns the array the control produces as an untyped System.Array. Callers must know the
        /// element type and cast elements themselves, and a null array is returned as null.
        /// </summary>
        public virtual System.Array GetStorLog3()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetStorLog3", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            System.Array retVal = this.ocx.GetStorLog3();
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's string unchanged. Version and rtsp_getsoftwareversion are separate
        /// calls.
        /// </summary>
        public virtual string GetServerVersion()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetServerVersion", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.GetServerVersion();
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch, cmd and number in that order. CameraPanTilt takes only cmd and returns
        /// void.
        /// </summary>
        public virtual int CameraPanTilt_Coax(int ch, int cmd, int number)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CameraPanTilt_Coax", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.CameraPanTilt_Coax(ch, cmd, number);
            return retVal;
        }
        
        /// <summary>
        /// Takes six arguments by position: tStart, tEnd, chMask, bstrPath, dvrch, fileCnt. The
        /// wrapper keeps no flag recording whether a backup has been started.
        /// </summary>
        public virtual int StartLocalAVIBackup(int tStart, int tEnd, int chMask, string bstrPath, int dvrch, int fileCnt)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StartLocalAVIBackup", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.StartLocalAVIBackup(tStart, tEnd, chMask, bstrPath, dvrch, fileCnt);
            return retVal;
        }
        
        /// <summary>
        /// Takes no arguments and returns the control's int. It does not depend on any state held
        /// in this class.
        /// </summary>
        public virtual int StopLocalAVIBackup()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StopLocalAVIBackup", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.StopLocalAVIBackup();
            return retVal;
        }
        
        /// <summary>
        /// Passes seven ints by value, including pData and nSize. The wrapper does not read or
        /// check anything they might refer to.
        /// </summary>
        public virtual int SetLocalAVIBackupData(int nCh, int tframe, int msec, int pData, int nSize, int bAudio, int bKey)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLocalAVIBackupData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetLocalAVIBackupData(nCh, tframe, msec, pData, nSize, bAudio, bKey);
            return retVal;
        }
        
        /// <summary>
        /// Forwards onoff and returns the control's int.
        /// </summary>
        public virtual int SetRemoteAVIBackup_Reconnect(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetRemoteAVIBackup_Reconnect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetRemoteAVIBackup_Reconnect(onoff);
            return retVal;
        }
        
        /// <summary>
        /// Forwards type. GetBackupFormat reads the value back from the control rather than from
        /// any stored copy.
        /// </summary>
        public virtual int SetBackupFormat(int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetBackupFormat", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetBackupFormat(type);
            return retVal;
        }
        
        /// <summary>
        /// A parameterless int read, answered by the control on each call.
        /// </summary>
        public virtual int GetBackupFormat()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetBackupFormat", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetBackupFormat();
            return retVal;
        }
        
        /// <summary>
        /// Forwards num. GetMaxVideo asks the control again rather than returning this argument.
        /// </summary>
        public virtual int SetMaxVideo(int num)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetMaxVideo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetMaxVideo(num);
            return retVal;
        }
        
        /// <summary>
        /// Takes the address string, port, rtp_proto, device, islive and ch. The control's int
        /// comes back as is, and the wrapper does not throw on any particular value, so callers
        /// have to test it themselves.
        /// </summary>
        public virtual int rtsp_connect(string rtsp_addr, int rtsp_port, int rtp_proto, int device, int islive, int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_connect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_connect(rtsp_addr, rtsp_port, rtp_proto, device, islive, ch);
            return retVal;
        }
        
        /// <summary>
        /// Takes only ch and returns the control's int.
        /// </summary>
        public virtual int rtsp_disconnect(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_disconnect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_disconnect(ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch and ltime, both ints, and returns the control's int.
        /// </summary>
        public virtual int rtsp_storlogdate(int ch, int ltime)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_storlogdate", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_storlogdate(ch, ltime);
            return retVal;
        }
        
        /// <summary>
        /// Same two-int shape as rtsp_storlogdate, sent to a different control method.
        /// </summary>
        public virtual int rtsp_storloginfo(int ch, int ltime)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_storloginfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_storloginfo(ch, ltime);
            return retVal;
        }
        
        /// <summary>
        /// Adds user_id and user_pwd in front of rtsp_connect's six parameters. The credentials are
        /// forwarded and are not kept anywhere in this class.
        /// </summary>
        public virtual int rtsp_connect_login(string user_id, string user_pwd, string rtsp_addr, int rtsp_port, int rtp_proto, int device, int islive, int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_connect_login", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_connect_login(user_id, user_pwd, rtsp_addr, rtsp_port, rtp_proto, device, islive, ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's int for ch unchanged.
        /// </summary>
        public virtual int rtsp_getdevicetype(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getdevicetype", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getdevicetype(ch);
            return retVal;
        }
        
        /// <summary>
        /// A per-channel int query, separate from the control-wide GetOEMType.
        /// </summary>
        public virtual int rtsp_getoemtype(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getoemtype", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getoemtype(ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch and cmd and returns the control's int.
        /// </summary>
        public virtual int rtsp_livetransfer(int ch, int cmd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_livetransfer", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_livetransfer(ch, cmd);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch, begin_time, end_time and cmd. rtsp_searchtransfer2 adds key_flag and a
        /// 64-bit ch_mask to this signature.
        /// </summary>
        public virtual int rtsp_searchtransfer(int ch, int begin_time, int end_time, int cmd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_searchtransfer", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_searchtransfer(ch, begin_time, end_time, cmd);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's int for ch. Any bit layout is for the caller to interpret.
        /// </summary>
        public virtual int rtsp_getdaymask(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getdaymask", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getdaymask(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns a single int. rtsp_gettimeline_array returns a System.Array for the same ch.
        /// </summary>
        public virtual int rtsp_gettimeline(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_gettimeline", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_gettimeline(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns an int for ch, paired by name with rtsp_getdlsendtime. Each is a separate call
        /// to the control.
        /// </summary>
        public virtual int rtsp_getdlsbegintime(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getdlsbegintime", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getdlsbegintime(ch);
            return retVal;
        }
        
        /// <summary>
        /// Same single-channel int query shape as rtsp_getdlsbegintime.
        /// </summary>
        public virtual int rtsp_getdlsendtime(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getdlsendtime", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getdlsendtime(ch);
            return retVal;
        }
        
        /// <summary>
        /// Takes a ch argument, like rtsp_getmaxrelay, rtsp_getmaxsensor and rtsp_getmaxaudio. The
        /// parameterless GetMaxVideo, GetMaxAudio, GetMaxSensor and GetMaxRelay are different
        /// control methods.
        /// </summary>
        public virtual int rtsp_getmaxchannel(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getmaxchannel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getmaxchannel(ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch, cmd and preset_num in that order.
        /// </summary>
        public virtual int rtsp_ptzcontrol(int ch, int cmd, int preset_num)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_ptzcontrol", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_ptzcontrol(ch, cmd, preset_num);
            return retVal;
        }
        
        /// <summary>
        /// Takes eight arguments by position. Compared with rtsp_remoteexebackup it takes a single
        /// ch instead of ch_mask and adds backup_type before start.
        /// </summary>
        public virtual int rtsp_remotebackup(int ch, int begin_time, int end_time, string path, int dls_type, int dls_time, int backup_type, int start)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_remotebackup", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_remotebackup(ch, begin_time, end_time, path, dls_type, dls_time, backup_type, start);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's array as an untyped System.Array, or null if the control gives
        /// null.
        /// </summary>
        public virtual System.Array rtsp_gettimeline_array(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_gettimeline_array", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            System.Array retVal = this.ocx.rtsp_gettimeline_array(ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch and onoff. rtsp_alarmout2 adds an idx argument.
        /// </summary>
        public virtual int rtsp_alarmout(int ch, int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_alarmout", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_alarmout(ch, onoff);
            return retVal;
        }
        
        /// <summary>
        /// Returns an int, unlike rtsp_getIpCamWebSetupPort, which returns a string.
        /// </summary>
        public virtual int rtsp_getwebport(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getwebport", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getwebport(ch);
            return retVal;
        }
        
        /// <summary>
        /// A per-channel query. IsConnect and IsConnected ask the control without a channel.
        /// </summary>
        public virtual int rtsp_isconnect(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_isconnect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_isconnect(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's int for ch unchanged.
        /// </summary>
        public virtual int rtsp_getmaxrelay(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getmaxrelay", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getmaxrelay(ch);
            return retVal;
        }
        
        /// <summary>
        /// Same per-channel int shape as rtsp_getmaxrelay.
        /// </summary>
        public virtual int rtsp_getmaxsensor(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getmaxsensor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getmaxsensor(ch);
            return retVal;
        }
        
        /// <summary>
        /// Same per-channel int shape, sent to the control's rtsp_getmaxaudio.
        /// </summary>
        public virtual int rtsp_getmaxaudio(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getmaxaudio", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getmaxaudio(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's string unchanged. The wrapper does not check that the folder
        /// exists.
        /// </summary>
        public virtual string GetFolderNameDocuments()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetFolderNameDocuments", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.GetFolderNameDocuments();
            return retVal;
        }
        
        /// <summary>
        /// Returns the value as an int. GetDLSFlag delivers its value through a ref parameter
        /// instead.
        /// </summary>
        public virtual int GetDLSFlag2()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetDLSFlag2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetDLSFlag2();
            return retVal;
        }
        
        /// <summary>
        /// The result is a 32-bit int, and the wrapper does not widen it.
        /// </summary>
        public virtual int GetCurrentTime_Unix()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetCurrentTime_Unix", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetCurrentTime_Unix();
            return retVal;
        }
        
        /// <summary>
        /// Packs six separate components into the single int the control returns. No validation is
        /// done here, so a month of 13 reaches the control as given.
        /// </summary>
        public virtual int PcTimeToDvrTime(int year, int month, int day, int hour, int min, int sec)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("PcTimeToDvrTime", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.PcTimeToDvrTime(year, month, day, hour, min, sec);
            return retVal;
        }
        
        /// <summary>
        /// Extracts one component per call. Recovering all six components of a time takes six
        /// calls, each checking ocx and each going to the control, because the wrapper does not
        /// batch them.
        /// </summary>
        public virtual int DvrTimeToPcTime_Year(int ldvrtime)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DvrTimeToPcTime_Year", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.DvrTimeToPcTime_Year(ldvrtime);
            return retVal;
        }
        
        /// <summary>
        /// Same single-int-in, single-int-out shape, returning the month component as computed by
        /// the control.
        /// </summary>
        public virtual int DvrTimeToPcTime_Month(int ldvrtime)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DvrTimeToPcTime_Month", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.DvrTimeToPcTime_Month(ldvrtime);
            return retVal;
        }
        
        /// <summary>
        /// Same shape, returning the day component as computed by the control.
        /// </summary>
        public virtual int DvrTimeToPcTime_Day(int ldvrtime)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DvrTimeToPcTime_Day", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.DvrTimeToPcTime_Day(ldvrtime);
            return retVal;
        }
        
        /// <summary>
        /// Same shape, returning the hour component as computed by the control.
        /// </summary>
        public virtual int DvrTimeToPcTime_Hour(int ldvrtime)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DvrTimeToPcTime_Hour", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.DvrTimeToPcTime_Hour(ldvrtime);
            return retVal;
        }
        
        /// <summary>
        /// Same shape, returning the minute component as computed by the control.
        /// </summary>
        public virtual int DvrTimeToPcTime_Min(int ldvrtime)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DvrTimeToPcTime_Min", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.DvrTimeToPcTime_Min(ldvrtime);
            return retVal;
        }
        
        /// <summary>
        /// Same shape, returning the second component as computed by the control.
        /// </summary>
        public virtual int DvrTimeToPcTime_Sec(int ldvrtime)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DvrTimeToPcTime_Sec", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.DvrTimeToPcTime_Sec(ldvrtime);
            return retVal;
        }
        
        /// <summary>
        /// Same shape, returning the control's day-of-week int. Its numbering is the control's and
        /// is not converted to System.DayOfWeek.
        /// </summary>
        public virtual int DvrTimeToPcTime_DayOfWeek(int ldvrtime)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DvrTimeToPcTime_DayOfWeek", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.DvrTimeToPcTime_DayOfWeek(ldvrtime);
            return retVal;
        }
        
        /// <summary>
        /// Has the same six parameters as rtsp_connect but calls a different control method.
        /// </summary>
        public virtual int rtsp_connect_ktt(string rtsp_addr, int rtsp_port, int rtp_proto, int device, int islive, int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_connect_ktt", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_connect_ktt(rtsp_addr, rtsp_port, rtp_proto, device, islive, ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch and onoff and returns the control's int.
        /// </summary>
        public virtual int rtsp_mic_onoff(int ch, int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_mic_onoff", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_mic_onoff(ch, onoff);
            return retVal;
        }
        
        /// <summary>
        /// Takes five arguments, with a separate bstrName beside bstrPath. Unlike
        /// StartLocalAVIBackup it has no chMask or fileCnt.
        /// </summary>
        public virtual int StartLocalAVIBackup_FileName(int tStart, int tEnd, string bstrPath, string bstrName, int dvrch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StartLocalAVIBackup_FileName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.StartLocalAVIBackup_FileName(tStart, tEnd, bstrPath, bstrName, dvrch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards type and returns the control's int.
        /// </summary>
        public virtual int SetResolutionCheck(int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetResolutionCheck", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetResolutionCheck(type);
            return retVal;
        }
        
        /// <summary>
        /// Forwards type unchanged.
        /// </summary>
        public virtual int UseLowEndMultiMonitor(int type)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("UseLowEndMultiMonitor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.UseLowEndMultiMonitor(type);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's string for ch. Its format is not parsed or checked here.
        /// </summary>
        public virtual string rtsp_getmacaddress(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getmacaddress", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.rtsp_getmacaddress(ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch and cmd. The name is spelled with a capital A and T, and because C# member
        /// names are case-sensitive, callers must use that exact form.
        /// </summary>
        public virtual int rtsp_AudioTransfer(int ch, int cmd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_AudioTransfer", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_AudioTransfer(ch, cmd);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's string for ch unchanged.
        /// </summary>
        public virtual string rtsp_getsoftwareversion(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getsoftwareversion", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.rtsp_getsoftwareversion(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's int for ch. Any flags it may carry are for the caller to decode.
        /// </summary>
        public virtual int rtsp_getpermission(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getpermission", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getpermission(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns a string. The similarly named rtsp_getdevicechannelname returns an int.
        /// </summary>
        public virtual string rtsp_getchannelname(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getchannelname", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.rtsp_getchannelname(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns an int even though its name resembles the string-returning rtsp_getchannelname.
        /// </summary>
        public virtual int rtsp_getdevicechannelname(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getdevicechannelname", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_getdevicechannelname(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's string for ch unchanged, including null.
        /// </summary>
        public virtual string rtsp_getipbyspecoddns(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_getipbyspecoddns", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.rtsp_getipbyspecoddns(ch);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's int for ch.
        /// </summary>
        public virtual int rtsp_get_protocolversion(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_get_protocolversion", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_get_protocolversion(ch);
            return retVal;
        }
        
        /// <summary>
        /// Same per-channel int shape, sent to the control's rtsp_get_useragenttype.
        /// </summary>
        public virtual int rtsp_get_useragenttype(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_get_useragenttype", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_get_useragenttype(ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch and cmd and returns the control's int.
        /// </summary>
        public virtual int rtsp_robberybackup(int ch, int cmd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_robberybackup", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_robberybackup(ch, cmd);
            return retVal;
        }
        
        /// <summary>
        /// Takes no arguments. InitScreenPosition2 is the overload-like variant that passes
        /// explicit positions.
        /// </summary>
        public virtual int InitScreenPosition()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("InitScreenPosition", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.InitScreenPosition();
            return retVal;
        }
        
        /// <summary>
        /// Forwards sec with no lower or upper bound applied.
        /// </summary>
        public virtual int SetSequenceDwelltime(int sec)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSequenceDwelltime", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetSequenceDwelltime(sec);
            return retVal;
        }
        
        /// <summary>
        /// Extends rtsp_alarmout with a third argument, idx, forwarded last.
        /// </summary>
        public virtual int rtsp_alarmout2(int ch, int onoff, int idx)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_alarmout2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_alarmout2(ch, onoff, idx);
            return retVal;
        }
        
        /// <summary>
        /// Takes no arguments and returns the control's int. SetFullScreen is the separate call in
        /// the other direction by name.
        /// </summary>
        public virtual int CloseFullScreen()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CloseFullScreen", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.CloseFullScreen();
            return retVal;
        }
        
        /// <summary>
        /// Takes exactly sixteen ints, ch1 to ch16, and forwards them in that order. A layout with
        /// more than sixteen positions cannot be expressed through this signature.
        /// </summary>
        public virtual int InitScreenPosition2(int ch1, int ch2, int ch3, int ch4, int ch5, int ch6, int ch7, int ch8, int ch9, int ch10, int ch11, int ch12, int ch13, int ch14, int ch15, int ch16)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("InitScreenPosition2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.InitScreenPosition2(ch1, ch2, ch3, ch4, ch5, ch6, ch7, ch8, ch9, ch10, ch11, ch12, ch13, ch14, ch15, ch16);
            return retVal;
        }
        
        /// <summary>
        /// Forwards pos and returns the control's int for that position.
        /// </summary>
        public virtual int GetScreenPositionofChannel(int pos)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetScreenPositionofChannel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetScreenPositionofChannel(pos);
            return retVal;
        }
        
        /// <summary>
        /// ch_mask is a C# long, 64 bits wide, while the other ch_mask parameters here are 32-bit
        /// ints. Bit 40, for example, fits only in this one. The other five arguments are ints,
        /// forwarded in order.
        /// </summary>
        public virtual int rtsp_searchtransfer2(int ch, int begin_time, int end_time, int cmd, int key_flag, long ch_mask)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_searchtransfer2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_searchtransfer2(ch, begin_time, end_time, cmd, key_flag, ch_mask);
            return retVal;
        }
        
        /// <summary>
        /// Forwards bsName, t and dlsFlag. Capture takes only a filename, and CaptureToFile takes
        /// only bsName.
        /// </summary>
        public virtual int Capture2(string bsName, int t, int dlsFlag)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Capture2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.Capture2(bsName, t, dlsFlag);
            return retVal;
        }
        
        /// <summary>
        /// Forwards format and returns the control's int.
        /// </summary>
        public virtual int SetTimeFormat(int format)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetTimeFormat", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetTimeFormat(format);
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's string for ch unchanged.
        /// </summary>
        public virtual string rtsp_get_devicename(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_get_devicename", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.rtsp_get_devicename(ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch and oem and returns the control's int.
        /// </summary>
        public virtual int rtsp_set_accessonly_oem(int ch, int oem)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("rtsp_set_accessonly_oem", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.rtsp_set_accessonly_oem(ch, oem);
            return retVal;
        }
        
        /// <summary>
        /// A method rather than a property, so each call goes to the control. It is separate from
        /// GetServerVersion and rtsp_getsoftwareversion.
        /// </summary>
        public virtual string Version()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Version", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string retVal = this.ocx.Version();
            return retVal;
        }
        
        /// <summary>
        /// Takes ch and returns the control's int.
        /// </summary>
        public virtual int EreseScreen(int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("EreseScreen", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.EreseScreen(ch);
            return retVal;
        }
        
        /// <summary>
        /// Forwards yesno as an int, not a bool.
        /// </summary>
        public virtual int SingleChannel_RealSizeView(int yesno)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SingleChannel_RealSizeView", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SingleChannel_RealSizeView(yesno);
            return retVal;
        }
        
        /// <summary>
        /// Forwards yesno as an int and returns the control's int.
        /// </summary>
        public virtual int ListenMultiChAudio(int yesno)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ListenMultiChAudio", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.ListenMultiChAudio(yesno);
            return retVal;
        }
        
        /// <summary>
        /// Returns void, so the call reports no status of its own. szAddr and szPwd are forwarded
        /// and not stored.
        /// </summary>
        public virtual void ConnectToDvr(string szAddr, int nPort, int nProtocol, string szPwd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConnectToDvr", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ConnectToDvr(szAddr, nPort, nProtocol, szPwd);
        }
        
        /// <summary>
        /// Returns void and takes no arguments. It leaves the event subscriptions and the sink
        /// registration as they are.
        /// </summary>
        public virtual void DisconnectToDvr()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("DisconnectToDvr", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.DisconnectToDvr();
        }
        
        /// <summary>
        /// Forwards mask and returns nothing.
        /// </summary>
        public virtual void SetLiveChannel(int mask)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLiveChannel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetLiveChannel(mask);
        }
        
        /// <summary>
        /// Forwards owner as an int and returns nothing.
        /// </summary>
        public virtual void Set_Owner(int owner)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Set_Owner", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Set_Owner(owner);
        }
        
        /// <summary>
        /// Forwards pause. AudioPause is the separate call with the same shape.
        /// </summary>
        public virtual void LivePause(int pause)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LivePause", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.LivePause(pause);
        }
        
        /// <summary>
        /// Forwards nCh and nSplit. The read-only SelectChannel and SplitMode properties ask the
        /// control again rather than reading these arguments.
        /// </summary>
        public virtual void SetSelectChannel(int nCh, int nSplit)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetSelectChannel", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetSelectChannel(nCh, nSplit);
        }
        
        /// <summary>
        /// Forwards nPause and returns nothing.
        /// </summary>
        public virtual void SetPauseRender(int nPause)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetPauseRender", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetPauseRender(nPause);
        }
        
        /// <summary>
        /// Forwards nFlag and returns nothing.
        /// </summary>
        public virtual void SetBandwidthSaving(int nFlag)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetBandwidthSaving", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetBandwidthSaving(nFlag);
        }
        
        /// <summary>
        /// Forwards nMode and mask in that order.
        /// </summary>
        public virtual void SetOperationMode(int nMode, int mask)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOperationMode", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetOperationMode(nMode, mask);
        }
        
        /// <summary>
        /// Forwards stCur by value and returns nothing.
        /// </summary>
        public virtual void GetRecordDate(int stCur)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetRecordDate", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetRecordDate(stCur);
        }
        
        /// <summary>
        /// Forwards t, nDls and pData by value. GetRecordTime2 takes only t and nDls.
        /// </summary>
        public virtual void GetRecordTime(int t, int nDls, int pData)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetRecordTime", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetRecordTime(t, nDls, pData);
        }
        
        /// <summary>
        /// Forwards param1 and param2 in that order and returns nothing.
        /// </summary>
        public virtual void SetNetworkPlayback(int param1, int param2)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetNetworkPlayback", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetNetworkPlayback(param1, param2);
        }
        
        /// <summary>
        /// Forwards time as an int and returns nothing.
        /// </summary>
        public virtual void SetNetworkPlaybackTime(int time)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetNetworkPlaybackTime", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetNetworkPlaybackTime(time);
        }
        
        /// <summary>
        /// Calls the control's own Paint method. It does not call Invalidate, OnPaint or anything
        /// else in the Windows Forms painting path.
        /// </summary>
        public virtual void Paint()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Paint", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Paint();
        }
        
        /// <summary>
        /// Calls the control's Move method with no arguments. No location or size from the host is
        /// passed along.
        /// </summary>
        public virtual void Move()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Move", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Move();
        }
        
        /// <summary>
        /// Forwards xpos and ypos. The host's own Size and Location are not changed here.
        /// </summary>
        public virtual void CtrlSize(int xpos, int ypos)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CtrlSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.CtrlSize(xpos, ypos);
        }
        
        /// <summary>
        /// Forwards filename and returns the control's int. The path is not checked or created by
        /// the wrapper.
        /// </summary>
        public virtual int Capture(string filename)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Capture", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.Capture(filename);
            return retVal;
        }
        
        /// <summary>
        /// Returns void, unlike CameraPanTilt_Coax and CameraPanTilt_UA, which return the control's
        /// int.
        /// </summary>
        public virtual void CameraPanTilt(int cmd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CameraPanTilt", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.CameraPanTilt(cmd);
        }
        
        /// <summary>
        /// Forwards mask, begin, path and start, and returns nothing.
        /// </summary>
        public virtual void LiveAvibackup(int mask, int begin, string path, int start)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LiveAvibackup", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.LiveAvibackup(mask, begin, path, start);
        }
        
        /// <summary>
        /// Forwards seven arguments in the order mask, start_time, end_time, path, dls_type, dls,
        /// start.
        /// </summary>
        public virtual void NetworkPbAvibackup(int mask, int start_time, int end_time, string path, int dls_type, int dls, int start)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("NetworkPbAvibackup", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.NetworkPbAvibackup(mask, start_time, end_time, path, dls_type, dls, start);
        }
        
        /// <summary>
        /// Forwards status and returns nothing.
        /// </summary>
        public virtual void SetAlarm(int status)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAlarm", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetAlarm(status);
        }
        
        /// <summary>
        /// Forwards vol without clamping it.
        /// </summary>
        public virtual void SetVolume(int vol)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetVolume", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetVolume(vol);
        }
        
        /// <summary>
        /// Forwards vol to the control's GetVolume and returns nothing.
        /// </summary>
        public virtual void GetVolume(int vol)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetVolume", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetVolume(vol);
        }
        
        /// <summary>
        /// Forwards five ints in the order zone, startday, endday, starthour, endhour.
        /// </summary>
        public virtual void SetDlsInfo(int zone, int startday, int endday, int starthour, int endhour)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetDlsInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetDlsInfo(zone, startday, endday, starthour, endhour);
        }
        
        /// <summary>
        /// Forwards onoff. The wrapper itself does no reconnecting.
        /// </summary>
        public virtual void SetAutoReconnect(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAutoReconnect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetAutoReconnect(onoff);
        }
        
        /// <summary>
        /// Forwards size and returns nothing.
        /// </summary>
        public virtual void SetAvibackupSize(int size)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAvibackupSize", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetAvibackupSize(size);
        }
        
        /// <summary>
        /// Forwards up and returns nothing.
        /// </summary>
        public virtual void SetAudioUpload(int up)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetAudioUpload", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetAudioUpload(up);
        }
        
        /// <summary>
        /// Forwards func as a plain int. The wrapper neither creates nor pins a delegate for it.
        /// </summary>
        public virtual void SetLiveCallbackFunc(int func)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLiveCallbackFunc", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetLiveCallbackFunc(func);
        }
        
        /// <summary>
        /// hwnd and msg are ints and are forwarded unchanged. A caller passing a window handle from
        /// an IntPtr such as Handle must convert it explicitly first.
        /// </summary>
        public virtual void SetLiveCallback(int hwnd, int msg)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLiveCallback", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetLiveCallback(hwnd, msg);
        }
        
        /// <summary>
        /// Forwards max_ch and codec in that order and returns nothing.
        /// </summary>
        public virtual void InitDecoder(int max_ch, int codec)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("InitDecoder", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.InitDecoder(max_ch, codec);
        }
        
        /// <summary>
        /// Forwards a string and an int and returns the control's int.
        /// </summary>
        public virtual int TestMethod(string strTestParam, int lTestParam)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("TestMethod", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.TestMethod(strTestParam, lTestParam);
            return retVal;
        }
        
        /// <summary>
        /// Has the same two-argument signature as TestMethod but calls a different control method.
        /// </summary>
        public virtual int RealMethod(string strTestParam, int lTestParam)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("RealMethod", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.RealMethod(strTestParam, lTestParam);
            return retVal;
        }
        
        /// <summary>
        /// All five arguments are ref, so the control receives the caller's current values and the
        /// caller's variables hold whatever the control leaves in them afterwards. stream is a
        /// single ref byte.
        /// </summary>
        public virtual void GetLiveStream(ref byte stream, ref int date, ref int millisec, ref int bAudio, ref int size)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetLiveStream", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetLiveStream(ref stream, ref date, ref millisec, ref bAudio, ref size);
        }
        
        /// <summary>
        /// Forwards seven ints by value, in the order data, date, millisec, bAudio, size, bKey, ch.
        /// </summary>
        public virtual void SetLocalplaybackData(int data, int date, int millisec, int bAudio, int size, int bKey, int ch)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetLocalplaybackData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetLocalplaybackData(data, date, millisec, bAudio, size, bKey, ch);
        }
        
        /// <summary>
        /// Takes no arguments and returns nothing. It is separate from DisconnectToDvr and
        /// rtsp_disconnect.
        /// </summary>
        public virtual void Disconnect()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Disconnect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.Disconnect();
        }
        
        /// <summary>
        /// Returns the control's int, unlike ConnectToDvr, which returns void. pwd is forwarded and
        /// not stored.
        /// </summary>
        public virtual int Connect(string addr, int port, int user_account, string pwd)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Connect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.Connect(addr, port, user_account, pwd);
            return retVal;
        }
        
        /// <summary>
        /// Forwards param1 and passes the control's result through an explicit float cast before
        /// returning it.
        /// </summary>
        public virtual float GetStatisticsBR(int param1)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetStatisticsBR", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            float retVal = ((float)(this.ocx.GetStatisticsBR(param1)));
            return retVal;
        }
        
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        public virtual void ClearLocalbackupBuffer()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ClearLocalbackupBuffer", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.ClearLocalbackupBuffer();
        }
        
        /// <summary>
        /// name is an int here. SetChannelNameBSTR is the variant that takes a string.
        /// </summary>
        public virtual void SetChannelName(int ch, int name)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetChannelName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetChannelName(ch, name);
        }
        
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        public virtual void StopNetworkPlayback()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StopNetworkPlayback", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.StopNetworkPlayback();
        }
        
        /// <summary>
        /// Takes no arguments. It is separate from StopNetworkPlayback.
        /// </summary>
        public virtual void StopNetworkLive()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StopNetworkLive", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.StopNetworkLive();
        }
        
        /// <summary>
        /// Forwards onoff and returns nothing.
        /// </summary>
        public virtual void SetOSD_Record(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOSD_Record", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetOSD_Record(onoff);
        }
        
        /// <summary>
        /// Same void setter shape as SetOSD_Record.
        /// </summary>
        public virtual void SetOSD_Sensor(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOSD_Sensor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetOSD_Sensor(onoff);
        }
        
        /// <summary>
        /// Same void setter shape, sent to the control's SetOSD_Motion.
        /// </summary>
        public virtual void SetOSD_Motion(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOSD_Motion", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetOSD_Motion(onoff);
        }
        
        /// <summary>
        /// Same void setter shape, sent to the control's SetOSD_Alarm.
        /// </summary>
        public virtual void SetOSD_Alarm(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOSD_Alarm", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetOSD_Alarm(onoff);
        }
        
        /// <summary>
        /// Same void setter shape, sent to the control's SetOSD_VideoLoss.
        /// </summary>
        public virtual void SetOSD_VideoLoss(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetOSD_VideoLoss", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetOSD_VideoLoss(onoff);
        }
        
        /// <summary>
        /// Drops the pData argument that GetRecordTime takes and forwards only t and nDls.
        /// </summary>
        public virtual void GetRecordTime2(int t, int nDls)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetRecordTime2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetRecordTime2(t, nDls);
        }
        
        /// <summary>
        /// Returns the control's array as an untyped System.Array. GetStorLog3 is a separate call.
        /// </summary>
        public virtual System.Array GetStorLog2()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetStorLog2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            System.Array retVal = this.ocx.GetStorLog2();
            return retVal;
        }
        
        /// <summary>
        /// Forwards speed unchanged.
        /// </summary>
        public virtual void SetPlaySpeed(int speed)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetPlaySpeed", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetPlaySpeed(speed);
        }
        
        /// <summary>
        /// Forwards bsName and returns the control's int.
        /// </summary>
        public virtual int CaptureToFile(string bsName)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CaptureToFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.CaptureToFile(bsName);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch, lstart, lend and fname, and returns the control's int.
        /// </summary>
        public virtual int BackupToAvi(int ch, int lstart, int lend, string fname)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("BackupToAvi", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.BackupToAvi(ch, lstart, lend, fname);
            return retVal;
        }
        
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        public virtual void StopBackupToAvi()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("StopBackupToAvi", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.StopBackupToAvi();
        }
        
        /// <summary>
        /// The result comes back through pRetVal rather than as a return value. Because the
        /// parameter is ref, the caller's variable must be assigned before the call, and its
        /// current value is passed to the control as well.
        /// </summary>
        public virtual void IsConnected(ref int pRetVal)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IsConnected", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.IsConnected(ref pRetVal);
        }
        
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        public virtual void VideoSizeOriginal()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoSizeOriginal", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.VideoSizeOriginal();
        }
        
        /// <summary>
        /// Same parameterless void shape as VideoSizeOriginal.
        /// </summary>
        public virtual void VideoSizeHalf()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoSizeHalf", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.VideoSizeHalf();
        }
        
        /// <summary>
        /// Same parameterless void shape, sent to the control's VideoSizeDouble.
        /// </summary>
        public virtual void VideoSizeDouble()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoSizeDouble", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.VideoSizeDouble();
        }
        
        /// <summary>
        /// Same parameterless void shape, sent to the control's VideoSizeFull.
        /// </summary>
        public virtual void VideoSizeFull()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("VideoSizeFull", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.VideoSizeFull();
        }
        
        /// <summary>
        /// Forwards vol unchanged. GetMicVolume reads the value from the control.
        /// </summary>
        public virtual void SetMicVolume(int vol)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetMicVolume", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.SetMicVolume(vol);
        }
        
        /// <summary>
        /// Returns the control's int on each call.
        /// </summary>
        public virtual int GetMicVolume()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetMicVolume", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetMicVolume();
            return retVal;
        }
        
        /// <summary>
        /// Forwards title and returns the control's int.
        /// </summary>
        public virtual int SetControlTitle(string title)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetControlTitle", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetControlTitle(title);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ver and returns the control's int.
        /// </summary>
        public virtual int SetControlVersion(string ver)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetControlVersion", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetControlVersion(ver);
            return retVal;
        }
        
        /// <summary>
        /// A parameterless int read from the control. It does not return the value last passed to
        /// SetMaxVideo.
        /// </summary>
        public virtual int GetMaxVideo()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetMaxVideo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetMaxVideo();
            return retVal;
        }
        
        /// <summary>
        /// A parameterless int read from the control.
        /// </summary>
        public virtual int GetMaxAudio()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetMaxAudio", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetMaxAudio();
            return retVal;
        }
        
        /// <summary>
        /// Returns the control's int unchanged.
        /// </summary>
        public virtual int GetUserAccount()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetUserAccount", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetUserAccount();
            return retVal;
        }
        
        /// <summary>
        /// Forwards cmd and useraccount in that order.
        /// </summary>
        public virtual int CameraPanTilt_UA(int cmd, int useraccount)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CameraPanTilt_UA", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.CameraPanTilt_UA(cmd, useraccount);
            return retVal;
        }
        
        /// <summary>
        /// A parameterless int read from the control.
        /// </summary>
        public virtual int GetStorLimits()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetStorLimits", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetStorLimits();
            return retVal;
        }
        
        /// <summary>
        /// A parameterless int read from the control.
        /// </summary>
        public virtual int GetDLSInfo()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetDLSInfo", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetDLSInfo();
            return retVal;
        }
        
        /// <summary>
        /// Returns the answer as an int. IsConnected delivers it through a ref parameter instead.
        /// </summary>
        public virtual int IsConnect()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("IsConnect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.IsConnect();
            return retVal;
        }
        
        /// <summary>
        /// Forwards vid_ch, aud_ch, start_time, path, dls and start. SearchAvibackup2 inserts
        /// dls_time before start.
        /// </summary>
        public virtual int SearchAvibackup(int vid_ch, int aud_ch, int start_time, string path, int dls, int start)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SearchAvibackup", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SearchAvibackup(vid_ch, aud_ch, start_time, path, dls, start);
            return retVal;
        }
        
        /// <summary>
        /// Takes no arguments and returns the control's int.
        /// </summary>
        public virtual int SetFullScreen()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetFullScreen", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetFullScreen();
            return retVal;
        }
        
        /// <summary>
        /// Forwards addr and port and returns the control's int.
        /// </summary>
        public virtual int ConnectToNVR(string addr, int port)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConnectToNVR", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.ConnectToNVR(addr, port);
            return retVal;
        }
        
        /// <summary>
        /// The int form of the model name query. GetModelNameBSTR returns a string.
        /// </summary>
        public virtual int GetModelName()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetModelName", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetModelName();
            return retVal;
        }
        
        /// <summary>
        /// A parameterless int read from the control.
        /// </summary>
        public virtual int GetMaxSensor()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetMaxSensor", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetMaxSensor();
            return retVal;
        }
        
        /// <summary>
        /// A parameterless int read from the control.
        /// </summary>
        public virtual int GetMaxRelay()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetMaxRelay", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetMaxRelay();
            return retVal;
        }
        
        /// <summary>
        /// Same as SearchAvibackup with dls_time added between dls and start.
        /// </summary>
        public virtual int SearchAvibackup2(int vid_ch, int aud_ch, int start_time, string path, int dls, int dls_time, int start)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SearchAvibackup2", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SearchAvibackup2(vid_ch, aud_ch, start_time, path, dls, dls_time, start);
            return retVal;
        }
        
        /// <summary>
        /// pbuffer is a single ref byte passed with lsize. The wrapper does not check lsize against
        /// anything.
        /// </summary>
        public virtual int SetHDDPlaybackData(ref byte pbuffer, int lsize)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetHDDPlaybackData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetHDDPlaybackData(ref pbuffer, lsize);
            return retVal;
        }
        
        /// <summary>
        /// Forwards ch and onoff and returns the control's int.
        /// </summary>
        public virtual int SetRelay(int ch, int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetRelay", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetRelay(ch, onoff);
            return retVal;
        }
        
        /// <summary>
        /// Forwards five by-value ints, the same shape as rtsp_getthumbnailimage.
        /// </summary>
        public virtual int GetSnapshot(int ch, int buffer, int width, int height, int bpp)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetSnapshot", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetSnapshot(ch, buffer, width, height, bpp);
            return retVal;
        }
        
        /// <summary>
        /// Forwards onoff and returns the control's int.
        /// </summary>
        public virtual int KeyFrameOnly(int onoff)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("KeyFrameOnly", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.KeyFrameOnly(onoff);
            return retVal;
        }
        
        /// <summary>
        /// Forwards six ints in the order vid_ch, aud_ch, start_time, dls, dls_time, start.
        /// </summary>
        public virtual int GetStorageData(int vid_ch, int aud_ch, int start_time, int dls, int dls_time, int start)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetStorageData", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.GetStorageData(vid_ch, aud_ch, start_time, dls, dls_time, start);
            return retVal;
        }
        
        /// <summary>
        /// Forwards pause and returns nothing.
        /// </summary>
        public virtual void AudioPause(int pause)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AudioPause", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AudioPause(pause);
        }
        
        /// <summary>
        /// Delivers its value through the ref parameter pRetVal. The caller's variable must be
        /// assigned before the call.
        /// </summary>
        public virtual void GetDLSFlag(ref int pRetVal)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetDLSFlag", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.GetDLSFlag(ref pRetVal);
        }
        
        /// <summary>
        /// The string-taking form of SetChannelName. name is marshalled from a .NET string and not
        /// checked for null here.
        /// </summary>
        public virtual int SetChannelNameBSTR(int ch, string name)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SetChannelNameBSTR", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            int retVal = this.ocx.SetChannelNameBSTR(ch, name);
            return retVal;
        }
        
        /// <summary>
        /// AxHost calls this to start event delivery. It creates the sink and registers it with the
        /// control. Any exception is caught and discarded, so a failure leaves no sink registered
        /// and no error visible to callers.
        /// </summary>
        protected override void CreateSink()
        {
            try
            {
                // The sink is created before the cookie. If the cookie constructor then throws,
                // eventMulticaster stays set while cookie keeps its earlier value.
                this.eventMulticaster = new AxUMS_CtrlEventMulticaster(this);
                // Registers eventMulticaster with the control's _IUMS_CtrlEvents connection point.
                // This reads ocx, so when AttachInterfaces has not stored a control the
                // constructor throws, the catch discards the exception, and no events are
                // registered.
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(SelvaRo._IUMS_CtrlEvents));
            }
            catch (System.Exception )
            {
            }
        }
        
        /// <summary>
        /// AxHost calls this to stop event delivery. Any exception is caught and discarded.
        /// </summary>
        protected override void DetachSink()
        {
            try
            {
                // Calls Disconnect on the registration made in CreateSink. If cookie is null, the
                // resulting exception is caught by the surrounding try.
                this.cookie.Disconnect();
            }
            catch (System.Exception )
            {
            }
        }
        
        /// <summary>
        /// AxHost calls this to let the host pick up the control object. Any exception is caught
        /// and discarded, leaving ocx as it was.
        /// </summary>
        protected override void AttachInterfaces()
        {
            try
            {
                // GetOcx returns the underlying ActiveX object, and the cast exposes it as
                // SelvaRo.IUMS_Ctrl. If the object does not implement that interface the cast
                // throws, the exception is discarded, and every public member then throws
                // InvalidActiveXStateException.
                this.ocx = ((SelvaRo.IUMS_Ctrl)(this.GetOcx()));
            }
            catch (System.Exception )
            {
            }
        }
        
        /// <summary>
        /// Calls every DvrConnect subscriber synchronously, in subscription order, on the calling
        /// thread, passing sender and e unchanged. With no subscribers the field is null and
        /// nothing happens. If a handler throws, the remaining handlers are skipped and the
        /// exception propagates to the caller.
        /// </summary>
        internal void RaiseOnDvrConnect(object sender, _IUMS_CtrlEvents_DvrConnectEvent e)
        {
            if ((this.DvrConnectEvent != null))
            {
                this.DvrConnectEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers DvrDisconnect in the same way. The method is internal, so code elsewhere in
        /// this assembly can call it, and no member of this class does.
        /// </summary>
        internal void RaiseOnDvrDisconnect(object sender, _IUMS_CtrlEvents_DvrDisconnectEvent e)
        {
            if ((this.DvrDisconnectEvent != null))
            {
                this.DvrDisconnectEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Neither sender nor e is checked for null. Both reach the handlers exactly as passed.
        /// </summary>
        internal void RaiseOnCtrl_Notify(object sender, _IUMS_CtrlEvents_Ctrl_NotifyEvent e)
        {
            if ((this.Ctrl_NotifyEvent != null))
            {
                this.Ctrl_NotifyEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Runs the handlers on the caller's thread. It does not marshal to the UI thread with
        /// Invoke, so handlers that touch Windows Forms controls must handle that themselves.
        /// </summary>
        internal void RaiseOnCtrl_Live_Callback(object sender, _IUMS_CtrlEvents_Ctrl_Live_CallbackEvent e)
        {
            if ((this.Ctrl_Live_CallbackEvent != null))
            {
                this.Ctrl_Live_CallbackEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_ClickIn the same way, skipping the call when the field is null.
        /// </summary>
        internal void RaiseOnCtrl_ClickIn(object sender, _IUMS_CtrlEvents_Ctrl_ClickInEvent e)
        {
            if ((this.Ctrl_ClickInEvent != null))
            {
                this.Ctrl_ClickInEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_DbClickIn. It is independent of RaiseOnCtrl_ClickIn, so raising one never
        /// calls the other's handlers.
        /// </summary>
        internal void RaiseOnCtrl_DbClickIn(object sender, _IUMS_CtrlEvents_Ctrl_DbClickInEvent e)
        {
            if ((this.Ctrl_DbClickInEvent != null))
            {
                this.Ctrl_DbClickInEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Audio_Callback. A handler that unsubscribes during the call still finishes
        /// this raise, because the list being invoked is not edited.
        /// </summary>
        internal void RaiseOnCtrl_Audio_Callback(object sender, _IUMS_CtrlEvents_Ctrl_Audio_CallbackEvent e)
        {
            if ((this.Ctrl_Audio_CallbackEvent != null))
            {
                this.Ctrl_Audio_CallbackEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers NdHdd_Initialized with the given sender and argument object.
        /// </summary>
        internal void RaiseOnNdHdd_Initialized(object sender, _IUMS_CtrlEvents_NdHdd_InitializedEvent e)
        {
            if ((this.NdHdd_InitializedEvent != null))
            {
                this.NdHdd_InitializedEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Storage_Data. Handler exceptions are not caught here.
        /// </summary>
        internal void RaiseOnCtrl_Storage_Data(object sender, _IUMS_CtrlEvents_Ctrl_Storage_DataEvent e)
        {
            if ((this.Ctrl_Storage_DataEvent != null))
            {
                this.Ctrl_Storage_DataEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_Connect_Success, calling the handlers in the order they subscribed.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_Connect_Success(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEvent e)
        {
            if ((this.Ctrl_Rtsp_Connect_SuccessEvent != null))
            {
                this.Ctrl_Rtsp_Connect_SuccessEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_Disconnected using the same null check and call.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_Disconnected(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEvent e)
        {
            if ((this.Ctrl_Rtsp_DisconnectedEvent != null))
            {
                this.Ctrl_Rtsp_DisconnectedEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_Stream_Ready synchronously, so the caller waits until every handler
        /// has returned.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_Stream_Ready(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEvent e)
        {
            if ((this.Ctrl_Rtsp_Stream_ReadyEvent != null))
            {
                this.Ctrl_Rtsp_Stream_ReadyEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_Connect_Failed. It returns normally when nobody is subscribed.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_Connect_Failed(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEvent e)
        {
            if ((this.Ctrl_Rtsp_Connect_FailedEvent != null))
            {
                this.Ctrl_Rtsp_Connect_FailedEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_Connect_Drop with sender and e passed through unchanged.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_Connect_Drop(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEvent e)
        {
            if ((this.Ctrl_Rtsp_Connect_DropEvent != null))
            {
                this.Ctrl_Rtsp_Connect_DropEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_StorLogDate. Nothing is called on ocx, so this works even when no
        /// control is attached.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_StorLogDate(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEvent e)
        {
            if ((this.Ctrl_Rtsp_StorLogDateEvent != null))
            {
                this.Ctrl_Rtsp_StorLogDateEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_StorLogInfo using the same null check and call.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_StorLogInfo(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEvent e)
        {
            if ((this.Ctrl_Rtsp_StorLogInfoEvent != null))
            {
                this.Ctrl_Rtsp_StorLogInfoEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_AutoReconnect. A handler subscribed twice runs twice here.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_AutoReconnect(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_AutoReconnectEvent e)
        {
            if ((this.Ctrl_Rtsp_AutoReconnectEvent != null))
            {
                this.Ctrl_Rtsp_AutoReconnectEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_KeepAlive on the caller's thread.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_KeepAlive(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEvent e)
        {
            if ((this.Ctrl_Rtsp_KeepAliveEvent != null))
            {
                this.Ctrl_Rtsp_KeepAliveEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_LiveTransfer. A throwing handler stops the rest of the list.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_LiveTransfer(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEvent e)
        {
            if ((this.Ctrl_Rtsp_LiveTransferEvent != null))
            {
                this.Ctrl_Rtsp_LiveTransferEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_StreamTransfer by invoking the backing field, since the event itself
        /// cannot be invoked by name.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_StreamTransfer(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEvent e)
        {
            if ((this.Ctrl_Rtsp_StreamTransferEvent != null))
            {
                this.Ctrl_Rtsp_StreamTransferEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_PtzControl with its _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEvent
        /// argument.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_PtzControl(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEvent e)
        {
            if ((this.Ctrl_Rtsp_PtzControlEvent != null))
            {
                this.Ctrl_Rtsp_PtzControlEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_PlaybackTime using the same null check and call.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_PlaybackTime(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEvent e)
        {
            if ((this.Ctrl_Rtsp_PlaybackTimeEvent != null))
            {
                this.Ctrl_Rtsp_PlaybackTimeEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_RemoteBackupTime synchronously.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_RemoteBackupTime(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEvent e)
        {
            if ((this.Ctrl_Rtsp_RemoteBackupTimeEvent != null))
            {
                this.Ctrl_Rtsp_RemoteBackupTimeEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_RemoteBackup. It is independent of the RemoteBackupTime raise above.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_RemoteBackup(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEvent e)
        {
            if ((this.Ctrl_Rtsp_RemoteBackupEvent != null))
            {
                this.Ctrl_Rtsp_RemoteBackupEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_AudioTransfer to its own subscriber list only.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_AudioTransfer(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_AudioTransferEvent e)
        {
            if ((this.Ctrl_Rtsp_AudioTransferEvent != null))
            {
                this.Ctrl_Rtsp_AudioTransferEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_Permission with sender and e unchanged.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_Permission(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEvent e)
        {
            if ((this.Ctrl_Rtsp_PermissionEvent != null))
            {
                this.Ctrl_Rtsp_PermissionEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_ChannelName in subscription order.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_ChannelName(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_ChannelNameEvent e)
        {
            if ((this.Ctrl_Rtsp_ChannelNameEvent != null))
            {
                this.Ctrl_Rtsp_ChannelNameEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_RobberyBackup. The Percent event has its own raise method.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_RobberyBackup(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEvent e)
        {
            if ((this.Ctrl_Rtsp_RobberyBackupEvent != null))
            {
                this.Ctrl_Rtsp_RobberyBackupEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_RobberyBackupPercent using the same null check and call.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_RobberyBackupPercent(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEvent e)
        {
            if ((this.Ctrl_Rtsp_RobberyBackupPercentEvent != null))
            {
                this.Ctrl_Rtsp_RobberyBackupPercentEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_Audio_Upload on the caller's thread.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_Audio_Upload(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Audio_UploadEvent e)
        {
            if ((this.Ctrl_Rtsp_Audio_UploadEvent != null))
            {
                this.Ctrl_Rtsp_Audio_UploadEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_LiveStreamType. Handler exceptions propagate to the caller.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_LiveStreamType(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEvent e)
        {
            if ((this.Ctrl_Rtsp_LiveStreamTypeEvent != null))
            {
                this.Ctrl_Rtsp_LiveStreamTypeEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_LiveIFrameOnly using the same null check and call.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_LiveIFrameOnly(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEvent e)
        {
            if ((this.Ctrl_Rtsp_LiveIFrameOnlyEvent != null))
            {
                this.Ctrl_Rtsp_LiveIFrameOnlyEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers the Fire_-prefixed playback key frame event, reading the
        /// Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent field.
        /// </summary>
        internal void RaiseOnFire_Ctrl_Rtsp_PlaybackKeyFrame(object sender, _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent e)
        {
            if ((this.Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent != null))
            {
                this.Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_EventSystemLogDate synchronously.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_EventSystemLogDate(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEvent e)
        {
            if ((this.Ctrl_Rtsp_EventSystemLogDateEvent != null))
            {
                this.Ctrl_Rtsp_EventSystemLogDateEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_EventSystemLog with the argument object as given.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_EventSystemLog(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEvent e)
        {
            if ((this.Ctrl_Rtsp_EventSystemLogEvent != null))
            {
                this.Ctrl_Rtsp_EventSystemLogEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_DeviceID. It does not call rtsp_getDeviceID or touch ocx.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_DeviceID(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEvent e)
        {
            if ((this.Ctrl_Rtsp_DeviceIDEvent != null))
            {
                this.Ctrl_Rtsp_DeviceIDEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_RemoteExport using the same null check and call.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_RemoteExport(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEvent e)
        {
            if ((this.Ctrl_Rtsp_RemoteExportEvent != null))
            {
                this.Ctrl_Rtsp_RemoteExportEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_AbsoluteDisconnect. It changes no connection state in this class.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_AbsoluteDisconnect(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_AbsoluteDisconnectEvent e)
        {
            if ((this.Ctrl_Rtsp_AbsoluteDisconnectEvent != null))
            {
                this.Ctrl_Rtsp_AbsoluteDisconnectEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_RemoteExeBackupState in subscription order.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_RemoteExeBackupState(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEvent e)
        {
            if ((this.Ctrl_Rtsp_RemoteExeBackupStateEvent != null))
            {
                this.Ctrl_Rtsp_RemoteExeBackupStateEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_SpotControl on the caller's thread.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_SpotControl(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEvent e)
        {
            if ((this.Ctrl_Rtsp_SpotControlEvent != null))
            {
                this.Ctrl_Rtsp_SpotControlEvent(sender, e);
            }
        }
        
        /// <summary>
        /// Delivers Ctrl_Rtsp_SmartSearch. Ctrl_Rtsp_SmartSearchTime is raised separately.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_SmartSearch(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEvent e)
        {
            if ((this.Ctrl_Rtsp_SmartSearchEvent != null))
            {
                this.Ctrl_Rtsp_SmartSearchEvent(sender, e);
            }
        }
        
        /// <summary>
        /// The last of the 42 raise methods. It delivers Ctrl_Rtsp_SmartSearchTime using the same
        /// null check and synchronous call.
        /// </summary>
        internal void RaiseOnCtrl_Rtsp_SmartSearchTime(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEvent e)
        {
            if ((this.Ctrl_Rtsp_SmartSearchTimeEvent != null))
            {
                this.Ctrl_Rtsp_SmartSearchTimeEvent(sender, e);
            }
        }
    }
}
