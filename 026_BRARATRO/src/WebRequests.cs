/*
 * Sends HTTP requests to a Front Office server. GetToken signs in with a SHA-1 hex digest of the
 * password and returns the response body, which is then passed to LogOut to end the session.
 * GetTerminalIDs runs an SQL query through the server's maintenance endpoint to list terminals
 * that are not deleted. GetToken records failures in the shared LastError property and returns
 * null; GetTerminalIDs tries three times and returns null if every attempt fails.
 */
using System;
using System.Net;
using System.Text;
using System.Security.Cryptography;
using System.IO;

//Отправка Web-запросов для Front Office

namespace BRARATRO
{
    internal static class WebRequests
    {
        /// <summary>
        /// Only GetToken writes this and nothing resets it, so it keeps the last token failure even
        /// after later successful calls.
        /// </summary>
        public static string LastError { get; private set; }

        public static string GetToken(string address, string login, string passw, int con_timeout)
        {
            try
            {
                var password = HashCode(passw);

                // HashCode returns uppercase hex, so ToLower sends 40 lowercase hex characters as
                // the pass value.
                var wRequestStr = (address + "/resto/api/auth?login=" + login + "&pass=" + password.ToLower());
                var cRequest = WebRequest.Create(wRequestStr);
                
                cRequest.Timeout = con_timeout;
                var cAnswer = cRequest.GetResponse().GetResponseStream();
                var rd = new StreamReader(cAnswer, Encoding.UTF8);
                string strFile = rd.ReadToEnd();
                return strFile;
            }
            catch (WebException ex)
            {
                LastError = "Ошибка получения токена: " + ex.Message;
                return null;
            }
        }

        public static void LogOut(string address, string token)
        {
            // A null or empty token sends no request; a WebException from GetResponse is not
            // caught here.
            if (!String.IsNullOrEmpty(token))
            {
                var cRequest = WebRequest.Create(address + "/resto/api/logout?key=" + token);
                cRequest.Timeout = 2000;
                cRequest.GetResponse().Close();
            }
        }

        private static string HashCode(string str)
        {
            // ASCIIEncoding turns each non-ASCII character into '?' before hashing, so passwords
            // that differ only in such characters give the same digest.
            var Buffer = new ASCIIEncoding().GetBytes(str);
            var sha = new SHA1CryptoServiceProvider();
            var HashByte = sha.ComputeHash(Buffer);
            // BitConverter gives text like "0A-1B-..."; removing the dashes leaves 40 uppercase
            // hex digits for the 20-byte hash.
            return BitConverter.ToString(HashByte).Replace("-", "");
        }

        /// <summary>
        /// Reads friendlyName and the deleted value from each row's XML for Terminal rows whose
        /// deleted column is 0. Each CASE returns NULL when the element carries a null attribute.
        /// </summary>
        private static string f_ids_web = "select (CASE WHEN CAST([xml] AS xml ).value('(/r/friendlyName/@null)[1]', 'varchar(1)') IS NULL THEN CAST([xml] AS xml ).value('(/r/friendlyName)[1]', 'nvarchar(255)') ELSE NULL END) AS name" +
",type,id" +
",  (CASE WHEN CAST([xml] AS xml ).value('(/r/deleted/@null)[1]', 'varchar(1)') IS NULL THEN CAST([xml] AS xml ).value('(/r/deleted)[1]', 'nvarchar(255)') ELSE NULL END) AS [deleted2] " +
"FROM  [entity] where type ='Terminal' and [deleted]=0";
        private static string f_idsweb_41 = "select (CASE WHEN CAST([xml] AS xml ).value('(/r/name/@null)[1]', 'varchar(1)') IS NULL THEN CAST([xml] AS xml ).value('(/r/name)[1]', 'nvarchar(255)') ELSE NULL END) AS name" +
",type,id" +
",  (CASE WHEN CAST([xml] AS xml ).value('(/r/deleted/@null)[1]', 'varchar(1)') IS NULL THEN CAST([xml] AS xml ).value('(/r/deleted)[1]', 'nvarchar(255)') ELSE NULL END) AS [deleted2] " +
"FROM  [entity] where type ='Terminal' and [deleted]=0";
        
        public static string GetTerminalIDs(string address, int port)
        {
            string TerminalList = null;
            var url = address + ":" + port + @"/resto/service/maintance/sql.jsp?sql=" + f_ids_web;
            
            // ii takes the values 0, 1 and 2, which gives three attempts. An exception moves on to
            // the next attempt, and success reaches the break.
            for (var ii = 0; ii <= 2; ii++)
            {
                try
                {
                    var cRequest = WebRequest.Create(url);
                    cRequest.Headers.Add("Accept-Language", "en");
                    cRequest.Timeout = 1000000;
                    const string user = "admin";
                    const string pwd = "<PASSWORD>";
                    string svcCredentials = user + ":" + pwd;
                    var cache = new CredentialCache {{new Uri(url), "Basic", new NetworkCredential(user, pwd)}};

                    cRequest.Credentials = cache;
                    // The explicit Authorization header sends Basic credentials with the first
                    // request, without waiting for a challenge from the server.
                    cRequest.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(svcCredentials)));
                    var cAnswer = cRequest.GetResponse().GetResponseStream();
                    var rd = new StreamReader(cAnswer, Encoding.UTF8);
                    TerminalList = rd.ReadToEnd();
                }
                catch (Exception)
                {
                    continue;
                }
                break;
            }
            return TerminalList;
        }
    }
}
