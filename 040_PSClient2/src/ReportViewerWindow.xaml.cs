using System.IO;
using System.Windows;
using Microsoft.Reporting.WinForms;
using PSBase;

namespace PSClient2
{
    /// <summary>
    /// Shows an RDLC report (ReportsControl): the definition is a file or a resource embedded in an assembly file,
    /// the parameters and data sources are given ready.
    /// </summary>
    public partial class ReportViewerWindow : Window
    {
        public ReportViewerWindow()
        {
            InitializeComponent();
        }

        public static void Execute(Window owner, string path, bool embedded, string assembly, ReportParameter[] parameters, ReportDataSource[] sources)
        {
            var w = new ReportViewerWindow();
            w.Owner = owner;
            var report = w.report_viewer.LocalReport;
            if (embedded)
                report.LoadEmbedded(assembly, path);
            else
                using (var stream = File.OpenRead(path))
                    report.LoadReportDefinition(stream);
            report.SetParameters(parameters);
            foreach (var source in sources)
                report.DataSources.Add(source);
            w.report_viewer.RefreshReport();
            w.Show();
        }
    }
}
