/*
 * Applies a change to one existing record picked by key. Update finds the table named by TableDef
 * in the given database, fetches the record by key and throws if it is missing. It then lets the
 * subclass change the record through UpdateRecord and saves it with table.Update only when that
 * returns true.
 */
using System;

namespace TORDENO.DataModel
{
    public abstract class RecordUpdate
    {
        public object Key { get; private set; }
        public TableDef TableDef { get; private set; }

        protected RecordUpdate(object key, TableDef table_def)
        {
            #region Защита
            if (key == null) throw new ArgumentNullException("key");
            if (table_def == null) throw new ArgumentNullException("table_def");
            #endregion
            Key = key;
            TableDef = table_def;
        }

        public void Update(Database db)
        {
            var table = db.Tables[TableDef.Name];
            var record = table.GetByKey(Key);
            if (record == null) throw new InvalidOperationException(string.Format("Запись {0} не существует в {1}.", Key, TableDef));
            if (UpdateRecord(record)) table.Update(record);
        }

        protected abstract bool UpdateRecord(Record record);
    }
}
