/*
 * Turns a text frame from a scale into a weight packet: readings in a fixed text block become net,
 * tare and total weights, and other input yields null.
 */
using System.Text.RegularExpressions;
using PSBase;
using PSServerBase;
using PSServerIntrf;

namespace CAS
{
    public sealed class CASTransformer: PSScaleTransformer
    {
        /// <summary>
        /// Needs the FR"FORM4" header, a "?" line, three indented dotted numbers, then "kg" and
        /// digits, each line ending in CRLF.
        /// </summary>
        private Regex f_regex = new Regex(@"FR\""FORM4\""\r\n\?\r\n" +
                                          @"\s+(\d+\.\d+)\r\n" +
                                          @"\s+(\d+\.\d+)\r\n" +
                                          @"\s+(\d+\.\d+)\r\n" +
                                          @"kg\r\n" +
                                          @"\d+", RegexOptions.Multiline);

        public CASTransformer(): base("CASTransformer")
        {
        }

        protected override PSServerBase.PSScalePacket CreateScalePacket(PSData input)
        {
            // Returning null skips non-text input.
            if (!(input.Data is string)) {
                return null;
            }
            string str = (string)input.Data;
            Match m = f_regex.Match(str);
            if (!m.Success) {
                return null;
            }
            // Groups map in order, so lines "12.5", "0.5", "13.0" give net 12.5, tare 0.5, total
            // 13.0.
            return new PSScalePacket
            {
                WeightNetto = decimal.Parse(m.Groups[1].Value, PSNumberFormat.Provider),
                WeightTara = decimal.Parse(m.Groups[2].Value, PSNumberFormat.Provider),
                WeightTotal = decimal.Parse(m.Groups[3].Value, PSNumberFormat.Provider)
            };
        }
    }
}
