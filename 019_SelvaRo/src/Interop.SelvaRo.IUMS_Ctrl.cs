/*
 * Declares the managed view of a COM control that already exists, so .NET code can call into it.
 * The runtime binds this interface to the native object through the GUID. On each call, strings
 * cross as BSTRs, SAFEARRAY results come back as System.Array, and ref or out byte arguments pass
 * an address. The interface holds no state; all state lives in the native object behind it.
 * Because the interface is imported and not implemented, member order, signatures and DispIds must
 * match the control's type library exactly, or calls reach the wrong entry.
 */
using System;
using System.Runtime.InteropServices;

namespace SelvaRo
{
	/// <summary>
	/// ComImport means the runtime generates no implementation. A COM object cast to this interface
	/// must answer QueryInterface for this GUID, or the cast throws InvalidCastException.
	/// </summary>
	[ComImport]
	[TypeLibType(4160)]
	[Guid("E110797D-0E45-42CF-92BD-010D1296BA0F")]
	public interface IUMS_Ctrl
	{
		/// <summary>
		/// Early-bound callers reach this method through its vtable slot and late-bound callers
		/// through DispId 1, so inserting or reordering members above any member shifts its slot.
		/// Both strings are [In] BSTRs: the marshaller copies them to the native side and does not
		/// copy changes back.
		/// </summary>
		[DispId(1)]
		void ConnectToDvr([In][MarshalAs(UnmanagedType.BStr)] string szAddr, [In] int nPort, [In] int nProtocol, [In][MarshalAs(UnmanagedType.BStr)] string szPwd);

		[DispId(2)]
		void DisconnectToDvr();

		/// <summary>
		/// The mask travels as a plain 32-bit int; the interface does not say which bits mean
		/// anything.
		/// </summary>
		[DispId(3)]
		void SetLiveChannel(int mask);

		[DispId(4)]
		void Set_Owner(int owner);

		[DispId(5)]
		void LivePause(int pause);

		[DispId(6)]
		void SetSelectChannel(int nCh, int nSplit);

		[DispId(8)]
		void SetPauseRender(int nPause);

		[DispId(9)]
		void SetBandwidthSaving(int nFlag);

		[DispId(10)]
		void SetOperationMode(int nMode, int mask);

		[DispId(11)]
		void GetRecordDate(int stCur);

		[DispId(12)]
		void GetRecordTime(int t, int nDls, int pData);

		[DispId(13)]
		void SetNetworkPlayback(int param1, int param2);

		[DispId(14)]
		void SetNetworkPlaybackTime(int time);

		/// <summary>
		/// Only a getter is declared, under the same DispId as the property, so managed code can
		/// read SelectChannel but cannot assign it.
		/// </summary>
		[DispId(15)]
		int SelectChannel { [DispId(15)] get; }

		[DispId(16)]
		void Paint();

		[DispId(17)]
		void Move();

		[DispId(18)]
		void CtrlSize(int xpos, int ypos);

		/// <summary>
		/// The int result is the COM retval, not the HRESULT. The runtime consumes the HRESULT and
		/// throws an exception when it reports failure, because members here are not PreserveSig.
		/// </summary>
		[DispId(19)]
		int Capture([In][MarshalAs(UnmanagedType.BStr)] string filename);

		[DispId(20)]
		void CameraPanTilt(int cmd);

		[DispId(21)]
		void LiveAvibackup(int mask, int begin, [MarshalAs(UnmanagedType.BStr)] string path, int start);

		[DispId(22)]
		void NetworkPbAvibackup(int mask, int start_time, int end_time, [MarshalAs(UnmanagedType.BStr)] string path, int dls_type, int dls, int start);

		[DispId(23)]
		void SetAlarm(int status);

		[DispId(24)]
		void SetVolume(int vol);

		[DispId(25)]
		void GetVolume(int vol);

		[DispId(26)]
		void SetDlsInfo(int zone, int startday, int endday, int starthour, int endhour);

		[DispId(27)]
		void SetAutoReconnect(int onoff);

		[DispId(28)]
		void SetAvibackupSize(int size);

		[DispId(29)]
		void SetAudioUpload(int up);

		[DispId(30)]
		void SetLiveCallbackFunc(int func);

		/// <summary>
		/// The window handle and message id are typed as 32-bit ints, so a caller holding an IntPtr
		/// must convert it to int before the call.
		/// </summary>
		[DispId(31)]
		void SetLiveCallback(int hwnd, int msg);

