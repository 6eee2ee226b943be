/*
 * Turns a text field value into a decimal, taking a comma or a dot as the decimal separator.
 */
using System.Globalization;

namespace Bars
{
    public sealed class BarsFloat : BarsFieldType
    {
        static BarsFloat()
        {
            f_nf = new NumberFormatInfo();
            f_nf.CurrencyDecimalSeparator = ".";
            f_nf.CurrencyGroupSeparator = "";
            f_nf.CurrencySymbol = "";
        }

        public BarsFloat(BarsSource owner, string name) : base(owner, name)
        {
        }

        public override object Parse(string source)
        {
            // Blank or whitespace-only text means no value and yields null rather than zero.
            if (string.IsNullOrWhiteSpace(source))
            {
                return null;
            }

            // Comma becomes a dot, so "3,14" parses as 3.14; a comma can therefore never act as a
            // group separator.
            source = source.Replace(',', '.');

            // Text that still isn't a number throws FormatException.
            return decimal.Parse(source, f_nf);
        }

        private static NumberFormatInfo f_nf; // Параметры для перевода строки в дробное число
    }
}
