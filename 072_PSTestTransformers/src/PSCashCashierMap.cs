/*
 * Gives each cashier code a lasting cash number and keeps the mapping in an XML file in the
 * working directory. The first call loads the file into a shared dictionary, and the lock guards
 * every later call. An unknown code gets one more than the highest number already used, and the
 * whole map is written back to the file. Load and save errors are logged rather than thrown, so
 * numbering goes on in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

using PSBase;

namespace PSTestTransformers
{
    public static class PSCashCashierMap
    {
        public static readonly string FILE_NAME = "CashesByCashier.xml";

        private static object f_lock = new object();

        /// <summary>
        /// Stays null until the first GetCashNo call and is never reset, so the file is read at
        /// most once per process.
        /// </summary>
        private static Dictionary<string, int> f_map;

        public static int GetCashNo(string cashier_code)
        {
            // The lock covers loading, lookup, assignment and saving, so two callers cannot take
            // the same new number.
            lock (f_lock)
            {
                int cash_no;

                if (f_map == null)
                {
                    if (File.Exists(FILE_NAME))
                    {
                        try
                        {
                            XDocument doc = XDocument.Load(FILE_NAME);
                            // The dictionary exists before the loop, so if a later entry fails
                            // (for example a duplicate cashier), the entries read so far are kept.
                            f_map = new Dictionary<string, int>();
                            foreach (XElement el in doc.Root.Elements("Mapping"))
                                f_map.Add(el.Attribute("cashier").Value, int.Parse(el.Attribute("cash").Value));
                        }
                        catch (Exception ex)
                        {
                            LogError(string.Format("Ошибка загрузки {2}: {0}: {1}", ex.GetType(), ex.Message, FILE_NAME));
                        }
                    }
                    // Covers a missing file and a Load that threw before the dictionary was
                    // created.
                    if (f_map == null)
                        f_map = new Dictionary<string, int>();
                }

                if (!f_map.TryGetValue(cashier_code, out cash_no))
                {
                    // Example: for the map {A:1, B:3}, a new cashier gets 4, so gaps are not
                    // reused.
                    if (f_map.Count > 0)
                        cash_no = f_map.Values.Max() + 1;
                    else
                        cash_no = 1;
                    f_map.Add(cashier_code, cash_no);
                    try
                    {
                        XElement r = new XElement("PSCashCashierMap");
                        foreach (KeyValuePair<string, int> pair in f_map)
                            r.Add(new XElement("Mapping", new XAttribute("cashier", pair.Key), new XAttribute("cash", pair.Value)));
                        XDocument doc = new XDocument(r);
                        doc.Save(FILE_NAME);
                    }
                    catch (Exception ex)
                    {
                        LogError(string.Format("Ошибка сохранения {2}: {0}: {1}", ex.GetType(), ex.Message, FILE_NAME));
                    }
                }
                return cash_no;
            }
        }

        private static void LogError(string msg)
        {
            PSStatic.Logger.Log("PSCashCashierMap", msg, 0);
        }
    }
}
