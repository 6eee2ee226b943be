/*
 * Parses one SNI file into note records. ReadFile reads the file as text, cuts it at three marker
 * sequences and keeps only the pieces longer than 100 characters. It takes a digit string from the
 * first piece and builds one MagnerData from fixed character offsets in each remaining piece, with
 * RemoveSymbol stripping control and blank characters from each field. Any exception inside
 * ReadFile is caught and turned into a false result with an error text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PSBase;

namespace MagnerSN
{
    public class MagnerWrapper
    {
        /// <summary>
        /// Separators between the sections of a file; pieces of 100 characters or fewer left after
        /// splitting are discarded.
        /// </summary>
        private string[] delimiters = new string[] { "\x0E\x01\x00", "\x0E\x02\x00", "\x12\x01\x00" };
        public MagnerWrapper()
        {

        }

        /// <summary>
        /// Returns true and fills mData only when there are at least two long pieces and all fields
        /// parse; on false, mData is left as passed and error names the path.
        /// </summary>
        public bool ReadFile(string path, ref MagnerData[] mData, out string error)
        {
            error = "";
            List<MagnerData> lMagnerData = new List<MagnerData>();
            try
            {
                string allData = System.IO.File.ReadAllText(path);
                var dataArray = allData.Split(delimiters, StringSplitOptions.None).Where(i => i.Length > 100).ToArray();

                if (dataArray.Length < 2)
                {
                    error = String.Format("Path [{0}] bad source: {1}", path, allData);
                    return false;
                }

                string id;
                string nominal = "";
                string currency = "";
                string curr = "";
                string sn = "";

                for (int i = 0; i < dataArray.Length; i++)
                {
                    #region first data string - with card IDs or cash IDs
                    if (i == 0)
                    {
                        // Characters 106 to 124 of the first piece are stripped and reduced to
                        // digits in nominal, which becomes the ID of every record in the file.
                        id = dataArray[i].Substring(106, 19);
                        id = RemoveSymbol(id);
                        foreach (char ch in id.ToArray())
                            if (Char.IsDigit(ch)) nominal += ch.ToString();

                    #endregion first data string - with card IDs

                    }
                    else
                    {
                        bool lastSymbols = false;
                        curr = "";
                        id = dataArray[i].Substring(0, 27);
                        // Collects digits and stops at the first pair of consecutive non-digits,
                        // e.g. '50A1BC' gives 501; int.Parse below throws if no digit was found.
                        foreach (char ch in id.ToArray())
                        {
                            if (Char.IsDigit(ch)){ lastSymbols = false; curr += ch.ToString();}
                            else{if (lastSymbols){break;}lastSymbols = true;}
                        }
                        var curValue = dataArray[i].Substring(30, 8);
                        bool any1 = false;
                        // A NUL at offset 30 shifts the currency field and the four-character
                        // field one position left, to offsets 29 and 37.
                        if (curValue.StartsWith("\0", StringComparison.Ordinal))
                        {
                            curValue = dataArray[i].Substring(29, 8);
                            any1 = true;
                        }
                        currency = RemoveSymbol(curValue);

                        var curReal = dataArray[i].Substring(38, 4);
                        if (any1)
                        {
                            curReal = dataArray[i].Substring(37, 4);
                        }

                        // For rub, characters 0 and 2 of that field each get 176 added to their
                        // code, wrapping within a byte, and are decoded through windows-1251 into
                        // a two-character prefix; a character above 255 makes Convert.ToByte
                        // throw.
                        if (currency.ToLower() == "rub")
                        {
                            var g = new byte[2];
                            g[0] = (byte)(Convert.ToByte(curReal[0]) + 176);
                            g[1] = (byte)(Convert.ToByte(curReal[2]) + 176);
                            sn = Encoding.GetEncoding("windows-1251").GetString(g);
                        }
                        else
                        {
                            sn = RemoveSymbol(curReal);
                        }
                        // Needs a piece of at least 102 characters; a 101-character piece makes
                        // Substring throw, and the read fails.
                        var curValue1 = dataArray[i].Substring(42, 60);
                        if (curValue1.StartsWith("\0", StringComparison.Ordinal))
                        {
                            curValue1 = dataArray[i].Substring(41, 60);
                        }
                        string num = RemoveSymbol(curValue1);
                        MagnerData magnerData = new MagnerData 
                        { 
                            ID = nominal, 
                            Nominal = int.Parse(curr), 
                            Currency = currency, 
                            SerialNum = sn + num 
                        };
                        lMagnerData.Add(magnerData);
                    }
                }
                mData = lMagnerData.ToArray();
                return true;
            }

            catch (Exception ex)
            {
                error = String.Format("Path [{0}] : {1}", path, ex.Message);
                System.Diagnostics.Debug.WriteLine(ex.Message.ToString());
                return false;
            }
        }
        
        /// <summary>
        /// Keeps only characters with codes 33 to 255, dropping NUL, control characters, spaces and
        /// anything higher, e.g. a NUL, a space, then RUB gives RUB.
        /// </summary>
        private string RemoveSymbol(string data)
        {
            string str = "";
            foreach (char ch in data.ToArray())
            {
                var val = Convert.ToInt32(ch);
                if (val > 32 && val < 256) { str += ch.ToString(); }
            }
            return str;
        }

    }

    /// <summary>
    /// One note: ID is the header digit string, SerialNum the prefix plus the stripped tail,
    /// Currency the stripped text, and Nominal the parsed digits.
    /// </summary>
    public struct MagnerData
    {
        public string ID;
        public string SerialNum;
        public string Currency;
        public int Nominal;
    }
}
