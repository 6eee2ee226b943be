/*
 * Base for the field parsers of a G2X5Source: each subclass turns one raw text field of a record
 * into a value through Parse, and its non-blank Name keys it in the owner's case-insensitive field
 * table.
 */
using PS3Intrf;
using System;

namespace CALMEZO
{
    public abstract class G2FieldType
    {
        public G2X5Source Owner { get; private set; }
        public string Name { get; private set; }

        public G2FieldType(G2X5Source owner, string name)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentOutOfRangeException("name");
            Owner = owner;
            Name = name;
        }

        public abstract object Parse(string source);
    }
}
