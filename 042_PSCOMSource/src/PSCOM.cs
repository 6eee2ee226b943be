/*
 * Reads text from a serial port and pushes each received chunk downstream as data tagged with the
 * port's channel ident. FilterStart builds and opens the port from the configured settings. The
 * DataReceived handler waits ReadTimeout, then, under the reader state lock, reads whatever is
 * buffered and forwards it only while the filter is Running. FilterAskStop closes the port on a
 * background thread, and FilterStop then clears the field the handler reads.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

using PS3Intrf;

using PSServerBase;

using PSServerIntrf;

namespace PSCOMSource
{
    public sealed class PSCOM : PSSourceFilter
    {
        private SerialPort f_port;

        [PSObjectConfigField(true)]
        public String PortName
        {
            get { return f_name; }
            set { f_name = value; }
        }

        [PSObjectConfigField(true)]
        public Int32 ReadTimeout { get; set; }


        [PSObjectConfigField(false)]
        public Int32 BaudRate { get; set; }

        [PSObjectConfigField(false)]
        public String Parity { get; set; }

        [PSObjectConfigField(false)]
        public Int32 DataBits { get; set; }

        [PSObjectConfigField(false)]
        public String StopBits { get; set; }

        [PSObjectConfigField(false)]
        public Int32 Encoding { get; set; }


        public new PSCOMChannelIdent ChannelIdent
        {
            get;
            private set;
        }


        public PSCOM()
            : base("PSCOM")
        {
            // Milliseconds the receive handler waits before reading, so that more of a message
            // gathers into one chunk.
            ReadTimeout = 250;

            BaudRate = 9600;
            // Parity and StopBits are kept as enum member names; FilterStart parses them back, and
            // a name not in the enum makes Enum.Parse throw, so the port is never opened.
            Parity = System.IO.Ports.Parity.None.ToString();
            DataBits = 8;
            StopBits = System.IO.Ports.StopBits.One.ToString();
            // Code page number, turned into the port's text encoding by Encoding.GetEncoding.
            Encoding = 1251;

            ChannelIdent = new PSCOMChannelIdent(this);
        }

        protected override void FilterStart()
        {
            f_port = new SerialPort(PortName, BaudRate, (System.IO.Ports.Parity)Enum.Parse(typeof(System.IO.Ports.Parity), Parity), DataBits);
            f_port.StopBits = (System.IO.Ports.StopBits)Enum.Parse(typeof(System.IO.Ports.StopBits), StopBits);
            f_port.Encoding = System.Text.Encoding.GetEncoding(Encoding);

            f_port.DataReceived += f_port_DataReceived;
            f_port.ErrorReceived += f_port_ErrorReceived;

            f_port.Open();
        }
        
        void f_port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            LogError(e.EventType.ToString());
        }

        void f_port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // With the defaults of 9600 baud and 10 bits per frame (8N1), the 250 ms wait lets up
            // to about 240 bytes arrive before ReadExisting runs.
            Thread.Sleep(ReadTimeout);
            using (GetReaderStateLock())
            {
                try
                {
                    // The local copy keeps one port reference for the null check and the read,
                    // even if FilterStop clears f_port meanwhile.
                    SerialPort port = f_port;
                    string current_data = (port != null) ? port.ReadExisting() : null;

                    // Data is read even when not Running, which empties the buffer, but it is only
                    // pushed when there is a destination.
                    if ((port != null)
                        && !string.IsNullOrEmpty(current_data)
                        && (State == PSFilterState.Running)
                        && (Destination != null))
                    {
                        Destination.PushData(new PSData(current_data, ChannelIdent));
                    }
                }
                catch (Exception ex)
                {
                    LogError(ex);
                }
            }
        }

        protected override void FilterAskStop()
        {
            // Close runs on its own background thread, so FilterAskStop returns without waiting
            // for it; any exception from Close is ignored.
            new Thread(
                new ParameterizedThreadStart(
                    (object state) =>
                    {
                        try
                        {
                            ((SerialPort)state).Close();
                        }
                        catch { }
                    }))
                { IsBackground = true }
                .Start(f_port);
        }

        protected override void FilterStop()
        {
            // Once cleared, later receive events read nothing.
            f_port = null;
        }

        public override string ToString()
        {
            return PortName;
        }
    }
}
