/*
 * Turns one R-Keeper XML document block into a flat set of named fields that callers can read by
 * name, by position or by enumeration. The constructor first asks GetOperationNumber to classify
 * the root's item_code, which may also save the raw packet to log folders. When that yields 0 the
 * constructor stops with Processing false. Otherwise it walks the root's child elements and
 * records values read through the shared RKeeperXMLParser. Values go into a dictionary for lookup
 * and are copied at the end into a list, which fixes their order for FieldCount, get_FieldNames,
 * get_Fields and enumeration.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PSBase;
using System.IO;
using System;
using System.Xml;

namespace RKeeper
{
    public class RKeeperPacket : PSObject, IEnumerable<KeyValuePair<string, object>>, System.Collections.IEnumerable
    {
        public static Dictionary<string, string> LastGoods;
        /// <summary>
        /// Cash number from SysParams/unit_code. It stays 0 when that element is missing or
        /// unparsable, and the changeditem branch reads it, so it reflects SysParams only if that
        /// element comes before ChangedItem in the document.
        /// </summary>
        private int f_cash_no = 0;
        /// <summary>
        /// Both collections stay null when Processing is false, so Fields, the indexer and the
        /// count and position members are usable only after checking Processing.
        /// </summary>
        private List<KeyValuePair<string, object>> f_fields_list;
        private Dictionary<string, object> f_fields_dic;

        public Dictionary<string, object> Fields
        {
            get { return f_fields_dic; }
        }
        private bool log_save_operations
        {
            get;
            set;
        }
        private bool log_save_operations_by_folders
        {
            get;
            set;
        }


        /// <summary>
        /// Operation number after GetOperationNumber's mapping, exposed as Event; for example, raw
        /// 3 with oper_code 411 becomes 300 or 302.
        /// </summary>
        private int operation_number = -1;
        public bool Processing = true;

        private List<XElement> elements;

        /// <summary>
        /// last_goods maps a cash number to the good code last seen for that cash; the caller keeps
        /// it up to date across packets.
        /// </summary>
        public RKeeperPacket(RKeeperXMLParser parser, string block, bool log_save_operations, bool log_save_operations_by_folders, Dictionary<int, string> last_goods = null)
            : base("RKeeperPacket")
        {
            // These flags must be set before GetOperationNumber runs, because it reads them to
            // decide whether and where to save the packet.
            this.log_save_operations = log_save_operations;
            this.log_save_operations_by_folders = log_save_operations_by_folders;

            XDocument xml_root = XDocument.Load(new System.IO.StringReader(block));

            operation_number = GetOperationNumber(parser, xml_root.Root);
            // 0 stands for an unparsable, unlisted or ignored operation; no fields are built, and
            // the caller skips the packet.
            if (operation_number == 0)
            {
                Processing = false;
                return;
            }

            f_fields_dic = new Dictionary<string, object>();
            // item_code holds the mapped operation number, not a good code; the source marks this
            // field as the event.
            f_fields_dic.Add("item_code", operation_number);
            f_fields_dic.Add("date", DateTime.Now);

            // Разбор документа
            elements = xml_root.Root.Elements().ToList();
            // Each element kind adds its keys with Dictionary.Add, so a second element that adds a
            // key already present throws ArgumentException and the whole packet fails.
            foreach (XElement element in elements)
            {
                switch (element.Name.ToString().ToLower())
                {
                    //System prams
                    case "sysparams":
                        {
                            int cash_no;
                            // unit_code is added only when it parses as an integer, while
                            // shift_num, comment and rest_code are always added, as "" when
                            // absent.
                            if (Int32.TryParse(parser.GetElementValue(element, "unit_code"), out cash_no))
                            {
                                f_cash_no = cash_no;
                                f_fields_dic.Add("unit_code", cash_no);
                            }
                            f_fields_dic.Add("shift_num", parser.GetElementValue(element, "shift_num"));
                            f_fields_dic.Add("comment", parser.GetElementValue(element, "comment"));
                            f_fields_dic.Add("rest_code", parser.GetElementValue(element, "rest_code"));

                            XElement param_element = element.Element("LoginPerson");
                            // continue moves on to the next child element; without LoginPerson no
                            // cashier fields are added.
                            if (param_element == null) continue;

                            f_fields_dic.Add("cashier_code", parser.GetElementValue(param_element, "item_code"));
                            f_fields_dic.Add("cashier_name", parser.GetElementValue(param_element, "item_name"));
                            continue;
                        }
                    case "check":
                        {
                            f_fields_dic.Add("check_number", parser.GetElementValue(element, "check_number"));
                            // Dots become commas in the total, for example "450.00" becomes
                            // "450,00"; the value is kept as a string.
                            f_fields_dic.Add("check_total", parser.GetElementValue(element, "item_total").Replace('.', ','));
                            continue;
                        }

                    case "changeditem":
                        {
                            //Проверяем соответствие тегов
                            if (element.Element("Item") == null) continue;

                            XElement item_element;

                            // Строка чека. Присутствует во всех чеках!
                            item_element = element.Element("Item").Element("CheckLine");
                            // Блюда заказа
                            if (item_element == null)
                                item_element = element.Element("Item").Element("Dish");
                            // Модификаторы
                            if (item_element == null)
                                item_element = element.Element("Item").Element("Modifier");

                            // Only the first of CheckLine, Dish and Modifier that exists supplies
                            // the good fields. Pay and Discount are checked separately below, so
                            // one ChangedItem can yield good, payment and discount fields
                            // together.
                            if (item_element != null)
                            {
                                string good_code = parser.GetElementValue(item_element, "item_code");
                                f_fields_dic.Add("good_code", good_code);
                                f_fields_dic.Add("good_name", parser.GetElementValue(item_element, "item_name"));
                                f_fields_dic.Add("good_price", parser.GetElementValue(item_element, "item_price").Replace('.', ','));

                                decimal good_count;
                                // When item_count does not parse, TryParse leaves good_count at 0.
                                decimal.TryParse(parser.GetElementValue(item_element, "item_count").Replace('.', ','), out good_count);
                                // If this cash's previous good code, which the source records for
                                // events 3 and 303, equals the current one, the quantity is forced
                                // to 1. For example, last_goods[2] = "105" with good_code "105"
                                // gives good_count 1 whatever item_count says.
                                if (last_goods != null && last_goods.Count > 0 && last_goods.ContainsKey(f_cash_no) && last_goods[f_cash_no].ToString() == good_code)
                                    good_count = 1;
                                f_fields_dic.Add("good_count", good_count);
                                try
                                {
                                    // good_total is price times count, for example 12.50 and 3
                                    // give 37.50; any parse failure here records 0 instead of
                                    // throwing.
                                    decimal good_total = decimal.Parse(f_fields_dic["good_price"].ToString().Replace('.', ',')) * decimal.Parse(f_fields_dic["good_count"].ToString().Replace('.', ','));
                                    f_fields_dic.Add("good_total", good_total);
                                }
                                catch
                                {
                                    f_fields_dic.Add("good_total", 0);
                                }

                            }

                            // Блок оплаты
                            item_element = element.Element("Item").Element("Pay");
                            if (item_element != null)
                            {
                                string pay_total_str = parser.GetElementValue(item_element, "item_total").Replace('.', ',');
                                decimal pay_total;
                                if (decimal.TryParse(pay_total_str, out pay_total))
                                {
                                    // A non-negative payment is stored as its comma string; a
                                    // negative one is treated as change given back.
                                    if (pay_total >= 0)
                                        f_fields_dic.Add("pay_total", pay_total_str);
                                    else
                                    {
                                        f_fields_dic.Add("payback", pay_total_str.Replace("-", ""));
                                        // For example, check_total 450 and item_total "-50.00"
                                        // give payback "50,00" and a decimal pay_total of 450 -
                                        // (-50) = 500. This reads check_total, so a Check element
                                        // must come before ChangedItem or the lookup throws
                                        // KeyNotFoundException.
                                        f_fields_dic.Add("pay_total", (decimal.Parse(f_fields_dic["check_total"].ToString()) - pay_total));
                                    }
                                    // pay_type is set only when the total parses, while pay_name
                                    // and card_code are added either way.
                                    f_fields_dic.Add("pay_type", parser.GetElementValue(item_element, "item_code"));
                                }
                                f_fields_dic.Add("pay_name", parser.GetElementValue(item_element, "item_name"));
                                f_fields_dic.Add("card_code", parser.GetElementValue(item_element, "card_code"));
                            }

                            // Скидки
                            item_element = element.Element("Item").Element("Discount");
                            if (item_element != null)
                            {
                                f_fields_dic.Add("discount_total", parser.GetElementValue(item_element, "item_total").Replace('.', ','));
                                f_fields_dic.Add("discount_name", parser.GetElementValue(item_element, "item_name"));
                                decimal res;
                                // A discount total that does not parse is replaced by integer 0; a
                                // parsed one stays a string.
                                if (!decimal.TryParse(f_fields_dic["discount_total"].ToString().Replace('.', ','), out res))
                                    f_fields_dic["discount_total"] = 0;
                            }
                            continue;
                        }

                    // Отдельная сущность Order и ее блоки(00,01..)
                    case "order":
                        {
                            f_fields_dic.Add("order_code", parser.GetElementValue(element, "item_code"));
                            f_fields_dic.Add("order_name", parser.GetElementValue(element, "item_name"));
                            // For operation 25 the order's item_total is read as an integer and
                            // divided by 100, so "12345" gives pay_total 123.45. pay_type is fixed
                            // at 10, which the transformer maps to 9.
                            if (operation_number == 25)
                            {
                                int resCode;
                                if (Int32.TryParse(parser.GetElementValue(element, "item_total"), out resCode))
                                {
                                    f_fields_dic.Add("pay_total", (decimal)resCode / 100);
                                }
                                f_fields_dic.Add("pay_type", 10);
                            }
                            continue;
                        }
                }
            }
            // The list is filled once from the dictionary after parsing; later changes through
            // SetField touch only the dictionary.
            f_fields_list = new List<KeyValuePair<string, object>>();
            f_fields_list.AddRange(f_fields_dic);
        }


        /// <summary>
        /// Maps the root's item_code attribute, and for some codes the ChangedItem oper_code, to
        /// the event the source will emit, or to 0 to drop the packet. Raw 3 gives 3 for oper_code
        /// 475 or 476, 300 for 411 with a CheckLine, 302 for 411 without one, 303 for 407 and 301
        /// for 478. Raw 4 gives 4 for 480 and 400 for 420. Raw 11 needs an Order element. 1, 6, 7,
        /// 9, 10, 14, 15, 18, 21, 24 and 25 pass through unchanged, and every other code gives 0.
        /// </summary>
        private int GetOperationNumber(RKeeperXMLParser parser, XElement element)
        {

            int operation_number;

            if (!Int32.TryParse(parser.GetAttrValue(element, "item_code"), out operation_number))
            {
                // An unparsable code is saved under the unknown-operations folder with a file name
                // prefix, even when saving is switched off.
                SaveRKeeperPacketInFile(0, false, element, parser, "Ошибка получения номера операции.");
                return 0;
            }
            if (log_save_operations)
            {
                // This list only chooses the log folder and is wider than the set the switch below
                // passes; for example, 5 and 23 are logged as known but return 0.
                bool known_opearions = Array.IndexOf(new int[] { 1, 3, 4, 5, 6, 7, 9, 10, 11, 12, 13, 14, 15, 18, 21, 22, 23, 24, 25 }, operation_number) != -1;
                SaveRKeeperPacketInFile(operation_number, known_opearions, element, parser);
            }

            // GetElementValue returns "" when ChangedItem or oper_code is missing, so such packets
            // fall through to 0 for codes 3 and 4.
            string oper_code = parser.GetElementValue(element.Element("ChangedItem"), "oper_code");
            switch (operation_number)
            {
                case 3:
                    if (oper_code == null) return 0;

                    if (oper_code.Equals("475") || oper_code.Equals("476"))
                        return operation_number;

                    if (oper_code.Equals("411"))
                    {
                        if (element.Element("ChangedItem").Element("Item").Element("CheckLine") != null)
                            return 300;

                        return 302;
                    }

                    if (oper_code.Equals("407"))
                        return 303;

                    if (oper_code.Equals("478"))
                        return 301;

                    return 0;

                case 4:
                    if (oper_code.Equals("480"))
                        return operation_number;

                    if (oper_code.Equals("420"))
                        return 400;

                    return 0;

                case 11:
                    if (element.Element("Order") == null) return 0;
                    return operation_number;

                case 1:
                    return operation_number;

                case 21:
                    return operation_number;

                case 7:
                    return operation_number;

                case 10:
                    return operation_number;

                case 15:
                    return operation_number;

                case 24:
                    return operation_number;

                case 25:
                    return operation_number;

                case 6:
                    return operation_number;

                case 23:
                    return 0;

                case 14:
                    return operation_number;

                case 18:
                    return operation_number;

                case 5:
                    return 0;

                case 22:
                    return 0;

                case 9:
                    return operation_number;

                case 12:
                    return 0;

                case 13:
                    return 0;
            }

            return 0;
        }
        /// <summary>
        /// Writes the packet XML twice. The first copy goes under Logs, then the known or unknown
        /// operations folder, then the cash folder, then optionally an Operation folder. The second
        /// copy goes straight into Logs\Касса plus the cash number. The name is the prefix, the
        /// date as dd.MM.yyyy, " док " and the order number, the long time with colons turned into
        /// dashes, a dash and the milliseconds, then " оп " and the operation number.
        /// </summary>
        private void SaveRKeeperPacketInFile(int operation_number, bool known_operation, XElement packet_xml, RKeeperXMLParser parser, string prefix_file = "")
        {
            // Operation 20 is never saved.
            if (new int[] { 20 }.Contains(operation_number)) return;

            XmlDocument xml = new XmlDocument();
            xml.LoadXml(packet_xml.ToString());

            XmlNode sys_node = xml.DocumentElement.SelectSingleNode(@"/Document/SysParams");
            // Cash and order numbers come from /Document/SysParams/unit_code and
            // /Document/Order/item_code, "" when absent, with characters not allowed in file names
            // replaced.
            string cash_name = ToFileNamePart(sys_node != null && sys_node["unit_code"] != null ? sys_node["unit_code"].InnerText.Trim() : "");
            string current_operation_number = packet_xml.Attribute("guid").Value;
            XmlNode order_node = xml.DocumentElement.SelectSingleNode(@"/Document/Order");
            string doc_no = ToFileNamePart(order_node != null && order_node["item_code"] != null ? order_node["item_code"].InnerText.Trim() : "");


            string path_to_dir = Directory.GetCurrentDirectory() + "\\Logs";


            if (known_operation)
                path_to_dir += "\\Известные операции";
            else path_to_dir += "\\Неизвестные операции";

            path_to_dir += "\\Касса " + cash_name.ToString();

            // The per-operation folder applies only to the first copy.
            if (log_save_operations_by_folders)
                path_to_dir += "\\Operation " + operation_number.ToString();

            Directory.CreateDirectory(path_to_dir);
            XmlDocument x = new XmlDocument();
            x.LoadXml(packet_xml.ToString());
            DateTime d = DateTime.Now;
            x.Save(path_to_dir + "\\" + prefix_file + d.ToString("dd.MM.yyyy") + " док " + doc_no + ", " +
                d.ToLongTimeString().Replace(":", "-") + "-" + d.Millisecond.ToString() + ", оп " + operation_number.ToString() + ".xml");

            string path_to_dir_all = Directory.GetCurrentDirectory() + "\\Logs";
            path_to_dir_all += "\\Касса " + cash_name.ToString();
            Directory.CreateDirectory(path_to_dir_all);

            x.Save(path_to_dir_all + "\\" + prefix_file + d.ToString("dd.MM.yyyy") + " док " + doc_no + ", " +
                d.ToLongTimeString().Replace(":", "-") + "-" + d.Millisecond.ToString() + ", оп " + operation_number.ToString() + ".xml");
        }
        /// <summary>
        /// Replaces each character that the platform forbids in file names with '_', so "1/2"
        /// becomes "1_2".
        /// </summary>
        private static string ToFileNamePart(string value)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            return new string(value.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
        /// <summary>
        /// Overwrites or adds under the lower-cased key in the dictionary only, so positional
        /// access and enumeration keep the values fixed at construction.
        /// </summary>
        private void SetField(string index, object value)
        {
            f_fields_dic[index.ToLower()] = value;
        }
        /// <summary>
        /// Keys are lower-cased on both get and set; the setter appends to both the dictionary and
        /// the list, and throws if the key already exists.
        /// </summary>
        public object this[string index]
        {
            get { return f_fields_dic[index.ToLower()]; }
            set
            {
                KeyValuePair<string, object> field = new KeyValuePair<string, object>(index.ToLower(), value);
                f_fields_dic.Add(field.Key, field.Value);
                f_fields_list.Add(field);
            }
        }

        public bool FieldExists(string index)
        {
            return f_fields_dic.ContainsKey(index.ToLower());
        }

        public int CashID { get { return f_cash_no; } }
        public int Event { get { return operation_number; } }
        public int FieldCount { get { return f_fields_list.Count; } }
        public object get_FieldNames(int index) { return f_fields_list[index].Key; }

        /// <summary>
        /// A string index is a case-insensitive name lookup; any other value is converted to a
        /// position in the list.
        /// </summary>
        public object get_Fields(object index) { return index is string ? f_fields_dic[((string)index).ToLower()] : f_fields_list[Convert.ToInt32(index)].Value; }

        /// <summary>
        /// Enumeration follows the list order, including fields added through the indexer setter.
        /// </summary>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return f_fields_list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return f_fields_list.GetEnumerator();
        }
    }
}
