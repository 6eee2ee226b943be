/*
 * Keeps the remote servers the client can connect to in an XML file in the working directory, with
 * each password stored encrypted. LoadServers makes sure the file exists and has an entry for the
 * configured server host. It then rebuilds a dictionary keyed by host and marks that host as
 * active. UpdateServerInfo writes one entry back with its password encrypted and reloads, while
 * DeleteServer removes an entry from the file only.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

using SELRABEX;

namespace PSClientBase
{
    /// <summary>
    /// Value type. Password holds the decrypted text once loaded, and IsActive is computed at load
    /// time rather than read from the file.
    /// </summary>
    public struct RemoteServer
    {
        public String Name { get; set; }
        public String IP { get; set; }
        public String Login { get; set; }
        public String Password { get; set; }        
        public Boolean IsActive { get; set; }

        public override string ToString()
        {
            var ret_val = "";
            if(!String.IsNullOrEmpty(Name))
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

    public sealed class PSRemoteSrvManager
    {
        private const String file = "PSRemoteServers.xml";

        public RemoteServer[] Servers
        {
            get
            {
                return f_dic_servers.Values.OrderBy(i => i.Name).ToArray();
            }
        }

        /// <summary>
        /// A plain Dictionary, rebuilt on each LoadServers call; PSClientStatic.ServerManager calls
        /// LoadServers on every read.
        /// </summary>
        private Dictionary<String, RemoteServer> f_dic_servers = new Dictionary<String, RemoteServer>();
        private readonly String key = "YOUR_ENCRYPTION_KEY";
    

        public PSRemoteSrvManager()
        {
        }

        /// <summary>
        /// The configured server host is added to the file first if absent, so a successful load
        /// always includes it. Entries that fail to parse, or that repeat a host already added
        /// (Dictionary.Add throws on a duplicate), are skipped.
        /// </summary>
        public void LoadServers()
        {
            if (!CheckConfigFile())
            {
                return;
            }
            CheckServerElement(PSClientConfig.Current.ServerHost);
            f_dic_servers.Clear();
            var doc = XDocument.Load(file);
            var elements = doc.Root.Elements("Server").ToArray();
            foreach (var item in elements)
            {
                try
                {
                    var host = item.Attribute("Host") == null ? "" : item.Attribute("Host").Value;
                    var name = item.Attribute("Name") == null ? "" : item.Attribute("Name").Value;
                    var login = item.Attribute("Login") == null ? "" : item.Attribute("Login").Value;
                    var password = "";
                    if (item.Attribute("Password") != null && item.Attribute("Password").Value != "")
                    {                        
                        var temp_pass = CryptoUtils.DecryptMD5KeyPassword(item.Attribute("Password").Value, key).Replace(host, "");                       
                        if (!String.IsNullOrEmpty(temp_pass))
                        {
                            password = temp_pass;
                        }
                    }
                    var srv = new RemoteServer() { Name = name, IP = host, Login = login, Password = password, IsActive = PSClientConfig.Current.ServerHost == host };
                    f_dic_servers.Add(host, srv);
                }
                catch { }
            }
        }

        /// <summary>
        /// Matches the entry whose Host equals server.IP; a new host is appended and an existing
        /// one overwritten. An empty password is saved as an empty attribute rather than encrypted,
        /// and LoadServers reads it back as no password.
        /// </summary>
        public void UpdateServerInfo(RemoteServer server)
        {
            if (!CheckConfigFile())
            {
                return;
            }
            var doc = XDocument.Load(file);
            var el = doc.Root.Elements("Server").Where(i => i.Attribute("Host").Value == server.IP).FirstOrDefault();            
            var pass = "";
            if (server.Password != "")
            {
                pass = CryptoUtils.CreateMD5KeyPassword(server.IP + server.Password, key);
            }
            if (el == null)
            {                
                el = new XElement("Server",
                    new XAttribute("Host", server.IP),
                    new XAttribute("Name", server.Name),
                    new XAttribute("Login", server.Login),
                    new XAttribute("Password", pass));
                doc.Root.Add(el);
            }
            else
            {
                el.Attribute("Host").Value = server.IP;
                el.Attribute("Name").Value = server.Name;
                el.Attribute("Login").Value = server.Login;
                // An entry may lack the Password attribute; adding it first lets the assignment
                // below succeed.
                if(el.Attribute("Password") == null)
                {
                    el.Add(new XAttribute("Password", ""));
                }
                el.Attribute("Password").Value = pass;
            }
            doc.Save(file);
            LoadServers();
        }

        /// <summary>
        /// Edits only the file; the dictionary keeps the server until the next LoadServers.
        /// Deleting the configured host does not last, because LoadServers re-adds a default entry
        /// for it.
        /// </summary>
        public void DeleteServer(String ident_ip)
        {
            if (!CheckConfigFile())
            {
                return;
            }
            var doc = XDocument.Load(file);
            var el = doc.Root.Elements("Server").Where(i => i.Attribute("Host").Value == ident_ip).FirstOrDefault();
            if (el != null)
            {
                el.Remove();
                doc.Save(file);
            }
        }       

        #region PRIVATE METHODS

        /// <summary>
        /// Returns false only when creating a missing file fails.
        /// </summary>
        private Boolean CheckConfigFile()
        {
            try
            {
                if (!File.Exists(file))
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
                new XElement("RemoteServers",
                    CreateDefaultElement()
                )
            );
            doc.Save(file);
        }

        /// <summary>
        /// Default entry for the configured server host, with a fixed name and login and an empty
        /// password.
        /// </summary>
        private XElement CreateDefaultElement(String ip = null)
        {
            return new XElement("Server",
                new XAttribute("Host", PSClientConfig.Current.ServerHost),
                new XAttribute("Name", "Сервер"),
                new XAttribute("Login", "Администратор"),
                new XAttribute("Password", ""));
        }

        /// <summary>
        /// Adds a default element only when no Server element has Host equal to ident, and saves
        /// the file only in that case.
        /// </summary>
        private void CheckServerElement(String ident)
        {
            var doc = XDocument.Load(file);
            var el = doc.Root.Elements("Server").Where(i => i.Attribute("Host").Value == ident).FirstOrDefault();
            if (el == null)
            {
                el = CreateDefaultElement(ident);
                doc.Root.Add(el);
                doc.Save(file);
            }
        }
        #endregion
    }
}
