using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DorbeNia;
using PS3Intrf;
using PSDeviceIntrf;
using RALSAVIK;

namespace PSNVDVeldedor
{
	/// <summary>
	/// Драйвер регистраторов VeldeDor. Calls the SDK in this process; its wrappers hand the SDK's data to the source
	/// whose call id the SDK passes back (HikSource.SDKHandles), as byte arrays.
	/// </summary>
	public sealed class HikDriver : IPSDeviceDriver
	{
		#region Private data members
		/// <summary>
		/// The IPC connection when the SDK runs in another process (a host the sources watch for ConnectionBroken); null
		/// while it runs here, which is the only mode this driver opens.
		/// </summary>
		internal IPCRemoteClient f_client;

		// Held here so the SDK's callbacks stay reachable for as long as the driver is.
		static readonly CHCNetSDK.REALDATACALLBACK s_real_data_callback = OnRealData;
		static readonly CHCNetSDK.PLAYDATACALLBACK s_play_data_callback = OnPlayData;
		#endregion

		#region IPSDeviceDriver
		public Guid ID
		{
			get { return new Guid("5C0E9A35-2B57-4F0B-9C40-7A46B3F1D2E8"); }
		}

		public string Name
		{
			get { return "Veldedor"; }
		}

		public IPSManagedAllocator ManagedAllocator { get; private set; }
		public IPSUnmanagedAllocator UnmanagedAllocator { get; private set; }

		public bool IsServerEnumSupported
		{
			get { return false; }
		}

		/// <summary>Archive speeds x1 to x16 (HikSource steps PlayM4 up from x1).</summary>
		public GalneNorButtons SliderButtons
		{
			get { return GalneNorButtons.PlayPause | GalneNorButtons.F1 | GalneNorButtons.F2 | GalneNorButtons.F4 | GalneNorButtons.F8 | GalneNorButtons.F16; }
		}

		public void Initialize()
		{
			if (!CHCNetSDK.NET_DVR_Init())
				throw HikException.GetLastError(true);
		}

		public void Deinitialize()
		{
			CHCNetSDK.NET_DVR_Cleanup();
		}

		public IEnumerable<IPSDeviceServer> EnumServers()
		{
			throw new NotSupportedException();
		}

		public IPSDeviceServer CreateServerFromIdent(string ident)
		{
			return HikServer.GetServer(this, new Uri(ident));
		}

		/// <summary>ident: hik://login:password@host:port/channel?FragmentFailedFromLiveAdvanceS=600</summary>
		public IPSDevice CreateDeviceFromIdent(string ident)
		{
			return new HikCamera(this, new Uri(ident));
		}

		public void SetAllocators(IPSManagedAllocator managed_allocator, IPSUnmanagedAllocator unmanaged_allocator)
		{
			ManagedAllocator = managed_allocator;
			UnmanagedAllocator = unmanaged_allocator;
		}
		#endregion

		#region SDK wrappers
		/// <summary>Live stream of the channel (main or sub stream); its data goes to the source of call_id. -1 with the error.</summary>
		public int NET_DVR_RealPlay_V30(int user_id, int channel, int call_id, bool low_quality, out Exception error)
		{
			var client_info = new CHCNetSDK.NET_DVR_CLIENTINFO
			{
				lChannel = channel,
				lLinkMode = low_quality ? unchecked((int)0x80000000) : 0,
				hPlayWnd = IntPtr.Zero
			};
			int handle = CHCNetSDK.NET_DVR_RealPlay_V30(user_id, ref client_info, s_real_data_callback, new IntPtr(call_id), 0);
			error = handle == -1 ? HikException.GetLastError(true) : null;
			return handle;
		}

		public int NET_DVR_PlayBackByTime(int user_id, int channel, DateTime start, DateTime end, out Exception error)
		{
			CHCNetSDK.NET_DVR_TIME
				nd_start = HikSource.DateTimeToNET_DVR_TIME(start),
				nd_end = HikSource.DateTimeToNET_DVR_TIME(end);
			int handle = CHCNetSDK.NET_DVR_PlayBackByTime(user_id, channel, ref nd_start, ref nd_end, IntPtr.Zero);
			error = handle == -1 ? HikException.GetLastError(true) : null;
			return handle;
		}

		public bool NET_DVR_SetPlayDataCallBack(int play_handle, int call_id, out Exception error)
		{
			bool result = CHCNetSDK.NET_DVR_SetPlayDataCallBack(play_handle, s_play_data_callback, (uint)call_id);
			error = result ? null : HikException.GetLastError(true);
			return result;
		}

		public bool NET_DVR_PlayBackControl(int play_handle, uint command, uint param, out Exception error)
		{
			uint out_value = 0;
			bool result = CHCNetSDK.NET_DVR_PlayBackControl(play_handle, command, param, ref out_value);
			error = result ? null : HikException.GetLastError(true);
			return result;
		}

		public bool NET_DVR_StopRealPlay(int real_handle)
		{
			return CHCNetSDK.NET_DVR_StopRealPlay(real_handle);
		}

		public bool NET_DVR_StopPlayBack(int play_handle)
		{
			return CHCNetSDK.NET_DVR_StopPlayBack(play_handle);
		}

		/// <summary>Recording files of the channel in [start, stop], or null when the search fails.</summary>
		public CHCNetSDK.NET_DVR_FIND_DATA[] SearchFiles(int user_id, int channel, DateTime start, DateTime stop)
		{
			return HikSource.SearchFiles(user_id, channel, start, stop);
		}
		#endregion

		#region SDK callbacks
		static byte[] Copy(IntPtr buffer, uint size)
		{
			var data = new byte[size];
			if (size > 0)
				Marshal.Copy(buffer, data, 0, (int)size);
			return data;
		}

		static void OnRealData(int real_handle, uint data_type, IntPtr buffer, uint size, IntPtr user)
		{
			HikSource.SDKHandles.RealCallBack(real_handle, data_type, Copy(buffer, size), user.ToInt32());
		}

		static void OnPlayData(int play_handle, uint data_type, IntPtr buffer, uint size, uint user)
		{
			HikSource.SDKHandles.PlayDataCallBack(play_handle, data_type, Copy(buffer, size), (int)user);
		}
		#endregion
	}
}
