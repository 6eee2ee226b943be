// Stands in for Microsoft.Reporting.WinForms.LocalReport (ReportViewer, not served): holds the RDLC definition it is given.
using System;
using System.IO;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// A report processed on this machine; the definition is the RDLC (XML) text it was loaded from.
    /// </summary>
    public class LocalReport
    {
        /// <summary>
        /// The loaded report definition, null until one is loaded.
        /// </summary>
        private XDocument f_definition;

        public void LoadReportDefinition(Stream report)
        {
            if (report == null)
                throw new ArgumentNullException("report");
            f_definition = XDocument.Load(report);
        }
    }
}
