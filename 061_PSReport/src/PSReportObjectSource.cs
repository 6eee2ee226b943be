/*
 * Source that returns a fixed, non-null object given at construction, under a required name.
 * CreateDataObject hands back the same instance on every call.
 */
using System;
using TORDENO.DataModel;

namespace PSReport {
    public sealed class PSReportObjectSource : PSReportSource {
        public object DataObject { get; private set; }

        public PSReportObjectSource(
            string name,
            object data_object
        )
            : base(name) {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentOutOfRangeException("name");
            if (data_object == null) throw new ArgumentNullException("data_object");

            DataObject = data_object;
        }

        public override object CreateDataObject() {
            return DataObject;
        }
    }
}
