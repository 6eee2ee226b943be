/*
 * Receives the UTF-8 XML summaries that ViolationWrapper sends and upserts their counts into
 * StatViolation, keyed by server ID, date and violation type, and into StatViolationCashier, keyed
 * also by cashier name. ProcessData reads the root attributes, then handles the two sections one
 * after the other: it collects the stat elements into structs, loads this server's existing rows
 * for the covered date range, updates rows whose counts changed and inserts missing ones. Rows for
 * dates or types absent from a message are left unchanged. FilterStart opens the database
 * ProcessData uses, so it must run before data arrives.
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
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml.Linq;

namespace ViolationSender
{
    public class ViolationWriter : PSServerBase.PSTransformFilter
    {
        private PSSDB.SELRABEXDatabase f_db;
        /// <summary>
        /// Serializes ProcessData calls so that the lookup of an existing row and the insert that
        /// may follow are not interleaved with another message.
        /// </summary>
        private object lock_obj = new object();

        public ViolationWriter() : base("ViolationWriter")
        {
        }

        protected override bool ProcessData(PSData input)
        {
            lock (this.lock_obj)
            {

                // Input that is not a byte array is ignored and still reported as handled by
                // returning true.
                if (input.Data is byte[] xmldata)
                {
                    var xdoc = XDocument.Parse(Encoding.UTF8.GetString((byte[])xmldata));

                    // srv_id is trimmed before it is stored or compared; srv_name is kept as sent.
                    string srv_id = xdoc.Root.Attribute("srv_id").Value.Trim();
                    string srv_name = xdoc.Root.Attribute("srv_name").Value;
                    string srv_type = null;
                    // srv_type is optional and stays null when the attribute is absent.
                    var s_s_type = xdoc.Root.Attribute("srv_type");
                    if (s_s_type != null)
                        srv_type = s_s_type.Value;

                    // A message without a server ID or name is dropped with no database change.
                    if (string.IsNullOrEmpty(srv_id) || string.IsNullOrEmpty(srv_name))
                        return true;

                    // обработка основной статистики
                    var x_stat = xdoc.Root.Element("Statistics");
                    // The section is processed only when at least one date element has stat
                    // children.
                    if (x_stat != null && x_stat.Elements().Any(e => e.HasElements))
                    {
                        var v_stats = new List<VStatisticStruct>();

                        foreach (var stat_day in x_stat.Elements())
                        {
                            if (stat_day.HasElements)
                            {
                                // Parsed with the exact dd.MM.yyyy pattern, giving midnight of
                                // that day; a malformed value throws FormatException out of
                                // ProcessData, and the lock is released as the exception leaves
                                // it.
                                var dt = DateTime.ParseExact(stat_day.Attribute("val").Value, "dd.MM.yyyy", null);
                                var t = stat_day.Elements().Select(x => new VStatisticStruct()
                                {
                                    Date = dt,
                                    VType = Int32.Parse(x.Attribute("v_type").Value),
                                    Count = Int32.Parse(x.Attribute("cnt").Value),
                                    ConfirmedCount = Int32.Parse(x.Attribute("c_cnt").Value)
                                });

                                v_stats.AddRange(t);
                            }
                        }

                        // end adds 23:59:59 to the latest day so rows anywhere in that day fall in
                        // range; stats for two days span from midnight of the first to 23:59:59 of
                        // the second.
                        var start = v_stats.Min(i => i.Date).Date;
                        var end = v_stats.Max(i => i.Date).Date + new TimeSpan(23, 59, 59);

                        // Only this server's rows are loaded, so the same date and type from
                        // another server never match.
                        var sviols = f_db.StatViolation.Select(i => i.Date >= start && i.Date <= end && i.ServerID == srv_id);

                        foreach (var v_stat in v_stats)
                        {
                            // Matching on the exact Date works because parsed dates, and rows
                            // inserted from them, carry no time part.
                            var el = sviols.FirstOrDefault(i => i.Date == v_stat.Date && i.ViolationType.TypedKey == v_stat.VType);
                            if (el != null)
                            {
                                // A row is written only when a count changed, so resending the
                                // same summary causes no updates.
                                if (el.Count != v_stat.Count || el.ConfirmedCount != v_stat.ConfirmedCount)
                                {
                                    el.Count = v_stat.Count;
                                    el.ConfirmedCount = v_stat.ConfirmedCount;
                                    el.Update();
                                }
                            }
                            else
                            {
                                // New rows get the server name and type; existing rows keep
                                // theirs, since the update branch changes only the counts.
                                var sviol = f_db.StatViolation.CreateEntityRecord();
                                sviol.Date = v_stat.Date;
                                sviol.ServerID = srv_id;
                                sviol.ServerName = srv_name;
                                sviol.ServerType = srv_type;
                                sviol.ViolationType.Key = v_stat.VType;
                                sviol.Count = v_stat.Count;
                                sviol.ConfirmedCount = v_stat.ConfirmedCount;
                                sviol.InsertOrUpdate();
                            }
                        }
                    }

                    // обработка статистики кассиров
                    var x_stat_casr = xdoc.Root.Element("StatisticsCashier");
                    if (x_stat_casr != null && x_stat_casr.Elements().Any(e => e.HasElements))
                    {
                        var v_stats = new List<VStatisticCashierStruct>();

                        foreach (var stat_casr in x_stat_casr.Elements())
                        {
                            if (stat_casr.HasElements)
                            {
                                // The cashier name comes from the parent element and the date from
                                // each stat element.
                                var t = stat_casr.Elements().Select(x => new VStatisticCashierStruct()
                                {
                                    CashierName = stat_casr.Attribute("name").Value,
                                    Date = DateTime.ParseExact(x.Attribute("date").Value, "dd.MM.yyyy", null),
                                    VType = Int32.Parse(x.Attribute("v_type").Value),
                                    Count = Int32.Parse(x.Attribute("cnt").Value),
                                    ConfirmedCount = Int32.Parse(x.Attribute("c_cnt").Value)
                                });

                                v_stats.AddRange(t);
                            }
                        }

                        var start = v_stats.Min(i => i.Date).Date;
                        var end = v_stats.Max(i => i.Date).Date + new TimeSpan(23, 59, 59);

                        var sviols = f_db.StatViolationCashier.Select(i => i.Date >= start && i.Date <= end && i.ServerID == srv_id);

                        foreach (var v_stat in v_stats)
                        {
                            // The cashier variant also matches on CashierName, so each cashier,
                            // day and type has its own row.
                            var el = sviols.FirstOrDefault(i => i.Date == v_stat.Date && i.CashierName == v_stat.CashierName && i.ViolationType.TypedKey == v_stat.VType);
                            if (el != null)
                            {
                                if (el.Count != v_stat.Count || el.ConfirmedCount != v_stat.ConfirmedCount)
                                {
                                    el.Count = v_stat.Count;
                                    el.ConfirmedCount = v_stat.ConfirmedCount;
                                    el.Update();
                                }
                            }
                            else
                            {
                                var sviol = f_db.StatViolationCashier.CreateEntityRecord();
                                sviol.Date = v_stat.Date;
                                sviol.ServerID = srv_id;
                                sviol.ServerName = srv_name;
                                sviol.ServerType = srv_type;
                                sviol.CashierName = v_stat.CashierName;
                                sviol.ViolationType.Key = v_stat.VType;
                                sviol.Count = v_stat.Count;
                                sviol.ConfirmedCount = v_stat.ConfirmedCount;
                                sviol.InsertOrUpdate();
                            }
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// One parsed stat element of the Statistics section.
        /// </summary>
        private struct VStatisticStruct
        {
            public DateTime Date;
            public int VType;
            public int Count;
            public int ConfirmedCount;
        }
        /// <summary>
        /// One parsed stat element of a cashier in the StatisticsCashier section.
        /// </summary>
        private struct VStatisticCashierStruct
        {
            public string CashierName;
            public DateTime Date;
            public int VType;
            public int Count;
            public int ConfirmedCount;
        }

        protected override void FilterAskStop()
        {
        }

        protected override void FilterStart()
        {
            // The database is opened at the start: the server makes its graph's filters before it has a data provider.
            if (this.f_db == null) this.f_db = PSStatic.GetDatabase(true);
        }

        /// <summary>
        /// Nothing to stop: this filter owns no thread and only reacts to ProcessData.
        /// </summary>
        protected override void FilterStop()
        {
        }
    }
}
