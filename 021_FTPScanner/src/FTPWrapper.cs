/*
 * Wraps the FTP calls that FTPSource needs against one server root: test, list, download, rename
 * and delete. Each call builds a fresh FtpWebRequest from the stored URI, credentials and SSL
 * flag, since a request object serves only one response; the ftp field just holds the latest one.
 * Paths are joined to the root with a single slash, and downloads go through a WebClient subclass
 * that applies the same SSL flag.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.Text;

namespace FTPScanner
{
    public class FTPWrapper
    {
        NetworkCredential f_credential;
        string f_uri = "";
        FtpWebRequest ftp;
        List<string> f_lst_files = new List<string>();
        bool f_use_ssl;

        public FTPWrapper(string ftpUri, NetworkCredential credential, bool use_ssl)
        {
            f_uri = ftpUri;
            f_credential = credential;
            f_use_ssl = use_ssl;
        }

        /// <summary>
        /// Lists the root once so that a bad host, login or SSL setting throws to the caller at
        /// start.
        /// </summary>
        public void TestConnect()
        {
            ftp = (FtpWebRequest)WebRequest.Create(f_uri);
            ftp.Credentials = f_credential;
            ftp.EnableSsl = f_use_ssl;
            ftp.Method = WebRequestMethods.Ftp.ListDirectory;
            FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
        }

        /// <summary>
        /// Returns the names in the root directory, filtered by suffix when extension is given. The
        /// filter is case-sensitive, so "A.XML" is not returned for ".xml"; an empty listing gives
        /// an empty list.
        /// </summary>
        public List<string> GetFilesList(string extension = null)
        {
            f_lst_files.Clear();
            ftp = (FtpWebRequest)WebRequest.Create(f_uri);
            ftp.Credentials = f_credential;
            ftp.EnableSsl = f_use_ssl;
            ftp.Method = WebRequestMethods.Ftp.ListDirectory;
            FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
            using (System.IO.StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                string streamContent = sr.ReadToEnd();
                if (!string.IsNullOrEmpty(streamContent))
                {
                    // Splits on CRLF, which ends each name of an FTP listing. A server that ends
                    // lines with LF only would return one single entry.
                    f_lst_files = streamContent.Trim().Split(new string[] { "\r\n" }, StringSplitOptions.None).ToList<string>();
                }
            }
            response.Close();
            if (extension != null)
            {
                f_lst_files = f_lst_files.Where(x => x.EndsWith(extension)).ToList();
            }
            return f_lst_files;
        }

        public byte[] GetFileData(string file_path)
        {
            byte[] resultArr;
            // The WebClient sets EnableSsl on its request. The download follows the SSL
            // setting used by the other calls.
            using (WebClient request = new SslWebClient(f_use_ssl))
            {
                request.Credentials = f_credential;
                string url = f_uri;
                if (file_path.StartsWith("/"))
                {
                    url += file_path;
                }
                else
                {
                    url = url + "/" + file_path;
                }
                resultArr = request.DownloadData(url);
            }
            return resultArr;
        }

        /// <summary>
        /// Only FTP requests get the flag; requests for other schemes are returned as the base
        /// class made them.
        /// </summary>
        private class SslWebClient : WebClient
        {
            bool f_ssl;

            public SslWebClient(bool use_ssl)
            {
                f_ssl = use_ssl;
            }

            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest req = base.GetWebRequest(address);
                FtpWebRequest ftpReq = req as FtpWebRequest;
                if (ftpReq != null)
                {
                    ftpReq.EnableSsl = f_ssl;
                }
                return req;
            }
        }

        /// <summary>
        /// The new name is sent as given, without the root URI in front of it.
        /// </summary>
        public void RenameFile(string file_path, string new_file_path)
        {
            string url = f_uri;
            if (file_path.StartsWith("/"))
            {
                url += file_path;
            }
            else
            {
                url = url + "/" + file_path;
            }
            ftp = (FtpWebRequest)WebRequest.Create(url);
            ftp.Credentials = f_credential;
            ftp.EnableSsl = f_use_ssl;
            ftp.Method = WebRequestMethods.Ftp.Rename;
            ftp.RenameTo = new_file_path;
            FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
            response.Close();
        }

        /// <summary>
        /// An FTP error reply, such as for a missing file, makes GetResponse throw a WebException
        /// to the caller.
        /// </summary>
        public void DeleteFile(string file_path)
        {
            string url = f_uri;
            if (file_path.StartsWith("/"))
            {
                url += file_path;
            }
            else
            {
                url = url + "/" + file_path;
            }
            ftp = (FtpWebRequest)WebRequest.Create(url);
            ftp.Credentials = f_credential;
            ftp.EnableSsl = f_use_ssl;
            ftp.Method = WebRequestMethods.Ftp.DeleteFile;
            FtpWebResponse response = (FtpWebResponse)ftp.GetResponse();
            response.Close();

        }
    }
}