		[DispId(32)]
		void InitDecoder(int max_ch, int codec);

		[DispId(33)]
		int TestMethod([In][MarshalAs(UnmanagedType.BStr)] string strTestParam, [In] int lTestParam);

		[DispId(34)]
		int RealMethod([In][MarshalAs(UnmanagedType.BStr)] string strTestParam, [In] int lTestParam);

		/// <summary>
		/// ref byte passes the address of one byte. To hand over a buffer, callers pass its first
		/// element, for example ref buf[0], so the native side sees the start of the array. The
		/// four ref ints hold whatever the native side leaves in them after the call returns.
		/// </summary>
		[DispId(35)]
		void GetLiveStream(ref byte stream, ref int date, ref int millisec, ref int bAudio, ref int size);

		[DispId(36)]
		void SetLocalplaybackData(int data, int date, int millisec, int bAudio, int size, int bKey, int ch);

		[DispId(37)]
		void Disconnect();

		/// <summary>
		/// Unlike ConnectToDvr, which returns void, this connect call hands back an int retval. Any
		/// failing HRESULT still arrives as an exception, not as that int.
		/// </summary>
		[DispId(38)]
		int Connect([MarshalAs(UnmanagedType.BStr)] string addr, int port, int user_account, [MarshalAs(UnmanagedType.BStr)] string pwd);

		/// <summary>
		/// The float retval is returned directly; no extra marshalling attribute is needed because
		/// float is blittable.
		/// </summary>
		[DispId(39)]
		float GetStatisticsBR([In] int param1);

		[DispId(40)]
		void ClearLocalbackupBuffer();

		[DispId(41)]
		void SetChannelName(int ch, int name);

		[DispId(42)]
		void StopNetworkPlayback();

		[DispId(43)]
		void StopNetworkLive();

		[DispId(44)]
		void SetOSD_Record(int onoff);

		[DispId(45)]
		void SetOSD_Sensor(int onoff);

		[DispId(46)]
		void SetOSD_Motion(int onoff);

		[DispId(47)]
		void SetOSD_Alarm(int onoff);

		[DispId(48)]
		void SetOSD_VideoLoss(int onoff);

		/// <summary>
		/// Like SelectChannel, this is a read-only property backed by a single getter under DispId
		/// 49.
		/// </summary>
		[DispId(49)]
		int SplitMode { [DispId(49)] get; }

		[DispId(50)]
		void GetRecordTime2(int t, int nDls);

		/// <summary>
		/// The SAFEARRAY result becomes a System.Array whose element type and rank are set by the
		/// native side, so callers must cast or index it as object.
		/// </summary>
		[DispId(51)]
		Array GetStorLog2();

		[DispId(52)]
		void SetPlaySpeed(int speed);

		[DispId(53)]
		int CaptureToFile([In][MarshalAs(UnmanagedType.BStr)] string bsName);

		[DispId(54)]
		int BackupToAvi([In] int ch, [In] int lstart, [In] int lend, [In][MarshalAs(UnmanagedType.BStr)] string fname);

		[DispId(55)]
		void StopBackupToAvi();

		/// <summary>
		/// The answer comes back through the ref int and not a return value, so the caller's
		/// variable is overwritten. IsConnect at DispId 71 returns its answer as a plain int
		/// instead.
		/// </summary>
		[DispId(56)]
		void IsConnected(ref int pRetVal);

		[DispId(57)]
		void VideoSizeOriginal();

		[DispId(58)]
		void VideoSizeHalf();

		[DispId(59)]
		void VideoSizeDouble();

		[DispId(60)]
		void VideoSizeFull();

		[DispId(61)]
		void SetMicVolume(int vol);

		[DispId(62)]
		int GetMicVolume();

		[DispId(63)]
		int SetControlTitle([In][MarshalAs(UnmanagedType.BStr)] string title);

		[DispId(64)]
		int SetControlVersion([In][MarshalAs(UnmanagedType.BStr)] string ver);

		[DispId(65)]
		int GetMaxVideo();

		[DispId(66)]
		int GetMaxAudio();

		[DispId(67)]
		int GetUserAccount();

		[DispId(68)]
		int CameraPanTilt_UA([In] int cmd, [In] int useraccount);

		[DispId(69)]
		int GetStorLimits();

