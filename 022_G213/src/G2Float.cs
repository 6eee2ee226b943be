using System;
using System.Globalization;

namespace G2_13 {
    public sealed class G2Float : G2FieldType {
        private static NumberFormatInfo f_nf;

        static G2Float() {
            f_nf = new NumberFormatInfo();
            f_nf.CurrencyDecimalSeparator = ".";
            f_nf.CurrencyGroupSeparator = "";
            f_nf.CurrencySymbol = "";
        }

        public G2Float(G2_13_BaseSource owner, string name) : base(owner, name) { }
        public override Object Parse(string source) {
            if ((string.IsNullOrWhiteSpace(source)) || source.Equals("null"))
                return null;

            // A fresh NumberFormatInfo gives culture-independent settings, so "." is always the
            // decimal point. For example, "12.5" gives 12.5m on any machine culture. Spaces, which
            // the G2 format ignores (e.g. "- .25"), are removed first.
            return decimal.Parse(source.Replace(" ", string.Empty), f_nf);
        }
    }
}
