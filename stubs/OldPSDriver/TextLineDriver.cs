// Stands in for a legacy (old PSServer) packet driver: the raw data of a source are text lines "name=value;name=value",
// each complete line is one packet handed to the host; a line may arrive in several pieces.
using System;
using System.Collections.Generic;
using System.Text;
using SELRABEX;
using vmintrf;

namespace OldPSDriver
{
    public sealed class TextLineDriver : IPSDriver
    {
        private IPSLogWriter f_logger;
        private IPSHost f_host;
        private readonly Decoder f_decoder = Encoding.UTF8.GetDecoder();
        private readonly StringBuilder f_line = new StringBuilder();

        public void SetLogger(IPSLogWriter logger) { f_logger = logger; }

        public void RegisterHost(IPSHost host) { f_host = host; }

        public void LoadConfig(INLBConfiguration config) { }

        public void Start() { Log("запущен"); }

        public void Stop() { Log("остановлен"); }

        public void ProcessData(byte[] data)
        {
            var chars = new char[f_decoder.GetCharCount(data, 0, data.Length)];
            f_decoder.GetChars(data, 0, data.Length, chars, 0);
            foreach (char c in chars)
            {
                if (c != '\n')
                {
                    f_line.Append(c);
                    continue;
                }
                string line = f_line.ToString().Trim();
                f_line.Clear();
                if (line.Length > 0 && f_host != null)
                    f_host.ProcessPacket(new LinePacket(line));
            }
        }

        private void Log(string msg)
        {
            if (f_logger != null)
                f_logger.Log("TextLineDriver", msg);
        }

        private sealed class LinePacket : INLBVMPacket
        {
            private readonly List<KeyValuePair<string, string>> f_fields = new List<KeyValuePair<string, string>>();

            public LinePacket(string line)
            {
                foreach (string pair in line.Split(';'))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                        f_fields.Add(new KeyValuePair<string, string>(pair.Substring(0, eq).Trim(), pair.Substring(eq + 1)));
                }
            }

            public int FieldCount { get { return f_fields.Count; } }

            public object this[object index] { get { return f_fields[Convert.ToInt32(index)].Value; } }

            public object get_FieldNames(int index) { return f_fields[index].Key; }
        }
    }
}
