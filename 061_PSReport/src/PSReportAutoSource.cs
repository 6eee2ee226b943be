/*
 * Query source that the report adds automatically. It is named after the report's main data set
 * and always reads the report's current table. Before the select it lets the report rewrite
 * filters and sort order, and afterwards it lets the report transform the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TORDENO.DataModel;
using System.Collections;

namespace PSReport {
    internal sealed class PSReportAutoSource : PSReportBaseTableSource {
        internal PSReportAutoSource()
            : base(null) {
        }

        public override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// The name is set only when the source is attached, because the base constructor received
        /// null. SetName throws if MainDataSetName is blank.
        /// </summary>
        public override void SetParent(PSBaseReport report) {
            base.SetParent(report);
            SetName(Report.MainDataSetName);
        }

        protected override void EditParameters(ICollection<object> pars) {
            // редактируем базовым образом
            base.EditParameters(pars);

            // добавляем доп параметры
            var list = new List<object>(pars.Count);
            var filters = new List<IDataFilter>(pars.Count);
            var sorters = new List<SortFieldIdentInfo>(pars.Count);

            // Splits the arguments into filters, sorters and everything else, then hands the first
            // two lists to the report's hooks. pars is rebuilt as filters, then sorters, then the
            // rest. Items the hooks add or remove are kept as they leave them, and other items
            // keep their order but move to the end.
            foreach (var i in pars) {
                if (i is IDataFilter) filters.Add((IDataFilter)i);
                else if (i is SortFieldIdentInfo) sorters.Add((SortFieldIdentInfo)i);
                else list.Add(i);
            }

            Report.EditFilters(filters);
            Report.EditSortOrder(sorters);

            pars.Clear();

            foreach (var i in filters) pars.Add(i);
            foreach (var i in sorters) pars.Add(i);
            foreach (var i in list) pars.Add(i);
        }

        public override object CreateDataObject() {
            return Report.TransformAutoDataObject(base.CreateDataObject());
        }

        /// <summary>
        /// Reads through to the report on each access, so the value is null until the source is
        /// attached and follows later changes to Report.Table.
        /// </summary>
        public override Table Table {
            get {
                if (Report == null) return null;
                return Report.Table;
            }
        }
    }
}
