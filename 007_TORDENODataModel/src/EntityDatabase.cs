/*
 * Base for databases described by reflection. Once the definition is in place, it creates one
 * EntityTable<TRecord> for each table reference property, adds it to Tables and assigns it to that
 * property.
 */
namespace TORDENO.DataModel {
    public abstract class EntityDatabase : Database {
        /// <summary>
        /// Описывает БД.
        /// </summary>
        public EntityDatabaseDef Defination {
            get { return (EntityDatabaseDef) base.Defination; }
            protected set {
                CheckWritable();
                base.Defination = value;
            }
        }

        protected EntityDatabase(EntityDatabaseDef defination, IDataProvider provider) : base(defination, provider) {
            CreateTableReferences();
        }

        /// <summary>
        /// The definition is scanned from the runtime type, so the attributes of the concrete
        /// subclass drive it.
        /// </summary>
        protected EntityDatabase(IDataProvider provider) : base(provider) {
            Defination = new EntityDatabaseDef(GetType());
            CreateTableReferences();
        }

        void CreateTableReferences() {
            foreach (var entry in Defination.TableReferenceProperties) {
                // The entry's definition is the only constructor argument, so the closed
                // EntityTable type needs a matching public constructor.
                Table table = (Table) System.Activator.CreateInstance(
                                                    typeof(EntityTable<>).MakeGenericType(entry.RecordType),
                                                    entry.Defination);
                Tables.Add(table);
                // Writes the new table back into the subclass property marked DMTableEntry, which
                // may be non-public.
                entry.Property.SetValue(this, table);
            }
        }
    }
}
