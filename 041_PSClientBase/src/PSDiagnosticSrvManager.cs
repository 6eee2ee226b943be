/*
 * Tracks diagnostic servers listed in an XML file in the working directory and polls each one over
 * HTTP on port 19996. ReloadServers reads the file into a concurrent dictionary keyed by host IP.
 * It then starts two repeating timers that send ping and alarmflag requests to every server, and
 * each reply updates that server's availability or alarm state and raises ReqStatusCompleted.
 * UpdateServerInfo and DeleteServer edit the file, with only the former reloading the list
 * afterwards. SendRequest offers a blocking call with query parameters and a timeout, and Stop
 * halts both timers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Timers;
using System.Xml.Linq;
using System.IO;
using System.Net;
using PSClientBase;
using APIResponseParser;
using System.Web;
using System.Collections.Specialized;

namespace PSClientBase
{
    /// <summary>
    /// Value type: copies read from Servers or from the dictionary do not change the stored entry,
    /// which is why updates go through AddOrUpdate.
    /// </summary>
    public struct DiagnosticServer
    {
        public String ID { get; set; }
        public String Name { get; set; }
        public String Address { get; set; }
        public String IP { get; set; }
        public String Division { get; set; }
        public String Region { get; set; }
        /// <summary>
        /// Null means the alarm state is unknown: either the server has not been polled yet or the
        /// last alarmflag request failed.
        /// </summary>
        public Boolean? IsAlarm { get; set; }
        public Boolean IsAPIEnabled { get; set; }
        /// <summary>
        /// Availability wins over alarm: an unreachable API shows the not-available icon whatever
        /// IsAlarm holds. A reachable server shows the alarm icon only when IsAlarm is true, and an
        /// empty path otherwise.
        /// </summary>
        public String IconState {
            get
            {
                var ret_val = "";
                if(!IsAPIEnabled)
                {
                    ret_val = "Icons/not_available.png";
                }
                else if(IsAlarm.HasValue)
                {
                    if (IsAlarm.Value)
                    {
                        ret_val = "Icons/alarm.ico";
                    }
                }
                return ret_val;
            }
        }

        public override string ToString()
        {
            var ret_val = "";
            if (!String.IsNullOrEmpty(Name))
            {
                ret_val = Name;
            }
            if (!String.IsNullOrEmpty(IP))
            {
                ret_val += String.Format(" ({0})", IP);
            }
            return ret_val;
        }
    }

    public sealed class PSDiagnosticSrvManager
    {
        /// <summary>
        /// A relative path, so the file is read and written in the process's current directory.
        /// </summary>
        private const String FILE_SERVERS = "PSDiagnosticServers.xml";        
        
        private const Int32 INTERVAL_PING_SEC = 10;     //интервал проверки доступности серверов в секундах
        private const Int32 INTERVAL_ALARM_SEC = 10;    //интервал проверки наличия ошибок на серверах в секундах        

        private Timer f_timer_ping;
        private Timer f_timer_alarm;        

        /// <summary>
        /// Returns a name-sorted snapshot; polls that finish later do not change an array already
        /// returned.
        /// </summary>
        public DiagnosticServer[] Servers
        {
            get
            {
                return f_dic_servers.Values.OrderBy(i => i.Name).ToArray();
            }
        }

        public delegate void APIEventHandler(APIResponse resp);
        public event APIEventHandler ReqCompleted;
        public event APIEventHandler ReqStatusCompleted;

        /// <summary>
        /// Keyed by the file's Host attribute, which is also the IP that replies carry, so each
        /// response finds its server by resp.IP. It is concurrent because timer ticks and request
        /// completions reach it from pool threads.
        /// </summary>
        private ConcurrentDictionary<String, DiagnosticServer> f_dic_servers = new ConcurrentDictionary<string, DiagnosticServer>();
        private ResponseParser f_parser = new ResponseParser();

        public PSDiagnosticSrvManager()
        {            
        }

        public void Stop()
        {
            if (f_timer_ping != null && f_timer_ping.Enabled)
            {
                f_timer_ping.Stop();
                f_timer_ping.Close();
            }
            f_timer_ping = null;

            if (f_timer_alarm != null && f_timer_alarm.Enabled)
            {
                f_timer_alarm.Stop();
                f_timer_alarm.Close();
            }
            f_timer_alarm = null;
        }

        private void StartPingServers(Int32 interval)
        {
            // A running timer is reused rather than replaced, so repeated calls do not stack extra
            // Elapsed handlers. Stop nulls the timers, so the next start builds fresh ones.
            if (f_timer_ping == null || !f_timer_ping.Enabled)
            {
                f_timer_ping = new Timer(interval * 1000);
                f_timer_ping.AutoReset = true;
                f_timer_ping.Elapsed += F_timer_ping_Elapsed;
                f_timer_ping.Start();
            }

            // Runs one round immediately so state appears without waiting a full interval. Sender
            // and arguments are null, which the handler never reads.
            F_timer_ping_Elapsed(null, null);            
        }

        private void F_timer_ping_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Each request is fire-and-forget and a round does not wait for replies. A slow server
            // can therefore still have requests outstanding when the next tick comes.
            foreach(var item in f_dic_servers)
            {
                SendRequestAsync(item.Value.IP, APIActions.ping);
            }
        }

        private void StartAlarmChecker(Int32 interval)
        {
            if (f_timer_alarm == null || !f_timer_alarm.Enabled)
            {
                f_timer_alarm = new Timer(interval * 1000);
                f_timer_alarm.AutoReset = true;
                f_timer_alarm.Elapsed += F_timer_alarm_Elapsed;
                f_timer_alarm.Start();
            }

            F_timer_alarm_Elapsed(null, null);
        }

        private void F_timer_alarm_Elapsed(object sender, ElapsedEventArgs e)
        {
            foreach (var item in f_dic_servers)
            {
                SendRequestAsync(item.Value.IP, APIActions.alarmflag);
            }
        }

        /// <summary>
        /// An async void method, so callers cannot await it and the outcome arrives only through
        /// RequestCompleted. Network and parse errors are caught into resp.Error, so
        /// RequestCompleted runs for every non-empty IP. Continuations may run on a thread-pool
        /// thread, so event handlers that touch UI must marshal back to it.
        /// </summary>
        public async void SendRequestAsync(String ip, APIActions action)
        {
            if(String.IsNullOrEmpty(ip))
            {
                return;
            }
            APIResponse resp = new APIResponse { IP = ip, Action = action };
            try
            {
                var http_req = (HttpWebRequest)WebRequest.Create(new Uri(String.Format("http://{0}:19996/{1}", ip, action)));
                http_req.Method = "GET";

                var response = await http_req.GetResponseAsync();
                var httpResponse = (HttpWebResponse)response;
                using (var streamResponse = httpResponse.GetResponseStream())
                using (var streamReader = new StreamReader(streamResponse))
                {
                    var responseFromServer = streamReader.ReadToEnd();
                    // The parser fills resp in place, keeping the IP and action already set on it.
                    f_parser.Parse(responseFromServer, ref resp);
                }
                httpResponse.Close();
            }
            catch (Exception ex)
            {
                resp.Error = ex.Message;
            }
            RequestCompleted(resp);
        }

        /// <summary>
        /// Applies a reply to the stored server. A ping sets IsAPIEnabled to whether the request
        /// succeeded; an alarmflag sets IsAlarm from the returned data, or to null on error.
        /// ReqStatusCompleted is raised for every reply, including failed ones and other actions.
        /// </summary>
        private void RequestCompleted(APIResponse resp)
        {
            var fail = !String.IsNullOrEmpty(resp.Error);
            DiagnosticServer srv;
            if (resp.Action == APIActions.ping)
            {
                if (f_dic_servers.TryGetValue(resp.IP, out srv))
                {
                    // srv is a struct copy; AddOrUpdate applies the change to the current entry.
                    srv.IsAPIEnabled = !fail;
                    // The update delegate decides the stored value. The new-entry argument applies
                    // only if the server was removed between TryGetValue and this call.
                    f_dic_servers.AddOrUpdate(resp.IP, new DiagnosticServer() { IP = resp.IP, IsAPIEnabled = true },
                    (key, oldValue) => { oldValue.IsAPIEnabled = !fail; return oldValue; });
                }
                // A server missing from the list was deleted (or is being reloaded) while the request was out:
                // its late reply adds nothing.
            }
            else if (resp.Action == APIActions.alarmflag)
            {
                if (f_dic_servers.TryGetValue(resp.IP, out srv))
                {
                    if (!fail)
                    {
                        // resp.Data must be a boxed Boolean or null. The cast to Boolean? unboxes
                        // either one, and any other type throws.
                        srv.IsAlarm = (Boolean?)resp.Data;
                    }
                    else
                    {
                        srv.IsAlarm = null;
                    }
                    // The lambda copies the IsAlarm just computed onto the current entry, leaving
                    // IsAPIEnabled as a concurrent ping reply may have set it.
                    f_dic_servers.AddOrUpdate(resp.IP, new DiagnosticServer() { IP = resp.IP }, (key, oldValue) => { oldValue.IsAlarm = srv.IsAlarm; return oldValue; });
                }
            }
            if (ReqStatusCompleted != null)
            {
                ReqStatusCompleted(resp);
            }
        }

        #region Sync methods
        public APIResponse SendRequest(String ip, APIActions action, Dictionary<String, String> pars = null, Int32 timeout_sec = 10)
        {
            APIResponse resp = new APIResponse { IP = ip, Action = action };

            try
            {
                var url = new UriBuilder(Uri.UriSchemeHttp, ip, 19996, action.ToString());
                if (pars != null)
                {
                    // ParseQueryString on an empty string gives a collection whose ToString
                    // encodes its keys and values for a URL.
                    NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);

                    foreach (var item in pars)
                    {
                        query[item.Key] = item.Value;
                    }

                    url.Query = query.ToString();
                }

                var http_req = (HttpWebRequest)WebRequest.Create(url.Uri);
                http_req.Method = "GET";
                http_req.Timeout = timeout_sec * 1000;
                
                var httpResponse = (HttpWebResponse)http_req.GetResponse();
                using (var streamResponse = httpResponse.GetResponseStream())
                using (var streamReader = new StreamReader(streamResponse))
                {
                    var responseFromServer = streamReader.ReadToEnd();
                    f_parser.Parse(responseFromServer, ref resp);
                }
                httpResponse.Close();
            }
            catch (Exception ex)
            {
                resp.Error = ex.Message;
            }            
            return resp;
        }
        #endregion

        #region MANAGE SERVERS METHODS

        /// <summary>
        /// Replaces the whole list from the file, so runtime IsAPIEnabled and IsAlarm values are
        /// dropped and rebuilt by the next polls. Missing attributes read as empty strings, and a
        /// duplicate Host keeps the first element because TryAdd leaves an existing key alone.
        /// Errors loading the file itself propagate to the caller.
        /// </summary>
        public void ReloadServers()
        {
            if (!CheckConfigFile())
            {
                return;
            }
            // Cleared before loading, so late replies for servers not yet re-added are ignored by
            // RequestCompleted.
            f_dic_servers.Clear();
            var doc = XDocument.Load(FILE_SERVERS);
            var elements = doc.Root.Elements("Server").ToArray();
            foreach (var item in elements)
            {
                try
                {
                    var host = item.Attribute("Host") == null ? "" : item.Attribute("Host").Value;
                    var name = item.Attribute("Name") == null ? "" : item.Attribute("Name").Value;                    
                    var id = item.Attribute("ID") == null ? "" : item.Attribute("ID").Value;
                    var division = item.Attribute("Division") == null ? "" : item.Attribute("Division").Value;
                    var region = item.Attribute("Region") == null ? "" : item.Attribute("Region").Value;
                    var address = item.Attribute("Address") == null ? "" : item.Attribute("Address").Value;

                    var diag_srv = new DiagnosticServer() { ID = id, Name = name, IP = host, Division = division, Region = region, Address = address };
                    f_dic_servers.TryAdd(host, diag_srv);
                }
                catch { }
            }
            // Starts the timers if they are not running and polls all servers immediately.
            UpdateServersData();
        }

        public void UpdateServersData()
        {
            StartPingServers(INTERVAL_PING_SEC);
            StartAlarmChecker(INTERVAL_ALARM_SEC);
        }

        /// <summary>
        /// Matches the file entry whose Host equals info.IP. An unmatched IP appends a new Server
        /// element, and a match overwrites all six attributes. After saving, the list is reloaded,
        /// which resets status for every server.
        /// </summary>
        public void UpdateServerInfo(APIObjInfo info)
        {
            if (!CheckConfigFile())
            {
                return;
            }

            var doc = XDocument.Load(FILE_SERVERS);
            var el = doc.Root.Elements("Server").Where(i => i.Attribute("Host").Value == info.IP).FirstOrDefault();
            if (el == null)
            {
                el = new XElement("Server",
                    new XAttribute("Host", info.IP),
                    new XAttribute("ID", info.ID),
                    new XAttribute("Name", info.Name),                    
                    new XAttribute("Division", info.Division),
                    new XAttribute("Region", info.Region),
                    new XAttribute("Address", info.Address));
                doc.Root.Add(el);
            }
            else
            {
                el.Attribute("Host").Value = info.IP;
                el.Attribute("ID").Value = info.ID;
                el.Attribute("Name").Value = info.Name;                
                el.Attribute("Division").Value = info.Division;
                el.Attribute("Region").Value = info.Region;
                el.Attribute("Address").Value = info.Address;
            }
            doc.Save(FILE_SERVERS);            

            ReloadServers();
        }

        /// <summary>
        /// Removes each given IP from both the file and the live dictionary, saving once at the
        /// end. IPs absent from either are skipped silently. No reload follows, so the remaining
        /// entries keep their status.
        /// </summary>
        public void DeleteServer(params String[] ident_ip)
        {
            if (!CheckConfigFile())
            {
                return;
            }
            var doc = XDocument.Load(FILE_SERVERS);
            foreach (var item in ident_ip)
            {
                var el = doc.Root.Elements("Server").Where(i => i.Attribute("Host").Value == item).FirstOrDefault();
                if (el != null)
                {
                    el.Remove();
                }
                DiagnosticServer srv;
                f_dic_servers.TryRemove(item, out srv);
            }
            doc.Save(FILE_SERVERS);
        }

        
        #endregion
        
        #region PRIVATE METHODS

        /// <summary>
        /// Returns false only if creating a missing file throws; an existing file's content is not
        /// checked.
        /// </summary>
        private Boolean CheckConfigFile()
        {
            try
            {
                if (!File.Exists(FILE_SERVERS))
                {
                    CreateDocConfig();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        private void CreateDocConfig()
        {
            var doc = new XDocument(
                new XElement("DiagnosticServers",
                    CreateDefaultElement()
                )
            );
            doc.Save(FILE_SERVERS);
        }

        /// <summary>
        /// Seeds a new file with one loopback entry. Reading PSClientStatic.Database here may open
        /// the shared database.
        /// </summary>
        private XElement CreateDefaultElement()
        {
            var pos = PSClientStatic.Database.ActivePOSObject;
            return new XElement("Server",
                new XAttribute("Host", "127.0.0.1"),
                new XAttribute("ID", ""),
                new XAttribute("Name", ""),
                new XAttribute("Division", ""),
                new XAttribute("Region", ""),
                new XAttribute("Address", ""));
        }
        
        #endregion
    }
}
