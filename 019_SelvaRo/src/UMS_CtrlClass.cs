/*
 * Wraps a registered COM coclass so managed code can drive it. The class has ComImportAttribute
 * and a CLSID GUID, so constructing UMS_CtrlClass makes the runtime create the native object.
 * Every extern method marked InternalCall is then forwarded to that object instead of running
 * managed code. Each member carries a DispId, so late-bound IDispatch callers reach it by that
 * number, while early-bound callers go through the interfaces the class lists.
 * ClassInterfaceType.None means no class interface is generated. ComSourceInterfaces names
 * _IUMS_CtrlEvents as the event source, and its events surface through _IUMS_CtrlEvents_Event. No
 * method has a managed body, so whatever one call leaves for a later call lives in the native
 * object of that same instance.
 */
namespace SelvaRo {

    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("3D6F2DBA-F4E5-40A6-8725-E99BC96CC23A")]
    [global::System.Runtime.InteropServices.ClassInterfaceAttribute(global::System.Runtime.InteropServices.ClassInterfaceType.None)]
    [global::System.Runtime.InteropServices.TypeLibTypeAttribute(global::System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [global::System.Runtime.InteropServices.ComSourceInterfacesAttribute("SelvaRo._IUMS_CtrlEvents\0\0")]
    public partial class UMS_CtrlClass : IUMS_Ctrl, UMS_Ctrl, _IUMS_CtrlEvents_Event {

        /// <summary>
        /// Both strings are marshaled as BSTRs that the interop layer allocates for the call and
        /// frees when it returns. The void return means this call itself hands back no status.
        /// IsConnected and IsConnect are the members here that report a connection result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(1)]
        public extern virtual void ConnectToDvr([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string szAddr, [global::System.Runtime.InteropServices.InAttribute()] int nPort, [global::System.Runtime.InteropServices.InAttribute()] int nProtocol, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string szPwd);

        /// <summary>
        /// Takes no arguments, so what it closes is decided by state the native object holds for
        /// this instance. It is a separate member from Disconnect at DispId 37 and from the
        /// rtsp_disconnect overload that takes a channel.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(2)]
        public extern virtual void DisconnectToDvr();

        /// <summary>
        /// The mask travels by value as a 32-bit int, so at most 32 bit positions can be expressed.
        /// rtsp_searchtransfer2 is the only member in this class that takes a 64-bit mask.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(3)]
        public extern virtual void SetLiveChannel(int mask);

        /// <summary>
        /// owner is passed by value, and the void return means nothing is written back to the
        /// caller.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(4)]
        public extern virtual void Set_Owner(int owner);

        /// <summary>
        /// pause is an int rather than a bool, so the caller passes the numeric values the native
        /// side expects. AudioPause at DispId 103 has the same shape for audio.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(5)]
        public extern virtual void LivePause(int pause);

        /// <summary>
        /// Two positional ints. Late binding matches arguments by order only, so nCh must come
        /// first and nSplit second.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(6)]
        public extern virtual void SetSelectChannel(int nCh, int nSplit);

        /// <summary>
        /// DispIds jump from 6 to 8 here. The numbers only need to be unique, so a late-bound
        /// caller must use the exact value on each member rather than count members.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(8)]
        public extern virtual void SetPauseRender(int nPause);

        /// <summary>
        /// nFlag is a plain int passed by value, and no result comes back through this void member.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(9)]
        public extern virtual void SetBandwidthSaving(int nFlag);

        /// <summary>
        /// nMode and mask are both ints by value. As with SetLiveChannel, the mask holds 32 bit
        /// positions.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(10)]
        public extern virtual void SetOperationMode(int nMode, int mask);

        /// <summary>
        /// Despite the Get prefix, this returns void and takes stCur by value. Nothing comes back
        /// through the signature, so any result reaches the caller by some route other than this
        /// call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(11)]
        public extern virtual void GetRecordDate(int stCur);

        /// <summary>
        /// All three arguments are by-value ints, including pData, so the caller's variables are
        /// never changed by this call. GetRecordTime2 at DispId 50 takes only the first two.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(12)]
        public extern virtual void GetRecordTime(int t, int nDls, int pData);

        /// <summary>
        /// Two unnamed-purpose ints passed positionally. Swapping them still compiles and reaches
        /// the native side unchecked.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(13)]
        public extern virtual void SetNetworkPlayback(int param1, int param2);

        /// <summary>
        /// time crosses as a signed 32-bit int, so any time value must fit in that range before the
        /// call.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(14)]
        public extern virtual void SetNetworkPlaybackTime(int time);

        /// <summary>
        /// DispId 15 is skipped before this member. Paint takes no arguments and returns nothing,
        /// so it acts only on the native object's own state.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(16)]
        public extern virtual void Paint();

        /// <summary>
        /// Parameterless and void, like Paint. Only the DispId, 17, tells a late-bound caller which
        /// of the two it is invoking.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(17)]
        public extern virtual void Move();

        /// <summary>
        /// xpos and ypos are separate by-value ints; no size structure is marshaled.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(18)]
        public extern virtual void CtrlSize(int xpos, int ypos);

        /// <summary>
        /// The file name goes out as a BSTR built for the call, and the int that comes back is this
        /// member's declared return value. CaptureToFile (DispId 53) and Capture2 (DispId 183) are
        /// the other string-taking capture members; Capture2 adds a time and a flag.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(19)]
        public extern virtual int Capture([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string filename);

        /// <summary>
        /// Returns nothing. CameraPanTilt_UA adds an account argument, and CameraPanTilt_Coax adds
        /// a channel and a number; both of those return an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(20)]
        public extern virtual void CameraPanTilt(int cmd);

        /// <summary>
        /// path has no InAttribute, unlike most BSTR parameters here. A by-value string is
        /// marshaled in only by default, so the direction is the same either way.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(21)]
        public extern virtual void LiveAvibackup(int mask, int begin, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path, int start);

        /// <summary>
        /// Seven positional arguments, with path fourth between end_time and dls_type. A late-bound
        /// caller that drops or reorders one shifts every later value onto the wrong parameter.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(22)]
        public extern virtual void NetworkPbAvibackup(int mask, int start_time, int end_time, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path, int dls_type, int dls, int start);

        /// <summary>
        /// status goes in as a by-value int; the void return gives the caller no confirmation.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(23)]
        public extern virtual void SetAlarm(int status);

        /// <summary>
        /// vol is passed by value. GetVolume below has the same signature and also returns void.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(24)]
        public extern virtual void SetVolume(int vol);

        /// <summary>
        /// vol is passed by value, so by the rules of C# this call can never update the caller's
        /// variable. GetMicVolume, by contrast, returns its value as an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(25)]
        public extern virtual void GetVolume(int vol);

        /// <summary>
        /// All five are ints, and COM does not check names at run time. Argument order is therefore
        /// the only thing tying each value to its meaning on the native side: startday before
        /// endday, starthour before endhour.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(26)]
        public extern virtual void SetDlsInfo(int zone, int startday, int endday, int starthour, int endhour);

        /// <summary>
        /// onoff is an int, so any numeric value passes marshaling. SetRemoteAVIBackup_Reconnect at
        /// DispId 123 is a separate int-returning member.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(27)]
        public extern virtual void SetAutoReconnect(int onoff);

        /// <summary>
        /// size is a 32-bit int by value, so any size passed must fit below 2147483648.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(28)]
        public extern virtual void SetAvibackupSize(int size);

        /// <summary>
        /// up is a by-value int, and nothing is returned.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(29)]
        public extern virtual void SetAudioUpload(int up);

        /// <summary>
        /// func is a plain int by value. The marshaler does not turn a delegate into anything here,
        /// so the exact number passed is what the native side receives.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(30)]
        public extern virtual void SetLiveCallbackFunc(int func);

        /// <summary>
        /// hwnd and msg are both ints passed by value. The runtime performs no check that hwnd
        /// refers to a window.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(31)]
        public extern virtual void SetLiveCallback(int hwnd, int msg);

        /// <summary>
        /// max_ch and codec are positional ints, with no return value to report whether the decoder
        /// accepted them.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(32)]
        public extern virtual void InitDecoder(int max_ch, int codec);

        /// <summary>
        /// The string goes out as a call-scoped BSTR with InAttribute set explicitly, and the int
        /// return is the member's result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(33)]
        public extern virtual int TestMethod([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strTestParam, [global::System.Runtime.InteropServices.InAttribute()] int lTestParam);

        /// <summary>
        /// Has exactly TestMethod's parameter list, so only the DispId (34 versus 33) decides which
        /// native member a late-bound call reaches.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(34)]
        public extern virtual int RealMethod([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string strTestParam, [global::System.Runtime.InteropServices.InAttribute()] int lTestParam);

        /// <summary>
        /// All five parameters are ref, so each is passed by address. The values the native side
        /// leaves there are visible in the caller's variables after return. Callers must pass
        /// assignable variables, and the current contents are sent in as well.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(35)]
        public extern virtual void GetLiveStream(ref byte stream, ref int date, ref int millisec, ref int bAudio, ref int size);

        /// <summary>
        /// Takes by value the date, millisec, bAudio and size fields that GetLiveStream hands back
        /// by ref, and adds bKey and ch. Here data is an int, not a ref byte.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(36)]
        public extern virtual void SetLocalplaybackData(int data, int date, int millisec, int bAudio, int size, int bKey, int ch);

        /// <summary>
        /// Parameterless and void. It is a distinct member from DisconnectToDvr at DispId 2; the
        /// two cannot stand in for each other in late-bound calls.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(37)]
        public extern virtual void Disconnect();

        /// <summary>
        /// Unlike ConnectToDvr, this returns an int and takes user_account where ConnectToDvr takes
        /// a protocol. Its strings lack InAttribute but are still in-only by default.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(38)]
        public extern virtual int Connect([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string addr, int port, int user_account, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string pwd);

        /// <summary>
        /// The only member here returning float. The value arrives as a 32-bit single, so assigning
        /// it to a double widens it; for example 1.5f becomes exactly 1.5.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(39)]
        public extern virtual float GetStatisticsBR([global::System.Runtime.InteropServices.InAttribute()] int param1);

        /// <summary>
        /// No arguments and no result, so the caller cannot tell from this call alone whether
        /// anything was cleared.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(40)]
        public extern virtual void ClearLocalbackupBuffer();

        /// <summary>
        /// name is an int here. SetChannelNameBSTR at DispId 105 takes the name as a BSTR and
        /// returns an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(41)]
        public extern virtual void SetChannelName(int ch, int name);

        /// <summary>
        /// Parameterless and void, and separate from StopNetworkLive at DispId 43.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(42)]
        public extern virtual void StopNetworkPlayback();

        /// <summary>
        /// Parameterless and void. It shares no DispId with StopNetworkPlayback, so each must be
        /// called on its own.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(43)]
        public extern virtual void StopNetworkLive();

        /// <summary>
        /// One of five consecutive void OSD switches, DispIds 44 to 48, each taking a single int
        /// onoff.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(44)]
        public extern virtual void SetOSD_Record(int onoff);

        /// <summary>
        /// Same shape as SetOSD_Record; only DispId 45 separates it for late-bound callers.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(45)]
        public extern virtual void SetOSD_Sensor(int onoff);

        /// <summary>
        /// Same shape as the other OSD switches, at DispId 46.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(46)]
        public extern virtual void SetOSD_Motion(int onoff);

        /// <summary>
        /// Same shape as the other OSD switches, at DispId 47.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(47)]
        public extern virtual void SetOSD_Alarm(int onoff);

        /// <summary>
        /// Void like DispIds 44 to 47. SetOSD_NoVideo and SetOSD_Resolution, by contrast, return an
        /// int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(48)]
        public extern virtual void SetOSD_VideoLoss(int onoff);

        /// <summary>
        /// DispId 49 is skipped before this member. It drops the pData argument of GetRecordTime
        /// and, like it, returns void.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(50)]
        public extern virtual void GetRecordTime2(int t, int nDls);

        /// <summary>
        /// The SAFEARRAY from the COM object becomes a managed System.Array whose element type and
        /// rank follow what the native side built. Callers must cast it, or read elements through
        /// GetValue, before use. GetStorLog3 at DispId 117 has the same shape.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(51)]
        public extern virtual global::System.Array GetStorLog2();

        /// <summary>
        /// speed is a signed 32-bit int passed by value, and nothing is returned.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(52)]
        public extern virtual void SetPlaySpeed(int speed);

        /// <summary>
        /// Same signature as Capture, but with InAttribute and a different DispId. The two are
        /// distinct native members.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(53)]
        public extern virtual int CaptureToFile([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bsName);

        /// <summary>
        /// ch, lstart and lend are ints and fname is a call-scoped BSTR. The int return is the only
        /// result, and StopBackupToAvi takes no arguments.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(54)]
        public extern virtual int BackupToAvi([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int lstart, [global::System.Runtime.InteropServices.InAttribute()] int lend, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string fname);

        /// <summary>
        /// Parameterless, so it acts on whatever BackupToAvi state the native object holds for this
        /// instance.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(55)]
        public extern virtual void StopBackupToAvi();

        /// <summary>
        /// The result comes back through the ref parameter: for example int c = 0; IsConnected(ref
        /// c); then read c. IsConnect at DispId 71 returns the value directly instead.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(56)]
        public extern virtual void IsConnected(ref int pRetVal);

        /// <summary>
        /// First of four parameterless void sizing members, DispIds 57 to 60. Each is a separate
        /// call with no argument selecting the size.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(57)]
        public extern virtual void VideoSizeOriginal();

        /// <summary>
        /// Same shape as VideoSizeOriginal, at DispId 58.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(58)]
        public extern virtual void VideoSizeHalf();

        /// <summary>
        /// Same shape as VideoSizeOriginal, at DispId 59.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(59)]
        public extern virtual void VideoSizeDouble();

        /// <summary>
        /// Same shape as VideoSizeOriginal, at DispId 60.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(60)]
        public extern virtual void VideoSizeFull();

        /// <summary>
        /// vol goes in by value. GetMicVolume returns the value as an int, unlike GetVolume, which
        /// returns nothing.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(61)]
        public extern virtual void SetMicVolume(int vol);

        /// <summary>
        /// The value comes back as the return value rather than through a parameter.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(62)]
        public extern virtual int GetMicVolume();

        /// <summary>
        /// title is marshaled in as a BSTR built for the call, and the int return is the member's
        /// result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(63)]
        public extern virtual int SetControlTitle([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string title);

        /// <summary>
        /// Same shape as SetControlTitle, with a BSTR in and an int out, at DispId 64.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(64)]
        public extern virtual int SetControlVersion([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string ver);

        /// <summary>
        /// Returns an int with no arguments. SetMaxVideo at DispId 126 is the setter with a
        /// matching name.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(65)]
        public extern virtual int GetMaxVideo();

        /// <summary>
        /// Parameterless int getter. rtsp_getmaxaudio is the variant that takes a ch.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(66)]
        public extern virtual int GetMaxAudio();

        /// <summary>
        /// Parameterless int getter, at DispId 67.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(67)]
        public extern virtual int GetUserAccount();

        /// <summary>
        /// Both cmd and useraccount are in-only ints, and unlike CameraPanTilt this returns an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(68)]
        public extern virtual int CameraPanTilt_UA([global::System.Runtime.InteropServices.InAttribute()] int cmd, [global::System.Runtime.InteropServices.InAttribute()] int useraccount);

        /// <summary>
        /// Parameterless int getter, at DispId 69.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(69)]
        public extern virtual int GetStorLimits();

        /// <summary>
        /// A distinct member from SetDlsInfo despite the different casing. It takes nothing and
        /// returns one int, while SetDlsInfo takes five ints.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(70)]
        public extern virtual int GetDLSInfo();

        /// <summary>
        /// Returns its result directly, whereas IsConnected writes the result into a ref int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(71)]
        public extern virtual int IsConnect();

        /// <summary>
        /// Six positional arguments with path fourth. SearchAvibackup2 inserts dls_time before
        /// start, so code written for this member cannot switch by renaming alone.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(72)]
        public extern virtual int SearchAvibackup([global::System.Runtime.InteropServices.InAttribute()] int vid_ch, [global::System.Runtime.InteropServices.InAttribute()] int aud_ch, [global::System.Runtime.InteropServices.InAttribute()] int start_time, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path, [global::System.Runtime.InteropServices.InAttribute()] int dls, [global::System.Runtime.InteropServices.InAttribute()] int start);

        /// <summary>
        /// Parameterless and returns an int. CloseFullScreen at DispId 179 has the same shape.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(73)]
        public extern virtual int SetFullScreen();

        /// <summary>
        /// Takes only an address BSTR and a port, with no password or account argument, unlike
        /// ConnectToDvr and Connect.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(74)]
        public extern virtual int ConnectToNVR([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string addr, [global::System.Runtime.InteropServices.InAttribute()] int port);

        /// <summary>
        /// Returns an int. GetModelNameBSTR at DispId 111 returns the model name as a managed
        /// string.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(75)]
        public extern virtual int GetModelName();

        /// <summary>
        /// Parameterless int getter. rtsp_getmaxsensor is the per-ch variant.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(76)]
        public extern virtual int GetMaxSensor();

        /// <summary>
        /// Parameterless int getter. rtsp_getmaxrelay is the per-ch variant.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(77)]
        public extern virtual int GetMaxRelay();

        /// <summary>
        /// Same as SearchAvibackup with dls_time added between dls and start. For example, start
        /// moves from the sixth argument to the seventh.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(78)]
        public extern virtual int SearchAvibackup2([global::System.Runtime.InteropServices.InAttribute()] int vid_ch, [global::System.Runtime.InteropServices.InAttribute()] int aud_ch, [global::System.Runtime.InteropServices.InAttribute()] int start_time, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path, [global::System.Runtime.InteropServices.InAttribute()] int dls, [global::System.Runtime.InteropServices.InAttribute()] int dls_time, [global::System.Runtime.InteropServices.InAttribute()] int start);

        /// <summary>
        /// pbuffer is passed by address, and the [In] attribute limits marshaling to the way in. A
        /// ref byte carries an address but no length, so lsize is the only size information the
        /// native side receives.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(79)]
        public extern virtual int SetHDDPlaybackData([global::System.Runtime.InteropServices.In()] ref byte pbuffer, [global::System.Runtime.InteropServices.InAttribute()] int lsize);

        /// <summary>
        /// DispIds jump from 79 to 99 here. ch and onoff are in-only ints, and the int return is
        /// the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(99)]
        public extern virtual int SetRelay([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int onoff);

        /// <summary>
        /// buffer is an int by value, so the marshaler neither allocates nor copies any image
        /// memory. width, height and bpp are also in-only, so the caller supplies them rather than
        /// reading them back.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(100)]
        public extern virtual int GetSnapshot([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int buffer, [global::System.Runtime.InteropServices.InAttribute()] int width, [global::System.Runtime.InteropServices.InAttribute()] int height, [global::System.Runtime.InteropServices.InAttribute()] int bpp);

        /// <summary>
        /// onoff is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(101)]
        public extern virtual int KeyFrameOnly([global::System.Runtime.InteropServices.InAttribute()] int onoff);

        /// <summary>
        /// The same six positions as SearchAvibackup2 without the path BSTR: vid_ch, aud_ch,
        /// start_time, dls, dls_time, start.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(102)]
        public extern virtual int GetStorageData([global::System.Runtime.InteropServices.InAttribute()] int vid_ch, [global::System.Runtime.InteropServices.InAttribute()] int aud_ch, [global::System.Runtime.InteropServices.InAttribute()] int start_time, [global::System.Runtime.InteropServices.InAttribute()] int dls, [global::System.Runtime.InteropServices.InAttribute()] int dls_time, [global::System.Runtime.InteropServices.InAttribute()] int start);

        /// <summary>
        /// Same shape as LivePause: one int, no result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(103)]
        public extern virtual void AudioPause(int pause);

        /// <summary>
        /// The result comes back through the ref parameter, as with IsConnected. GetDLSFlag2 at
        /// DispId 151 returns the value directly.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(104)]
        public extern virtual void GetDLSFlag(ref int pRetVal);

        /// <summary>
        /// The name crosses as a BSTR that the marshaler allocates and frees around the call.
        /// SetChannelName takes an int name instead.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(105)]
        public extern virtual int SetChannelNameBSTR([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string name);

        /// <summary>
        /// oem is in-only. GetOEMType at DispId 107 returns an int, and rtsp_getoemtype is the
        /// per-ch variant.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(106)]
        public extern virtual int SetOEMType([global::System.Runtime.InteropServices.InAttribute()] int oem);

        /// <summary>
        /// Parameterless int getter paired by name with SetOEMType.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(107)]
        public extern virtual int GetOEMType();

        /// <summary>
        /// size is an in-only int, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(108)]
        public extern virtual int SetTitleFontSize([global::System.Runtime.InteropServices.InAttribute()] int size);

        /// <summary>
        /// Same shape as SetTitleFontSize, at DispId 109.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(109)]
        public extern virtual int SetVersionFontSize([global::System.Runtime.InteropServices.InAttribute()] int size);

        /// <summary>
        /// Returns an int, unlike the void OSD switches at DispIds 44 to 48.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(110)]
        public extern virtual int SetOSD_NoVideo([global::System.Runtime.InteropServices.InAttribute()] int onoff);

        /// <summary>
        /// The BSTR the COM object returns is converted to a managed string and then freed by the
        /// marshaler, so the caller holds only the managed copy.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(111)]
        public extern virtual string GetModelNameBSTR();

        /// <summary>
        /// Two in-only ints, onoff then init. GetSequence returns a single int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(112)]
        public extern virtual int SetSequence([global::System.Runtime.InteropServices.InAttribute()] int onoff, [global::System.Runtime.InteropServices.InAttribute()] int init);

        /// <summary>
        /// Parameterless int getter paired by name with SetSequence.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(113)]
        public extern virtual int GetSequence();

        /// <summary>
        /// onoff is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(114)]
        public extern virtual int SetDrawTitle([global::System.Runtime.InteropServices.InAttribute()] int onoff);

        /// <summary>
        /// begin and end are in-only ints, in that order, and the result is one int. GetSystemLog
        /// has the identical shape.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(115)]
        public extern virtual int GetEventLog([global::System.Runtime.InteropServices.InAttribute()] int begin, [global::System.Runtime.InteropServices.InAttribute()] int end);

        /// <summary>
        /// Identical signature to GetEventLog, so only DispId 116 versus 115 separates them.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(116)]
        public extern virtual int GetSystemLog([global::System.Runtime.InteropServices.InAttribute()] int begin, [global::System.Runtime.InteropServices.InAttribute()] int end);

        /// <summary>
        /// Returns a managed Array converted from the native SAFEARRAY, like GetStorLog2. Its
        /// element type must be checked before casting.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(117)]
        public extern virtual global::System.Array GetStorLog3();

        /// <summary>
        /// A returned BSTR, converted to a managed string and freed by the marshaler.
        /// rtsp_getsoftwareversion is the per-ch variant.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(118)]
        public extern virtual string GetServerVersion();

        /// <summary>
        /// Three in-only ints in the order ch, cmd, number, and an int result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(119)]
        public extern virtual int CameraPanTilt_Coax([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int cmd, [global::System.Runtime.InteropServices.InAttribute()] int number);

        /// <summary>
        /// Six positional arguments, with the BSTR path fourth. StartLocalAVIBackup_FileName drops
        /// chMask and fileCnt and adds a name BSTR.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(120)]
        public extern virtual int StartLocalAVIBackup([global::System.Runtime.InteropServices.InAttribute()] int tStart, [global::System.Runtime.InteropServices.InAttribute()] int tEnd, [global::System.Runtime.InteropServices.InAttribute()] int chMask, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPath, [global::System.Runtime.InteropServices.InAttribute()] int dvrch, [global::System.Runtime.InteropServices.InAttribute()] int fileCnt);

        /// <summary>
        /// Parameterless, so it acts on state left by StartLocalAVIBackup or
        /// StartLocalAVIBackup_FileName on this instance.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(121)]
        public extern virtual int StopLocalAVIBackup();

        /// <summary>
        /// The argument order differs from SetLocalplaybackData: there data comes first and ch
        /// last, while here nCh is first and pData fourth. Arguments cannot be carried across
        /// between the two by position.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(122)]
        public extern virtual int SetLocalAVIBackupData([global::System.Runtime.InteropServices.InAttribute()] int nCh, [global::System.Runtime.InteropServices.InAttribute()] int tframe, [global::System.Runtime.InteropServices.InAttribute()] int msec, [global::System.Runtime.InteropServices.InAttribute()] int pData, [global::System.Runtime.InteropServices.InAttribute()] int nSize, [global::System.Runtime.InteropServices.InAttribute()] int bAudio, [global::System.Runtime.InteropServices.InAttribute()] int bKey);

        /// <summary>
        /// onoff is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(123)]
        public extern virtual int SetRemoteAVIBackup_Reconnect([global::System.Runtime.InteropServices.InAttribute()] int onoff);

        /// <summary>
        /// type is in-only. GetBackupFormat returns an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(124)]
        public extern virtual int SetBackupFormat([global::System.Runtime.InteropServices.InAttribute()] int type);

        /// <summary>
        /// Parameterless int getter paired by name with SetBackupFormat.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(125)]
        public extern virtual int GetBackupFormat();

        /// <summary>
        /// num is in-only. GetMaxVideo is the parameterless getter with a matching name.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(126)]
        public extern virtual int SetMaxVideo([global::System.Runtime.InteropServices.InAttribute()] int num);

        /// <summary>
        /// Six arguments, with ch last. rtsp_connect_ktt has an identical signature, and
        /// rtsp_connect_login and rtsp_forceconnect_login prepend two BSTRs to the same six.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(127)]
        public extern virtual int rtsp_connect([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string rtsp_addr, [global::System.Runtime.InteropServices.InAttribute()] int rtsp_port, [global::System.Runtime.InteropServices.InAttribute()] int rtp_proto, [global::System.Runtime.InteropServices.InAttribute()] int device, [global::System.Runtime.InteropServices.InAttribute()] int islive, [global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Takes only ch. Each rtsp_ connect variant also takes a ch as its final argument.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(128)]
        public extern virtual int rtsp_disconnect([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Two in-only ints, ch then ltime. rtsp_storloginfo shares this exact signature.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(129)]
        public extern virtual int rtsp_storlogdate([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int ltime);

        /// <summary>
        /// Identical signature to rtsp_storlogdate, so only DispId 130 versus 129 distinguishes the
        /// two calls.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(130)]
        public extern virtual int rtsp_storloginfo([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int ltime);

        /// <summary>
        /// Takes user_id and user_pwd as BSTRs, followed by the same six parameters, in the same
        /// order, as rtsp_connect.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(131)]
        public extern virtual int rtsp_connect_login([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string user_id, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string user_pwd, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string rtsp_addr, [global::System.Runtime.InteropServices.InAttribute()] int rtsp_port, [global::System.Runtime.InteropServices.InAttribute()] int rtp_proto, [global::System.Runtime.InteropServices.InAttribute()] int device, [global::System.Runtime.InteropServices.InAttribute()] int islive, [global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Single in-only ch, and an int result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(132)]
        public extern virtual int rtsp_getdevicetype([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// The per-ch counterpart of GetOEMType, returning an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(133)]
        public extern virtual int rtsp_getoemtype([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// ch then cmd, both in-only ints, and an int result. rtsp_AudioTransfer has the same
        /// signature.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(134)]
        public extern virtual int rtsp_livetransfer([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int cmd);

        /// <summary>
        /// Four in-only ints. rtsp_searchtransfer2 adds key_flag and a 64-bit ch_mask after cmd.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(135)]
        public extern virtual int rtsp_searchtransfer([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int begin_time, [global::System.Runtime.InteropServices.InAttribute()] int end_time, [global::System.Runtime.InteropServices.InAttribute()] int cmd);

        /// <summary>
        /// Single ch in, and one int out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(136)]
        public extern virtual int rtsp_getdaymask([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Returns a single int. rtsp_gettimeline_array at DispId 143 returns a managed Array for
        /// the same ch argument.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(137)]
        public extern virtual int rtsp_gettimeline([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Single ch in, and one int out. rtsp_getdlsendtime has the same shape.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(138)]
        public extern virtual int rtsp_getdlsbegintime([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Same shape as rtsp_getdlsbegintime, at DispId 139.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(139)]
        public extern virtual int rtsp_getdlsendtime([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Single ch in, and one int out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(140)]
        public extern virtual int rtsp_getmaxchannel([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Three in-only ints in the order ch, cmd, preset_num.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(141)]
        public extern virtual int rtsp_ptzcontrol([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int cmd, [global::System.Runtime.InteropServices.InAttribute()] int preset_num);

        /// <summary>
        /// Eight positional arguments, with path fourth and start last. rtsp_remoteexebackup takes
        /// a ch_mask instead of ch and drops backup_type.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(142)]
        public extern virtual int rtsp_remotebackup([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int begin_time, [global::System.Runtime.InteropServices.InAttribute()] int end_time, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path, [global::System.Runtime.InteropServices.InAttribute()] int dls_type, [global::System.Runtime.InteropServices.InAttribute()] int dls_time, [global::System.Runtime.InteropServices.InAttribute()] int backup_type, [global::System.Runtime.InteropServices.InAttribute()] int start);

        /// <summary>
        /// The SAFEARRAY result becomes a managed System.Array, so callers cast or use GetValue.
        /// rtsp_gettimeline returns a single int instead.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(143)]
        public extern virtual global::System.Array rtsp_gettimeline_array([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// ch and onoff are in-only. rtsp_alarmout2 adds a third int, idx.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(144)]
        public extern virtual int rtsp_alarmout([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int onoff);

        /// <summary>
        /// Returns the port as an int. rtsp_getIpCamWebSetupPort returns a port as a BSTR string.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(145)]
        public extern virtual int rtsp_getwebport([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// The per-ch counterpart of IsConnect, returning an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(146)]
        public extern virtual int rtsp_isconnect([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// The per-ch counterpart of GetMaxRelay, which takes no arguments.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(147)]
        public extern virtual int rtsp_getmaxrelay([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// The per-ch counterpart of GetMaxSensor.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(148)]
        public extern virtual int rtsp_getmaxsensor([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// The per-ch counterpart of GetMaxAudio.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(149)]
        public extern virtual int rtsp_getmaxaudio([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Returns a BSTR that the marshaler converts to a managed string and frees, so the caller
        /// owns only the managed copy.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(150)]
        public extern virtual string GetFolderNameDocuments();

        /// <summary>
        /// Returns its int directly, where GetDLSFlag writes into a ref int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(151)]
        public extern virtual int GetDLSFlag2();

        /// <summary>
        /// Parameterless, returning a signed 32-bit int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(152)]
        public extern virtual int GetCurrentTime_Unix();

        /// <summary>
        /// Six separate ints go in and one int comes out. The seven DvrTimeToPcTime_ members each
        /// take a single ldvrtime int, so splitting one value into fields takes one COM call per
        /// field.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(153)]
        public extern virtual int PcTimeToDvrTime([global::System.Runtime.InteropServices.InAttribute()] int year, [global::System.Runtime.InteropServices.InAttribute()] int month, [global::System.Runtime.InteropServices.InAttribute()] int day, [global::System.Runtime.InteropServices.InAttribute()] int hour, [global::System.Runtime.InteropServices.InAttribute()] int min, [global::System.Runtime.InteropServices.InAttribute()] int sec);

        /// <summary>
        /// One int in, one int out. Each field getter is a separate round trip to the native
        /// object.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(154)]
        public extern virtual int DvrTimeToPcTime_Year([global::System.Runtime.InteropServices.InAttribute()] int ldvrtime);

        /// <summary>
        /// Same shape as DvrTimeToPcTime_Year, at DispId 155.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(155)]
        public extern virtual int DvrTimeToPcTime_Month([global::System.Runtime.InteropServices.InAttribute()] int ldvrtime);

        /// <summary>
        /// Same shape as DvrTimeToPcTime_Year, at DispId 156.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(156)]
        public extern virtual int DvrTimeToPcTime_Day([global::System.Runtime.InteropServices.InAttribute()] int ldvrtime);

        /// <summary>
        /// Same shape as DvrTimeToPcTime_Year, at DispId 157.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(157)]
        public extern virtual int DvrTimeToPcTime_Hour([global::System.Runtime.InteropServices.InAttribute()] int ldvrtime);

        /// <summary>
        /// Same shape as DvrTimeToPcTime_Year, at DispId 158.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(158)]
        public extern virtual int DvrTimeToPcTime_Min([global::System.Runtime.InteropServices.InAttribute()] int ldvrtime);

        /// <summary>
        /// Same shape as DvrTimeToPcTime_Year, at DispId 159.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(159)]
        public extern virtual int DvrTimeToPcTime_Sec([global::System.Runtime.InteropServices.InAttribute()] int ldvrtime);

        /// <summary>
        /// The seventh getter in the set. It has no counterpart among PcTimeToDvrTime's six inputs.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(160)]
        public extern virtual int DvrTimeToPcTime_DayOfWeek([global::System.Runtime.InteropServices.InAttribute()] int ldvrtime);

        /// <summary>
        /// Exactly rtsp_connect's signature, so only DispId 161 versus 127 decides which native
        /// member runs.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(161)]
        public extern virtual int rtsp_connect_ktt([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string rtsp_addr, [global::System.Runtime.InteropServices.InAttribute()] int rtsp_port, [global::System.Runtime.InteropServices.InAttribute()] int rtp_proto, [global::System.Runtime.InteropServices.InAttribute()] int device, [global::System.Runtime.InteropServices.InAttribute()] int islive, [global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// ch and onoff are in-only ints, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(162)]
        public extern virtual int rtsp_mic_onoff([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int onoff);

        /// <summary>
        /// Five arguments: two times, then two BSTRs (path and name), then dvrch. It has no chMask
        /// or fileCnt, unlike StartLocalAVIBackup.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(163)]
        public extern virtual int StartLocalAVIBackup_FileName([global::System.Runtime.InteropServices.InAttribute()] int tStart, [global::System.Runtime.InteropServices.InAttribute()] int tEnd, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPath, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrName, [global::System.Runtime.InteropServices.InAttribute()] int dvrch);

        /// <summary>
        /// type is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(164)]
        public extern virtual int SetResolutionCheck([global::System.Runtime.InteropServices.InAttribute()] int type);

        /// <summary>
        /// type is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(165)]
        public extern virtual int UseLowEndMultiMonitor([global::System.Runtime.InteropServices.InAttribute()] int type);

        /// <summary>
        /// The returned BSTR is copied into a managed string and freed by the marshaler.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(166)]
        public extern virtual string rtsp_getmacaddress([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Same signature as rtsp_livetransfer, separated only by DispId 167.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(167)]
        public extern virtual int rtsp_AudioTransfer([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int cmd);

        /// <summary>
        /// The returned BSTR becomes a managed string. GetServerVersion is the parameterless
        /// variant.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(168)]
        public extern virtual string rtsp_getsoftwareversion([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Single ch in, and one int out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(169)]
        public extern virtual int rtsp_getpermission([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Returns the name as a managed string converted from a BSTR. rtsp_getdevicechannelname
        /// returns an int for the same ch.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(170)]
        public extern virtual string rtsp_getchannelname([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Returns an int, not a string, unlike rtsp_getchannelname.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(171)]
        public extern virtual int rtsp_getdevicechannelname([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// The returned BSTR becomes a managed string. rtsp_getipbyokddns has the same shape.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(172)]
        public extern virtual string rtsp_getipbyspecoddns([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Single ch in, and one int out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(173)]
        public extern virtual int rtsp_get_protocolversion([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Single ch in, and one int out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(174)]
        public extern virtual int rtsp_get_useragenttype([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// ch and cmd are in-only ints, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(175)]
        public extern virtual int rtsp_robberybackup([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int cmd);

        /// <summary>
        /// Parameterless. InitScreenPosition2 at DispId 180 instead takes sixteen explicit channel
        /// arguments.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(176)]
        public extern virtual int InitScreenPosition();

        /// <summary>
        /// sec is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(177)]
        public extern virtual int SetSequenceDwelltime([global::System.Runtime.InteropServices.InAttribute()] int sec);

        /// <summary>
        /// rtsp_alarmout's parameters plus a trailing idx.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(178)]
        public extern virtual int rtsp_alarmout2([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int onoff, [global::System.Runtime.InteropServices.InAttribute()] int idx);

        /// <summary>
        /// Parameterless with an int result, the counterpart by name of SetFullScreen.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(179)]
        public extern virtual int CloseFullScreen();

        /// <summary>
        /// Sixteen positional ints, ch1 through ch16. All sixteen must be passed on every call,
        /// even when fewer positions are used.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(180)]
        public extern virtual int InitScreenPosition2([global::System.Runtime.InteropServices.InAttribute()] int ch1, [global::System.Runtime.InteropServices.InAttribute()] int ch2, [global::System.Runtime.InteropServices.InAttribute()] int ch3, [global::System.Runtime.InteropServices.InAttribute()] int ch4, [global::System.Runtime.InteropServices.InAttribute()] int ch5, [global::System.Runtime.InteropServices.InAttribute()] int ch6, [global::System.Runtime.InteropServices.InAttribute()] int ch7, [global::System.Runtime.InteropServices.InAttribute()] int ch8, [global::System.Runtime.InteropServices.InAttribute()] int ch9, [global::System.Runtime.InteropServices.InAttribute()] int ch10, [global::System.Runtime.InteropServices.InAttribute()] int ch11, [global::System.Runtime.InteropServices.InAttribute()] int ch12, [global::System.Runtime.InteropServices.InAttribute()] int ch13, [global::System.Runtime.InteropServices.InAttribute()] int ch14, [global::System.Runtime.InteropServices.InAttribute()] int ch15, [global::System.Runtime.InteropServices.InAttribute()] int ch16);

        /// <summary>
        /// pos is in-only, and a single int comes back.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(181)]
        public extern virtual int GetScreenPositionofChannel([global::System.Runtime.InteropServices.InAttribute()] int pos);

        /// <summary>
        /// The only 64-bit parameter in the class: ch_mask is a long, so up to 64 bit positions
        /// pass intact. For example, 1L &lt;&lt; 40 survives, where an int mask would lose it.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(182)]
        public extern virtual int rtsp_searchtransfer2([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int begin_time, [global::System.Runtime.InteropServices.InAttribute()] int end_time, [global::System.Runtime.InteropServices.InAttribute()] int cmd, [global::System.Runtime.InteropServices.InAttribute()] int key_flag, [global::System.Runtime.InteropServices.InAttribute()] long ch_mask);

        /// <summary>
        /// bsName is a call-scoped BSTR. t and dlsFlag add a time and a flag that Capture and
        /// CaptureToFile do not take.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(183)]
        public extern virtual int Capture2([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string bsName, [global::System.Runtime.InteropServices.InAttribute()] int t, [global::System.Runtime.InteropServices.InAttribute()] int dlsFlag);

        /// <summary>
        /// format is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(184)]
        public extern virtual int SetTimeFormat([global::System.Runtime.InteropServices.InAttribute()] int format);

        /// <summary>
        /// The returned BSTR becomes a managed string owned by the caller.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(185)]
        public extern virtual string rtsp_get_devicename([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// ch and oem are in-only ints, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(186)]
        public extern virtual int rtsp_set_accessonly_oem([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int oem);

        /// <summary>
        /// The returned BSTR is converted to a managed string and freed by the marshaler.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(187)]
        public extern virtual string Version();

        /// <summary>
        /// ch is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(188)]
        public extern virtual int EreseScreen([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// yesno is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(189)]
        public extern virtual int SingleChannel_RealSizeView([global::System.Runtime.InteropServices.InAttribute()] int yesno);

        /// <summary>
        /// yesno is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(190)]
        public extern virtual int ListenMultiChAudio([global::System.Runtime.InteropServices.InAttribute()] int yesno);

        /// <summary>
        /// Same shape as rtsp_getipbyspecoddns, returning a managed string from a BSTR.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(191)]
        public extern virtual string rtsp_getipbyokddns([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Single ch in, and one int out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(192)]
        public extern virtual int rtsp_isnoauthority([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// ch and type are in-only. rtsp_getlivestreamtype returns an int for a ch.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(193)]
        public extern virtual int rtsp_setlivestreamtype([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int type);

        /// <summary>
        /// Single ch in, and one int out, paired by name with rtsp_setlivestreamtype.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(194)]
        public extern virtual int rtsp_getlivestreamtype([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// ch and cmd are in-only ints, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(195)]
        public extern virtual int rtsp_setliveiframeonly([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int cmd);

        /// <summary>
        /// ch and time are in-only ints, with time a signed 32-bit value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(196)]
        public extern virtual int rtsp_reqplaybackkeyframe([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int time);

        /// <summary>
        /// Takes no ch, unlike rtsp_getthumbnailimage, so the setting applies to the instance as a
        /// whole.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(197)]
        public extern virtual int rtsp_needthumbnailimage([global::System.Runtime.InteropServices.InAttribute()] int yesno);

        /// <summary>
        /// Same five-int shape as GetSnapshot: buffer is a by-value int, and width, height and bpp
        /// go in, not out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(198)]
        public extern virtual int rtsp_getthumbnailimage([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int buffer, [global::System.Runtime.InteropServices.InAttribute()] int width, [global::System.Runtime.InteropServices.InAttribute()] int height, [global::System.Runtime.InteropServices.InAttribute()] int bpp);

        /// <summary>
        /// Returns a managed string from a BSTR. rtsp_getIpCamWebSetupPort has the same shape.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(199)]
        public extern virtual string rtsp_getIpCamWebSetupAddress([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Returns the port as a string, unlike rtsp_getwebport, which returns an int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(200)]
        public extern virtual string rtsp_getIpCamWebSetupPort([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// Single ch in, and one int out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(201)]
        public extern virtual int rtsp_isIPDVR([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// The out parameters are written by the native side and need no initial value. width,
        /// height and bpp come back to the caller here, whereas GetSnapshot sends them in.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(202)]
        public extern virtual int zennomex_GetImageData([global::System.Runtime.InteropServices.InAttribute()] int ch, out byte buffer, out int width, out int height, out int bpp);

        /// <summary>
        /// As with zennomex_GetImageData, out byte marshals one byte, and the caller gets back only
        /// what fits in that single variable.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(203)]
        public extern virtual int zennomex_GetAudioData(out byte buffer);

        /// <summary>
        /// onoff is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(204)]
        public extern virtual int zennomex_SetRGB32Render([global::System.Runtime.InteropServices.InAttribute()] int onoff);

        /// <summary>
        /// type and time are in-only ints. zennomex_reqEventSystemLog adds count, offset and date
        /// after type.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(205)]
        public extern virtual int zennomex_reqEventSystemLogDate([global::System.Runtime.InteropServices.InAttribute()] int type, [global::System.Runtime.InteropServices.InAttribute()] int time);

        /// <summary>
        /// Four positional ints: type, count, offset, date. Note that date is last here, while time
        /// is second in zennomex_reqEventSystemLogDate.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(206)]
        public extern virtual int zennomex_reqEventSystemLog([global::System.Runtime.InteropServices.InAttribute()] int type, [global::System.Runtime.InteropServices.InAttribute()] int count, [global::System.Runtime.InteropServices.InAttribute()] int offset, [global::System.Runtime.InteropServices.InAttribute()] int date);

        /// <summary>
        /// Takes no ch, unlike most rtsp_ members. rtsp_getDeviceID is the string-returning member
        /// with a matching name.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(207)]
        public extern virtual int rtsp_reqDeviceID();

        /// <summary>
        /// Parameterless, and returns a BSTR converted to a managed string.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        [global::System.Runtime.InteropServices.DispId(208)]
        public extern virtual string rtsp_getDeviceID();

        /// <summary>
        /// Four in-only ints, with ch_mask first and start last. There is no path argument, unlike
        /// rtsp_remoteexebackup.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(209)]
        public extern virtual int rtsp_remoteexport([global::System.Runtime.InteropServices.InAttribute()] int ch_mask, [global::System.Runtime.InteropServices.InAttribute()] int begin_time, [global::System.Runtime.InteropServices.InAttribute()] int end_time, [global::System.Runtime.InteropServices.InAttribute()] int start);

        /// <summary>
        /// Identical signature to rtsp_connect_login, so only DispId 210 versus 131 selects which
        /// native member runs.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(210)]
        public extern virtual int rtsp_forceconnect_login([global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string user_id, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string user_pwd, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string rtsp_addr, [global::System.Runtime.InteropServices.InAttribute()] int rtsp_port, [global::System.Runtime.InteropServices.InAttribute()] int rtp_proto, [global::System.Runtime.InteropServices.InAttribute()] int device, [global::System.Runtime.InteropServices.InAttribute()] int islive, [global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// high_normal is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(211)]
        public extern virtual int zennomex_setscreenquality([global::System.Runtime.InteropServices.InAttribute()] int high_normal);

        /// <summary>
        /// Returns an int, like SetOSD_NoVideo, unlike the void OSD switches at DispIds 44 to 48.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(212)]
        public extern virtual int SetOSD_Resolution([global::System.Runtime.InteropServices.InAttribute()] int onoff);

        /// <summary>
        /// rtsp_remotebackup's layout with ch_mask in place of ch and no backup_type, so start
        /// moves from eighth to seventh.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(213)]
        public extern virtual int rtsp_remoteexebackup([global::System.Runtime.InteropServices.InAttribute()] int ch_mask, [global::System.Runtime.InteropServices.InAttribute()] int begin_time, [global::System.Runtime.InteropServices.InAttribute()] int end_time, [global::System.Runtime.InteropServices.InAttribute()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)] string path, [global::System.Runtime.InteropServices.InAttribute()] int dls_type, [global::System.Runtime.InteropServices.InAttribute()] int dls_time, [global::System.Runtime.InteropServices.InAttribute()] int start);

        /// <summary>
        /// Single ch in, and one int out.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(214)]
        public extern virtual int rtsp_spotcontrol([global::System.Runtime.InteropServices.InAttribute()] int ch);

        /// <summary>
        /// type is in-only, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(215)]
        public extern virtual int zennomex_setscreentransitiontype([global::System.Runtime.InteropServices.InAttribute()] int type);

        /// <summary>
        /// Seven in-only ints in the order ch, zone, sensitivity, interval, begin_time, end_time,
        /// cmd.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(216)]
        public extern virtual int rtsp_smartsearch([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int zone, [global::System.Runtime.InteropServices.InAttribute()] int sensitivity, [global::System.Runtime.InteropServices.InAttribute()] int interval, [global::System.Runtime.InteropServices.InAttribute()] int begin_time, [global::System.Runtime.InteropServices.InAttribute()] int end_time, [global::System.Runtime.InteropServices.InAttribute()] int cmd);

        /// <summary>
        /// Same five-int shape as GetSnapshot and rtsp_getthumbnailimage, with buffer passed as an
        /// int value.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(217)]
        public extern virtual int rtsp_getmotionimage([global::System.Runtime.InteropServices.InAttribute()] int ch, [global::System.Runtime.InteropServices.InAttribute()] int buffer, [global::System.Runtime.InteropServices.InAttribute()] int width, [global::System.Runtime.InteropServices.InAttribute()] int height, [global::System.Runtime.InteropServices.InAttribute()] int bpp);

        /// <summary>
        /// buffer is an int passed by value, so no memory is marshaled with it. osd is the second
        /// in-only int.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(218)]
        public extern virtual int zennomex_setlogoimage([global::System.Runtime.InteropServices.InAttribute()] int buffer, [global::System.Runtime.InteropServices.InAttribute()] int osd);

        /// <summary>
        /// ch_mask and port are in-only ints, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(219)]
        public extern virtual int rtsp_setPopup([global::System.Runtime.InteropServices.InAttribute()] int ch_mask, [global::System.Runtime.InteropServices.InAttribute()] int port);

        /// <summary>
        /// Parameterless with an int result. It shares that shape with rcmd_shutdown, so only the
        /// DispIds, 220 and 221, separate them.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(220)]
        public extern virtual int rcmd_reboot();

        /// <summary>
        /// Same shape as rcmd_reboot, at DispId 221.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(221)]
        public extern virtual int rcmd_shutdown();

        /// <summary>
        /// time is a signed 32-bit in-only int, and the int return is the result.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(222)]
        public extern virtual int rcmd_setdatetime([global::System.Runtime.InteropServices.InAttribute()] int time);

        /// <summary>
        /// Parameterless int getter.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(223)]
        public extern virtual int GetFirstDrawCh();

        /// <summary>
        /// Returns the mask as a 32-bit int. Like the other int masks here, it holds at most 32 bit
        /// positions.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(global::System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [global::System.Runtime.InteropServices.DispId(224)]
        public extern virtual int GetMaskOfDisplayCh();
    }
}
