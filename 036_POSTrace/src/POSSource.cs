/*
 * Turns a raw POS trace stream into packets, one per transaction block, for the filter pipeline.
 * ProcessData decodes each incoming chunk to text. GetBlocks cuts out complete <TransactionBlock>
 * elements and carries any unfinished tail over to the next call in f_str_tmp. Each block's child
 * elements go into a shared dictionary, where amount fields are normalised and some function
 * numbers are adjusted. The fields are then copied into a PSPacket, with the event, source-id and
 * date fields flagged by type.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;

using PS3Intrf;
using PSServerBase;
using PSBase;

namespace POSTrace
{
    public sealed class POSSource : PSTransformFilter
    {
        /// <summary>
        /// Code page used to decode byte input; FilterStart replaces zero or negative values with
        /// UTF-8.
        /// </summary>
        [PSObjectConfigField(false)]
        public int Encoding { get; set; }

        /// <summary>
        /// Cleared and refilled for every block, so it is only valid inside one loop iteration of
        /// ProcessData.
        /// </summary>
        Dictionary<String, Object> f_fields_dic = new Dictionary<String, Object>();
        /// <summary>
        /// Taken from the current culture so Decimal.TryParse, which also uses that culture,
        /// accepts the rewritten amount strings.
        /// </summary>
        String decimalSeparator = System.Globalization.NumberFormatInfo.CurrentInfo.CurrencyDecimalSeparator;

        /// <summary>
        /// Unconsumed text left over from the previous call, prepended to the next input so a block
        /// split across chunks is still found.
        /// </summary>
        String f_str_tmp = "";
        readonly String f_open_block = "<TransactionBlock>";
        readonly String f_close_block = "</TransactionBlock>";

        /// <summary>
        /// Element names whose values are parsed as decimals and re-emitted as strings with two
        /// decimal places.
        /// </summary>
        readonly String[] dec_num = {"ReceiptAmount", "ReceiptDiscount", "NewReceiptAmount", 
                                        "PaymentCashAmount", "PaymentCardAmount", "PaymentLoyaltyAmount",
                                        "PluCount", "PluPrice", "PluAmount", "NewPluAmount", "NewPluCount",
                                        "ReturnCount",
                                        "Count", 
                                        "ReturnAmount", 
                                        "Price", 
                                        "Amount", 
                                        "CashInAmount", 
                                        "CashOutAmount",
                                        "NewPrice", "NewAmount", "NewPluAmount", "NewPluCount", "ChangecashAmount"};

        readonly String[] xml_event_attr_array = {"TransactionDate", "TransactionTime", "AparatoNr", "ReceiptNumber",
                                                    "UserNumber", "UserName", "FunctionNumber", "FunctionName", 
                                                    "ReceiptAmount", "ReceiptDiscount", "ChangecashAmount", "NewReceiptAmount", "ChangeType", 
                                                    "CashierMessage", "ClientMessage", "ReceiptMessage", 
                                                    "PaymentCashAmount", "PaymentCardAmount", "PaymentLoyaltyAmount",
                                                    "LineNr", "PluTitle", "PluBarcode", 
                                                    "PluCount", "PluPrice", "PluAmount", "NewPluCount", "NewPluAmount",
                                                    "ReturnCount",
                                                    "Count", 
                                                    "ReturnAmount", 
                                                    "Price", 
                                                    "Amount", 
                                                    "CashInAmount", 
                                                    "CashOutAmount", 
                                                    "CashOutReason",
                                                    "DiscountCoupon",
                                                    "CashierEntered"};

        public POSSource()
            : base("POSTrace") { }

        // ProcessData
        protected override Boolean ProcessData(PSServerIntrf.PSData input)
        {
            String s_input;
            // Byte payloads are decoded with the configured code page; any other payload is cast
            // to String and throws if it is not one.
            if (input.Data is Byte[])
            {
                var buffer = (Byte[])input.Data;
                s_input = System.Text.Encoding.GetEncoding(Encoding).GetString(buffer);
            }
            else s_input = (String)input.Data;

            s_input = s_input.Trim();
            var blocks = GetBlocks(s_input);

            foreach (var block in blocks)
            {
                try
                {
                    var xml = XDocument.Parse(block);

                    // The dictionary is shared, so it must be emptied before each block or stale
                    // fields would leak into the next packet.
                    f_fields_dic.Clear();
                    int functionNumber = 0;
                    foreach (var item in xml.Root.Elements())
                    {
                        var name = item.Name.ToString();
                        if (name == "FunctionNumber")
                            functionNumber = Int32.Parse(item.Value);
                        // A repeated element name makes Add throw, which drops the whole block
                        // through the catch below.
                        if (!dec_num.Contains(name)) f_fields_dic.Add(name, item.Value);
                        else
                        {
                            Decimal num;
                            // Both '.' and ',' become the culture separator, so "12,5" and "12.5"
                            // both parse to 12.5 and are stored as "12.50"; unparseable text
                            // becomes "0.00".
                            if (!Decimal.TryParse(item.Value.Replace(".", decimalSeparator).Replace(",", decimalSeparator), out num)) num = 0;
                            f_fields_dic.Add(name, num.ToString("0.00"));
                        }
                    }
                    // A root with no child elements produces no packet.
                    if (f_fields_dic.Count == 0) continue;

                    // Date and time strings are joined without a separator, which is why the
                    // format has no gap between "dd" and "HH"; a missing key or mismatched text
                    // throws and the block is logged and skipped.
                    var date = DateTime.ParseExact(f_fields_dic["TransactionDate"].ToString() + f_fields_dic["TransactionTime"], 
                                                    "yy.MM.ddHH:mm:ss", null);
                    f_fields_dic.Add("Date", date);
                    if (functionNumber == 2010 || functionNumber == 2011)  // no 'Count' field
                        f_fields_dic.Remove("Count");
                    // Drawer events are dropped unless CashDrawerOpened parses as true; a missing
                    // field throws and is logged.
                    if (functionNumber == 2020 && !Boolean.Parse(f_fields_dic["CashDrawerOpened"].ToString()))
                        continue;
                    if (functionNumber == 2006)
                    {
                        // For event 2006 the amount is moved to the CancelPayment key, which
                        // POSTransformer maps to the Payment column.
                        f_fields_dic.Add("CancelPayment", f_fields_dic["NewReceiptAmount"]);
                        f_fields_dic.Remove("NewReceiptAmount");
                    }

                    var packet = new PSPacket();
                    PSSourceIDIdent ident = null;
                    foreach (var pair in f_fields_dic)
                    {
                        var type = PSFieldType.Normal;
                        if (pair.Key == "FunctionNumber") type = PSFieldType.Event;
                        else if (pair.Key == "AparatoNr")
                        {
                            type = PSFieldType.SourceID;
                            // The ident stays null when the block has no AparatoNr, and SendData
                            // then receives a null source id.
                            ident = new PSSourceIDIdent(Convert.ToInt32(pair.Value), this);
                        }
                        else if (pair.Key == "Date") type = PSFieldType.DateTime;

                        packet.Add(pair.Key, pair.Value, type);
                    }
                    SendData(new PSServerIntrf.PSData(packet, ident));
                }
                catch (Exception e)
                {
                    // Only the message is logged; the remaining blocks in this chunk are still
                    // processed.
                    LogError(e.Message);
                }
            }

            // Returns true even when every block failed.
            return true;
        }

        /// <summary>
        /// Splits the buffered text into complete blocks, each ending at the first close tag after
        /// its open tag.
        /// </summary>
        List<String> GetBlocks(String str)
        {
            String result = f_str_tmp + str;
            List<String> list = new List<String>();
            while (result.Contains(f_open_block))
            {
                // Text in front of the next open tag is discarded.
                if (!result.StartsWith(f_open_block))
                {
                    var pos = result.IndexOf(f_open_block, StringComparison.InvariantCultureIgnoreCase);
                    result = result.Substring(pos);
                }

                // An open block without its close tag stays in result and is kept for the next
                // call.
                if (!result.Contains(f_close_block)) break;
                var pos1 = result.IndexOf(f_close_block, StringComparison.InvariantCultureIgnoreCase);

                pos1 += f_close_block.Length;
                var block = result.Substring(0, pos1);
                list.Add(block);

                // For "x<TransactionBlock>a</TransactionBlock><TransactionBlock>b" one block is
                // returned and "<TransactionBlock>b" is carried over.
                result = result.Substring(pos1).Trim();
            }
            // When no open tag remains, any trailing text is still kept and is discarded once a
            // later chunk brings an open tag.
            f_str_tmp = result;
            return list;
        }

        // FilterStart
        protected override void FilterStart()
        {
            if (Encoding <= 0)
                Encoding = (Int32)System.Text.Encoding.UTF8.CodePage;
        }
        // FilterStop
        protected override void FilterStop()
        {

        }
        // FilterAskStop
        protected override void FilterAskStop()
        {

        }
    }
}
