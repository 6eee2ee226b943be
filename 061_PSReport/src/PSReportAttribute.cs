/*
 * This class-level attribute holds the table name, category and main data set name, which
 * PSBaseReport reads in its constructor and in Initialize. Only one is allowed per class,
 * subclasses inherit it, and any omitted argument stays null.
 */
using System;

namespace PSReport {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class PSReportAttribute : Attribute {
        public string Category { get; private set; }
        public string Table { get; private set; }
        public string DataSet { get; private set; }

        public PSReportAttribute(
            string Table = null,
            string Category = null,
            string DataSet = null
        ) {
            this.Table = Table;
            this.Category = Category;
            this.DataSet = DataSet;
        }
    }
}
