/*
 * Parameter whose value lives in a property of the owning report, read and written through
 * reflection on Report. The constructor copies the attribute's settings and fixes the name.
 * Initialize then derives DataType from the property type, picks a selection source, looks up the
 * destination source by name, and resolves the field against that source's table. The order
 * matters: enum selection needs DataType, and the field needs the destination.
 */
using System;
using System.Linq;
using System.Reflection;
using TORDENO.DataModel;

namespace PSReport {
    public sealed class PSReportPropertyParameter : PSReportParameter {
        private bool f_is_nullable;

        public PropertyInfo Property { get; private set; }
        public PSReportParameterAttribute Attr { get; private set; }

        public PSReportPropertyParameter(PropertyInfo property, PSReportParameterAttribute attr)
        : base(null) {
            if (property == null) throw new ArgumentNullException("property");

            Attr = attr;
            if (Attr == null) throw new ArgumentOutOfRangeException("property", "Определяющее параметр свойство не имеет необходимого аттрибута PSReportParameterAttribute.");

            // The attribute's Name takes precedence, otherwise the property name is used. Either
            // way the name is set before the collection keys the item.
            if (!string.IsNullOrEmpty(Attr.Name)) SetName(Attr.Name);
            else SetName(property.Name);

            Property = property;
            // FriendlyName may be null here, and its getter then falls back to Name.
            FriendlyName = Attr.FriendlyName;
            Description = Attr.Description;
            IsHidden = Attr.IsHidden;
            IsRequired = Attr.IsRequired;
        }

        protected override object GetValue() {
            // The property is read on the attached report, so this works only after the collection
            // has set Report.
            return Property.GetValue(Report);
        }

        protected override void SetValue(object value) {
            Property.SetValue(Report, value);
        }

        public override void Initialize() {
            base.Initialize();

            InitProperty();
            InitReference();
            InitDestination();
            InitField();
        }

        private void InitProperty() {
            // Nullable properties use their underlying type, so int? gives DataType Int32. Value
            // assignment then converts to Int32, while null passes through unconverted.
            var ut = Nullable.GetUnderlyingType(Property.PropertyType);

            f_is_nullable = ut != null;

            if (f_is_nullable) DataType = ut;
            else DataType = Property.PropertyType;
        }

        private void InitField() {
            if (!string.IsNullOrEmpty(Attr.Field)) {
                if (!(Destination is PSReportBaseTableSource)) throw new PSReportException(string.Format("Параметру задано поле, но не задан источник данных таблица (параметр {0}).", Name));

                var table = (Destination as PSReportBaseTableSource).Table.Defination;

                try {
                    FieldDef fld;
                    // Three forms are tried in turn: a database-wide path with no join, a path
                    // from the destination table that yields a join way, and finally a plain field
                    // name on that table. Any exception from these lookups is rethrown with the
                    // field and table names.
                    if (table.DatabaseDef.TryParseFieldPath(Attr.Field, out fld)) {
                        Field = fld;
                        FieldWay = null;
                    } else {
                        JoinWay way;

                        if (table.TryParseFieldPath(Attr.Field, out fld, out way)) {
                            Field = fld;
                            FieldWay = way;
                        } else {
                            Field = table.FieldDefs[Attr.Field];
                            FieldWay = null;
                        }
                    }
                } catch (Exception ex) {
                    throw new PSReportException(string.Format("Поле {0} не найдено в таблице {1} (параметр {2}).", Attr.Field, table.Name, Name), ex);
                }
            }
        }

        private void InitDestination() {
            // Destination is cleared first, so it stays null when the attribute names none. A
            // named source must already be in Report.Sources, where it is matched ignoring case.
            Destination = null;

            if (!string.IsNullOrEmpty(Attr.Destination)) {
                if (!Report.Sources.Contains(Attr.Destination))
                    throw new PSReportException(string.Format("Источник данных {0} не найден (параметр {1}).", Attr.Destination, Name));

                Destination = Report.Sources[Attr.Destination];
            }
        }

        private void InitReference() {
            if (!string.IsNullOrEmpty(Attr.Reference)) {
                // A referenced table must exist in the database definition. Without a reference,
                // an enum type offers all its values, and any other type gets no explicit source,
                // leaving SelectionSource to fall back on the field.
                if (!Report.DB.Defination.TableDefs.ContainsKey(Attr.Reference))
                    throw new PSReportException(string.Format("Справочник {0} не найден (параметр {1}).", Attr.Reference, Name));

                SelectionSource = Report.DB.Tables[Attr.Reference];
            } else if (DataType.IsEnum) SelectionSource = Enum.GetValues(DataType);
            else SelectionSource = null;
        }
    }
}
