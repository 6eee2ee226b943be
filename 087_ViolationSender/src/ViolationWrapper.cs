/*
 * A background thread builds an XML summary of violations from the last DaysCount days whose type
 * is listed in ViolationCodes and sends it to Host by UDP, at most once per Delay hourly waits and
 * also on the first pass of each new day. Counts are grouped by date and type, and by cashier,
 * date and type, each paired with the number in the Approved state; ViolationWriter parses this
 * same layout. FilterStart resolves Host and always starts the thread; FilterStop sets f_stopped
 * and the shared event to end it. An invalid Host leaves f_endPoint null, so summaries are still
 * built but never sent.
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
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace ViolationSender
{
    public class ViolationWrapper : PSServerBase.PSTransformFilter
    {
        private Thread f_thread;
        private bool f_stopped;
        private IPEndPoint f_endPoint;
        private PSSDB.SELRABEXDatabase f_db;

        /// <summary>
        /// Parsed again on each read: spaces are removed, the text is split on ';' or ',', and
        /// parts that are not integers are skipped, so "3, 7;x" gives [3, 7] and a null or empty
        /// ViolationCodes gives an empty array.
        /// </summary>
        private int[] f_viol_codes 
        {
            get
            {
                var viol_codes = new List<int>();
                if (!string.IsNullOrEmpty(this.ViolationCodes))
                {
                    foreach (var s in this.ViolationCodes.Replace(" ", "").Split(new char[] { ';', ',' }))
                    {
                        int i;
                        if (int.TryParse(s, out i))
                            viol_codes.Add(i);
                    }
                }
                return viol_codes.ToArray();
            }
        }

        [PSObjectConfigField(true)]
        public string Host { get; set; }
        [PSObjectConfigField(true)]
        public int Delay { get; set; }

        [PSObjectConfigField(true)]
        public string ViolationCodes { get; set; }

        /// <summary>
        /// Width of the reporting window, in days back from today's midnight.
        /// </summary>
        [PSObjectConfigField(true)]
        public int DaysCount { get; set; }

        private AutoResetEvent f_event = new AutoResetEvent(false);

        public ViolationWrapper() : base("ViolationSender")
        {
        }

        protected override void FilterStart()
        {
            // The database is opened at the start: the server makes its graph's filters before it has a data provider.
            if (this.f_db == null) this.f_db = PSStatic.GetDatabase(true);
            string[] hostParts = this.Host.Replace(" ", "").Split(':');
            IPAddress ipAddr;
            int ipAddrPort;

            if (hostParts.Length == 2 && IPAddress.TryParse(hostParts[0], out ipAddr) && int.TryParse(hostParts[1], NumberStyles.None, NumberFormatInfo.CurrentInfo, out ipAddrPort))
            {
                this.f_endPoint = new IPEndPoint(ipAddr, ipAddrPort);
            }
            // Unlike GlobalSender, the thread starts even when Host did not parse.
            this.f_thread = new Thread(WrapperStart);
            this.f_thread.Start();
        }
        private void WrapperStart()
        {
            // MinValue never matches today's date, so the first pass always builds and sends.
            DateTime lastUpdt = DateTime.MinValue;
            var t = 0;

            while (!this.f_stopped)
            {
                DateTime tm = DateTime.Now;
                // A pass is skipped only while the day is unchanged and fewer than Delay waits
                // have passed; with Delay 6 the summary goes out every sixth hourly wait and again
                // on the first pass after midnight, and with Delay zero or less every pass sends.
                if (tm.Date == lastUpdt.Date && t < Delay)
                { }
                else
                {
                    t = 0;
                    lastUpdt = DateTime.Now;
                    try
                    {

                        tm = DateTime.Now;
                        tm = tm.Date;
                        
                        // With DaysCount 3 the window starts at midnight three days before today.
                        var start_date = tm.AddDays(-DaysCount);

                        var filters = new List<IDataFilter>();
                        filters.Add(this.f_db.Violations.Filter(i => (i.Date >= start_date && i.Date <= DateTime.Now.Date)));
                        // Builds one Equals per configured code on the ViolationType field and
                        // joins them with Or, so a violation matches any listed code; the And
                        // below combines this with the date filter.
                        filters.Add(new Or(f_viol_codes.Select(i => new Equals(this.f_db.Violations.GetFieldIdent<EntityMasterReference<int, PSDBViolationType>>(v => v.ViolationType), i)).ToArray()));

                        // ToList runs the query once; all grouping below works on these rows in
                        // memory.
                        var query = this.f_db.Violations.Select(new And(filters.ToArray())).ToList();
                        
                        if (query.Count() > 0)
                        {
                            string ObjID = this.f_db.ActivePOSObject.ID;
                            string ObjName = this.f_db.ActivePOSObject.Name;
                            
                            // An ID of "ID0001" aborts the pass; the catch logs the message and
                            // nothing is sent.
                            if (ObjID == "ID0001")
                                throw new Exception("ViolationSender -> Не заполнена карточка объекта");

                            var x_message = new XElement("ViolationsInfo",
                                new XAttribute("srv_id", ObjID),
                                new XAttribute("srv_name", ObjName),
                                new XAttribute("srv_type", "vm"));

                            var x_stat = new XElement("Statistics");
                            var viol_by_date = query.GroupBy(x => x.Date.Date);
                            foreach (var viol_day in viol_by_date)
                            {
                                // Dates are written as dd.MM.yyyy with no time, which
                                // ViolationWriter parses back with the same pattern.
                                var x_stat_day = new XElement("date", new XAttribute("val", viol_day.Key.ToString("dd.MM.yyyy")));

                                var viol_day_by_type = viol_day.GroupBy(x => x.ViolationType.TypedKey);
                                foreach (var viol_type in viol_day_by_type)
                                {                                   
                                    var vt = viol_type.Key;
                                    var vt_cnt = viol_type.Count();
                                    // cnt counts all violations of the type on that day and c_cnt
                                    // only the Approved ones; three violations with one Approved
                                    // give cnt="3" c_cnt="1".
                                    var vt_c_cnt = viol_type.Count(x => x.State == PSDBViolationState.Approved);
                                    var x_s = new XElement("stat", new XAttribute("v_type", vt), new XAttribute("cnt", vt_cnt), new XAttribute("c_cnt", vt_c_cnt));
                                    x_stat_day.Add(x_s);
                                }
                                x_stat.Add(x_stat_day);
                            }

                            var x_stat_casr = new XElement("StatisticsCashier");
                            // Each cashier gets one element, and its stat children carry the date
                            // as an attribute because there is no date level under a cashier.
                            var cashiers = query.GroupBy(x => x.CashierName);
                            foreach (var cashier in cashiers)
                            {
                                var x_cashier = new XElement("cashier", new XAttribute("name", cashier.Key));
                                var cashier_by_date = cashier.GroupBy(x => x.Date.Date);
                                foreach (var cashier_d in cashier_by_date)
                                {
                                    var viol_day_by_type = cashier_d.GroupBy(x => x.ViolationType.TypedKey);
                                    foreach (var viol_type in viol_day_by_type)
                                    {
                                        var vt = viol_type.Key;
                                        var vt_cnt = viol_type.Count();
                                        var vt_c_cnt = viol_type.Count(x => x.State == PSDBViolationState.Approved);
                                        var x_s = new XElement("stat", 
                                            new XAttribute("date", cashier_d.Key.ToString("dd.MM.yyyy")), 
                                            new XAttribute("v_type", vt), 
                                            new XAttribute("cnt", vt_cnt), 
                                            new XAttribute("c_cnt", vt_c_cnt));
                                        x_cashier.Add(x_s);
                                    }
                                }
                                x_stat_casr.Add(x_cashier);
                            }


                            x_message.Add(x_stat);
                            x_message.Add(x_stat_casr);

                            // Clears the row list before sending; the XML already holds every
                            // count.
                            query.Clear();

                            // Sends only when Host parsed and the POS object has a non-empty ID.
                            if (this.f_endPoint != null && !string.IsNullOrEmpty(this.f_db.ActivePOSObject.ID))
                                SendersClass.UDPSender.Send(this.f_endPoint.Address.ToString(), this.f_endPoint.Port, Encoding.UTF8.GetBytes(x_message.ToString()));
                        }
                    }
                    catch (Exception e)
                    {
                        this.LogError(e.Message);
                    }
                }
                // Waits up to one hour, or returns early when FilterStop sets the event.
                this.f_event.WaitOne(3600000);
                t++;
            }
        }

        protected override void FilterStop()
        {
            this.f_stopped = true;
            this.f_event.Set();
        }

        protected override void FilterAskStop() { }

        protected override bool ProcessData(PSData input) 
        {
            // Input is not handled; the thread does all the work.
            throw new NotSupportedException();
        }

    }
}
