/*
 * Builds the report server address, login and report list for the client. LoadConfig reads the
 * address and a domain:user:password string from the database parameters, swaps in the client's
 * server host, picks explicit or default network credentials, and rebuilds the report list from
 * the local XML file. Both UpdateConfiguration overloads write their changes first and then call
 * LoadConfig, so ServerURL, Credentials and GetReports show them only after that reload.
 */
using PSClientBase;
using PSSDB;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace SSRSUtils
{
    public class ReportsConfigurator
    {
        /// <summary>
        /// A relative name, so every load and save resolves it against the process's current
        /// directory.
        /// </summary>
        private readonly string config_file = "ReportConfig.xml";
        private SELRABEXDatabase f_db;
        private string f_url = "";
        private List<SSRSReport> f_lst_reports = new List<SSRSReport>();
        private NetworkCredential f_credential = CredentialCache.DefaultNetworkCredentials;

        public ReportsConfigurator(SELRABEXDatabase db)
        {
            f_db = db;
        }

        public SSRSReport[] GetReports()
        {
            return f_lst_reports.ToArray();
        }

        public void LoadConfig()
        {
            f_lst_reports.Clear();
            PSDBParamManager pm = f_db.CreateParamManager();            
            // These are reset first so values from an earlier load do not survive when the stored
            // string does not split into three parts.
            User = Password = Domain = "";

            f_url = pm.ReportURL;
            // Only the host is replaced, and the scheme and path of the stored URL are kept. This
            // is skipped when there is no client config or the URL is empty.
            if(PSClientConfig.Current != null && !string.IsNullOrEmpty(f_url))
            {
                var urldoc = new UriBuilder(pm.ReportURL);
                urldoc.Host = PSClientConfig.Current.ServerHost;
                f_url = urldoc.ToString();
            }

            String[] lst_credentials = pm.ReportCredentials.Split(':');            
            // The string must split into exactly three parts. A password containing ':' gives four
            // parts, which leaves all three fields empty and the default credentials in use.
            if(lst_credentials.Count() == 3)
            {
                Domain = lst_credentials[0];
                User = lst_credentials[1];
                Password = lst_credentials[2];
            }

            // Ошибка авторизации на стороне сервера отчетов (вероятно конфликт при одновременной аутентификации через NetworkCredential и UseDefaultCredential)
            // Unable to connect to the remote server at System.Net.HttpWebRequest.GetRequestStream
            // Решение: если параметры аутентификации НЕ(user, domain, password) то f_credential = System.Net.CredentialCache.DefaultNetworkCredentials
            if (Domain == "" || User == "" || Password == "") {
                f_credential = System.Net.CredentialCache.DefaultNetworkCredentials;
            } else {
                f_credential = new NetworkCredential(User, Password, Domain);
            }

            var document = XDocument.Load(config_file);
            // Each Report element, at any depth, must have SName, Name and Hide attributes, and
            // Hide must parse as true or false. A missing attribute or a bad value throws out of
            // LoadConfig after the list has been cleared, so the list is only partly rebuilt.
            foreach (var item in document.Root.Descendants("Report"))
            {
                SSRSReport report = new SSRSReport(item.Attribute("SName").Value);
                report.Name = item.Attribute("Name").Value;
                report.Hide = bool.Parse(item.Attribute("Hide").Value);

                // Parameters
                foreach (var param in item.Descendants("Parameter"))
                {
                    string paramname = param.Attribute("Name").Value;
                    // Enum.Parse is case-sensitive here, so the type attribute must match a
                    // RepParamType name exactly.
                    RepParamType ptype = (RepParamType) Enum.Parse(typeof (RepParamType), param.Attribute("type").Value);

                    report.AddParameter(paramname, ptype);
                }

                f_lst_reports.Add(report);
            }
        }

        public void UpdateConfiguration(PSDBReport rep_record)
        {
            XDocument document = XDocument.Load(config_file);
            foreach (var item in document.Root.Descendants("Report"))
            {
                var path = item.Attribute("SName").Value;
                // Elements are matched by the text after the last '/' of SName, so every element
                // whose file name equals the record's is updated.
                if(path.Substring(path.LastIndexOf('/') + 1) == rep_record.FileName)
                {
                    // Путь не задан в БД, берем его из конфигурационного файла
                    if(rep_record.Path == null)
                    {
                        rep_record.Path = path;
                        rep_record.Update();
                    } else {
                        item.SetAttributeValue("SName", rep_record.Path);
                    }

                    item.SetAttributeValue("Name", rep_record.Name);
                    // SetAttributeValue writes a bool as lowercase true or false, which bool.Parse
                    // in LoadConfig reads back.
                    item.SetAttributeValue("Hide", rep_record.Hide);
                }
            }

            document.Save(config_file);
            LoadConfig();
        }

        public void UpdateConfiguration(string url, NetworkCredential credentials)
        {
            PSDBParamManager pm = f_db.CreateParamManager();
            pm.ReportURL = url;
            // Stored as domain:user:password, the form LoadConfig splits. An empty part makes the
            // reload fall back to default credentials, and null credentials throw here.
            pm.ReportCredentials = String.Format("{0}:{1}:{2}", credentials.Domain, credentials.UserName, credentials.Password);
            LoadConfig();
        }

        public string ServerURL
        {
            get
            {
                return f_url;
            }
        }

        public NetworkCredential Credentials
        {
            get
            {
                return f_credential;
            }
        }

        public string Domain { get; private set; }
        public string User { get; private set; }
        public string Password { get; private set; }
    }
}
