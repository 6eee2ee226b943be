/*
 * A hex-array field type whose Parse returns null for every input string.
 */
using System;

namespace G2_13 {
    public sealed class G2HEXARRAY : G2FieldType {
        public G2HEXARRAY(G2_13_BaseSource owner, string name) : base(owner, name) { }
        public override Object Parse(string source) {
            return null;
        }
    }
}
