using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace TORDENO.DataModel.Visualization {
    /// <summary>
    /// The columns a DMVDataView shows for an entity table: names, order and widths, kept in the
    /// user's settings as bytes. Without a choice of the user the table's columns of visualization
    /// level Standart and above are shown.
    /// </summary>
    public sealed class DMVColumnLayout {
        const int FORMAT = 1;

        /// <summary>
        /// The lowest visualization level shown by default; lower levels are technical columns.
        /// </summary>
        public const DMVisualizationLevel DefaultLevel = DMVisualizationLevel.Standart;

        public struct Item {
            public string Name { get; set; }
            public int DisplayIndex { get; set; }
            /// <summary>
            /// Width in device-independent pixels; NaN leaves the width to the grid.
            /// </summary>
            public double Width { get; set; }
        }

        public List<Item> Items { get; private set; }

        public DMVColumnLayout() {
            Items = new List<Item>();
        }

        /// <summary>
        /// Columns of the default level and above that the database uses, in the table's order.
        /// </summary>
        public static IEnumerable<EntityColumn> GetDefaultColumns(EntityTableDef table_def) {
            if (table_def == null) throw new ArgumentNullException("table_def");
            return table_def.Columns.OrderedList.Where(i => i.VisualizationLevel >= DefaultLevel && i.IsUsed != false);
        }

        /// <summary>
        /// The saved columns the table still has (and uses), in display order with their widths.
        /// When none of them is left, the default columns with grid widths.
        /// </summary>
        public List<KeyValuePair<EntityColumn, double>> Resolve(EntityTableDef table_def) {
            if (table_def == null) throw new ArgumentNullException("table_def");
            var result = new List<KeyValuePair<EntityColumn, double>>();
            foreach (var item in Items.OrderBy(i => i.DisplayIndex)) {
                EntityColumn column;
                if (item.Name != null && table_def.Columns.TryGetValue(item.Name, out column) && column.IsUsed != false
                    && !result.Any(i => i.Key == column))
                    result.Add(new KeyValuePair<EntityColumn, double>(column, item.Width));
            }
            if (result.Count == 0)
                result.AddRange(GetDefaultColumns(table_def).Select(i => new KeyValuePair<EntityColumn, double>(i, double.NaN)));
            return result;
        }

        public byte[] Save() {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream)) {
                writer.Write(FORMAT);
                writer.Write(Items.Count);
                foreach (var item in Items) {
                    writer.Write(item.Name ?? "");
                    writer.Write(item.DisplayIndex);
                    writer.Write(item.Width);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Settings that are missing, of another format or cut short give an empty layout, that is
        /// the default columns.
        /// </summary>
        public static DMVColumnLayout Load(byte[] data) {
            var result = new DMVColumnLayout();
            if (data == null || data.Length == 0) return result;
            try {
                using (var reader = new BinaryReader(new MemoryStream(data))) {
                    if (reader.ReadInt32() != FORMAT) return result;
                    int count = reader.ReadInt32();
                    for (int i = 0; i < count; i++)
                        result.Items.Add(new Item { Name = reader.ReadString(), DisplayIndex = reader.ReadInt32(), Width = reader.ReadDouble() });
                }
            } catch (EndOfStreamException) {
                result.Items.Clear();
            }
            return result;
        }
    }

    /// <summary>
    /// A row of an untyped query (a group table, for instance): the record and its field values,
    /// which the grid binds by index.
    /// </summary>
    public sealed class DMVRecordRow {
        public Record Record { get; private set; }
        public object[] Values { get; private set; }

        public DMVRecordRow(Record record) {
            if (record == null) throw new ArgumentNullException("record");
            Record = record;
            Values = record.Select(i => i.Value).ToArray();
        }
    }

    /// <summary>
    /// One column of a DMVDataView: its header, the binding path into a row and the value the
    /// export takes. Rows of an entity query are the record objects; rows of any other query are
    /// DMVRecordRows, read by field index.
    /// </summary>
    public sealed class DMVColumn {
        public string Header { get; private set; }
        public string BindingPath { get; private set; }
        public string StringFormat { get; private set; }
        public bool IsBool { get; private set; }
        /// <summary>
        /// The entity column shown, or null for a column of an untyped query.
        /// </summary>
        public EntityColumn Column { get; private set; }
        public FieldDef FieldDef { get; private set; }
        public double Width { get; set; }

        /// <summary>
        /// A reference field shows the friendly name of the referenced record, not its key.
        /// </summary>
        public DMVColumn(EntityColumn column, double width) {
            if (column == null) throw new ArgumentNullException("column");
            Column = column;
            FieldDef = column.FieldDef;
            Header = column.FriendlyName;
            StringFormat = string.IsNullOrWhiteSpace(column.StringFormat) ? null : column.StringFormat;
            var type = Nullable.GetUnderlyingType(column.Property.PropertyType) ?? column.Property.PropertyType;
            IsBool = type == typeof(bool);
            BindingPath = column.Property.Name + (typeof(MasterReference).IsAssignableFrom(type) ? ".FriendlyName" : "");
            Width = width;
        }

        public DMVColumn(FieldDef field_def) {
            if (field_def == null) throw new ArgumentNullException("field_def");
            FieldDef = field_def;
            Header = field_def.FriendlyName;
            BindingPath = string.Format(CultureInfo.InvariantCulture, "Values[{0}]", field_def.Index);
            Width = double.NaN;
        }

        public object GetValue(object row) {
            if (row == null) return null;
            if (Column == null) return ((DMVRecordRow)row).Values[FieldDef.Index];
            var value = Column.Property.GetValue(row);
            if (value is MasterReference) {
                var name = value.GetType().GetProperty("FriendlyName");
                return name != null ? name.GetValue(value) : value.ToString();
            }
            return value;
        }

        /// <summary>
        /// The value as the grid shows it, with the column's format.
        /// </summary>
        public string GetText(object row) {
            var value = GetValue(row);
            if (value == null) return "";
            if (StringFormat != null && value is IFormattable) return ((IFormattable)value).ToString(StringFormat, CultureInfo.CurrentCulture);
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>
    /// Keys of the rows a DMVDataView shows.
    /// </summary>
    public static class DMVRecords {
        /// <summary>
        /// A keyed record gives its key, a Record (also behind a row) its primary key; any other row
        /// is its own key.
        /// </summary>
        public static object GetKey(object row) {
            if (row is IDMKeyedRecord) return ((IDMKeyedRecord)row).Key;
            if (row is DMVRecordRow) row = ((DMVRecordRow)row).Record;
            if (row is Record) return ((Record)row).PrimaryKey;
            return row;
        }

        public static int IndexOfKey(IList rows, object key) {
            if (rows == null || key == null) return -1;
            for (int i = 0; i < rows.Count; i++)
                if (key.Equals(GetKey(rows[i]))) return i;
            return -1;
        }

        /// <summary>
        /// The row to go on with once the row at index is done with: the next one, or the previous
        /// one when it is the last; -1 when there is none.
        /// </summary>
        public static int NextIndex(int count, int index) {
            if (index < 0 || index >= count) return -1;
            if (index + 1 < count) return index + 1;
            return index - 1;
        }
    }
}
