/*
 * Serves as the host-facing driver for Trassir cameras. The host passes in allocators through
 * SetAllocators and builds cameras from ident strings, which are parsed as URIs. Cameras then call
 * GetServer, which returns one shared TrassirServer per address, login and password, creating it
 * under a lock on first request. Deinitialize empties that cache, so later calls build fresh
 * servers. Server enumeration and server idents are refused with NotSupportedException.
 */
namespace PSNVDTrassir
{
    using System;
    using System.Collections.Generic;

    using DorbeNia;
    using PS3Intrf;
    using PSDeviceIntrf;

    /// <summary>
    /// Driver entry point: holds the host's allocators and one logged-in server per address and
    /// login, shared by all cameras of that server.
    /// </summary>
    public sealed class TrassirDriver : IPSDeviceDriver
    {
        /// <summary>
        /// Keyed by address, login and password joined with "|". Every read and write takes a lock
        /// on this dictionary itself.
        /// </summary>
        private Dictionary<string, TrassirServer> f_servers = new Dictionary<string, TrassirServer>();

        public IPSManagedAllocator ManagedAllocator { get; private set; }
        public IPSUnmanagedAllocator UnmanagedAllocator { get; private set; }

        public Guid ID
        {
            // Builds a new Guid from the same literal on each read, so the value never changes
            // between calls or runs.
            get { return new Guid("BFFA3E8C-EA70-4178-A02B-91BA897B7472"); }
        }

        public string Name
        {
            get { return "Trassir"; }
        }

        public bool IsServerEnumSupported
        {
            // False here agrees with EnumServers and CreateServerFromIdent, both of which throw
            // NotSupportedException.
            get { return false; }
        }

        /// <summary>
        /// ArchivePlay takes any speed, slow (negative) and fast.
        /// </summary>
        public GalneNorButtons SliderButtons
        {
            get { return GalneNorButtons.PlayPause | GalneNorButtons.S2 | GalneNorButtons.S4 | GalneNorButtons.F1 | GalneNorButtons.F2 | GalneNorButtons.F4; }
        }

        /// <summary>
        /// The server a camera belongs to, made on first use.
        /// </summary>
        public TrassirServer GetServer(TrassirCamera camera)
        {
            lock (f_servers)
            {
                // The password is part of the key, so cameras with the same address and login but
                // different passwords get separate servers and sessions. For example, address A,
                // login L and password P give the key "A|L|P".
                string key = String.Format("{0}|{1}|{2}", camera.ServerAddress, camera.Login, camera.Password);
                TrassirServer server;
                if (!f_servers.TryGetValue(key, out server))
                {
                    server = new TrassirServer(camera.ServerAddress, camera.Login, camera.Password);
                    f_servers.Add(key, server);
                }
                return server;
            }
        }

        public void Initialize()
        {
        }

        public void Deinitialize()
        {
            // Only drops the driver's references. Servers already returned to cameras remain in
            // their hands, and the next GetServer builds a new one.
            lock (f_servers)
                f_servers.Clear();
        }

        public IEnumerable<IPSDeviceServer> EnumServers()
        {
            throw new NotSupportedException();
        }

        public IPSDeviceServer CreateServerFromIdent(string ident)
        {
            throw new NotSupportedException();
        }

        public IPSDevice CreateDeviceFromIdent(string ident)
        {
            // The ident must be an absolute URI string; otherwise new Uri throws
            // UriFormatException before any camera is made.
            return new TrassirCamera(this, new Uri(ident));
        }

        public void SetAllocators(IPSManagedAllocator managed_allocator, IPSUnmanagedAllocator unmanaged_allocator)
        {
            // No null check; whatever the host passes is kept as is.
            ManagedAllocator = managed_allocator;
            UnmanagedAllocator = unmanaged_allocator;
        }
    }
}
