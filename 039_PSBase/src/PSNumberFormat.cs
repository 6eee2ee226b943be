/*
 * Provides one shared number format with "." as the decimal separator and no group separator or
 * currency symbol. For example, 1234.5 formatted with "N" gives "1234.5000", because
 * NumberDecimalDigits is 4.
 */
using System;

namespace PSBase
{
    public static class PSNumberFormat
    {
        public static readonly IFormatProvider Provider;

        static PSNumberFormat()
        {
            Provider = new System.Globalization.NumberFormatInfo
            {
                CurrencyDecimalDigits = 2,
                CurrencyDecimalSeparator = ".",
                CurrencyGroupSeparator = "",
                CurrencySymbol = "",
                NumberDecimalDigits = 4,
                NumberDecimalSeparator = ".",
                NumberGroupSeparator = ""
            };
        }
    }
}
