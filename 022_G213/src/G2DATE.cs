/*
 * Converts a G2 date field into a DateTime through exact pattern parsing, so text off the pattern
 * throws FormatException.
 */
using System;

namespace G2_13 {
    public sealed class G2DATE : G2FieldType {
        public G2DATE(G2_13_BaseSource owner, string name) : base(owner, name) { }

        /// <summary>
        /// The FFF part lets the fraction digits be left out after the seconds.
        /// </summary>
        public override Object Parse(string source) {
            //Предполагается формат ddMMyyyyHHmmssFFF.
            return DateTime.ParseExact(source, "ddMMyyyyHHmmssFFF", null);
        }
    }
}
