/*
 * Declares 32 delegate types. Each follows the .NET event-handler shape: an object sender plus one
 * argument object whose type is paired by name with the delegate. A component can expose events
 * typed with these delegates. Handlers attached with += then receive the matching argument type
 * directly, without casting from a general EventArgs. The delegates hold no state and need no call
 * order; being multicast, an invoked delegate runs its attached handlers in the order they were
 * added.
 */
namespace AxSelvaRo
{
    using System.Windows.Forms;
    
    
    /// <summary>
    /// Each delegate's argument type is its own name without the trailing Handler. So a handler for
    /// this one takes _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEvent as its second parameter, and
    /// a method whose second parameter is an unrelated class cannot be attached.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_SuccessEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_FailedEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Connect_DropEvent e);
    
    /// <summary>
    /// Delegate types with identical signatures are still not convertible to one another. A
    /// variable of this type therefore cannot hold an instance of the Connect_Drop handler type;
    /// moving a handler across means creating a new delegate over the same method.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_DisconnectedEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_KeepAliveEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Storage_DataEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Storage_DataEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_Stream_ReadyEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_LiveTransferEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_StreamTransferEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_LiveStreamTypeEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_LiveIFrameOnlyEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_PlaybackTimeEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExportEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteExeBackupStateEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RemoteBackupTimeEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_RobberyBackupPercentEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_SpotControlEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_PtzControlEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_DeviceIDEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogDateEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_StorLogInfoEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_EventSystemLogDateEvent e);
    
    /// <summary>
    /// Unlike its neighbours, this name carries Fire_ after CtrlEvents, and its argument type keeps
    /// the same prefix. Code referring to either must use the spelling as it stands.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEventHandler(object sender, _IUMS_CtrlEvents_Fire_Ctrl_Rtsp_PlaybackKeyFrameEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_SmartSearchTimeEvent e);
    
    public delegate void _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEventHandler(object sender, _IUMS_CtrlEvents_Ctrl_Rtsp_PermissionEvent e);
    
    public delegate void _IUMS_CtrlEvents_NdHdd_InitializedEventHandler(object sender, _IUMS_CtrlEvents_NdHdd_InitializedEvent e);
    
    public delegate void _IUMS_CtrlEvents_DvrConnectEventHandler(object sender, _IUMS_CtrlEvents_DvrConnectEvent e);
    
    /// <summary>
    /// As with every declaration here, sender is typed object, so a handler that needs the raising
    /// component must cast it. The delegate itself adds no check on sender or e, so a null passed
    /// by the raiser reaches the handler unchanged.
    /// </summary>
    public delegate void _IUMS_CtrlEvents_DvrDisconnectEventHandler(object sender, _IUMS_CtrlEvents_DvrDisconnectEvent e);
}
