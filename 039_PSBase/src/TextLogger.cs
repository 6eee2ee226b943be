/*
 * Writes log lines to a TextWriter in the background. Log formats a line and puts it in a
 * concurrent queue, and a one-second timer drains the queue to the writer under a lock. Before
 * each batch, a file-backed log is rotated once it grows too large. Dispose stops the timer and
 * writes out what is still queued. It then closes the writer only when this logger owns it.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using PS3Intrf;

namespace PSBase
{
    public class TextLogger : ILogger
    {
        /// <summary>
        /// When true, Dispose closes the writer. The file constructor passes true, and a writer
        /// supplied by the caller can stay open.
        /// </summary>
        private bool f_is_stream_owner;
        private TextWriter f_writer;
        private ConcurrentQueue<string> f_queue;
        private Timer f_timer;
        private bool f_disposed;
        private string f_file_name;
        private FileInfo f_file_info;

        public int MaxLogLevel { get { return f_max_log_level; } }
        private int f_max_log_level = 3;
        private readonly object f_writer_lock = new object();

        public TextLogger(TextWriter writer, bool is_owner, int max_log_level)
        {
            if (writer == null)
                throw new ArgumentNullException("writer");
            f_writer = writer;
            f_is_stream_owner = is_owner;
            f_max_log_level = max_log_level;
            f_disposed = false;
            f_queue = new ConcurrentQueue<string>();
            // The first write happens 1 second after construction and then every second.
            f_timer = new Timer(OnTimer, null, 1000, 1000);
        }

        /// <summary>
        /// The file is overwritten rather than appended to, and it is written in code page 1251.
        /// </summary>
        public TextLogger(string file_name, int max_log_level)
            : this(new StreamWriter(file_name, false, Encoding.GetEncoding(1251)), true, max_log_level)
        {
            f_file_name = file_name;
        }

        private void OnTimer(object state)
        {
            // The queue count is read without the lock, so an empty queue costs no locking.
            if (f_disposed || f_queue.Count == 0)
                return;

            lock (f_writer_lock)
            {
                // Rotation is checked before the batch is written, so the batch goes into the new
                // file.
                CheckSize();
                string s;
                while (f_queue.TryDequeue(out s))
                {
                    // Write and flush errors are swallowed so the timer thread never throws, and a
                    // line that fails to write is lost.
                    try { f_writer.WriteLine(s); }
                    catch { }
                }
                try { f_writer.Flush(); }
                catch { }
            }
        }

        /// <summary>
        /// Rotates the log once it passes 30 MB and keeps only the ten newest rotated copies of it.
        /// </summary>
        private void CheckSize()
        {
            if (String.IsNullOrEmpty(f_file_name) || !File.Exists(f_file_name))
                return;
            f_file_info = new FileInfo(f_file_name);
            // Only files with the extension ".log" are rotated.
            if (f_file_info.Extension != ".log")
                return;
            // Integer division rounds down to whole megabytes, so rotation starts at 31 MB. A file
            // of 31,457,280 bytes gives 30 and is kept, while 32,505,856 bytes gives 31 and is
            // rotated.
            if ((f_file_info.Length / (1024 * 1024)) > 30)
            {
                // The moved copy is named with the current time in front, in the form
                // ddMMyyyy_HHmmss_, followed by the log's name. The search pattern below matches
                // this form.
                var newpath = Path.Combine(f_file_info.DirectoryName, DateTime.Now.ToString("ddMMyyyy_HHmmss_") + f_file_info.Name);
                f_writer.Close();
                f_file_info.MoveTo(newpath);

                // Only rotated copies of this log count toward the ten kept, and the oldest by
                // write time are deleted first.
                var all_files = f_file_info.Directory.GetFiles("????????_??????_" + Path.GetFileName(f_file_name)).OrderBy(x => x.LastWriteTime).ToArray();
                // With ten or fewer copies this is zero or negative, and nothing is deleted. With
                // 13 copies, the three oldest are deleted.
                var last = all_files.Count() - 10;
                for (int i = 0; i < last; i++)
                {
                    try { all_files[i].Delete(); }
                    catch { }
                }

                // Starts a new empty file under the original name.
                f_writer = new StreamWriter(f_file_name, false, Encoding.GetEncoding(1251));
            }
        }

        /// <summary>
        /// Cuts the text to the given length or pads it on the left. For example, "Net" padded to 5
        /// gives "  Net", so senders line up on the right.
        /// </summary>
        private static string PadString(string src, int length)
        {
            if (length < 1)
                throw new ArgumentOutOfRangeException("length");
            if (src.Length > length)
                return src.Substring(0, length);
            else if (src.Length < length)
                return new string(' ', length - src.Length) + src;
            else
                return src;
        }

        public void Log(string sender, string message, int level = 0)
        {
            // Levels above the maximum are dropped. The message is formatted on the caller's
            // thread, and a null sender throws in PadString.
            if (f_disposed || level > f_max_log_level)
                return;
            var dt = DateTime.Now;
            var s = String.Format("{0} {1} {2}: {3}", level, dt.ToString("dd.MM.yyyy HH:mm:ss"), PadString(sender, 32), message);
            f_queue.Enqueue(s);
        }

        public void Dispose()
        {
            if (!f_disposed)
            {
                f_timer.Dispose();
                f_timer = null;
                // The remaining lines are written before the flag is set, because OnTimer returns
                // at once when the logger is disposed.
                OnTimer(null);
                f_disposed = true;
                lock (f_writer_lock)
                {
                    if (f_is_stream_owner)
                        f_writer.Close();
                    f_writer = null;
                }
                f_queue = null;
            }
        }
    }
}
