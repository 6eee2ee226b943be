/*
 * Describes a lookup: a property marked DMLookup whose Way names a chain of reference fields
 * ending in a target field. The constructor splits the path on "->" and requires at least two
 * parts. Initialize needs the owner and the referenced tables' fields to be scanned. It walks each
 * reference to its master table, builds a JoinWay and resolves TargetField in the last table.
 */
using System;
using System.Linq;
using System.Reflection;

namespace TORDENO.DataModel {
    /// <summary>
    /// Определяет ссылку.
    /// </summary>
    public sealed class EntityLookup : DBDefObject {
        string[] f_way_parts;

        /// <summary>
        /// Свойство.
        /// </summary>
        public PropertyInfo Property {
            get;
            private set;
        }

        /// <summary>
        /// Путь.
        /// </summary>
        public JoinWay Way {
            get;
            private set;
        }

        /// <summary>
        /// Конечное поле.
        /// </summary>
        public FieldDefIdent TargetField {
            get;
            private set;
        }

        /// <summary>
        /// Владелец.
        /// </summary>
        public EntityTableDef Table {
            get { return (EntityTableDef) Owner; }
        }

        internal EntityLookup(PropertyInfo property) : base(null) {
            if (property == null) {
                throw new ArgumentNullException(nameof(property));
            }

            Property = property;

            DMLookupAttribute attr = Property.GetCustomAttribute<DMLookupAttribute>();

            if (attr == null) {
                throw new DBObjectEception(this, "Lookup должен быть помечен аттрибутом DMLookup.");
            }

            SetName(string.IsNullOrEmpty(attr.Name) ? Property.Name : attr.Name);

            if (!string.IsNullOrEmpty(attr.FriendlyName)) {
                FriendlyName = attr.FriendlyName;
            }

            if (!string.IsNullOrEmpty(attr.Description)) {
                Description = attr.Description;
            }

            // Example: "Customer->City->Name" gives two reference parts and one target.
            // StringSplitOptions.None keeps empty parts, so "A->" yields A and an empty name and
            // still passes the length check.
            f_way_parts = attr.Way.Split(new[] { "->" }, StringSplitOptions.None);

            if (f_way_parts.Length < 2) {
                throw new DataModelException("Длина пути не может состоять меньше чем 2-ух элементов.");
            }
        }

        internal void Initialize() {
            // Сгенерируем JoinWay и TargetField.
            Way = new JoinWay();

            TableDef current = Table;

            // добавляем все звенья, кроме последнего. Это нужно,
            // чтобы присоединить правильную таблицу.
            foreach (string s in f_way_parts.Take(f_way_parts.Length - 1)) {
                // Each part except the last is a field name in the current table. The cast throws
                // if that field is not an EntityFieldDef.
                EntityFieldDef fld = (EntityFieldDef) current.FieldDefs[s];

                if (!fld.IsReference) {
                    throw new DataModelException("Часть пути не является ссылкой.");
                }

                TableDefIdent tdi = new TableDefIdent(fld);
                Way.Add(tdi);
                // Moves to the referenced table. For the example, Customer leads to the customer
                // table, City leads to the city table, and Name is then looked up there.
                current = fld.MasterTableDef;
            }

            // Заполняем последний елемент.
            // current это из последней ссылки
            TableDefIdent ident = new TableDefIdent(current, null);
            // The last identity is built from the final master table with a null second argument.
            Way.Add(ident);
            // The target is found by the last path part among that identity's field identities.
            TargetField = ident.FieldDefIdents[f_way_parts[f_way_parts.Length - 1]];
        }

        public override void SetOwner(DBObject owner) {
            if (!(owner is EntityTableDef)) {
                throw new DataModelException("Владельцем EntityLookup может быть только EntityTableDef.");
            }

            base.SetOwner(owner);
        }
    }
}
