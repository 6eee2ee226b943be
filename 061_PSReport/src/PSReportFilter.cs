/*
 * Turns a report parameter's value into a data filter on its field. A range becomes "at least
 * From", "at most Till", or both joined with And, and any other value becomes an equality. The
 * constructor requires a value and a field. The reported table identifiers add the tables of the
 * parameter's join path to those of the inner filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORDENO.DataModel;
using static TORDENO.DataModel.DataFilters;
using LORSAVIO;

namespace PSReport {
    public sealed class PSReportFilter : IDataFilter {
        public PSReportParameter Parameter { get; private set; }
        public IDataFilter Filter{ get; private set; }

        public PSReportFilter(PSReportParameter parameter) {
            if (parameter == null) throw new ArgumentNullException("parameter");
            
            if (!parameter.HasValue || parameter.Field == null) throw new ArgumentOutOfRangeException("parameter");
   
            Parameter = parameter;

            var value = Parameter.Value;

            if (value is IPSRange) {
                var range = (IPSRange)value;
                if (range.IsEmpty) throw new ArgumentOutOfRangeException("parameter", "Empty range.");

                // Example: a range from 1 to 10 gives And(>= 1, <= 10). A range with only Till set
                // to 10 gives just <= 10.
                var big = range.From != null ? new BiggerEquals(GetFieldIdent(), range.From) : null;
                var less = range.Till != null ? new SmallerEquals(GetFieldIdent(), range.Till) : null;

                if (big != null && less != null) Filter = new And(big, less);
                else if (big != null) Filter = big;
                else if (less != null) Filter = less;
            } else Filter = new Equals(GetFieldIdent(), value);
        }

        private FieldDefIdent GetFieldIdent() {
            return Parameter.Field.CreateIdent();
        }

        public string GenerateFilterString(IDataQueryContext context, bool use_alias) {
            return Filter.GenerateFilterString(context, use_alias);
        }

        public TableDefIdent[] GetIdents() {
            // Merges the join path tables with the filter's own tables, and each table appears
            // once.
            if (Parameter.FieldWay != null) {
                var set = new HashSet<TableDefIdent>(Parameter.FieldWay);

                foreach (var i in Filter.GetIdents()) if (!set.Contains(i)) set.Add(i);

                return set.ToArray();
            } else return Filter.GetIdents();
        }
    }
}
