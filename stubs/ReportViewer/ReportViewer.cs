// Stands in for Microsoft.Reporting.WinForms.ReportViewer (the WinForms report viewer control, not served): shows its local report, rendered by the LocalReport stand-in as a table document, in a browser control.
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Viewer of a local report: RefreshReport renders LocalReport (its definition, parameters and data sources)
    /// and shows the result.
    /// </summary>
    public class ReportViewer : UserControl
    {
        private readonly WebBrowser f_browser;

        public ReportViewer()
        {
            LocalReport = new LocalReport();
            f_browser = new WebBrowser() { Dock = DockStyle.Fill };
            Controls.Add(f_browser);
        }

        public LocalReport LocalReport { get; private set; }

        public void RefreshReport()
        {
            f_browser.DocumentText = Encoding.UTF8.GetString(LocalReport.Render("WORD"));
        }
    }
}
