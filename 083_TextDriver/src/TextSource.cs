/*
 * Turns incoming text or raw bytes into one packet per line of text. ProcessData strips a few
 * control characters and passes the text to SetLines and PushChar, which split it into f_lst_text.
 * Each collected line is then sent as a packet carrying the cash source, the current time and the
 * text. FilterStart has to run before any data arrives, because PushChar relies on the NewLine
 * codes it builds.
 */
using PS3Intrf;
using PSServerBase;
using PSServerIntrf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace TextDriver
{
    public class TextSource : PSTransformFilter
    {
        /// <summary>
        /// Lines found in the current input; ProcessData sends them and then clears the list.
        /// </summary>
        private List<string> f_lst_text = new List<string>();
        /// <summary>
        /// Holds the characters of the line being built; it is reset at each separator and at the
        /// end of SetLines, so no partial line carries over into the next input.
        /// </summary>
        private StringBuilder f_buffer = new StringBuilder();

        [PSObjectConfigField(true)]
        public int CashNo { get; set; }
        [PSObjectConfigField(true)]
        public string New_Line { get; set; }
        /// <summary>
        /// Separator character codes, built from New_Line in FilterStart.
        /// </summary>
        public int[] NewLine { get; set; }
        [PSObjectConfigField(true)]
        public Boolean HideZero { get; set; }
        /// <summary>
        /// Lock object that serializes ProcessData, because f_buffer and f_lst_text are shared
        /// between calls.
        /// </summary>
        private object obj = new object();

        public TextSource() : base("TextSource")
        {
        }

        protected override bool ProcessData(PSData input)
        {
            lock (obj)
            {
                string stringData;

                if (input.Data is byte[])
                {
                    var b = (byte[])input.Data;
                    // Byte input is decoded with the platform's default encoding.
                    stringData = System.Text.Encoding.Default.GetString(b);
                }
                else
                    stringData = (string)input.Data;
                // Removes '!', escape and NUL characters before splitting, so none of them reach
                // the sent text.
                stringData = stringData.Replace("!", "").Replace("\x1B", "").Replace("\0", "");

                SetLines(stringData);

                // One source ident is built from CashNo and the input channel and shared by every
                // packet from this input.
                PSSourceIDIdent sid = new PSSourceIDIdent(CashNo, this, input.ChannelIdent);

                foreach (var item in f_lst_text)
                {
                    PSBase.PSPacket pck = new PSBase.PSPacket();
                    pck.Add("_cash_no", sid.SourceID, PSFieldType.SourceID);
                    pck.Add("_date", DateTime.Now, PSFieldType.DateTime);
                    pck.Add("oper", 26, PS3Intrf.PSFieldType.Event);
                    pck.Add("text", item, PS3Intrf.PSFieldType.Normal);

                    SendData(new PSData(pck, sid));
                }
                f_lst_text.Clear();

                return true;
            }
        }
        protected override void FilterAskStop()
        {
        }

        protected override void FilterStart()
        {
            if (New_Line == null)
                NewLine = new[] { 10 };
            else
                NewLine = New_Line.Split(',').Select(int.Parse).ToArray();
        }

        protected override void FilterStop()
        {
        }
        private void SetLines(string data)
        {
            foreach (char c in data.ToArray())
                PushChar(c);
            if (f_buffer.Length != 0)
            {
                // Leftover text with no separator after it is added untrimmed and without the
                // HideZero check; if it contains "V1" it is replaced by a line of plus signs.
                if (f_buffer.ToString().Contains("V1"))
                    f_lst_text.Add("++++++++++++++++++++++++++++++++++++++");
                else
                    f_lst_text.Add(f_buffer.ToString());
                f_buffer.Length = 0;
            }
        }
        private void PushChar(char c)
        {
            // The char is compared with the int codes, so '\n' matches 10; consecutive separators
            // add nothing because an empty buffer is skipped.
            if (NewLine.Contains(c))
            {
                if (f_buffer.Length != 0)
                {
                    string text = f_buffer.ToString().TrimEnd();
                    // For example, "Total 0 " trims to "Total 0" and is dropped when HideZero is
                    // set.
                    if (HideZero && text.EndsWith(" 0"))
                    {
                        f_buffer.Length = 0;
                        return;
                    }
                    // A line containing '@' is preceded by a newline entry and a line of equals
                    // signs, and each '@' becomes a space.
                    if (text.Contains("@"))
                    {
                        text = text.Replace("@", " ");
                        f_lst_text.Add(Environment.NewLine);
                        f_lst_text.Add("======================================");
                        f_lst_text.Add(text);
                    }
                    else
                        f_lst_text.Add(text);
                    f_buffer.Length = 0;
                }
            }
            else
                f_buffer.Append(c);
        }
    }
}
