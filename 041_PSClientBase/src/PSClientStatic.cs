/*
 * Holds client-wide state in static members. These are a per-user settings folder created on first
 * use of the type, lazily built managers for remote and diagnostic servers, the logged-in user
 * with a password hash, and the shared database and parameter manager. Database and DBParamManager
 * share one lock, and Login and Logout rebuild or drop the parameter manager under that lock so it
 * follows the current user. NeedReload flags let callers mark parts of the client for refresh.
 * SetReloadParameters raises them all, and the Database getter clears its own flag by reopening
 * the database on the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;

using PSBase;
using SOLLERO;
using System.Net.NetworkInformation;
using PSSDB;


namespace PSClientBase
{
    public class PSClientStatic : PSStatic
    {
        public static readonly string UserConfigDir;

        /// <summary>
        /// Runs once, before any static member of the type is first used. Creating the folder here
        /// means later code can write into UserConfigDir without checking that it exists.
        /// </summary>
        static PSClientStatic()
        {
            // Resolves under the current user's roaming application-data folder, so each user
            // account gets its own settings folder.
            UserConfigDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"ZENDANIA\Nordavo\5\Client");
            if (!Directory.Exists(UserConfigDir))
            {
                Directory.CreateDirectory(UserConfigDir);
            }
        }

        public static PSClientConfig Config
        {
            get
            {
                return PSClientConfig.Current;
            }
        }

        private static PSClientContent f_content = null;
        private static PSRemoteSrvManager f_srv_manager = null;
        private static PSDiagnosticSrvManager f_diag_srv_manager = null;
        
        private static SELRABEXDatabase f_database = null;
        private static PSDBParamManager f_db_param_manager = null;
        

        /// <summary>
        /// Shared by Database, DBParamManager, Login and Logout so that the database and the
        /// parameter manager built from it change together. Monitor locks are re-entrant, which
        /// lets DBParamManager read Database while already holding this lock.
        /// </summary>
        private static object f_database_lock = new object();


        public static PSRemoteSrvManager ServerManager
        {
            get
            {
                // The manager is created once, but LoadServers runs on every read. Each access
                // therefore re-reads the server file and picks up edits made since the last call.
                if (f_srv_manager == null)
                {
                    f_srv_manager = new PSRemoteSrvManager();
                }
                f_srv_manager.LoadServers();
                return f_srv_manager;
            }
        }

        public static PSDiagnosticSrvManager DiagnosticSrvManager
        {
            get
            {
                // ReloadServers runs only when the manager is first created. It also starts the
                // manager's ping and alarm timers, so the first read of this property starts
                // background polling.
                if (f_diag_srv_manager == null)
                {
                    f_diag_srv_manager = new PSDiagnosticSrvManager();
                    f_diag_srv_manager.ReloadServers();
                }
                return f_diag_srv_manager;
            }
        }

        public static PSClientContent ClientContent
        {
            get
            {
                if (f_content == null)
                {
                    f_content = new PSClientContent();
                }
                return f_content;
            }
        }            

        public static PSACUser User
        {
            get;
            private set;
        }

        public static Byte[] PasswordHash
        {
            get;
            private set;
        }

        public static Boolean NeedReloadAdminControl { get; set; }
        public static Boolean NeedReloadSearchControl { get; set; }
        public static Boolean NeedReloadStatisticsControl { get; set; }
        public static Boolean NeedReloadViolationControl { get; set; }
        public static Boolean NeedReloadDatabase { get; set; }
        public static Boolean NeedServerReconnect { get; set; }
        public static Boolean NeedReloadReports { get; set; }
        public static Boolean NeedReloadQueues { get; set; }
        public static Boolean NeedReloadTitler { get; set; }

        /// <summary>
        /// Marks every part of the client for refresh. Each flag is cleared by whichever code
        /// checks it; Database clears NeedReloadDatabase itself.
        /// </summary>
        public static void SetReloadParameters()
        {
            NeedReloadAdminControl = true;
            NeedReloadSearchControl = true;
            NeedReloadStatisticsControl = true;
            NeedReloadViolationControl = true;
            NeedReloadDatabase = true;
            NeedServerReconnect = true;
            NeedReloadReports = true;
            NeedReloadQueues = true;
            NeedReloadTitler = true;
        }

        public static SELRABEXDatabase Database
        {
            get
            {
                lock (f_database_lock)
                {
                    // The flag is cleared before GetDatabase runs, so if that call throws, the old
                    // instance stays and no retry happens until the flag is raised again. Callers
                    // already holding a reference keep the previous instance after a reload.
                    if (f_database == null || NeedReloadDatabase)
                    {
                        NeedReloadDatabase = false;
                        f_database = GetDatabase(true);
                    }
                    return f_database;
                }
            }
        }

        public static PSDBParamManager DBParamManager
        {
            get
            {
                lock (f_database_lock)
                {
                    // Built once per login state: keyed to the user's ID when someone is logged
                    // in, otherwise unkeyed. Login replaces it and Logout clears it.
                    if (f_db_param_manager == null)
                    {
                        if (User != null)
                        {
                            f_db_param_manager = Database.CreateParamManager(User.ID);
                        }
                        else
                        {
                            f_db_param_manager = Database.CreateParamManager();                            
                        }
                    }
                    return f_db_param_manager;
                }
            }
        }


        public static void Login(PSACUser user, Byte[] password_hash)
        {
            if (user == null)
            {
                throw new ArgumentNullException("user");
            }
            if (password_hash == null)
            {
                throw new ArgumentNullException("password_hash");
            }

            // Both arguments are checked before anything is assigned, so a rejected call leaves
            // the previous user in place.
            User = user;
            PasswordHash = password_hash;

            lock (f_database_lock)
            {
                // Replaced even if one exists, so a previous user's parameters are not carried
                // over. Reading Database here may also reopen the database if NeedReloadDatabase
                // is set.
                f_db_param_manager = Database.CreateParamManager(User.ID);
            }
        }

        public static void Logout()
        {            
            // Only the user and the parameter manager are reset; the next DBParamManager read
            // builds an unkeyed manager.
            User = null;
            lock (f_database_lock)
            {
                f_db_param_manager = null;
            }
        }

        public static Boolean PingServer(String server)
        {
            try
            {
                Ping ping = new Ping();
                // Only literal IP addresses are accepted. A host name makes Parse throw, and every
                // exception is reported as false, the same as an unreachable host.
                IPAddress ipAddress = IPAddress.Parse(server);
                PingReply pingResult = ping.Send(ipAddress);
                return pingResult.Status == IPStatus.Success;
            }
            catch
            {
                return false;
            }
        }

        public static String ClientIP(String server_ip)
        {
            String ret_val = "127.0.0.1";
            List<string> hosts = Dns.GetHostEntry(Dns.GetHostName()).AddressList.Where(i => i.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork).ToArray().Select(i => i.ToString()).ToList();
            if (hosts.Count > 0 && !hosts.Contains(PSClientConfig.Current.ServerHost))
            {
                // Keeps everything up to and including the last dot. With no dot, LastIndexOf
                // gives -1, the prefix is empty, and the first local address matches.
                var ip_mask = server_ip.Substring(0, server_ip.LastIndexOf('.') + 1);
                ret_val = hosts.FirstOrDefault(i => i.StartsWith(ip_mask));
            }
            if (ret_val != null)
            {
                return ret_val;
            }
            return PSClientConfig.Current.ServerHost;
        }


    }
}
