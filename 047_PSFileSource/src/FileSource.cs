/*
 * Feeds a text file into the filter pipeline. FilterStart launches a worker thread running Run.
 * Run reads the file line by line in the configured code page and, while the filter is Running,
 * pushes each line to Destination as a PSData tagged with a FileSourceIdent, pausing Delay
 * milliseconds after each line. FilterAskStop raises a flag that the loop checks before each line,
 * and FilterStop then joins the thread. The thread also ends on its own at end of file.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using PS3Intrf;
using PSServerBase;
using PSServerIntrf;

/* Вид настройки в psi3.xml
<filter type="PSFileSource.FileSource" name="FILENAME" comment="Comment">
    <FileName>TestData\test.txt</FileName>
    <Delay>10</Delay> <!-- default=1000 -->
    <Encoding>20866</Encoding> <!-- default=1251 -->
    <AddEOL>true</AddEOL> <!-- default=false -->
</filter>
*/

namespace PSFileSource
{
    //------------------------------------------------------------------------------------
    //------------------------------------------------------------------------------------
    //------------------------------------------------------------------------------------
    public sealed class FileSource : PSSourceFilter
    {    

        //-----------------------------------------
        public FileSource() : base("FileSource")
        {
            // Defaults match the XML sample: a 1000 ms pause per line, code page 1251, and no line
            // break added back.
            Delay = 1000;
            Encoding = 1251;
            AddEOL = false;
        }

        //-----------------------------------------
        [PSObjectConfigField(true)]
        public string FileName
        {
            get { return f_file_name; }
            // Besides the full path, the setter stores only the file-name part in f_name, so
            // TestData\test.txt gives test.txt.
            set { f_file_name = value; f_name = Path.GetFileName(value); }
        }

        //-----------------------------------------
        [PSObjectConfigField(false)]
        public int Delay {get; set;}

        //-----------------------------------------
        [PSObjectConfigField(false)]
        public int Encoding {get; set;}

        //-----------------------------------------
        [PSObjectConfigField(false)]
        public bool AddEOL {get; set;}        

        //-----------------------------------------
        protected override void FilterStart()
        {
            // Resetting the flag lets a restarted filter read again instead of exiting at once;
            // each start reopens the file from its first line.
            f_terminating = false;
            f_thread = new Thread(new ThreadStart(Run));
            f_thread.Start();
        }

        //-----------------------------------------
        protected override void FilterAskStop()
        {
            // This only requests the stop: Run sees the flag before its next ReadLine, so it may
            // still finish the current line and its Sleep.
            f_terminating = true;
        }

        //-----------------------------------------
        protected override void FilterStop()
        {
            // Blocks until Run returns; if no stop was requested, that happens when the file is
            // exhausted.
            f_thread.Join();
            f_thread = null;
        }
        
        //-----------------------------------------
        private void Run()
        {
            Log("Рабочий поток запущен");
            try
            {
                // Encoding is a code page number, such as 20866 in the sample; an unknown number
                // or a missing file throws here, and the outer catch logs it, ending the thread.
                using (StreamReader rdr = new StreamReader(FileName, System.Text.Encoding.GetEncoding(Encoding)))  
                {
                    FileSourceIdent channel_ident = new FileSourceIdent(this);
                    while (!f_terminating)
                    {
                        string str = rdr.ReadLine();
                        // Null means end of file; the thread then logs success even though no stop
                        // was requested.
                        if (str == null)
                            break;
                        // A line read while the state is not Running is discarded, not kept for
                        // later.
                        using (GetReaderStateLock())
                        {
                            if (State == PSFilterState.Running)
                            {
                                // ReadLine strips the terminator; this appends
                                // Environment.NewLine, not the file's own line ending.
                                if (AddEOL)
                                    str += Environment.NewLine;
                                Log(str);
                                if (Destination != null)
                                    try 
                                    {
                                        Destination.PushData(new PSData(str, channel_ident, null));
                                    }
                                    catch (Exception e)
                                    {
                                        // A failed push loses only this line, and the loop goes
                                        // on.
                                        LogError("Ошибка передачи пакета:");
                                        LogError(e);
                                    }
                            }
                        }

                        // Delay is in milliseconds; with zero or a negative value, lines are read
                        // without a pause.
                        if (Delay > 0)
                            Thread.Sleep(Delay);
                    }
                }             
                Log("Задача успешно выполнена");
            }
            catch (Exception e)
            {
                LogError(e);
            }
        }

        Thread f_thread;
        bool f_terminating;
        string f_file_name;
    }

    //******************************************
    // Идентификация канала
    //******************************************
    public sealed class FileSourceIdent : PSChannelIdent
    {
        public FileSource Owner {get; private set;}

        //-----------------------------------------
        public FileSourceIdent(FileSource owner) : base(owner, null)
        {
            Owner = owner;
        }

        //-----------------------------------------
        public override bool Equals(PSChannelIdent other)
        {
            FileSourceIdent fs_other = other as FileSourceIdent;
            if (fs_other == null)
                return false;
            // Equality rests only on the owners' FileName, compared case-sensitively, so sources
            // reading the same path compare equal.
            return Owner.FileName.Equals(fs_other.Owner.FileName);
        }

        //-----------------------------------------
        public override int GetHashCode()
        {
            // Hashes the same FileName, so equal idents hash alike.
            return Owner.FileName.GetHashCode();
        }
        
    }   
}    
