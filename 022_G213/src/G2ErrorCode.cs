/*
 * Reads a G2 error-code field as an int, giving null for blank text or the literal "null".
 */
using System;

namespace G2_13 {
    public sealed class G2ErrorCode : G2FieldType {
        public G2ErrorCode(G2_13_BaseSource owner, string name) : base(owner, name) { }
        public override Object Parse(string source) {
            if ((string.IsNullOrWhiteSpace(source)) || (source.Equals("null")))
                return null;
            string[] p = source.Split('*');
            // Exactly one '*' must appear: "12*x" yields 12, while "12" or "1*2*3" throw.
            if (p.Length != 2)
                throw new FormatException(string.Format("{0} не верное занчение для {1}.", source, nameof(G2ErrorCode)));

            // Text after '*' is dropped.
            return int.Parse(p[0]);
        }
    }
}
