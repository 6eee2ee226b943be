/*
 * Device driver entry for Domination channels: it turns ident strings into DomCamera objects and
 * holds the managed allocator that DomSource uses for every frame buffer. SetAllocators therefore
 * has to be called before a source receives frames. Server enumeration and server idents are
 * unsupported, and Initialize and Deinitialize do nothing.
 */
using PS3Intrf;
using PSDeviceIntrf;
using DorbeNia;
using System;
using System.Collections.Generic;

namespace PSNVDDomination
{
    public sealed class DomDriver : IPSDeviceDriver
    {
        public IPSManagedAllocator ManagedAllocator { get; private set; }
        public IPSUnmanagedAllocator UnmanagedAllocator { get; private set; }
        public Guid ID
        {
            get { return new Guid("B8A836C3-E7F6-4002-A172-BC9586845165"); }
        }

        public bool IsServerEnumSupported
        {
            get { return false; }
        }

        public string Name
        {
            get { return "Domination"; }
        }

        public GalneNorButtons SliderButtons
        {
            get { return GalneNorButtons.PlayPause | GalneNorButtons.F1 | GalneNorButtons.F2 | GalneNorButtons.F4; }
        }

        /// <summary>
        /// The ident must parse as an absolute URI in the layout that DomCamera.URI produces. Bad
        /// text fails in the Uri constructor, or in DomCamera with a format or range exception.
        /// </summary>
        public IPSDevice CreateDeviceFromIdent(string ident)
        {
            return new DomCamera(this, new Uri(ident));
        }

        public IPSDeviceServer CreateServerFromIdent(string ident)
        {
            throw new NotSupportedException();
        }

        public void Deinitialize()
        {

        }

        public IEnumerable<PSDeviceIntrf.IPSDeviceServer> EnumServers()
        {
            throw new NotSupportedException();
        }

        public void Initialize()
        {
        }

        public void SetAllocators(IPSManagedAllocator managed_allocator, IPSUnmanagedAllocator unmanaged_allocator)
        {
            ManagedAllocator = managed_allocator;
            UnmanagedAllocator = unmanaged_allocator;
        }
    }
}
