/*
 * Index definition read from a DMIndexAttribute. It starts with no fields and takes its uniqueness
 * and sort fields only when attached to an EntityTableDef, because field names resolve against
 * that table's FieldDefs. A trailing + marks ascending, a trailing - marks descending, and no
 * suffix means ascending.
 */
using System.Data.SqlClient;

namespace TORDENO.DataModel {
    public sealed class EntityIndexDef : IndexDef {
        DMIndexAttribute f_attr;
        System.Type f_type;

        /// <summary>
        /// Описание владельца индекса.
        /// </summary>
        public EntityTableDef TableDef {
            get { return (EntityTableDef) Owner; }
        }

        /// <summary>
        /// Создание объекта.
        /// </summary>
        /// <param name="attr"></param>
        public EntityIndexDef(DMIndexAttribute attr, System.Type type) : base(null, false, new SortFieldInfo[] { }) {
            if (attr == null) {
                throw new System.ArgumentNullException(nameof(attr));
            }

            if (type == null) {
                throw new System.ArgumentNullException(nameof(type));
            }

            f_attr = attr;
            f_type = type;
        }

        public override void SetOwner(DBObject owner) {
            if (!(owner is EntityTableDef)) {
                throw new System.ArgumentException("Владелец EntityIndexDef должен быть EntityTableDef.", nameof(owner));
            }

            base.SetOwner(owner);
            // Uniqueness is taken from the attribute only here, not in the constructor.
            IsUnique = f_attr.IsUnique;

            foreach (var field in f_attr.Fields) {

                if (string.IsNullOrWhiteSpace(field)) {
                    throw new DBObjectEception(this, "Определению индекса передано пустое имя поля.");
                }

                string fieldname;
                SortOrder sortorder = SortOrder.Ascending;

                // "Code-" gives Code descending, while "Code+" and "Code" give Code ascending. A
                // lone "-" leaves an empty name for the lookup.
                if (field.EndsWith("+")) {
                    fieldname = field.Substring(0, field.Length - 1);
                }
                else if (field.EndsWith("-")) {
                    sortorder = SortOrder.Descending;
                    fieldname = field.Substring(0, field.Length - 1);
                }
                else {
                    fieldname = field;
                }

                // The named field must already exist in the owning table, or the FieldDefs lookup
                // decides what happens.
                AddFieldInfo(new SortFieldInfo(TableDef.FieldDefs[fieldname], sortorder));
            }
        }
    }
}
