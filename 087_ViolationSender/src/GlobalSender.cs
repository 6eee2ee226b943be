/*
 * Every Delay passes of a one-minute wait loop, a background thread reads the active POS object
 * card and then sends each violation flagged IsUpdated to Host as JSON over TCP, clearing the flag
 * only after the receiver acknowledges it. FilterStart parses Host and starts the thread;
 * FilterStop raises the stop flag and sets the shared AutoResetEvent so the current wait ends at
 * once. WrapperStart copies the card into mainPOSObject and SendViolations reads it on the same
 * thread, so the card step must come first in each pass. ProcessData is not used: any input to
 * this filter throws.
 */
using PS3Intrf;
using PSBase;
using SELRABEX;
using TORDENO.DataModel;
using static TORDENO.DataModel.DataFilters;
using PSSDB;
using PSServerBase;
using PSServerIntrf;
using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ViolationSender.JsonEntities;

namespace ViolationSender
{
    public class GlobalSender : PSServerBase.PSTransformFilter
    {
        private Thread f_thread;
        private bool f_stopped;
        private IPEndPoint f_endPoint;
        private PSSDB.SELRABEXDatabase f_db;

        private ObjectInfo mainPOSObject;

        [PSObjectConfigField(true)]
        public string Host { get; set; }
        [PSObjectConfigField(true)]
        public int Delay { get; set; }

        /// <summary>
        /// Lets FilterStop cut short the one-minute wait in WrapperStart; being auto-reset, one Set
        /// releases one wait.
        /// </summary>
        private AutoResetEvent f_event = new AutoResetEvent(false);

        public GlobalSender() : base("GlobalSender")
        {
            // Gives Delay a default of 10 passes when it is zero or less at construction.
            if (Delay <= 0) Delay = 10;
        }

        protected override void FilterStart()
        {
            // The database is opened at the start: the server makes its graph's filters before it has a data provider.
            if (this.f_db == null) this.f_db = PSStatic.GetDatabase(true);
            // Host must be "address:port" once spaces are dropped; an address that itself contains
            // colons splits into more than two parts and fails the length check below.
            string[] hostParts = this.Host.Replace(" ", "").Split(':');
            IPAddress ipAddr;
            int ipAddrPort;

            // NumberStyles.None accepts digits only, so a port written as "+80" is rejected.
            if (hostParts.Length == 2 && IPAddress.TryParse(hostParts[0], out ipAddr) && int.TryParse(hostParts[1], NumberStyles.None, NumberFormatInfo.CurrentInfo, out ipAddrPort))
            {
                this.f_endPoint = new IPEndPoint(ipAddr, ipAddrPort);
            }
            else
            {
                this.LogError(string.Format("Error: Host '{0}' not valid", this.Host));
                // With an invalid Host no thread is started, so this filter sends nothing.
                return;
            }

            this.f_thread = new Thread(WrapperStart);
            this.f_thread.Start();
        }

        private void WrapperStart()
        {
            // t starts at 1000 so that the first pass meets any Delay up to 1000 and sends at once
            // instead of waiting Delay minutes.
            var t = 1000;

            while (!this.f_stopped)
            {
                // t counts finished waits since the last send; with Delay 10, t is reset to 0 on a
                // send, reaches 10 after ten waits of up to a minute each, and the next pass sends
                // again.
                if (t < Delay)
                { }
                else
                {
                    try
                    {
                        t = 0;

                        // получение карточки объекта
                        this.mainPOSObject = new ObjectInfo();
                        this.mainPOSObject.ID = this.f_db.ActivePOSObject.ID;
                        this.mainPOSObject.Name = this.f_db.ActivePOSObject.Name;
                        this.mainPOSObject.Address = this.f_db.ActivePOSObject.Address;
                        this.mainPOSObject.Region = this.f_db.ActivePOSObject.Region;
                        this.mainPOSObject.Division = this.f_db.ActivePOSObject.Division;
                        this.mainPOSObject.Distributor = this.f_db.ActivePOSObject.Distributor;
                        this.mainPOSObject.Cluster = this.f_db.ActivePOSObject.Cluster;
                        this.mainPOSObject.City = this.f_db.ActivePOSObject.City;

                        // An empty ID or Name, or the ID "ID0001", aborts the pass before any
                        // violation is sent; the message is only logged below, and since t was
                        // already reset the check is retried when t reaches Delay again.
                        if (string.IsNullOrEmpty(this.mainPOSObject.ID)
                            || this.mainPOSObject.ID == "ID0001"
                            || string.IsNullOrEmpty(this.mainPOSObject.Name))
                            throw new Exception("GlobalSender -> Не заполнена карточка объекта");

                        // отправка нарушений
                        this.SendViolations();

                    }
                    catch (Exception e)
                    {
                        this.LogError(e.Message);
                    }
                }
                // Returns after one minute, or early when FilterStop sets the event; t++ then runs
                // and the loop ends on f_stopped.
                this.f_event.WaitOne(60000);
                t++;
            }
        }

        private void SendViolations()
        {
            try
            {
                // The predicate picks only rows whose IsUpdated is true; ToArray loads them all
                // before the loop changes any of them.
                var updatedViolations = this.f_db.Violations.Select(i => i.IsUpdated == true).ToArray();

                foreach (PSDBViolation v in updatedViolations)
                {
                    var gvio = new GlobalViolation();
                    gvio.SetProperties(v, this.mainPOSObject);
                    // A violation is marked clean and saved only after a positive acknowledgement,
                    // so unsent or refused ones stay flagged and are retried on the next sending
                    // pass.
                    if (this.SendObject(gvio))
                    {
                        v.IsUpdated = false;
                        v.InsertOrUpdate();
                    }
                }
            }
            catch (Exception e)
            {
                // An exception, such as a failed connection in SendObject, ends the loop early;
                // the violations not yet sent keep IsUpdated and wait for the next pass.
                this.LogError(e.Message);
            }
        }      

        /// <summary>
        /// Opens a new TCP connection per object, writes its JSON as UTF-8 with no length prefix or
        /// terminator, and treats one reply byte as the verdict.
        /// </summary>
        private bool SendObject(object data)
        {
            bool result = false;
            // creating connection
            using (TcpClient client = new TcpClient())
            {
                // Connect throws when Host cannot be reached; the exception is left for
                // SendViolations to catch.
                client.Connect(this.f_endPoint);

                using (NetworkStream stream = client.GetStream())
                {
                    string message = Newtonsoft.Json.JsonConvert.SerializeObject(data);

                    // преобразуем сообщение в массив байтов
                    var buffer = Encoding.UTF8.GetBytes(message);

                    // отправка сообщения
                    stream.Write(buffer, 0, buffer.Length);

                    // ReadByte blocks for the reply; a byte from 1 to 255 means success, while 0,
                    // or -1 when the stream is closed, counts as failure.
                    result = stream.ReadByte() > 0;

                    if (!result)
                        this.LogError("Server consolidated: data processing error!");
                }
            }
            return result;
        }

        protected override void FilterStop()
        {
            // The flag is set first and the thread woken second, so the loop check that follows
            // the wake-up sees the stop request.
            this.f_stopped = true;
            this.f_event.Set();
        }

        protected override void FilterAskStop() { }

        protected override bool ProcessData(PSData input)
        {
            // Data passed to this filter is not handled; all work is done by the thread started in
            // FilterStart.
            throw new NotSupportedException();
        }

    }
}
