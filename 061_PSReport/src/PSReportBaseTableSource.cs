/*
 * Builds a data object by selecting from a table with a list of query arguments. Filters come
 * first, made from the parameters aimed at this source. Next come the table definition's automatic
 * sorters, and then any edits by a subclass.
 */
using System.Collections.Generic;
using System.Linq;
using TORDENO.DataModel;
using static TORDENO.DataModel.DataFilters;

namespace PSReport {
    public abstract class PSReportBaseTableSource : PSReportSource {
        public abstract Table Table { get; }

        public PSReportBaseTableSource(string name = null)
            : base(name) {
        }

        public override object CreateDataObject() {
            var pars = new List<object>();

            AddFilters(pars);
            AddSortOrder(pars);
            EditParameters(pars);

            // Entity tables are queried with TypedSelect and other tables with the plain Select.
            // Both receive the same argument array.
            var data_obj = Table is BaseEntityTable ? (object)(Table as BaseEntityTable).TypedSelect(pars.ToArray()) : Table.Select(pars.ToArray());

            return data_obj;
        }

        protected virtual void EditParameters(ICollection<object> pars) {
        }

        protected virtual void AddSortOrder(List<object> pars) {
            pars.AddRange(Table.Defination.GetAutoSorters());
        }

        protected virtual void AddFilters(List<object> pars) {
            // Only parameters whose Destination is this exact source contribute, and a parameter
            // with no value or no field gives no filter.
            foreach (var i in Report.Parameters.Where(i => i.Destination == this)) {
                var filter = CreateFilter(i);
                if (filter != null) pars.Add(filter);
            }
        }

        protected virtual IDataFilter CreateFilter(PSReportParameter p) {
            if (p.HasValue && p.Field != null) return new PSReportFilter(p);
            return null;
        }
    }
}
