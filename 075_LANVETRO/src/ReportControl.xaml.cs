using System;
using System.Windows;
using System.Windows.Controls;

namespace LANVETRO
{
    /// <summary>
    /// Editor of one report record (a PSSDB.PSDBReport as DataContext), shared by the client's report settings and the
    /// report delivery settings. The Send button only raises OnSendClick: the owner renders and mails the report.
    /// </summary>
    public partial class ReportControl : UserControl
    {
        /// <summary>
        /// Raised by the Send button; sender is this control.
        /// </summary>
        public event Action<object> OnSendClick;

        public ReportControl()
        {
            InitializeComponent();
        }

        private void btn_send_Click(object sender, RoutedEventArgs e)
        {
            var handler = OnSendClick;
            if (handler != null)
                handler(this);
        }
    }
}
