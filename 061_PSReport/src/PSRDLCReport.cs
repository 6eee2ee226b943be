/*
 * Describes a report by a path and, when embedded, an assembly name. Both are validated in the
 * constructor and again in Check. Render and Show throw NotSupportedException on this class
 * itself, so any actual output has to come from an override.
 */
using System;
using TORDENO.DataModel;
using PS3Intrf;
using System.Windows;
using Microsoft.Reporting.WinForms;
using System.IO;
using TORDENO;

namespace PSReport {
    public class PSRDLCReport : PSBaseReport {
        public string Path { get; protected set; }
        public bool Embedded { get; protected set; }
        public string Assembly { get; protected set; }

        public PSRDLCReport(
            string name,
            string path,
            bool embedded,
            string assembly
        )
            : base(name) {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentOutOfRangeException("path");
            // The assembly is required only for embedded reports, and a non-embedded report may
            // leave it null.
            if (embedded && string.IsNullOrWhiteSpace(assembly))
                throw new ArgumentOutOfRangeException("assembly");

            Path = path;
            Embedded = embedded;
            Assembly = assembly;
        }

        /// <summary>
        /// The protected constructor sets a placeholder name and leaves Path unset, so Check fails
        /// until a derived class assigns Path.
        /// </summary>
        protected PSRDLCReport()
            : base("Имя не назначено") {
        }

        public override void Render(string file_name, string format) {
            throw new NotSupportedException();
        }

        public override void Show(Window owner, bool is_modal) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Base checks run first, so child and parameter failures are reported before path
        /// problems.
        /// </summary>
        public override void Check() {
            base.Check();
            if (string.IsNullOrWhiteSpace(Path)) throw new PSReportException("PSRDLCReport: Не указан путь к отчету.");
            if (Embedded && string.IsNullOrWhiteSpace(Assembly)) throw new ArgumentOutOfRangeException("PSRDLCReport: Не указана сборка для встроенного отчета.");
        }
    }
}
