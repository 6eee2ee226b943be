/*
 * Registers FalconEye with the host as a device driver. It supplies a fixed ID, name and slider
 * buttons, creates FalconEyeCamera objects from ident strings, and stores the allocators the host
 * hands it. Constructing it preloads the native SDK modules that match the process bitness, and
 * Initialize and Deinitialize bracket the SDK client's lifetime. Server enumeration is reported as
 * unsupported.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using PSDeviceIntrf;
using PS3Intrf;
using DorbeNia;

namespace LormeFen
{
    public sealed class FalconEyeDriver : IPSDeviceDriver
    {
        /// <summary>
        /// Builds a new Guid with the same fixed value on each call.
        /// </summary>
        public Guid ID
        {
            get { return new Guid(0x49E28849, 0xB125, 0x491D, 0xa9, 0xf3, 0x75, 0x3d, 0xea, 0xbb, 0x38, 0x09); }
        }

        public string Name
        {
            get { return "FalconEye"; }
        }

        /// <summary>
        /// Flags OR-ed together: play/pause plus F1, F2 and F4.
        /// </summary>
        public GalneNorButtons SliderButtons
        {
            get { return GalneNorButtons.PlayPause | GalneNorButtons.F1 | GalneNorButtons.F2 | GalneNorButtons.F4; }
        }

        /// <summary>
        /// Native modules for a 32-bit process, loaded in this order by LoadLibs.
        /// </summary>
        private static readonly string[] x86_libs = new string[]{
                    "x86\\json.dll",
                    "x86\\Infra.dll",
                    "x86\\Stream.dll",
                    "x86\\aacdec.dll",
                    "x86\\adpcmdec.dll",
                    "x86\\amrdec.dll",
                    "x86\\armenc32.dll",
                    "x86\\dhconfigsdk.dll",
                    "x86\\dhlog.dll",
                    "x86\\dhnetsdk.dll",
                    "x86\\dhplay.dll",
                    "x86\\g7221dec.dll",
                    "x86\\h264dec.dll",
                    "x86\\hevcdec.dll",
                    "x86\\IvsDrawer.dll",
                    "x86\\mjpegdec.dll",
                    "x86\\mp2dec.dll",
                    "x86\\mp3dec.dll",
                    "x86\\mpeg4dec.dll",
                    "x86\\mpeg4enc.dll",
                    "x86\\postproc.dll",
                    "x86\\svac_dec.dll",
                    "x86\\VTHStack.dll"
                    };
        /// <summary>
        /// The 64-bit set is not a renamed copy of the x86 list; for example, it adds
        /// NetFramework.dll, avnetsdk.dll and StreamSvr.dll.
        /// </summary>
        private static readonly string[] x64_libs = new string[]{
                    "x64\\NetFramework.dll",
                    "x64\\Json.dll",
                    "x64\\Infra.dll",
                    "x64\\Stream.dll",
                    "x64\\aacdec.dll",
                    "x64\\adpcmdec.dll",
                    "x64\\amrdec.dll",
                    "x64\\armenc64.dll",
                    "x64\\avnetsdk.dll",
                    "x64\\dhconfigsdk.dll",
                    "x64\\dhlog.dll",
                    "x64\\dhnetsdk.dll",
                    "x64\\dhplay.dll",
                    "x64\\h264dec.dll",
                    "x64\\mjpegdec.dll",
                    "x64\\mp2dec.dll",
                    "x64\\mp3dec.dll",
                    "x64\\mpeg4dec.dll",
                    "x64\\postproc.dll",
                    "x64\\StreamSvr.dll",
                    "x64\\VTHStack.dll"
                };


        /// <summary>
        /// SetLastError lets LoadLibs read the Win32 error code when a load fails, and CharSet.Ansi
        /// with LPStr passes the path as an ANSI string.
        /// </summary>
        [DllImport("kernel32", SetLastError = true, CharSet=CharSet.Ansi)]
        static extern IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPStr)]string lpFileName);

        public IPSManagedAllocator ManagedAllocator { get; private set; }
        public IPSUnmanagedAllocator UnmanagedAllocator { get; private set; }
        private object locker = new object();

        /// <summary>
        /// Every instance preloads the modules, so each FalconEyeEditor, which creates its own
        /// driver, loads them again; Windows counts these as extra references to the same modules.
        /// </summary>
        public FalconEyeDriver()
        {
            Trace.WriteLine(string.Format("FalconEyeDriver begin"));
            LoadLibs();
            Trace.WriteLine(string.Format("FalconEyeDriver end"));
        }

        /// <summary>
        /// Starts the SDK client and waits one second before returning. An SDK exception is
        /// rethrown as a plain Exception carrying only its message.
        /// </summary>
        public void Initialize()
        {
            try
            {
                SDK.NETClient.Init();
                Trace.WriteLine(string.Format("{0} {1} initialization NET client Falcone eye SDK.", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
                System.Threading.Thread.Sleep(1000);
            }
            catch (SDK.NETClientExcetion ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// All cleanup exceptions are swallowed, so this returns normally even if the SDK call
        /// throws.
        /// </summary>
        public void Deinitialize()
        {
            try
            {
                SDK.NETClient.Cleanup();
                Trace.WriteLine(string.Format("{0} {1} cleanup NET client Falcone eye SDK.", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            }
            catch { }
        }

        static void LoadLibs()
        {
            Trace.WriteLine(string.Format("{0} {1} begin", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
            lock (new object())
            {
                // Pointer size picks the list: 8 bytes means a 64-bit process and the x64 set;
                // anything else selects the x86 set.
                string[] libs = Marshal.SizeOf(typeof(IntPtr)) == 8
                    ? x64_libs
                    : x86_libs;

                foreach (var lib in libs)
                {
                    // Loading the modules up front means later DllImport calls naming dhnetsdk.dll
                    // bind to the copy already loaded into the process.
                    IntPtr res = LoadLibrary(lib);
                    if (res != IntPtr.Zero)
                    {
                        Trace.WriteLine(string.Format("loaded dll {0}, res {1}", lib, res));
                    }
                    else
                    {
                        // A failed load is only traced with its Win32 code; the loop moves on to
                        // the next module, and the constructor still completes.
                        int lastError = Marshal.GetLastWin32Error();
                        Trace.WriteLine(string.Format("error {0} to loaded dll {1}", lastError, lib));
                    }
                }
            }
            Trace.WriteLine(string.Format("{0} {1} end", DateTime.Now, new StackTrace().GetFrame(0).GetMethod()));
        }

        public void SetAllocators(IPSManagedAllocator managed_allocator, IPSUnmanagedAllocator unmanaged_allocator)
        {
            // Both allocators are required. A null argument leaves the earlier pair in place,
            // because the throw comes before any assignment.
            if (managed_allocator == null)
                throw new ArgumentNullException("managed_allocator");
            if (unmanaged_allocator == null)
                throw new ArgumentNullException("unmanaged_allocator");
            ManagedAllocator = managed_allocator;
            UnmanagedAllocator = unmanaged_allocator;
        }

        /// <summary>
        /// new Uri throws for a null or malformed ident before the camera constructor runs, so
        /// callers may see ArgumentNullException or UriFormatException as well as the camera's
        /// FormatException.
        /// </summary>
        public IPSDevice CreateDeviceFromIdent(string identificator)
        {
            return new FalconEyeCamera(this, new Uri(identificator));
        }

        public bool IsServerEnumSupported
        {
            get { return false;}
        }

        public IEnumerable<IPSDeviceServer> EnumServers()
        {
           throw new NotImplementedException();
        }

        public IPSDeviceServer CreateServerFromIdent(string ident)
        {
            throw new NotImplementedException();
        }

    }
}
