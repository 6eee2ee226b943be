/*
 * Turns each incoming byte[] into a PSPacket of named values. It can first copy the raw bytes to a
 * UDP and/or a TCP relay. The bytes are decoded as fixed-width text, the event id is read from
 * that text, and the id selects an operation definition whose field list is cut from the text
 * field by field. Field widths come from the field-type table and can be overridden once from the
 * Sizes setting on the first packet. f_last_event carries the previous accepted event between
 * calls: it is used to drop some repeated events, and after certain event pairs a second copy of
 * the packet is emitted with event 47.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PSServerIntrf;
using PSServerBase;
using PS3Intrf;
using System.Net.Sockets;
using static SELRABEX.SendersClass;
using PSBase;
using System.Threading;

namespace Torveza
{
    /// <summary>
    /// A filter whose field tables are built in the constructor; all parsing and forwarding happens
    /// in ProcessData.
    /// </summary>
    public sealed class TorvezaSource : PSTransformFilter
    {
        /// <summary>
        /// Code page number used to decode packet bytes; the constructor sets it to 866.
        /// </summary>
        [PSObjectConfigField(false)]
        public int TorvezaEncoding { get; set; }

        /// <summary>
        /// Field widths separated by ';' or ','. They are applied by position to the field types in
        /// UpdateFieldTypes, and only when there are at least eight of them.
        /// </summary>
        [PSObjectConfigField(false)]
        public string Sizes { get; set; }

        #region Реле
        /// <summary>
        /// Expected as "host:port". Anything that does not split into exactly two parts with an
        /// integer port is skipped without a log entry.
        /// </summary>
        [PSObjectConfigField(false)]
        public string UDPRelayHost { get; set; }

        [PSObjectConfigField(false)]
        public string TCPRelayHost { get; set; }
        #endregion

        /// <summary>
        /// Re-parsed on every access. Every entry must be an integer, so a trailing separator or a
        /// blank entry makes Int32.Parse throw.
        /// </summary>
        public int[] SizesArray
        {
            get
            {
                // An unset Sizes gives a one-element array {0}. Its count of 1 fails the "more
                // than 7" test in UpdateFieldTypes, so the default widths stay.
                if (string.IsNullOrEmpty(Sizes))
                    return new int[1];
                else
                    return Array.ConvertAll(Sizes.Split(new char[] { ';', ',' }), new Converter<string, int>(Int32.Parse));
            }
        }

        /// <summary>
        /// Resolved on every access. An unknown code page makes Encoding.GetEncoding throw; at its
        /// use in ProcessData that lands in the parse catch and is logged.
        /// </summary>
        public Encoding Encoding { get { return Encoding.GetEncoding(TorvezaEncoding); } }
        /// <summary>
        /// Field name to type and width, matched ignoring case. Operation definitions name their
        /// fields from this table.
        /// </summary>
        internal Dictionary<string, TorvezaFieldType> f_field_types = new Dictionary<string, TorvezaFieldType>(StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// Event id to the ordered field list of that record. Ids missing from here are logged once
        /// and dropped.
        /// </summary>
        internal Dictionary<int, TorvezaOperDef> f_oper_defs = new Dictionary<int, TorvezaOperDef>();
        /// <summary>
        /// Event id of the last packet that got past the duplicate checks and lookup. It starts at
        /// 0 and is not changed by dropped or unknown events.
        /// </summary>
        internal int f_last_event;

        /// <summary>
        /// Unknown event ids that have already been logged, so each is reported only once.
        /// </summary>
        List<int> lstNotFoundedOpers = new List<int>();

        /// <summary>
        /// The field types are registered before the operation definitions. Sizes is not read here;
        /// it is applied lazily on the first ProcessData call.
        /// </summary>
        public TorvezaSource()
            : base("TorvezaSource")
        {
            TorvezaEncoding = 866;
            CreateFieldTypes();
            CreateOperDefs();
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a duplicate event id, so each id may be
        /// defined only once.
        /// </summary>
        void AddOperDef(TorvezaOperDef oper_def)
        {
            f_oper_defs.Add(oper_def.EventID, oper_def);
        }

        /// <summary>
        /// Keys are matched ignoring case, so two names differing only in case would collide and
        /// throw here.
        /// </summary>
        void AddFieldType(TorvezaFieldType ft)
        {
            f_field_types.Add(ft.Name, ft);
        }

        /// <summary>
        /// Running index into SizesArray. It advances for every field type, including those that
        /// copy another field's width.
        /// </summary>
        int count = 0;
        /// <summary>
        /// Set after the first UpdateFieldTypes call whether or not sizes were applied, so the
        /// override runs once per instance.
        /// </summary>
        private bool is_update;

        /// <summary>
        /// Pairs Sizes entries with field types by their position in the dictionary's enumeration.
        /// </summary>
        void UpdateFieldTypes()
        {
            // With 22 sizes, Prefix gets Sizes[0] and so on up to GoodsSum, which gets Sizes[12].
            // Entries 18 to 21 are consumed by Total, Payment, Payback and PayName but not used.
            // With only 10 sizes, GoodsPrice and every later field get width 0.
            if (SizesArray != null && SizesArray.Count() > 7)
            {
                // The ToList snapshot lets the loop write back into f_field_types without
                // enumerating the collection it modifies.
                foreach (var item in f_field_types.Values.ToList())
                {
                    // These three share GoodsSum's width and PayName shares GoodsName's. The
                    // substitute field then occupies the same span as the field it replaces in a
                    // record. GoodsSum and GoodsName must have been assigned their new widths
                    // earlier in the loop.
                    if (item.Name == "Total" || item.Name == "Payment" || item.Name == "Payback")
                        item.Length = f_field_types["GoodsSum"].Length;
                    else if (item.Name == "PayName")
                        item.Length = f_field_types["GoodsName"].Length;
                    else
                        if (count >= SizesArray.Length)
                        item.Length = 0;
                    else
                        item.Length = SizesArray[count];
                    f_field_types[item.Name] = item;
                    count++;
                }
            }
            
            is_update = true;
        }

        /// <summary>
        /// Each string lists the record's fields in reading order, and every record has 18 fields.
        /// Most ids use GoodsSum at position 13. Ids 37, 38, 85 and 86 use Payment there, ids 41,
        /// 77, 205, 206, 209 and 210 use Total, and id 50 uses Payback. Ids 85 and 86 also use
        /// PayName in place of GoodsName.
        /// </summary>
        void CreateOperDefs()
        {
            AddOperDef(new TorvezaOperDef(this, 3, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 4, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 5, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 6, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 9, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 12, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 15, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 18, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 25, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 26, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 27, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 31, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 35, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 36, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 37, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;Payment;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 38, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;Payment;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 39, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 40, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 41, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;Total;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 46, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 47, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 49, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 50, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;Payback;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 51, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 52, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 55, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 56, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 57, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 58, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 62, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 65, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 66, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 67, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 68, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 69, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 71, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 75, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 77, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;Total;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 84, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 85, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;PayName;GoodsPrice;GoodsQuant;Payment;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 86, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;PayName;GoodsPrice;GoodsQuant;Payment;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 87, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));

            AddOperDef(new TorvezaOperDef(this, 121, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 203, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;GoodsSum;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 205, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;Total;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 206, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;Total;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 209, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;Total;Sum;CardType;CardNumber;DiscStr;DiscSum"));
            AddOperDef(new TorvezaOperDef(this, 210, "Prefix;Number;Mode;CassirItem;Cassir;CK_Number;Count;BarCode;GoodsItem;GoodsName;GoodsPrice;GoodsQuant;Total;Sum;CardType;CardNumber;DiscStr;DiscSum"));
        }

        /// <summary>
        /// With these default widths an 18-field record is 262 characters:
        /// 3+6+4+20+30+10+3+13+30+30+15+15+15+15+3+20+15+15.
        /// </summary>
        void CreateFieldTypes()
        {
            AddFieldType(new TorvezaSymbset(this, "Prefix", 3));
            AddFieldType(new TorvezaInteger(this, "Number", 6));
            AddFieldType(new TorvezaInteger(this, "Mode", 4));
            AddFieldType(new TorvezaSymbset(this, "CassirItem", 20));
            AddFieldType(new TorvezaSymbset(this, "Cassir", 30));
            AddFieldType(new TorvezaInteger(this, "CK_Number", 10));
            AddFieldType(new TorvezaInteger(this, "Count", 3));
            AddFieldType(new TorvezaSymbset(this, "BarCode", 13));
            AddFieldType(new TorvezaSymbset(this, "GoodsItem", 30));
            AddFieldType(new TorvezaSymbset(this, "GoodsName", 30));
            AddFieldType(new TorvezaFloat(this, "GoodsPrice", 15));
            AddFieldType(new TorvezaFloat(this, "GoodsQuant", 15));
            AddFieldType(new TorvezaFloat(this, "GoodsSum", 15));
            AddFieldType(new TorvezaFloat(this, "Sum", 15));
            AddFieldType(new TorvezaSymbset(this, "CardType", 3));
            AddFieldType(new TorvezaSymbset(this, "CardNumber", 20));
            AddFieldType(new TorvezaFloat(this, "DiscStr", 15));
            AddFieldType(new TorvezaFloat(this, "DiscSum", 15));
            AddFieldType(new TorvezaFloat(this, "Total", 15));
            AddFieldType(new TorvezaFloat(this, "Payment", 15));
            AddFieldType(new TorvezaFloat(this, "Payback", 15));
            AddFieldType(new TorvezaSymbset(this, "PayName", 30));
        }

        /// <summary>
        /// Always returns true. Failures inside the parse block are logged and the packet is
        /// dropped instead of stopping the filter. Only a non-byte[] input, or an exception raised
        /// before that block, leaves this method as an exception.
        /// </summary>
        protected override bool ProcessData(PSData input)
        {
            // The first call applies Sizes. Changing Sizes afterwards has no effect on this
            // instance.
            if (!is_update)
            {
                UpdateFieldTypes();
            }

            if (!(input.Data is byte[]))
                throw new InvalidOperationException("Входными данными должны быть byte[].");
            var data = (byte[])input.Data;

            try
            {
                int port; string[] results;
                // Relaying sends the unparsed bytes before any parsing, so packets that fail to
                // parse are still forwarded.
                if (!string.IsNullOrEmpty(UDPRelayHost))
                {
                    results = this.UDPRelayHost.Split(new char[] { ':' });
                    if (results.Length == 2 && int.TryParse(results[1], out port))
                        UDPSender.Send(results[0], port, data);
                }
                if (!string.IsNullOrEmpty(TCPRelayHost))
                {
                    results = this.TCPRelayHost.Split(new char[] { ':' });
                    if (results.Length == 2 && int.TryParse(results[1], out port))
                        TCPSender.Send(results[0], port, data);
                }
            }
            catch (Exception ex)
            {
                // A relay failure is only logged, and parsing continues with the same data.
                LogError(string.Format("Ошибка перенаправления пакета : {0}", ex.Message));
            }

            // An identifier supplied with the input is reused. Otherwise one is built from the
            // Number field during the field loop.
            PSSourceIDIdent channel_ident = null;
            if (input.ChannelIdent is PSSourceIDIdent)
                channel_ident = (PSSourceIDIdent)input.ChannelIdent;

            string s = null;
            PSPacket packet;
            try
            {
                // s is consumed by ReadChars as fields are read. After a failure, the log below
                // shows only the unread tail.
                s = Encoding.GetString((byte[])input.Data);
                // A bad prefix throws into the outer catch, so the packet is logged and dropped.
                if (!s.StartsWith("KKM") && !s.StartsWith("TRK"))
                    throw new FormatException("Входная строка имела неверный формат.Неверный префикс");
                // Offset 9 and length 4 are the default Prefix (3) plus Number (6) widths and the
                // Mode width, so the event id is the Mode field's text. Non-numeric text throws
                // here and the packet is dropped.
                int event_id = Int32.Parse(s.Substring(9, 4).Trim());
                // An event 40 or 49 that directly follows a 50 or 49 is discarded without updating
                // f_last_event.
                if (event_id == 40 || event_id == 49)
                {
                    if (f_last_event == 50 || f_last_event == 49)
                        return true;
                }
                // Consecutive 41 events collapse to the first; later ones are dropped.
                if (f_last_event == 41 && event_id == 41)
                    return true;
                TorvezaOperDef oper_def;
                if (!f_oper_defs.TryGetValue(event_id, out oper_def))
                {
                    // Only the first occurrence of each unknown id is logged, so the log does not
                    // fill with repeats.
                    if (!lstNotFoundedOpers.Contains(event_id))
                    {
                        LogError("Не найдено определение для события {0}.", event_id);
                        lstNotFoundedOpers.Add(event_id);
                    }
                    return true;
                }
                TorvezaFieldType[] pft_array = oper_def.GetFieldTypes().ToArray();
                packet = new PSPacket();
                // Barcode keeps the BarCode value so an empty GoodsItem can fall back to it. This
                // works because BarCode precedes GoodsItem in every definition.
                int field_number = 0; Object Barcode = null;
                foreach (TorvezaFieldType ft in pft_array)
                {
                    // A width of 0 yields an empty string and consumes nothing. A short tail is
                    // returned whole (see ReadChars).
                    string fs = ReadChars(ft.Length, ref s);
                    // Fields other than Mode and Number keep the enum's zero value.
                    PSFieldType fst = 0;
                    if (ft.Name == "Mode") fst = PSFieldType.Event;
                    if (ft.Name == "Number") fst = PSFieldType.SourceID;
                    field_number++;
                    object fv;
                    try
                    {
                        if (fst == PSFieldType.SourceID)
                        {
                            if (channel_ident == null)
                                channel_ident = new PSSourceIDIdent(Convert.ToInt32(ft.Parse(fs)), this, input.ChannelIdent);

                                // The packet's Number value is the identifier's SourceID. When the
                                // input already carried an identifier, that SourceID is used
                                // instead of the number in the text.
                                fv = channel_ident.SourceID;
                            }
                        else
                            fv = ft.Parse(fs);
                    }
                    catch (Exception ex)
                    {
                        // Any field parse error aborts the whole packet. The outer catch logs it,
                        // and nothing for this packet is sent.
                        throw new FormatException(string.Format("Ошибка анализа поля {0} (\"{1}\"): {2}\r\n{3}", ft.Name, fs, ex.Message, ex.StackTrace));
                    }
                    if (ft.Name == "BarCode")
                        Barcode = fv;
                    // A null GoodsItem is replaced by the BarCode value parsed earlier in the same
                    // record.
                    if (ft.Name == "GoodsItem" && fv == null)
                        fv = Barcode;
                    packet.Add(ft.Name, fv, fst);
                }
                // For the pairs 6 then 41 and 41 then 57, the packet is sent first with its own
                // event and then, after a 20 ms pause on the calling thread, again with event 47.
                if ((f_last_event == 6 && event_id == 41) || (f_last_event == 41 && event_id == 57))
                {
                    f_last_event = event_id;
                    SendData(new PSData(packet, channel_ident));
                    Thread.Sleep(20);
                    // The same packet object is changed and re-sent, so its field values are
                    // identical to the first send.
                    packet.Event = 47;
                    SendData(new PSData(packet, channel_ident));
                    return true;
                }
                // Recorded only for packets that parsed fully, so failed or dropped packets do not
                // affect the duplicate checks.
                f_last_event = event_id;
            }
            catch (Exception ex)
            {
                // s here holds whatever ReadChars left unread, or the whole decoded text if the
                // failure came before the field loop.
                LogError(string.Format("Ошибка анализа: \"{0}\"", s));
                LogError(ex);
                return true;
            }
            // Reached only when the parse block finished without returning or throwing, so packet
            // is assigned here.
            SendData(new PSData(packet, channel_ident));
            return true;
        }

        /// <summary>
        /// Cuts count characters off the front of source and returns them. For example,
        /// "KKM000123..." with count 3 returns "KKM" and leaves "000123...".
        /// </summary>
        string ReadChars(int count, ref string source)
        {
            // When fewer than count characters remain, the whole remainder is returned but source
            // is left unchanged, so every later field re-reads the same tail.
            if (source.Length < count)
                return source;
            string s = source.Substring(0, count);
            source = source.Substring(count);
            return s;
        }

        /// <summary>
        /// No resources are opened or held, so the lifecycle hooks do nothing.
        /// </summary>
        protected override void FilterStart() { }

        protected override void FilterAskStop() { }

        protected override void FilterStop() { }
    }
}
