using System;
using System.Collections.Generic;
using DorbeNia;
using iVMS5200;
using PS3Intrf;
using PSDeviceIntrf;

namespace WeldeTor
{
    /// <summary>
    /// Driver of cameras behind an iVMS5200 CMS. Its sources play into the window of the task (CurrentPlayHandle)
    /// through PlayM4 and report the archive position; they raise no frames.
    /// </summary>
    public sealed class BlzDriver : IPSDeviceDriver
    {
        readonly Dictionary<string, BlzServer> f_servers = new Dictionary<string, BlzServer>();

        public Guid ID
        {
            get { return new Guid("8E3B6F1A-52C4-4D7B-9A0E-3C6B1F2D4E57"); }
        }

        public string Name
        {
            get { return "iVMS5200"; }
        }

        public bool IsServerEnumSupported
        {
            get { return false; }
        }

        /// <summary>Archive speeds x1, x2 and x4 (BlzSource.SetSpeed).</summary>
        public GalneNorButtons SliderButtons
        {
            get { return GalneNorButtons.PlayPause | GalneNorButtons.F1 | GalneNorButtons.F2 | GalneNorButtons.F4; }
        }

        public IPSManagedAllocator ManagedAllocator { get; private set; }
        public IPSUnmanagedAllocator UnmanagedAllocator { get; private set; }

        public void Initialize()
        {
            if (!CShapeSDK.Init())
                throw new BlzException(string.Format("BlzDriver: Init\r\n Error SDK = '{0}'", CShapeSDK.GetLastError()));
        }

        public void Deinitialize()
        {
            lock (f_servers)
            {
                foreach (var server in f_servers.Values)
                    server.Logout();
                f_servers.Clear();
            }
            CShapeSDK.Free();
        }

        /// <summary>One server (and so one CMS login) per address and account of the URI (blz://login:password@host:port).</summary>
        public BlzServer GetServer(Uri uri)
        {
            string[] user = uri.UserInfo.Split(new[] { ':' }, 2);
            string login = Uri.UnescapeDataString(user[0]), password = user.Length > 1 ? Uri.UnescapeDataString(user[1]) : "";
            string key = string.Join("\n", uri.Host, uri.Port, login, password);
            lock (f_servers)
            {
                if (!f_servers.TryGetValue(key, out BlzServer server))
                    f_servers[key] = server = new BlzServer(this, uri.Host, uri.Port, login, password);
                return server;
            }
        }

        public IEnumerable<IPSDeviceServer> EnumServers()
        {
            throw new NotSupportedException();
        }

        public IPSDeviceServer CreateServerFromIdent(string ident)
        {
            return GetServer(new Uri(ident));
        }

        /// <summary>ident: blz://login:password@host:port/?chID=N</summary>
        public IPSDevice CreateDeviceFromIdent(string ident)
        {
            return new BlzCamera(this, new Uri(ident));
        }

        public void SetAllocators(IPSManagedAllocator managed_allocator, IPSUnmanagedAllocator unmanaged_allocator)
        {
            ManagedAllocator = managed_allocator;
            UnmanagedAllocator = unmanaged_allocator;
        }
    }
}
