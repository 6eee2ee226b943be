/*
 * Turns byte payloads carrying one or more XML event elements into packets. ProcessData accepts
 * only byte arrays and, under a lock, hands them to ParseData. ParseData decodes the bytes as
 * UTF-8 and wraps them in a synthetic root. For each event it gathers header attributes and
 * whitelisted Params into f_dic, applies TransactionType rules, and sends one packet through
 * SendData. Two dictionaries persist across calls: f_dic_vsum holds a Sales Amount per Till Num
 * from 4090 events until a 77 event removes it, and f_dic_vref holds a Reference per Till Num from
 * 4222 events. A later 4065 event consumes both and emits an extra packet ahead of its own.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.ComponentModel;

using PS3Intrf;
using PSBase;
using PSServerIntrf;
using PSServerBase;

#endregion

namespace RTLX
{
    public class RTLXSource : PSTransformFilter
    {
        #region Fields

        /// <summary>
        /// Field set of the event being parsed, rebuilt for every XML element; SendPacket also
        /// reads it, so it must hold the current event when SendPacket is called.
        /// </summary>
        internal Dictionary<string, object> f_dic;
        /// <summary>
        /// Till Num of a 4090 event mapped to its Sales Amount text; a 4065 event looks entries up
        /// by the reference stored in f_dic_vref.
        /// </summary>
        internal Dictionary<string, string> f_dic_vsum;
        /// <summary>
        /// Till Num of a 4222 event mapped to its Reference; a 4065 event for till N reads and
        /// removes the entry for N-1.
        /// </summary>
        private Dictionary<string, string> f_dic_vref;

        #endregion

        #region XML

        private const string xml_root = "StorePoint-PositiveEvent";
        private const string xml_head = "EventHeader";
        private const string xml_params = "Params";

        /// <summary>
        /// Attributes read from the header element; each one becomes a key in f_dic even when
        /// absent, with a null value.
        /// </summary>
        internal List<string> f_oper_head = new List<string> {"Terminal", "Operator", "TimeStamp", "TransactionType"};

        /// <summary>
        /// Whitelist of Params names copied into f_dic; any other parameter name is dropped.
        /// </summary>
        internal List<string> f_oper_params = new List<string>
            {
                "Till Num", "Item Code","Description", "Actual Price", "Quantity", "Sales Amount",
                "New Quantity","Grand Total", "Discount ID","Discount Name", "Discount Value", "Amount", "Tender Type","Serial",
                "Reason Text","Card Number", "Pump", "Volume", "Reference"
            };

        #endregion

        [PSObjectConfigField(false)]
        public bool LogData { get; set; }

        public Encoding Encoding { get; private set; }

        private object obj = new object();

        public RTLXSource()
            : base("RTLXSource")
        {
            f_dic_vsum = new Dictionary<string, string>();
            f_dic_vref = new Dictionary<string, string>();
            Encoding = Encoding.GetEncoding("utf-8");
        }

        protected override bool ProcessData(PSData input)
        {
            // Serializes parsing, because f_dic and both till dictionaries are shared across
            // calls.
            lock (obj)
            {
                if (!(input.Data is byte[]))
                {
                    LogWarning("Получены не бинарные данные.");
                    return false;
                }

                ParseData(input);
                return true;
            }
        }

        void ParseData(PSData data)
        {
            string xml_text = null;
            try
            {
                var b = (byte[])data.Data;
                xml_text = Encoding.GetString(b);

                // Wrapping in a synthetic root lets a payload hold several sibling event elements;
                // without it XDocument.Parse rejects more than one top-level element.
                var xml = XDocument.Parse("<t>" + xml_text + "</t>", LoadOptions.None);
                // A payload that parses but contains no event elements is logged as an error and
                // produces no packets.
                if (xml.Root.Elements().Count() == 0)
                {
                    LogError("Ошибка анализа: \"{0}\"", xml_text);
                    return;
                }

                if (LogData)
                    Log("Source: " + 
                        Environment.NewLine + 
                        xml_text);

                foreach (var x in xml.Root.Elements())
                {
                    // A fresh dictionary per element keeps fields from one event out of the next.
                    f_dic = new Dictionary<string, object>();
                    var el = x.Element(xml_head);
                    if (el == null)
                    {
                        LogError("Не найден элемент{0}", xml_head);
                        // Returning here also abandons every later element of the same payload.
                        return;
                    }

                    foreach (string s in f_oper_head)
                    {
                        var att = el.Attribute(s);
                        object o = att != null ? att.Value : null;
                        // Expects 14 digits in year, month, day, hour, minute, second order; a
                        // missing TimeStamp attribute leaves o null, and the resulting exception
                        // is caught below, ending the whole payload.
                        if (s == "TimeStamp")
                            o = DateTime.ParseExact(o.ToString(), "yyyyMMddHHmmss", null);
                        // Operator is stored twice so that RTLXTransformer can map it to both
                        // Cashier and CashierName.
                        if (s == "Operator")
                            f_dic.Add("Operator1", o);
                        f_dic.Add(s, o);
                    }

                    el = x.Element(xml_params);
                    if (el != null)
                        foreach (var e in el.Elements())
                        {
                            string key = e.Attribute("Name").Value;
                            string val = e.Attribute("Value").Value;
                            // Only the first occurrence of a whitelisted name is kept, and a name
                            // already set from the header is never overwritten; a parameter
                            // lacking Name or Value throws.
                            if (f_oper_params.Contains(key) && !f_dic.ContainsKey(key))
                                f_dic.Add(key, val);
                        }

                    // k keeps the original code, so later checks still see 4082 even after
                    // TransactionType is rewritten to 6000.
                    int k = int.Parse(f_dic["TransactionType"].ToString());
                    // Skips these events without sending anything.
                    if (k == 4021 && f_dic["Operator"].ToString() == "-1") continue;
                    if (k == 4065 && f_dic["Till Num"].ToString() == "0") continue;

                    if (k == 4082 && f_dic.ContainsKey("Reason Text"))
                        f_dic["TransactionType"] = 6000;

                    if (k == 4092)
                        f_dic.Add("DocType", 1);
                    if (k == 4222)
                        f_dic.Add("DocType", 2);

                    // Dictionary.Add throws when the till already has an entry, and that ends
                    // processing of the rest of the payload.
                    if (k == 4090)
                        f_dic_vsum.Add(f_dic["Till Num"].ToString(), f_dic["Sales Amount"].ToString());
                    string s1;
                    if (k == 77 && f_dic_vsum.TryGetValue(f_dic["Till Num"].ToString(), out s1))
                        f_dic_vsum.Remove(f_dic["Till Num"].ToString());
                    // 4222 events are only recorded for the matching 4065 and are never sent on
                    // their own.
                    if (k == 4222)
                    {
                        f_dic_vref[f_dic["Till Num"].ToString()] = f_dic["Reference"].ToString();
                        continue;
                    }
                    // Example: 4090 with Till Num "R1" and Sales Amount "100", then 4222 with Till
                    // Num "4" and Reference "R1", then 4065 with Till Num "5" and Grand Total
                    // "30". The first packet goes out for till 4 with DocType 2, TransactionType
                    // 4092 and Grand Total 0. Then f_dic gets Grand Total 70 (100-30) and
                    // TransactionType 4222 and is sent below.
                    if (k == 4065 && f_dic_vsum.Count()!=0 )
                    {
                        // Till Num must be an integer here; the pairing assumes the return was
                        // recorded under the previous till number.
                        int i = int.Parse(f_dic["Till Num"].ToString());
                        string s2;
                        string s4;
                        if(f_dic_vref.TryGetValue((i-1).ToString(),out s2))
                        {
                            decimal d1 = decimal.Parse(f_dic["Grand Total"].ToString());
                            // Snapshot taken before the edits below, used to send the logout
                            // unchanged when no stored sum matches.
                            var logout_fields = new Dictionary<string, object>(f_dic);
                            f_dic["Till Num"] = (i-1).ToString();
                            f_dic.Add("DocType", 2);
                            f_dic["TransactionType"] = "4092";
                            f_dic["Grand Total"] = "0";
                            // Sent immediately, before the Grand Total and TransactionType edits
                            // that follow, because f_dic is changed again afterwards.
                            SendPacket(f_dic, data.ChannelIdent);
                            f_dic_vref.Remove((i-1).ToString());
                            if(f_dic_vsum.TryGetValue(s2,out s4))
                            {
                                decimal d = decimal.Parse(s4);
                                f_dic_vsum.Remove(s2);
                                decimal d2 = d - d1;
                                f_dic["Grand Total"] = d2.ToString();
                                f_dic["TransactionType"] = "4222";
                            }
                            else
                            {
                                Log((i-1).ToString() + " не найден возврат");
                                // Restores the unmodified event, so the normal packet below
                                // carries the original 4065 fields.
                                f_dic = logout_fields;
                            }
                        }
                    }

                    var packet = new PSPacket();

                    PSSourceIDIdent new_ident = null;
                    foreach (var key in f_dic)
                    {
                        var f_type = PSFieldType.Normal;
                        // TransactionType marks the event field, Terminal the source id, and
                        // TimeStamp the date; all other keys go in as normal fields.
                        if (key.Key == "TransactionType")
                            f_type = PSFieldType.Event;
                        if (key.Key == "Terminal")
                        {
                            f_type = PSFieldType.SourceID;
                            // Terminal must convert to an integer; a null or non-numeric value
                            // throws and ends the payload.
                            new_ident = new PSSourceIDIdent(Convert.ToInt32(key.Value), this, data.ChannelIdent);
                        }
                        else if (key.Key == "TimeStamp")
                            f_type = PSFieldType.DateTime;
                        packet.Add(key.Key, key.Value, f_type);
                    }

                    if (LogData)
                        Log("{1}Пакет:{1} {0}{1}{1}", packet, Environment.NewLine);
                    // Each event produces its own packet, tagged with a source identity built from
                    // Terminal, or null when Terminal is absent from f_dic.
                    SendData(new PSData(packet, new_ident));
                }
            }
            catch (Exception e)
            {
                // Any failure logs the decoded text, which is null if the failure happened before
                // decoding, and then the exception; events already sent stay sent.
                LogError("Ошибка анализа: \"{0}\"", xml_text);
                LogError(e);
            }
        }

        /// <summary>
        /// Builds and sends one packet from the field dictionary, with the same field typing as the
        /// loop in ParseData; id becomes the channel of the source identity.
        /// </summary>
        void SendPacket(Dictionary<string, object> dic_fields, PSChannelIdent id)
        {
            var packet = new PSPacket();

            PSSourceIDIdent new_ident = null;
            foreach (var key in f_dic)
            {
                var f_type = PSFieldType.Normal;
                if (key.Key == "TransactionType")
                    f_type = PSFieldType.Event;
                if (key.Key == "Terminal")
                {
                    f_type = PSFieldType.SourceID;
                    new_ident = new PSSourceIDIdent(Convert.ToInt32(key.Value), this, id);
                }
                else if (key.Key == "TimeStamp")
                    f_type = PSFieldType.DateTime;
                packet.Add(key.Key, key.Value, f_type);
            }

            if (LogData)
                Log("{1}Пакет:{1} {0}{1}{1}", packet, Environment.NewLine);
            SendData(new PSData(packet, new_ident));
        }

        #region Filter Members

        protected override void FilterAskStop()
        {
        }

        protected override void FilterStart()
        {
        }

        protected override void FilterStop()
        {
        }

        #endregion
    }
}
