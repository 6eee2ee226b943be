/*
 * Loads the LTV network SDK and keeps one SDK login per distinct host, port, login and password,
 * shared by all cameras with those values. Initialize loads the native DLLs for the running
 * bitness, then starts the SDK; it must run before GetUserId calls the SDK. GetUserId logs in on a
 * cache miss and caches positive user ids in f_dic_login under f_lock. The SDK message callback
 * removes the cached id for types 0 and 1, so a later GetUserId logs in again. Deinitialize logs
 * out every cached id and cleans up the SDK.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

using PS3Intrf;
using PSDeviceIntrf;
using SELRABEX;
using DorbeNia;



namespace SELNOVIK
{
    public sealed class LTVDriver : IPSDeviceDriver
    {
        /// <summary>
        /// Key is "host:port:login:password", value is the SDK user id; only ids greater than zero
        /// are stored.
        /// </summary>
        private Dictionary<string, int> f_dic_login = new Dictionary<string, int>();
        /// <summary>
        /// Guards f_dic_login; internal, so other classes in the assembly can take the same lock.
        /// </summary>
        internal Object f_lock = new Object();

        /// <summary>
        /// Holds the result of NET_SDK_Init, so a failed init lets the next Initialize run the
        /// whole sequence again.
        /// </summary>
        bool f_sdk_init = false;
        /// <summary>
        /// Keeps the delegate passed to native code referenced from managed code, so the garbage
        /// collector does not collect it while the SDK can still call it.
        /// </summary>
        private DVR_NET_SDK.EXCEPTION_CALLBACK ExCallback;

        [DllImport("kernel32", EntryPoint = "LoadLibrary", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpFileName);

        /// <summary>
        /// Loaded one by one in this order by LoadLibs; the paths are relative, so LoadLibrary
        /// resolves them through the Windows DLL search order.
        /// </summary>
        static readonly string[] x64_libs = new string[]
        {
            "x64\\LTV\\ShareLib.dll" ,
            "x64\\LTV\\VADecoder.dll",
            "x64\\LTV\\glew32.dll",
            "x64\\LTV\\glut64.dll",
            "x64\\LTV\\avutil-55.dll",
            "x64\\LTV\\hi_mjpeg_dec_w64.dll",
            "x64\\LTV\\SDL2.dll",
            "x64\\LTV\\NetSocket.dll",
            "x64\\LTV\\Network.dll",
            "x64\\LTV\\OpensslSDK.dll",
            "x64\\LTV\\NatClientSDK.dll",
            "x64\\LTV\\IPTool_SearchAndNotify.dll",
            "x64\\LTV\\avcodec-57.dll",
            "x64\\LTV\\DVRTH264.dll",
            "x64\\LTV\\VideoDecodeSDK.dll",
            "x64\\LTV\\VideoDisplaySDK.dll",
            "x64\\LTV\\DVR_NET_SDK.dll"
        };

        static readonly string[] x86_libs = new string[]
        {
            "x86\\LTV\\ShareLib.dll",
            "x86\\LTV\\glew32.dll",
            "x86\\LTV\\glut32.dll" ,
            "x86\\LTV\\avutil-55.dll",
            "x86\\LTV\\avcodec-57.dll",
            "x86\\LTV\\SKF.dll",
            "x86\\LTV\\dll_skf.dll",
            "x86\\LTV\\NetSocket.dll" ,
            "x86\\LTV\\Network.dll" ,
            "x86\\LTV\\OpensslSDK.dll" ,
            "x86\\LTV\\NatClientSDK.dll",
            "x86\\LTV\\IPTool_SearchAndNotify.dll",
            "x86\\LTV\\swscale-4.dll",
            "x86\\LTV\\MediaDecoder.dll",
            "x86\\LTV\\VideoDisplaySDK.dll",
            "x86\\LTV\\DVR_NET_SDK.dll"
        };

        /// <summary>
        /// True when pointers are 4 bytes, meaning a 32-bit process.
        /// </summary>
        public static bool x86 = !(Marshal.SizeOf(typeof(IntPtr)) == 8);
        public bool IsInitialize
        {
            get
            {
                return f_sdk_init;
            }
        }
        /// <summary>
        /// Reads the cache without taking f_lock and without logging in; returns -1 when no entry
        /// exists for the camera's key.
        /// </summary>
        public int UserID(LTVCamera cam)
        {
            string key = string.Format("{0}:{1}:{2}:{3}", cam.Host, cam.Port, cam.Login, cam.Password);
            if (!f_dic_login.ContainsKey(key))
                return -1;
            return f_dic_login[key];
        }
        #region IPSDeviceDriver

        public IPSManagedAllocator ManagedAllocator { get; private set; }
        public IPSUnmanagedAllocator UnmanagedAllocator { get; private set; }

        public Guid ID
        {
            get { return new Guid("DEBE9F02-5AE2-4D42-BBC2-C442232F6872"); }
        }

        public bool IsServerEnumSupported
        {
            get { return false; }
        }

        public string Name
        {
            get { return "LTV"; }
        }

        public GalneNorButtons SliderButtons
        {
            get { return GalneNorButtons.PlayPause | GalneNorButtons.F1 | GalneNorButtons.F2 | GalneNorButtons.F4; }
        }

        /// <summary>
        /// The ident is expected in the form produced by LTVCamera.URI; a malformed one throws from
        /// Uri or from the camera constructor.
        /// </summary>
        public IPSDevice CreateDeviceFromIdent(string ident)
        {
            return new LTVCamera(this, new Uri(ident));
        }

        public IPSDeviceServer CreateServerFromIdent(string ident)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each cached id is logged out under the lock before the cache is cleared; the SDK cleanup
        /// runs after the lock is released.
        /// </summary>
        public void Deinitialize()
        {
            lock (f_lock)
            {
                foreach (KeyValuePair<string, int> pair in f_dic_login)
                {
                    DVR_NET_SDK.NET_SDK_Logout(pair.Value);
                }
                f_dic_login.Clear();
            }
            DVR_NET_SDK.NET_SDK_Cleanup();
        }
        /// <summary>
        /// A DLL that fails to load is only traced; the loop goes on and Initialize still calls
        /// NET_SDK_Init.
        /// </summary>
        static void LoadLibs()
        {
            string[] libraries = Marshal.SizeOf(typeof(IntPtr)) == 8 ? x64_libs : x86_libs;

            for (int i = 0; i < libraries.Length; i++)
            {
                Trace.WriteLine(string.Format("LTVDriver.LoadLibs: loading {0}...", libraries[i]));

                if (LoadLibrary(libraries[i]) == IntPtr.Zero)
                {
                    Trace.WriteLine(string.Format("LTVDriver: Failed to load {0}.", libraries[i]));
                }
                else
                    Trace.WriteLine(string.Format("LTVDriver: Loaded {0}.", libraries[i]));
            }
        }
        public IEnumerable<IPSDeviceServer> EnumServers()
        {
            throw new NotImplementedException();
        }

        public void Initialize()
        {
            if (!f_sdk_init)
            {
                // Loading comes first, so the SDK DLL is already in the process when the first
                // DVR_NET_SDK call is made.
                LoadLibs();
                f_sdk_init = DVR_NET_SDK.NET_SDK_Init();
                // These settings are applied whenever the block runs, even when NET_SDK_Init
                // returned false.
                DVR_NET_SDK.NET_SDK_SetConnectTime(1000, 1);
                DVR_NET_SDK.NET_SDK_SetReconnect(5000, true);
            }
        }
        public void SetAllocators(IPSManagedAllocator managed_allocator, IPSUnmanagedAllocator unmanaged_allocator)
        {
            ManagedAllocator = managed_allocator;
            UnmanagedAllocator = unmanaged_allocator;
        }
        #endregion

        /// <summary>
        /// Returns the cached id for the camera's key, or logs in and caches the result only when
        /// it is greater than zero. Zero or negative results are returned uncached, so every later
        /// call tries the login again. For example, a camera cam1, port 8000, login admin and empty
        /// password uses the key "cam1:8000:admin:".
        /// </summary>
        public int GetUserId(LTVCamera camera)
        {
            lock (f_lock)
            {
                int ret;
                string key = string.Format("{0}:{1}:{2}:{3}", camera.Host, camera.Port, camera.Login, camera.Password);
                if (f_dic_login.TryGetValue(key, out ret)) return ret;
                DVR_NET_SDK.NET_SDK_DEVICEINFO dev_info = new DVR_NET_SDK.NET_SDK_DEVICEINFO();
                // The port is cast to ushort, so values above 65535 wrap around; for example 70000
                // becomes 4464.
                ret = DVR_NET_SDK.NET_SDK_Login(camera.Host, (ushort)camera.Port, camera.Login, camera.Password, ref dev_info);
                // A new callback is created and registered after every login attempt, replacing
                // the delegate held in ExCallback.
                ExCallback = new DVR_NET_SDK.EXCEPTION_CALLBACK(ExceptionCallback);
                DVR_NET_SDK.NET_SDK_SetSDKMessageCallBack(0x00, IntPtr.Zero, ExCallback, new IntPtr[] { IntPtr.Zero });

                if (ret > 0)
                    f_dic_login.Add(key, ret);
                return ret;
            }
        }

        private void ExceptionCallback(uint dwType, int lUserID, int lHandle, IntPtr pUser)
        {
            // Type 0x001 logs the handle out first; both it and type 0x000 drop the cache entry
            // so the next GetUserId logs in again.
            if (dwType == 0x001)
            {
                DVR_NET_SDK.NET_SDK_Logout(lUserID);
            }
            if (dwType == 0x000 || dwType == 0x001)
            {
                // Runs on the SDK's callback thread, so it takes f_lock as GetUserId and Deinitialize
                // do for the same dictionary.
                lock (f_lock)
                {
                    // Reverse lookup by value; if the id is not cached, for example after
                    // Deinitialize cleared the cache, nothing is removed.
                    string key = f_dic_login.Where(m => m.Value == lUserID).Select(m => m.Key).FirstOrDefault();
                    if (key != null)
                    {
                        f_dic_login.Remove(key);
                    }
                }
            }
        }
    }
}
