
/*
 * Editor page for report server settings and the report list. On load it reads the stored
 * configuration, copies the server URL, domain, user and password into an SSRSConfig that the
 * settings grid binds to, then shows one ReportControl per report record, grouped into expanders.
 * The connect button only tests the typed credentials. Save stores the URL and credentials, marks
 * the reports view for rebuilding, and writes each report record back. The reportControls list and
 * f_config are the state that save relies on.
 */
using PS3Intrf;

using PSBase;

using PSClientBase;



using PSSDB;


using LANVETRO;

using SSRSUtils;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2.Editors
{
    public partial class ReportsEditor : System.Windows.Controls.UserControl, IPSDBParamEditor
    {
        /// <summary>
        /// Built from the client database on first load and reused after that.
        /// </summary>
        private ReportsConfigurator f_config;
        private SELRABEXDatabase f_db;

        public ReportsEditor()
        {
            InitializeComponent();
        }

        #region IPSDBRecordEditor Members

        public string Category
        {
            get { return "Отчеты"; }
        }

        public object Record
        {
            get { return null; }
            set {  }
        }

        public event EventHandler Changed;

        public void Refresh()
        {
        }

        #endregion

        /// <summary>
        /// Mirrors every ReportControl placed in sp_reports, so save can reach each record without
        /// walking the visual tree.
        /// </summary>
        List<ReportControl> reportControls = new List<ReportControl>();

        SSRSConfig ssrs;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only the configurator is created once; LoadConfig below runs on every Loaded event,
            // so values are re-read each time the page is shown.
            if (f_config == null)
                f_config = new ReportsConfigurator(PSClientStatic.Database);

            f_config.LoadConfig();

            ssrs = new SSRSConfig()
            {
                URL = f_config.ServerURL,
                Domain = f_config.Domain,
                User = f_config.User,
                Password = f_config.Password
            };

            grid_ssrs.DataContext = ssrs;
            // PasswordBox.Password is not a dependency property and cannot be bound, so it is
            // copied by hand.
            tb_pass.Password = ssrs.Password;

            LoadReports();
        }

        private void btn_connect_Click(object sender, RoutedEventArgs e)
        {
            var ssrsConn = new SSRS();
            // Uses the text boxes rather than the saved configuration, so unsaved edits can be
            // tested.
            if (ssrsConn.Initialize(tb_url.Text, new NetworkCredential(tb_login.Text, tb_pass.Password, tb_domain.Text)))
            {
                MyMsgBox.Show("Подключение к серверу отчетов успешно", "Подключение", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                MyMsgBox.Show(ssrsConn.LastError, "Ошибка подключения", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void LoadReports()
        {
            f_db = PSClientStatic.Database;

            PSDBReport[] recs = f_db.Reports.SelectWithAutoSort().ToArray();
            // Each distinct GroupName becomes one expander; records with the same group name share
            // one panel.
            var grps = recs.Select((i) => i.GroupName).Distinct().ToArray();

            // Both are cleared together so a repeated load neither duplicates expanders nor leaves
            // stale controls for save to update.
            sp_reports.Children.Clear();
            reportControls.Clear();

            foreach (var groupName in grps)
            {
                var expander = new Expander { Header = groupName };

                var sp = new StackPanel();

                var recsGroup = recs.Where((i) => i.GroupName == groupName);
                foreach (var rec in recsGroup)
                {
                    // The record itself is the DataContext, so edits made in the control land on
                    // the record that save reads back.
                    ReportControl rc = new ReportControl() { DataContext = rec };
                    reportControls.Add(rc);
                    sp.Children.Add(rc);                    
                }

                expander.Content = sp;
                sp_reports.Children.Add(expander);
            }
        }

        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            PSClientStatic.DBParamManager.ReportURL = tb_url.Text;
            // Credentials are joined as domain, login and password with colons, e.g. domain "D",
            // login "u", password "p" gives "D:u:p".
            PSClientStatic.DBParamManager.ReportCredentials = string.Format("{0}:{1}:{2}"
                , tb_domain.Text, tb_login.Text, tb_pass.Password);
            // ReportsControl.ReloadControl sees this flag, clears its tree and loads the reports
            // again.
            PSClientStatic.NeedReloadReports = true;

            foreach (ReportControl rc in reportControls)
            {
                try
                {
                    // The record is updated first, then passed to the configurator; if either step
                    // throws, that report is skipped and the loop goes on with the next one.
                    PSDBReport rec = (PSDBReport)rc.DataContext;
                    rec.Update();
                    f_config.UpdateConfiguration(rec);
                }
                catch { }
            }
        }

        #region IEditor Members


        public void CheckValues()
        {
        }

        #endregion
    }
}
