/*
 * Reads a multipart HTTP response, such as a multipart/x-mixed-replace stream, as a sequence of
 * packets. MHttpMultiReader.Open sends the request, optionally with Digest credentials, and takes
 * the boundary from Content-Type. It then wraps the response stream in an MLineReader. Each
 * NextPacket call skips lines up to a boundary and parses the part's header lines into an
 * MHttpHeader. It then reads exactly Content-Length raw bytes from the same stream into a buffer
 * from the caller's allocator. The line reader and the raw body read share one stream, so their
 * order of reads keeps the position in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Threading;
using PS3Intrf;

namespace MHttp
{
    public class MHttpHeader : IEnumerable<KeyValuePair<string, string>>
    {
        /// <summary>
        /// Keys use the default case-sensitive comparer, so "content-type" is not found as
        /// "Content-Type". A repeated header keeps its last value.
        /// </summary>
        private Dictionary<string, string> f_data = new Dictionary<string, string>(16);

        public string this[string name]
        {
            get
            {
                string result;
                // The indexer throws when the key is missing, whereas TryGetHeader returns null
                // instead.
                if (!f_data.TryGetValue(name, out result))
                    throw new ArgumentOutOfRangeException("name", String.Format("Ключ {0} не найден в коллекции.", name));
                return result;
            }
        }

        public string TryGetHeader(string name)
        {
            string result;
            if (f_data.TryGetValue(name, out result))
                return result;
            else
                return null;
        }

        public string ContentType
        {
            get { return TryGetHeader("Content-Type"); }
        }

        public bool IsMultipart
        {
            get
            {
                string fld = ContentType;
                // The test matches anywhere in the value and ignores case. For example,
                // "multipart/x-mixed-replace; boundary=frame" gives true.
                return fld != null && (fld.IndexOf("multipart", StringComparison.OrdinalIgnoreCase) >= 0 || fld.IndexOf("x-mixed-replace", StringComparison.OrdinalIgnoreCase) >= 0);
            }
        }

        public string Boundary
        {
            get
            {
                if (!IsMultipart)
                    return null;
                // \S+ takes every non-space character after '=', so "boundary=frame" gives "frame"
                // but a quoted value keeps its quotes.
                Match match = Regex.Match(ContentType, @"boundary\s*=\s*(?<boundary>\S+)");
                if (!match.Success)
                    return null;
                return match.Groups["boundary"].Value;
            }
        }

        public int ContentLength
        {
            get
            {
                string fld = TryGetHeader("Content-Length");
                // -1 stands for a missing header. A non-numeric value makes int.Parse throw.
                if (fld == null)
                    return -1;
                else
                    return int.Parse(fld);
            }
        }

        public MHttpHeader(MLineReader reader)
        {
            string line;
            // The loop ends at the blank line that closes the header, or at end of stream when
            // ReadLine returns null.
            while (!String.IsNullOrWhiteSpace(line = reader.ReadLine()))
            {
                int ix = line.IndexOf(':');
                // This rejects lines with no colon and lines that start with one. A line like "X:"
                // is accepted with an empty value.
                if (ix <= 0)
                    throw new System.FormatException("Входящий поток для MHttpHeader имел неверный формат");
                string key = line.Substring(0, ix).Trim();
                string value = line.Substring(ix + 1, line.Length - (ix + 1)).Trim();
                f_data[key] = value;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return f_data.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return f_data.GetEnumerator();
        }
    }

    public class MHttpPacket
    {
        public MHttpHeader Header { get; private set; }
        public IPSManagedBuffer Data { get; private set; }

        public MHttpPacket(MHttpHeader header, IPSManagedBuffer data)
        {
            Header = header;
            Data = data;
        }
    }

    public class MLineReader
    {
        public Stream Stream { get; private set; }
        public Encoding Encoding { get; private set; }

        public MLineReader(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            Stream = stream;
            Encoding = Encoding.UTF8;
        }

        public string ReadLine()
        {
            StreamReader sr = new StreamReader(Stream, Encoding);
            StringBuilder sb = new StringBuilder();
            // Reading one byte at a time means nothing past '\n' is consumed, so NextPacket can
            // read the body straight from the stream afterwards.
            byte[] bytes = new byte[1];
            char[] chars = new char[1];
            for ( ; ; )
            {
                // A failed read waits 2 s and retries once. If it fails again, the method returns
                // null when no characters were collected and throws mid-line.
                if (this.Stream.Read(bytes, 0, 1) != 1)
                {
                    Thread.Sleep(2000);
                    if (this.Stream.Read(bytes, 0, 1) != 1)
                        return sb.Length == 0 ? null : throw new EndOfStreamException("Видеопоток прерван");
                }
                // Each byte is decoded alone, so the text is exact for ASCII bytes.
                this.Encoding.GetChars(bytes, 0, 1, chars, 0);
                char ch = chars[0];
                if (ch == '\n')
                    break;
                // Dropping '\r' lets both "\r\n" and "\n" line endings work.
                if (ch != '\r')
                    sb.Append(ch);
            }
            return sb.ToString();
        }
    }


    public class MHttpMultiReader : IDisposable
    {
        public Uri URL { get; private set; }
        public bool IsOpened
        {
            get { return f_stream != null; }
        }

        private NetworkCredential f_credential;
        private HttpWebRequest f_request;
        private HttpWebResponse f_response;
        private Stream f_stream;
        private MLineReader f_reader;
        private string f_boundary;

        public MHttpMultiReader(Uri url, NetworkCredential digitCredential = null)
        {
            if (url == null)
                throw new ArgumentNullException("url");
            URL = url;
            f_credential = digitCredential;
        }

        public static bool CheckMultipart(WebResponse response)
        {
            string fld = response.ContentType;
            return fld != null && (fld.IndexOf("multipart", StringComparison.OrdinalIgnoreCase) >= 0 || fld.IndexOf("x-mixed-replace", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public static string GetBoundary(WebResponse response)
        {
            Match match = Regex.Match(response.ContentType, @"boundary\s*=\s*(?<boundary>\S+)");
            if (!match.Success)
                return null;
            return match.Groups["boundary"].Value;
        }
        
        public void Open()
        {
            if (IsOpened)
                throw new EMHttp("MHttpMultiReader уже открыт.");
            try
            {
                f_request = (HttpWebRequest)WebRequest.Create(URL);
                f_request.Timeout = 15000;
                if (f_credential != null)
                {
                    CredentialCache cache = new CredentialCache();
                    cache.Add(URL, "Digest", f_credential);
                    // Credentials are registered for the Digest scheme only, against this exact
                    // URL.
                    f_request.PreAuthenticate = true;
                    f_request.Credentials = cache;
                }
                f_response = (HttpWebResponse)f_request.GetResponse();
                if (CheckMultipart(f_response))
                {
                    f_boundary = GetBoundary(f_response);
                    Trace.WriteLine(String.Format("MHttp boundary = {0}", f_boundary));
                }
                else
                {
                    // For a response that is not multipart, a fixed boundary is used. NextPacket
                    // also accepts it with a "--" prefix.
                    f_boundary = "--myboundary";
                }
                // The boundary can only be null here when a multipart Content-Type has no boundary
                // parameter.
                if (f_boundary == null)
                    throw new EMHttp("Не указано поле boundary.");
                f_stream = f_response.GetResponseStream();
                f_stream.ReadTimeout = 15000;
                f_reader = new MLineReader(f_stream);
            }
            catch
            {
                // Close clears any partly opened state, so IsOpened stays false and Open can be
                // called again.
                Close();
                throw;
            }
        }

        public MHttpPacket NextPacket(IPSManagedAllocator allocator)
        {
            if (!IsOpened)
                throw new EMHttp("MHttpMultiReader закрыт.");
            for ( ; ; )
            {
                string name = f_reader.ReadLine();
                if (name == null)
                    return null;
                // With boundary "frame", both "frame" and "--frame" end the scan. Any line
                // starting with either, such as "--frame--", matches too.
                if (name.StartsWith(f_boundary) || name.StartsWith(String.Format("--{0}", f_boundary)))
                    break;
                // Blank lines between parts are skipped silently. Other stray lines are traced and
                // dropped.
                if (name != "")
                    Trace.WriteLine(String.Format("Superfluous data: \"{0}\"", name));
            }
            MHttpHeader header = new MHttpHeader(f_reader);
            int length = header.ContentLength;
            // A part without Content-Length cannot be framed, so it is rejected.
            if (length < 0)
                throw new EMHttp("В заголовке блока не указана длина пакета.");
            IPSManagedBuffer buf = allocator.Alloc(length);
            int pos = 0;
            // Read may return fewer bytes than asked, so the loop continues until length bytes
            // arrive. A return of 0 means the peer closed the connection.
            while (pos < length)
            {
                int n = f_stream.Read(buf.Data, pos, length - pos);
                if (n > 0)
                    pos += n;
                else
                    throw new EMHttp("Противоположный конец закрыл подключение.");
            }
            return new MHttpPacket(header, buf);
        }

        public void Cancel()
        {
            // The field is copied first so that a concurrent Close setting it to null between the
            // check and the call cannot cause a null dereference.
            WebResponse response = f_response;
            if (response != null)
                response.Close();
        }

        public void Close()
        {
            // Every field is reset, which makes IsOpened false and allows Open again. Close is
            // safe to call more than once.
            f_reader = null;
            if (f_stream != null) { f_stream.Close(); f_stream = null; }
            if (f_response != null) { f_response.Close(); f_response = null; }
            f_request = null;
            f_boundary = null;
        }

        public void Dispose()
        {
            Close();
        }
    }
}
