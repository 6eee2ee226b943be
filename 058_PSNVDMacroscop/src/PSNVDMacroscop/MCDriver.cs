using System;
using System.Collections.Generic;
using DorbeNia;
using PS3Intrf;
using PSDeviceIntrf;

namespace PSNVDMacroscop
{
    /// <summary>
    /// Driver entry point: holds the host's allocators that sources use for frame data and builds
    /// cameras from ident strings.
    /// </summary>
    public sealed class MCDriver : IPSDeviceDriver
    {
        public IPSManagedAllocator ManagedAllocator { get; private set; }
        public IPSUnmanagedAllocator UnmanagedAllocator { get; private set; }

        public Guid ID
        {
            get { return new Guid("F1EF9824-889C-4EAF-A8E0-B5022BFB0CC7"); }
        }

        public string Name
        {
            get { return "Macroscop"; }
        }

        public bool IsServerEnumSupported
        {
            get { return false; }
        }

        /// <summary>
        /// The archive URL carries the speed, so play and the fast speeds are offered.
        /// </summary>
        public GalneNorButtons SliderButtons
        {
            get { return GalneNorButtons.PlayPause | GalneNorButtons.F1 | GalneNorButtons.F2 | GalneNorButtons.F4; }
        }

        public void Initialize()
        {
        }

        public void Deinitialize()
        {
        }

        public IEnumerable<IPSDeviceServer> EnumServers()
        {
            throw new NotSupportedException();
        }

        public IPSDeviceServer CreateServerFromIdent(string ident)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws UriFormatException for a malformed ident and FormatException from MCCamera for
        /// bad contents.
        /// </summary>
        public IPSDevice CreateDeviceFromIdent(string ident)
        {
            return new MCCamera(this, new Uri(ident));
        }

        public void SetAllocators(IPSManagedAllocator managed_allocator, IPSUnmanagedAllocator unmanaged_allocator)
        {
            ManagedAllocator = managed_allocator;
            UnmanagedAllocator = unmanaged_allocator;
        }
    }
}
