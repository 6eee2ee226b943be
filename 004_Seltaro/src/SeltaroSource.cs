/*
 * Splits incoming binary buffers into fixed 115-byte records. Each record is decoded with the
 * configured code page and handed to a per-cash-register context, chosen by the cash number parsed
 * from the record. Contexts are created on first use and share one lock object. They report back
 * through events: log messages go to the filter log, and finished packets are turned into PSPacket
 * fields and sent downstream. Stopping detaches, disposes and forgets every context.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Seltaro
{
    public class SeltaroSource : PSServerBase.PSTransformFilter
    {
        /// <summary>
        /// When true, the whole buffer is decoded and logged before any record is parsed, including
        /// any trailing partial record.
        /// </summary>
        [PS3Intrf.PSObjectConfigField(false)]
        public bool LogData { get; set; }

        /// <summary>
        /// Code page number passed to Encoding.GetEncoding; it is used both for the debug log and
        /// for decoding every record.
        /// </summary>
        [PS3Intrf.PSObjectConfigField(false)]
        public int SeltaroEncoding { get; set; }

        /// <summary>
        /// A new Encoding is resolved on every access from the code page number, so changing
        /// SeltaroEncoding takes effect on the next decode.
        /// </summary>
        public Encoding Encoding { get { return Encoding.GetEncoding(SeltaroEncoding); } }

        /// <summary>
        /// Fixed record length in bytes; records are taken back to back from the start of each
        /// buffer with no separators.
        /// </summary>
        const int C_LINE_SIZE = 115;

        public SeltaroSource()
            : base("SeltaroSource")
        {
            // Default code page, kept unless configuration overrides it.
            SeltaroEncoding = 28595;
        }

        /// <summary>
        /// Keyed by cash number, so each register keeps its own state across calls to ProcessData.
        /// </summary>
        Dictionary<int, SeltaroCashContext> f_contexts = new Dictionary<int, SeltaroCashContext>(255);
        object f_processor_lock = new object();

        protected override bool ProcessData(PSServerIntrf.PSData input)
        {
            // Only raw byte arrays can be sliced into records, so any other payload is refused
            // with a warning and a false result.
            if (!(input.Data is byte[]))
            {
                LogWarning("Получены не бинарные данные.");
                return false;
            }

            int pos = 0;

            if (LogData)
            {
                Log("Source: " + Environment.NewLine + Encoding.GetString(input.Data as byte[]) + Environment.NewLine);
            }

            var source = input.Data as byte[];
            while (pos < source.Length)
            {
                //Проверим, остаток данных
                if ((source.Length - pos) < C_LINE_SIZE)
                {
                    Log("В буфере осталось менее {0} байт.", C_LINE_SIZE);
                    return true;
                }
                string str = Encoding.GetString(source, pos, C_LINE_SIZE);
                // Cuts the record at its first NUL character, so zero padding does not reach the
                // parser.
                str = RemoveZeros(str);
                var l = new SeltaroCashContext.BLLine(str);
                // The cash number parsed from the record selects the context that receives the
                // line.
                GetContext(l.f_cash_no).PushLine(l);

                pos += C_LINE_SIZE;
            }

            return true;
        }

        SeltaroCashContext GetContext(int cash_no)
        {
            SeltaroCashContext cont;
            if (!f_contexts.TryGetValue(cash_no, out cont))
            {
                // Every context gets the same lock object, so their processing can be serialised
                // against one another.
                cont = new SeltaroCashContext(this, cash_no, f_processor_lock);
                cont.OnLog += Context_OnLog;
                cont.OnCreatePacket += Context_OnCreatePacket;

                f_contexts[cash_no] = cont;
                Log("Создан контекст для кассы {0}.", cash_no);
            }

            return cont;
        }

        void Context_OnCreatePacket(SeltaroCashContext.BLPacket pack)
        {
            var packet = new PSBase.PSPacket();

            packet.Add("DTime", pack.d_time, PS3Intrf.PSFieldType.DateTime);
            packet.Add("Event", (int)pack.oper, PS3Intrf.PSFieldType.Event);
            // The source identity is built from the cash number, so downstream consumers can tell
            // registers apart.
            var source_ident = new PSServerBase.PSSourceIDIdent(pack.cash_num, this, null);
            packet.Add("CashNum", pack.cash_num, PS3Intrf.PSFieldType.SourceID);
            packet.Add("CashierNum", pack.cashier.f_code, PS3Intrf.PSFieldType.Normal);
            packet.Add("CashierName", pack.cashier.f_name, PS3Intrf.PSFieldType.Normal);
            // Extra fields collected by the context are copied after the fixed cashier and
            // register fields, keeping their own names.
            foreach (var f in pack.lst_fields)
            {
                packet.Add(f.f_name, f.f_value, PS3Intrf.PSFieldType.Normal);
            }

            SendData(new PSServerIntrf.PSData(packet, source_ident));
        }

        void Context_OnLog(string mes)
        {
            Log(mes);
        }

        /// <summary>
        /// Returns the text before the first NUL character: "ab\0cd" gives "ab", while a string
        /// with no NUL comes back unchanged.
        /// </summary>
        public static string RemoveZeros(string src)
        {
            for (int j = 0; j < src.Length; j++)
            {
                if (src[j] == 0)
                {
                    return src.Substring(0, j);
                }
            }
            return src;
        }

        protected override void FilterAskStop()
        {
            try
            {
                // Unhooks packet creation before disposing, so a disposing context cannot push
                // packets; any exception is swallowed so stopping continues.
                foreach (var v in f_contexts)
                {
                    v.Value.OnCreatePacket -= Context_OnCreatePacket;
                    v.Value.Dispose();
                }
                f_contexts.Clear();
            }
            catch
            {
            }
        }

        protected override void FilterStart()
        {
        }

        protected override void FilterStop()
        {
            try
            {
                foreach (var v in f_contexts)
                {
                    v.Value.OnCreatePacket -= Context_OnCreatePacket;
                    v.Value.Dispose();
                }
                f_contexts.Clear();
            }
            catch
            {
            }
        }
    }
}