		[DispId(70)]
		int GetDLSInfo();

		[DispId(71)]
		int IsConnect();

		[DispId(72)]
		int SearchAvibackup([In] int vid_ch, [In] int aud_ch, [In] int start_time, [In][MarshalAs(UnmanagedType.BStr)] string path, [In] int dls, [In] int start);

		[DispId(73)]
		int SetFullScreen();

		[DispId(74)]
		int ConnectToNVR([In][MarshalAs(UnmanagedType.BStr)] string addr, [In] int port);

		[DispId(75)]
		int GetModelName();

		[DispId(76)]
		int GetMaxSensor();

		[DispId(77)]
		int GetMaxRelay();

		[DispId(78)]
		int SearchAvibackup2([In] int vid_ch, [In] int aud_ch, [In] int start_time, [In][MarshalAs(UnmanagedType.BStr)] string path, [In] int dls, [In] int dls_time, [In] int start);

		/// <summary>
		/// [In] on a ref byte still passes an address. The referenced byte carries no length of its
		/// own, so the size of any data behind it travels separately, here as lsize.
		/// </summary>
		[DispId(79)]
		int SetHDDPlaybackData([In] ref byte pbuffer, [In] int lsize);

		/// <summary>
		/// DispIds need not be consecutive. Late-bound callers use the numbers exactly as written,
		/// while early-bound vtable slots follow declaration order, not DispId.
		/// </summary>
		[DispId(99)]
		int SetRelay([In] int ch, [In] int onoff);

		[DispId(100)]
		int GetSnapshot([In] int ch, [In] int buffer, [In] int width, [In] int height, [In] int bpp);

		[DispId(101)]
		int KeyFrameOnly([In] int onoff);

		[DispId(102)]
		int GetStorageData([In] int vid_ch, [In] int aud_ch, [In] int start_time, [In] int dls, [In] int dls_time, [In] int start);

		[DispId(103)]
		void AudioPause(int pause);

		[DispId(104)]
		void GetDLSFlag(ref int pRetVal);

		[DispId(105)]
		int SetChannelNameBSTR([In] int ch, [In][MarshalAs(UnmanagedType.BStr)] string name);

		[DispId(106)]
		int SetOEMType([In] int oem);

		[DispId(107)]
		int GetOEMType();

		[DispId(108)]
		int SetTitleFontSize([In] int size);

		[DispId(109)]
		int SetVersionFontSize([In] int size);

		[DispId(110)]
		int SetOSD_NoVideo([In] int onoff);

