/*
 * Reads a Bolid configuration exported as text and turns it into a flat list of BolidElement
 * records. It also reads a C2000-PP settings file and maps element paths to Modbus module ids.
 * GetBolidElements drives the first path: LoadLines scans the file for three bracketed sections
 * and fills the instance fields, then CreateElements joins device and loop lines with the name
 * tables and clears those fields. Because the fields live between these two steps, LoadLines has
 * to run before CreateElements on the same instance. GetModbusDeviceID is separate and uses only
 * local state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;

namespace BolidLib
{
    public class BolidConfigLoader
    {
        /// <summary>
        /// Raw device and loop lines from the [Приборы] section, kept in file order; CreateElements
        /// relies on that order to attach each loop to the device above it.
        /// </summary>
        List<string> dev_lines = new List<string>();
        /// <summary>
        /// Device type number mapped to model name, filled from [Типы_приборов].
        /// </summary>
        Dictionary<int, string> dic_dev_names = new Dictionary<int, string>();
        /// <summary>
        /// Partition number mapped to description, filled from [Разделы] and used to name loop
        /// elements.
        /// </summary>
        Dictionary<int, string> dic_el_names = new Dictionary<int, string>();
    
        // Получить список оборудования
        public BolidElement[] GetBolidElements(string conf_file_txt, out string error)
        {
            // On success error stays empty. On any exception the result is null and error carries
            // the message, so callers must check both.
            error = "";
            try
            {
                LoadLines(conf_file_txt);
                return CreateElements();
            }
            catch (Exception ex)
            {
                error = "Ошибка загрузки конфигурации: " + ex.Message;
                return null;
            }
        }


        /// <summary>
        /// Builds a map from path strings to Modbus module ids out of the numeric lines from
        /// Line17= up to, but not including, Line97=. Each line must hold exactly 32 numbers. All
        /// numbers are then read as consecutive five-number slots, and module ids count those slots
        /// from 1.
        /// </summary>
        public Dictionary<string, int> GetModbusDeviceID(string file_cnu, out string error)
        {
            error = "";
            Dictionary<string, int> dic_path_mid = new Dictionary<string, int>();
            try
            {
                // If no Line17= line exists the sequence is empty, the map stays empty and the
                // not-a-config exception below is thrown.
                IEnumerable<string> lines = File.ReadAllLines(file_cnu).SkipWhile(x => !x.Trim().StartsWith("Line17=")).TakeWhile(x => !x.Trim().StartsWith("Line97="));
                int module_id = 1; // Modbus-ид модуля (начинается с 1)
                List<int> buffer = new List<int>();
                foreach (string l in lines)
                {
                    // Takes the text after the first '=', splits it on spaces and drops empty
                    // pieces, so runs of spaces are allowed; a non-numeric token makes int.Parse
                    // throw.
                    int[] nums = l.Substring(l.IndexOf('=') + 1).Split(new char[] { ' ' }).Where(x => x != "").Select(x => int.Parse(x)).ToArray();
                    if (nums.Count() != 32)
                        throw new Exception("Длина линии должна быть 32");
                    buffer.AddRange(nums);
                }

                // Example: slot i=0 covers buffer[0..4] and gets module id 1, and slot i=5 gets id
                // 2.
                for (int i = 0; i < buffer.Count; i += 5)
                {
                    bool founded = true;
                    for (int j = i; j < i+5; j++)
                    {
                        // A 255 anywhere in the slot leaves the slot out of the map, yet module_id
                        // still advances below, so later slots keep their positional ids.
                        if(buffer[j] == 255)
                        {
                            founded = false;
                            break;
                        }
                    }
                    if (founded)
                    {
                        // найдено ID-модуля
                        string uidpath;
                        // The second number of the slot decides the path shape. With 0 the path is
                        // first.0 (5 and 0 give "5.0"); otherwise it is second.first (5 and 2 give
                        // "2.5"). Both use the same "{0}.{1}" form as BolidElement.Path.
                        int sub = buffer[i + 1];
                        if (sub == 0)
                            uidpath = String.Format("{0}.{1}", buffer[i],sub);
                        else
                            uidpath = String.Format("{0}.{1}", sub, buffer[i]);
                        // Dictionary.Add throws on a repeated path, which ends the method through
                        // the catch with a null result.
                        dic_path_mid.Add(uidpath, module_id);
                    }
                    module_id++;
                }
                if (dic_path_mid.Count() == 0)
                    throw new Exception("Файл не является конфигурацией С2000-ПП");
                
                return dic_path_mid;
            }
            catch(Exception ex)
            {
                // The number put into the message is the count of paths already added plus one.
                error = String.Format("BolidLoader->GetModbusDeviceID() Строка {0} ", dic_path_mid.Count()+1) + ex.Message;
                return null;
            }
        }
        


        // Считывает в буфер все нужные строки
        private void LoadLines(string config_file)
        {
            // Encoding.Default depends on the runtime and system, so the Cyrillic tags and field
            // names only match when the file's encoding agrees with it.
            string str_line = "";
            using (var fs = new StreamReader(config_file, Encoding.Default))
            {
                while(!fs.EndOfStream)
                {
                    str_line = fs.ReadLine();
                   
                    // Only tag lines are examined at this level. Lines outside the three known
                    // sections are read and skipped, and other tags match no case.
                    if(IsTag(str_line))
                    {
                        switch (str_line)
                        {
                            case "[Приборы]": // узнаем все приборы в конфигурации
                                fs.ReadLine(); // строка с названиями колонок
                                // Each section ends at its first empty line. If the file ends
                                // first, the end of file counts as that empty line.
                                str_line = (fs.ReadLine() ?? "").Trim();
                                while (str_line != "")
                                {
                                    // Keeps device lines (starting with Адрес) and loop lines
                                    // (starting with Шлейф and mentioning Раздел); any other row
                                    // in the section is dropped.
                                    if (str_line.StartsWith("Адрес") || (str_line.StartsWith("Шлейф") && str_line.Contains("Раздел")))
                                        dev_lines.Add(str_line);
                                    str_line = (fs.ReadLine() ?? "").Trim();
                                }
                                break;
                            case "[Типы_приборов]": // узнаем названия моделей приборов
                                fs.ReadLine(); // строка с названиями колонок
                                str_line = (fs.ReadLine() ?? "").Trim();
                                // Group 1 is the type number and group 2 the quoted name. A
                                // repeated type number makes Add throw, which GetBolidElements
                                // turns into an error message.
                                Regex re_devname = new Regex(@"Тип_прибора:\s+(\d+).*Название:\s+""(.*)""");
                                while (str_line != "")
                                {
                                    Match mtc = re_devname.Match(str_line);
                                    if (mtc.Success)
                                    {
                                        dic_dev_names.Add(
                                            int.Parse(mtc.Groups[1].Value),
                                            mtc.Groups[2].Value
                                            );
                                    }
                                    str_line = (fs.ReadLine() ?? "").Trim();
                                }
                                break;
                            case "[Разделы]": // узнаем названия шлейфов
                                fs.ReadLine(); // строка с названиями колонок
                                str_line = (fs.ReadLine() ?? "").Trim();
                                // Same layout as the device-type table: group 1 is the partition
                                // number and group 2 its quoted description; a repeated number
                                // also makes Add throw.
                                Regex re_elname = new Regex(@"Раздел:\s+(\d+).*Описание:\s+""(.*)""");
                                while (str_line != "")
                                {
                                    Match mtc = re_elname.Match(str_line);
                                    if (mtc.Success)
                                    {
                                        dic_el_names.Add(
                                            int.Parse(mtc.Groups[1].Value),
                                            mtc.Groups[2].Value
                                            );
                                    }
                                    str_line = (fs.ReadLine() ?? "").Trim();
                                }
                                break;
                        }
                    }
                }

            }
        }



        // Разбирает строки и создает класс BolidElement
        private BolidElement[] CreateElements()
        {
            // Each device line starts a new current device, and each loop line after it becomes an
            // Element owned by that device. Loop lines before the first device are skipped because
            // current is still null.
            BolidElement current = null;
            List<BolidElement> result = new List<BolidElement>();
            // Првоеряем строчки одну за другой 
            foreach (string l in dev_lines)
            {
                // A line needs both Адрес and Тип_прибора to count as a device; any other line is
                // tried as a loop line below.
                Regex re_device = new Regex(@"Адрес:\s+(\d+).*Тип_прибора:\s+(\d+)");
                Match mtc = re_device.Match(l);
                if(mtc.Success)
                {
                    // строка прибора
                    int addr = int.Parse(mtc.Groups[1].Value);
                    int addr_device_type = int.Parse(mtc.Groups[2].Value);
                    // Имя устройства
                    string dev_name = addr_device_type.ToString();
                    if (dic_dev_names.ContainsKey(addr_device_type))
                        dev_name = dic_dev_names[addr_device_type];
                    // Type 36 sets IsMain, and the loops under this device copy that flag.
                    current = new BolidElement()
                    {
                        ID = addr,
                        Name = dev_name,
                        ElType = BolidElementType.Device,
                        OwnerID = 0,
                        IsMain = (addr_device_type == 36) ? true : false
                    };
                    result.Add(current);
                }
                else
                {
                    Regex re_el = new Regex(@"Шлейф:\s+(\d+).*Раздел:\s+(\d+)");
                    mtc = re_el.Match(l);
                    if (mtc.Success && current!= null)
                    {
                        // строка шлейфа
                        int el_addr = int.Parse(mtc.Groups[1].Value);
                        // The partition number, not the loop number, selects the element's name;
                        // the loop number becomes its ID.
                        int el_type = int.Parse(mtc.Groups[2].Value);
                        // Имя шлейфа
                        string el_name = el_type.ToString();
                        if (dic_el_names.ContainsKey(el_type))
                            el_name = dic_el_names[el_type];
                        // Добавляем элемент
                        BolidElement el = new BolidElement()
                        {
                            ID = el_addr,
                            Name = el_name,
                            ElType = BolidElementType.Element,
                            OwnerID = current.ID,
                            IsMain = current.IsMain
                        };
                        result.Add(el);
                    }
                }

            }

            // Чистим данные
            dev_lines.Clear();
            // Clearing happens before the empty check, so the same loader can take another file
            // even after this one yields no elements.
            dic_dev_names.Clear();
            dic_el_names.Clear();

            // An empty result, such as a file without a [Приборы] section, is reported as not a
            // configuration.
            if (result.Count() == 0)
                throw new Exception("Файл не является конфигурацией");
            
            return result.ToArray();
        }


        /// <summary>
        /// The switch in LoadLines compares the raw line, so only tags without surrounding spaces
        /// reach one of its cases.
        /// </summary>
        private bool IsTag(string str)
        {
            string tag = str.Trim();
            if (tag.StartsWith("[") && tag.EndsWith("]"))
                return true;
            else
                return false;
        }
    }

}
