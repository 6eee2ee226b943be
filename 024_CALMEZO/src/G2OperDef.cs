/*
 * Describes the field layout of one event ID as an ordered list of G2FieldType parsers, optionally
 * preceded by those of a base definition. G2X5Source registers each definition under its EventID
 * and, for every record, calls GetFieldTypes to get parsers that line up index by index with the
 * record's ';'-separated fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALMEZO
{
    public sealed class G2OperDef
    {
        public G2X5Source Owner { get; private set; }
        public int EventID { get; private set; }
        public G2OperDef BaseOper { get; private set; }

        G2FieldType[] f_field_types;

        public G2OperDef(G2X5Source owner, int event_id, IEnumerable<G2FieldType> field_types, G2OperDef base_oper = null)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            if (field_types == null)
                throw new ArgumentNullException("field_types");
            Owner = owner;
            EventID = event_id;

            f_field_types = field_types.ToArray();
            BaseOper = base_oper;
        }

        public G2OperDef(G2X5Source owner, int event_id, string field_types, G2OperDef base_oper = null)
        {
            if (owner == null)
                throw new ArgumentNullException("owner");
            if (field_types == null)
                throw new ArgumentNullException("field_types");
            Owner = owner;
            EventID = event_id;
            BaseOper = base_oper;

            // Names are looked up in the owner's table case-insensitively, so CreateFieldTypes
            // must have registered them first; an empty list or a trailing ';' yields an empty
            // name, which is not found and throws KeyNotFoundException.
            List<G2FieldType> fts = new List<G2FieldType>();
            foreach (string fn in field_types.Split(';'))
            {
                G2FieldType ft;
                if (!Owner.f_field_types.TryGetValue(fn, out ft))
                    throw new KeyNotFoundException(string.Format("Поле {0} не найдено.", fn));
                fts.Add(ft);
            }
            f_field_types = fts.ToArray();
        }

        public IEnumerable<G2FieldType> GetFieldTypes()
        {
            // Base fields come first, recursively through the whole chain, so a derived definition
            // lists only the fields that follow its base's.
            if (BaseOper != null)
                foreach (G2FieldType ft in BaseOper.GetFieldTypes())
                    yield return ft;
            foreach (G2FieldType ft in f_field_types)
                yield return ft;
        }
    }
}