		/// <summary>
		/// The returned BSTR is copied into a managed string and the native BSTR is freed by the
		/// marshaller, so callers keep no native memory.
		/// </summary>
		[DispId(111)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetModelNameBSTR();

		[DispId(112)]
		int SetSequence([In] int onoff, [In] int init);

		[DispId(113)]
		int GetSequence();

		[DispId(114)]
		int SetDrawTitle([In] int onoff);

		[DispId(115)]
		int GetEventLog([In] int begin, [In] int end);

		[DispId(116)]
		int GetSystemLog([In] int begin, [In] int end);

		/// <summary>
		/// Same shape as GetStorLog2: a SAFEARRAY surfaced as System.Array, with contents decided
		/// by the native side.
		/// </summary>
		[DispId(117)]
		Array GetStorLog3();

		[DispId(118)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetServerVersion();

		[DispId(119)]
		int CameraPanTilt_Coax([In] int ch, [In] int cmd, [In] int number);

		[DispId(120)]
		int StartLocalAVIBackup([In] int tStart, [In] int tEnd, [In] int chMask, [In][MarshalAs(UnmanagedType.BStr)] string bstrPath, [In] int dvrch, [In] int fileCnt);

		[DispId(121)]
		int StopLocalAVIBackup();

		[DispId(122)]
		int SetLocalAVIBackupData([In] int nCh, [In] int tframe, [In] int msec, [In] int pData, [In] int nSize, [In] int bAudio, [In] int bKey);

		[DispId(123)]
		int SetRemoteAVIBackup_Reconnect([In] int onoff);

		[DispId(124)]
		int SetBackupFormat([In] int type);

		[DispId(125)]
		int GetBackupFormat();

		[DispId(126)]
		int SetMaxVideo([In] int num);

		/// <summary>
		/// The address goes in as a BSTR while port, protocol, device, live flag and ch are plain
		/// ints. The int result is the retval, not an HRESULT.
		/// </summary>
		[DispId(127)]
		int rtsp_connect([In][MarshalAs(UnmanagedType.BStr)] string rtsp_addr, [In] int rtsp_port, [In] int rtp_proto, [In] int device, [In] int islive, [In] int ch);

		[DispId(128)]
		int rtsp_disconnect([In] int ch);

		[DispId(129)]
		int rtsp_storlogdate([In] int ch, [In] int ltime);

		[DispId(130)]
		int rtsp_storloginfo([In] int ch, [In] int ltime);

		/// <summary>
		/// The same arguments as rtsp_connect, with two extra BSTRs placed first. Positional order
		/// matters because the call is bound by slot or DispId, not by parameter name.
		/// </summary>
		[DispId(131)]
		int rtsp_connect_login([In][MarshalAs(UnmanagedType.BStr)] string user_id, [In][MarshalAs(UnmanagedType.BStr)] string user_pwd, [In][MarshalAs(UnmanagedType.BStr)] string rtsp_addr, [In] int rtsp_port, [In] int rtp_proto, [In] int device, [In] int islive, [In] int ch);

		[DispId(132)]
		int rtsp_getdevicetype([In] int ch);

		[DispId(133)]
		int rtsp_getoemtype([In] int ch);

		[DispId(134)]
		int rtsp_livetransfer([In] int ch, [In] int cmd);

		[DispId(135)]
		int rtsp_searchtransfer([In] int ch, [In] int begin_time, [In] int end_time, [In] int cmd);

		[DispId(136)]
		int rtsp_getdaymask([In] int ch);

		[DispId(137)]
		int rtsp_gettimeline([In] int ch);

		[DispId(138)]
		int rtsp_getdlsbegintime([In] int ch);

		[DispId(139)]
		int rtsp_getdlsendtime([In] int ch);

		[DispId(140)]
		int rtsp_getmaxchannel([In] int ch);

		[DispId(141)]
		int rtsp_ptzcontrol([In] int ch, [In] int cmd, [In] int preset_num);

		[DispId(142)]
		int rtsp_remotebackup([In] int ch, [In] int begin_time, [In] int end_time, [In][MarshalAs(UnmanagedType.BStr)] string path, [In] int dls_type, [In] int dls_time, [In] int backup_type, [In] int start);

		/// <summary>
		/// Returns a SAFEARRAY as System.Array, unlike rtsp_gettimeline above, which returns a
		/// single int for the same ch argument.
		/// </summary>
		[DispId(143)]
		Array rtsp_gettimeline_array([In] int ch);

		[DispId(144)]
		int rtsp_alarmout([In] int ch, [In] int onoff);

		[DispId(145)]
		int rtsp_getwebport([In] int ch);

		[DispId(146)]
		int rtsp_isconnect([In] int ch);

		[DispId(147)]
		int rtsp_getmaxrelay([In] int ch);

		[DispId(148)]
		int rtsp_getmaxsensor([In] int ch);

		[DispId(149)]
		int rtsp_getmaxaudio([In] int ch);

		[DispId(150)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFolderNameDocuments();

		[DispId(151)]
		int GetDLSFlag2();

		[DispId(152)]
		int GetCurrentTime_Unix();

		/// <summary>
		/// Six calendar fields go in as separate ints and one int comes back. The DvrTimeToPcTime_
		/// members below each take such an int and return one field, so reading a full date back
		/// takes one call per field.
		/// </summary>
		[DispId(153)]
		int PcTimeToDvrTime([In] int year, [In] int month, [In] int day, [In] int hour, [In] int min, [In] int sec);

		[DispId(154)]
		int DvrTimeToPcTime_Year([In] int ldvrtime);

		[DispId(155)]
		int DvrTimeToPcTime_Month([In] int ldvrtime);

		[DispId(156)]
		int DvrTimeToPcTime_Day([In] int ldvrtime);

		[DispId(157)]
		int DvrTimeToPcTime_Hour([In] int ldvrtime);

		[DispId(158)]
		int DvrTimeToPcTime_Min([In] int ldvrtime);

		[DispId(159)]
		int DvrTimeToPcTime_Sec([In] int ldvrtime);

		[DispId(160)]
		int DvrTimeToPcTime_DayOfWeek([In] int ldvrtime);

		[DispId(161)]
		int rtsp_connect_ktt([In][MarshalAs(UnmanagedType.BStr)] string rtsp_addr, [In] int rtsp_port, [In] int rtp_proto, [In] int device, [In] int islive, [In] int ch);

		[DispId(162)]
		int rtsp_mic_onoff([In] int ch, [In] int onoff);

		/// <summary>
		/// Both path and name are [In] BSTRs, copied one way. The int result is the retval.
		/// </summary>
		[DispId(163)]
		int StartLocalAVIBackup_FileName([In] int tStart, [In] int tEnd, [In][MarshalAs(UnmanagedType.BStr)] string bstrPath, [In][MarshalAs(UnmanagedType.BStr)] string bstrName, [In] int dvrch);

		[DispId(164)]
		int SetResolutionCheck([In] int type);

		[DispId(165)]
		int UseLowEndMultiMonitor([In] int type);

		[DispId(166)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string rtsp_getmacaddress([In] int ch);

		[DispId(167)]
		int rtsp_AudioTransfer([In] int ch, [In] int cmd);

		[DispId(168)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string rtsp_getsoftwareversion([In] int ch);

		[DispId(169)]
		int rtsp_getpermission([In] int ch);

		[DispId(170)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string rtsp_getchannelname([In] int ch);

		[DispId(171)]
		int rtsp_getdevicechannelname([In] int ch);

		[DispId(172)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string rtsp_getipbyspecoddns([In] int ch);

		[DispId(173)]
		int rtsp_get_protocolversion([In] int ch);

		[DispId(174)]
		int rtsp_get_useragenttype([In] int ch);

		[DispId(175)]
		int rtsp_robberybackup([In] int ch, [In] int cmd);

		[DispId(176)]
		int InitScreenPosition();

		[DispId(177)]
		int SetSequenceDwelltime([In] int sec);

		[DispId(178)]
		int rtsp_alarmout2([In] int ch, [In] int onoff, [In] int idx);

		[DispId(179)]
		int CloseFullScreen();

		/// <summary>
		/// Sixteen positional ints, one per ch parameter. There is no array form, so every one of
		/// the sixteen must be supplied on each call.
		/// </summary>
		[DispId(180)]
		int InitScreenPosition2([In] int ch1, [In] int ch2, [In] int ch3, [In] int ch4, [In] int ch5, [In] int ch6, [In] int ch7, [In] int ch8, [In] int ch9, [In] int ch10, [In] int ch11, [In] int ch12, [In] int ch13, [In] int ch14, [In] int ch15, [In] int ch16);

		[DispId(181)]
		int GetScreenPositionofChannel([In] int pos);

		/// <summary>
		/// ch_mask is a C# long, a 64-bit value, unlike the int-typed masks elsewhere in this
		/// interface. The native signature must take a 64-bit value in this position for the
		/// arguments after it to line up.
		/// </summary>
		[DispId(182)]
		int rtsp_searchtransfer2([In] int ch, [In] int begin_time, [In] int end_time, [In] int cmd, [In] int key_flag, [In] long ch_mask);

		/// <summary>
		/// The file name goes in as a BSTR, followed by two ints. The int result is the retval.
		/// </summary>
		[DispId(183)]
		int Capture2([In][MarshalAs(UnmanagedType.BStr)] string bsName, [In] int t, [In] int dlsFlag);

		[DispId(184)]
		int SetTimeFormat([In] int format);

		[DispId(185)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string rtsp_get_devicename([In] int ch);

		[DispId(186)]
		int rtsp_set_accessonly_oem([In] int ch, [In] int oem);

		[DispId(187)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string Version();

		[DispId(188)]
		int EreseScreen([In] int ch);

		[DispId(189)]
		int SingleChannel_RealSizeView([In] int yesno);

		[DispId(190)]
		int ListenMultiChAudio([In] int yesno);

		[DispId(191)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string rtsp_getipbyokddns([In] int ch);

		[DispId(192)]
		int rtsp_isnoauthority([In] int ch);

		[DispId(193)]
		int rtsp_setlivestreamtype([In] int ch, [In] int type);

		[DispId(194)]
		int rtsp_getlivestreamtype([In] int ch);

		[DispId(195)]
		int rtsp_setliveiframeonly([In] int ch, [In] int cmd);

		[DispId(196)]
		int rtsp_reqplaybackkeyframe([In] int ch, [In] int time);

		[DispId(197)]
		int rtsp_needthumbnailimage([In] int yesno);

		[DispId(198)]
		int rtsp_getthumbnailimage([In] int ch, [In] int buffer, [In] int width, [In] int height, [In] int bpp);

		[DispId(199)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string rtsp_getIpCamWebSetupAddress([In] int ch);

		[DispId(200)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string rtsp_getIpCamWebSetupPort([In] int ch);

		[DispId(201)]
		int rtsp_isIPDVR([In] int ch);

		/// <summary>
		/// The out arguments need no initialization before the call. buffer is typed as a single
		/// byte, so managed code sees only that one byte through it, while width, height and bpp
		/// each come back as an int.
		/// </summary>
		[DispId(202)]
		int zennomex_GetImageData([In] int ch, out byte buffer, out int width, out int height, out int bpp);

		/// <summary>
		/// A single out byte again, written by the native side. The int result is the retval.
		/// </summary>
		[DispId(203)]
		int zennomex_GetAudioData(out byte buffer);

		[DispId(204)]
		int zennomex_SetRGB32Render([In] int onoff);

		[DispId(205)]
		int zennomex_reqEventSystemLogDate([In] int type, [In] int time);

		[DispId(206)]
		int zennomex_reqEventSystemLog([In] int type, [In] int count, [In] int offset, [In] int date);

		[DispId(207)]
		int rtsp_reqDeviceID();

		[DispId(208)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string rtsp_getDeviceID();

		[DispId(209)]
		int rtsp_remoteexport([In] int ch_mask, [In] int begin_time, [In] int end_time, [In] int start);

		/// <summary>
		/// Same parameter list and order as rtsp_connect_login under a different DispId, so the two
		/// are told apart by slot and DispId, not by signature.
		/// </summary>
		[DispId(210)]
		int rtsp_forceconnect_login([In][MarshalAs(UnmanagedType.BStr)] string user_id, [In][MarshalAs(UnmanagedType.BStr)] string user_pwd, [In][MarshalAs(UnmanagedType.BStr)] string rtsp_addr, [In] int rtsp_port, [In] int rtp_proto, [In] int device, [In] int islive, [In] int ch);

		[DispId(211)]
		int zennomex_setscreenquality([In] int high_normal);

		[DispId(212)]
		int SetOSD_Resolution([In] int onoff);

		[DispId(213)]
		int rtsp_remoteexebackup([In] int ch_mask, [In] int begin_time, [In] int end_time, [In][MarshalAs(UnmanagedType.BStr)] string path, [In] int dls_type, [In] int dls_time, [In] int start);

		[DispId(214)]
		int rtsp_spotcontrol([In] int ch);

		[DispId(215)]
		int zennomex_setscreentransitiontype([In] int type);

		/// <summary>
		/// Seven positional ints with no marshalling attributes. Argument order must follow the
		/// declaration exactly.
		/// </summary>
		[DispId(216)]
		int rtsp_smartsearch([In] int ch, [In] int zone, [In] int sensitivity, [In] int interval, [In] int begin_time, [In] int end_time, [In] int cmd);

		[DispId(217)]
		int rtsp_getmotionimage([In] int ch, [In] int buffer, [In] int width, [In] int height, [In] int bpp);

		[DispId(218)]
		int zennomex_setlogoimage([In] int buffer, [In] int osd);

		[DispId(219)]
		int rtsp_setPopup([In] int ch_mask, [In] int port);

		/// <summary>
		/// Takes no arguments; the int result is the retval, and failure reported through the
		/// HRESULT becomes an exception.
		/// </summary>
		[DispId(220)]
		int rcmd_reboot();

		[DispId(221)]
		int rcmd_shutdown();

		/// <summary>
		/// The time is passed as a single int, in whatever form the native side expects.
		/// PcTimeToDvrTime above is the interface's own way to build such an int from calendar
		/// fields.
		/// </summary>
		[DispId(222)]
		int rcmd_setdatetime([In] int time);

		[DispId(223)]
		int GetFirstDrawCh();

		/// <summary>
		/// This is the last declared slot. Adding a member after it leaves every earlier vtable
		/// slot and DispId unchanged, as long as it matches the control's type library.
		/// </summary>
		[DispId(224)]
		int GetMaskOfDisplayCh();
	}
}
