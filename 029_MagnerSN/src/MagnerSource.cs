/*
 * Polls a root folder for SNI files and turns each file it can read into events for the pipeline.
 * FilterStart creates a MagnerWrapper and one worker thread, which runs StartMonitoring, or
 * StartMonitoring1 when IsSNViewer is set. Each pass lists the folders named yyyyMMdd and parses
 * their SNI files through the wrapper. For each file it sends one header packet and then one
 * packet per note through SendInfo, and finally deletes or renames the handled files. Between
 * passes the thread waits on f_event for up to five seconds; FilterStop sets f_stopped and signals
 * the event, so the wait ends early and the loop exits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PS3Intrf;
using PSBase;
using PSServerBase;
using PSServerIntrf;

using System.Globalization;

namespace MagnerSN
{
    public sealed class MagnerSource : PSTransformFilter
    {
        /// <summary>
        /// A relative path, so the marker file lives in the process's current directory; in viewer
        /// mode it holds the full path of the last file already sent.
        /// </summary>
        const string TMP_FILE = "magner.tmp";
        /// <summary>
        /// Created signalled, so the first WaitOne returns at once and a second pass follows the
        /// first immediately; later waits last up to five seconds unless FilterStop calls Set.
        /// </summary>
        private AutoResetEvent f_event = new AutoResetEvent(true);
        private Thread f_thread;
        /// <summary>
        /// Set only by FilterStop. Each loop checks it only before starting a pass, so a pass that
        /// is already running finishes first.
        /// </summary>
        private bool f_stopped;
        private MagnerWrapper f_wrapper;

        /// <summary>
        /// Folder scanned on each pass; only its direct subfolders whose last path segment parses
        /// exactly as yyyyMMdd are looked at.
        /// </summary>
        [PSObjectConfigField(true)]
        public string RootDir { get; set; }

        /// <summary>
        /// When true, handled files are renamed to .tmpSNI instead of deleted, and day folders are
        /// never removed.
        /// </summary>
        [PSObjectConfigField(false)]
        public bool SaveTmpFile { get; set; }

        /// <summary>
        /// Makes FilterStart run StartMonitoring1 instead of StartMonitoring.
        /// </summary>
        [PSObjectConfigField(false)]
        public bool IsSNViewer { get; set; }

        public MagnerSource() : base("MagnerSource") { }

        /// <summary>
        /// Left empty; stopping is done through FilterStop, which sets the flag and wakes the
        /// thread.
        /// </summary>
        protected override void FilterAskStop()
        {
          
        }

        /// <summary>
        /// The wrapper is created before the thread starts because both loops call
        /// f_wrapper.ReadFile on their first pass.
        /// </summary>
        protected override void FilterStart()
        {
            ThreadStart ts = new ThreadStart(StartMonitoring);
            if(IsSNViewer)
            {
                ts = new ThreadStart(StartMonitoring1);
            }

            // создаем поток
            f_wrapper = new MagnerWrapper();
            f_thread = new Thread(ts);
            // запускаем поток
            f_thread.Start();
        }

        /// <summary>
        /// Handles every dated folder from oldest to newest. A file's events are sent at most once,
        /// since the file is deleted or renamed right after its events go out.
        /// </summary>
        private void StartMonitoring()
        {
            while (!f_stopped)
            {
                try
                {
                    var directories = Directory.GetDirectories(RootDir);
                    List<string> todayDirs = new List<string>();
                    foreach (string dir in directories)
                    {
                        DateTime dateValue;
                        // Requires an exact yyyyMMdd match on the last segment; folders with any
                        // other name are ignored.
                        if (DateTime.TryParseExact(dir.Split('\\', '/').Last(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                            todayDirs.Add(dir);
                    }

                    // Fixed-width yyyyMMdd names sort in date order under a plain string sort, so
                    // the last entry is the newest dated folder, which need not be the current
                    // date.
                    todayDirs.Sort();
                    string today = todayDirs.LastOrDefault();

                    foreach (string dir in todayDirs)
                    {
                        bool isLastDir = today == dir;
                        bool NoLogProblem = true;
                        // GetFiles does not guarantee any order, so the files of a folder are sent
                        // in whatever order the file system returns them.
                        var files = Directory.GetFiles(dir, "*.SNI");
                        string lastFile = "";
                        if (isLastDir)
                        {
                            List<string> allFiles = files.ToList();
                            allFiles.Sort();
                            lastFile = allFiles.LastOrDefault();
                        }

                        foreach (string file in files)
                        {
                            string error = "";
                            MagnerData[] mData = null;

                            // On failure the file stays in place, so it is read again, and its
                            // error logged again, on every pass until it parses.
                            if (f_wrapper.ReadFile(file, ref mData, out error))
                            {
                                // The name must have at least three parts split on '_' or '-',
                                // with parts 1 and 2 together giving yyyyMMddHHmmss, e.g.
                                // X_yyyyMMdd-HHmmss.SNI. Otherwise indexing or ParseExact throws,
                                // the outer catch logs it, the rest of the pass is skipped, and
                                // the file is left for the next pass.
                                string[] a = Path.GetFileNameWithoutExtension(file).Split(new[] { '_', '-' });
                                string docId = a[1] + a[2];
                                DateTime dt = DateTime.ParseExact(docId, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

                                // mData[0].ID is the digit string the wrapper takes from the
                                // file's first section; every record of a file carries the same
                                // value.
                                string cash = mData[0].ID;
                                int iCashNo = 0;
                                // Keeps at most the last four characters of the first record's
                                // ID, as the notes do, e.g. "12345" gives cash number 2345; a
                                // non-numeric tail throws.
                                if (cash.Length < 4)
                                    iCashNo = Convert.ToInt32(cash);
                                else
                                    iCashNo = Convert.ToInt32(cash.Substring(cash.Length - 4));

                                PSPacket P = new PSPacket();
                                PSSourceIDIdent id = new PSSourceIDIdent(iCashNo, this);
                                P.Add("Event", PSExchangeEvent.BankNoteAccepting, PSFieldType.Event);
                                P.Add("CashNo", id.SourceID, PSFieldType.SourceID);
                                P.Add("Date", dt, PSFieldType.DateTime);
                                P.Add("DocNum", docId);
                                // The header packet is sent first, so the note packets after it
                                // share its cash number and carry later timestamps.
                                SendData(new PSData(P, id));
                                foreach (var data in mData)
                                {
                                    // Each note gets the header time plus one more millisecond,
                                    // e.g. three notes get +1, +2 and +3 ms, which keeps them
                                    // distinct and ordered after the header.
                                    dt = dt.AddMilliseconds(1);
                                    SendInfo(dt, data);
                                }

                                if (SaveTmpFile)
                                {
                                    // Any existing .tmpSNI of the same name is deleted first,
                                    // because File.Move throws when the target already exists.
                                    string tmpfile = file.Replace(".SNI", ".tmpSNI");
                                    if (File.Exists(tmpfile))
                                        File.Delete(tmpfile);
                                    File.Move(file, tmpfile);
                                }
                                else
                                {
                                    File.Delete(file);
                                }
                            }
                            else
                            {
                                NoLogProblem = false;
                                Log(error);
                            }
                        }
                        // An older day folder is deleted with all its contents only when every SNI
                        // file in it was read; the newest folder is kept because the machine may
                        // still be writing to it.
                        if (!SaveTmpFile && NoLogProblem && !isLastDir)
                            Directory.Delete(dir, true);
                    }
                }
                catch (System.Exception ex)
                {
                    // Any exception ends the current pass, but the loop still waits and starts
                    // another, so files not yet handled are retried.
                    LogError(ex.Message);
                }
                f_event.WaitOne(5000);
            }
        }

        /// <summary>
        /// Viewer mode sends the newest file of the newest folder but keeps it on disk, saving its
        /// path in TMP_FILE so later passes don't send it again. Once a newer file appears, that
        /// file is no longer last, and it is deleted or renamed without being sent again.
        /// </summary>
        private void StartMonitoring1()
        {
            // Creates an empty marker and closes the handle at once; an empty marker matches no
            // file, so the first pass sends every file.
            if (!File.Exists(TMP_FILE))
                using (File.Create(TMP_FILE)) ;

            while (!f_stopped)
            {
                try
                {
                    // Read once per pass, so a path written to TMP_FILE during this pass only
                    // takes effect on the next one.
                    string logFileName = File.ReadAllText(TMP_FILE);
                    var directories = Directory.GetDirectories(RootDir);
                    List<string> todayDirs = new List<string>();
                    foreach (string dir in directories)
                    {
                        DateTime dateValue;
                        if (DateTime.TryParseExact(dir.Split('\\', '/').Last(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                            todayDirs.Add(dir);
                    }

                    todayDirs.Sort();
                    string today = todayDirs.LastOrDefault();

                    foreach (string dir in todayDirs)
                    {
                        bool isLastDir = today == dir;
                        bool NoLogProblem = true;
                        var files = Directory.GetFiles(dir, "*.SNI");
                        string lastFile = "";
                        if (isLastDir)
                        {
                            List<string> allFiles = files.ToList();
                            allFiles.Sort();
                            lastFile = allFiles.LastOrDefault();
                        }

                         foreach (string file in files)
                        {
                            // lastFile is set only in the newest folder, so in older folders this
                            // is false and every readable file is removed after reading.
                            bool isLastFile = lastFile == file;
                            string error = "";
                            MagnerData[] mData = null;

                            if (f_wrapper.ReadFile(file, ref mData, out error))
                            {
                                // Skips sending for the file recorded on an earlier pass; that
                                // file is still deleted or renamed below once it is no longer the
                                // last file.
                                if (logFileName != file)
                                {
                                    string[] a = Path.GetFileNameWithoutExtension(file).Split(new[] { '_', '-' });
                                    string docId = a[1] + a[2];
                                    DateTime dt = DateTime.ParseExact(docId, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);

                                    // Unlike the other mode, the cash number is the last four
                                    // characters of the ID (the whole ID if shorter).
                                    int iCashNo = Convert.ToInt32(mData[0].ID.Length < 4 ? mData[0].ID : mData[0].ID.Substring((mData[0].ID.Length - 4), 4));

                                    PSPacket P = new PSPacket();
                                    PSSourceIDIdent id = new PSSourceIDIdent(iCashNo, this);
                                    P.Add("Event", PSExchangeEvent.BankNoteAccepting, PSFieldType.Event);
                                    P.Add("CashNo", id.SourceID, PSFieldType.SourceID);
                                    P.Add("Date", dt, PSFieldType.DateTime);
                                    P.Add("DocNum", docId);
                                    SendData(new PSData(P, id));
                                    foreach (var data in mData)
                                    {
                                        dt = dt.AddMilliseconds(1);
                                        SendInfo(dt, data);
                                    }
                                }

                                if (!isLastFile)
                                {
                                    if (SaveTmpFile)
                                    {
                                        string tmpfile = file.Replace(".SNI", ".tmpSNI");
                                        if (File.Exists(tmpfile))
                                            File.Delete(tmpfile);
                                        File.Move(file, tmpfile);
                                    }
                                    else
                                    {
                                        File.Delete(file);
                                    }
                                }
                                else
                                {
                                    // The marker ends up holding only this file's full path, which
                                    // the next pass compares with each file path.
                                    File.WriteAllText(TMP_FILE, string.Empty);
                                    File.WriteAllText(TMP_FILE, file);
                                }
                            }
                            else
                            {
                                NoLogProblem = false;
                                Log(error);
                            }
                        }
                        // Same rule as in StartMonitoring: the newest folder is kept, and so is
                        // any folder holding a file that failed to read.
                        if (!SaveTmpFile && NoLogProblem && !isLastDir)
                            Directory.Delete(dir, true);
                    }
                }
                catch (System.Exception ex)
                {
                    LogError(ex.Message);
                }
                f_event.WaitOne(5000);
            }
        }

        /// <summary>
        /// Sends one CashMediaMsg packet for a single note, with its nominal, serial number and
        /// currency. Every record's ID is the file's header digits, so this packet gets the same
        /// source ID as the header packet.
        /// </summary>
        private void SendInfo(DateTime dt, MagnerData data)
        {
            // Cash number from the last four characters of the ID (the whole ID if shorter), as
            // the header's.
            int iCashNo = Convert.ToInt32(data.ID.Length < 4 ? data.ID : data.ID.Substring((data.ID.Length - 4), 4));
            PSPacket P = new PSPacket();
            PSSourceIDIdent id = new PSSourceIDIdent(iCashNo, this);
            P.Add("Event", PSExchangeEvent.CashMediaMsg, PSFieldType.Event);
            P.Add("CashNo", id.SourceID, PSFieldType.SourceID);
            P.Add("Date", dt, PSFieldType.DateTime);
            P.Add("Nominal", data.Nominal);
            P.Add("Number", data.SerialNum);
            P.Add("Currency", data.Currency);
            SendData(new PSData(P, id));
        }
        /// <summary>
        /// The flag is set before the event is signalled, so the woken thread sees it and leaves
        /// the loop instead of starting another pass.
        /// </summary>
        protected override void FilterStop()
        {
            f_stopped = true;
            f_event.Set();
        }
    }
}
