/*
 * Settings window for a report delivery job. The constructor loads the job config for the
 * ReportDelivery.xml schema, copying the default one when no non-default config exists, and binds
 * the job to the window. Report definitions from the configurator are synced into the database and
 * shown as one ReportControl each. Saving writes the form fields back into the job, the config
 * record and every report record, and can then restart the service. A per-report send button
 * renders that report on the reporting server and mails it, while a progress box runs on its own
 * STA thread held in a static field shared by ShowProcess and CloseLoadDialog.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Threading;
using System.Windows.Forms;
using LANVETRO;
using MailUtils;
using SSRSUtils;
using PSSDB;
using PSServerBase;
using SELRABEX;
using PSBase;
using TORDENO.DataModel;

namespace ReportDelivery
{
  /// <summary>
  /// Логика взаимодействия для MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    SELRABEXDatabase f_db;
    string path;
    /// <summary>
    /// Config record edited by this window; it may be an unsaved copy of the default config until
    /// the first save inserts it.
    /// </summary>
    PSDBJobConfig curConfigJob;
    ReportsConfigurator config;
    ReportControl rc;
    public PSReportDelivery Job { get; set; }
    SSRS server;
    /// <summary>
    /// Progress box created on a separate UI thread by ShowProcess; because the field is static,
    /// only the most recently created box can be closed through it.
    /// </summary>
    static MyMsgBox f_msg_box;
    public MainWindow()
    {
      InitializeComponent();
      try
      {
        f_db = PSStatic.GetDatabase(false);
        // Only configs for this schema are considered; First() below throws when there are none,
        // and the catch then shows the error and closes the window.
        var conf = f_db.JobConfigs.Select((PSDBJobConfig i) => i.Shema == "ReportDelivery.xml").ToArray();
        curConfigJob = conf.FirstOrDefault((PSDBJobConfig i) => !i.IsDefault);
        if (curConfigJob == null)
        {
          // With no non-default config yet, a copy of the default gets a new ID and is marked
          // non-default, so saving inserts a new record and leaves the default unchanged.
          curConfigJob = (PSDBJobConfig)conf.First().CreateCopy();
          curConfigJob.ID = Guid.NewGuid();
          curConfigJob.IsDefault = false;
        }

        Job = new PSReportDelivery();
        Job.LoadConfig(curConfigJob.XMLSource.Root);
        DataContext = Job;

        // The combo box item order must match the ReportExtension values, since the index is cast
        // to and from the enum here and in btn_save_Click.
        chb_ext.SelectedIndex = (int)Job.RExtension;
        cb_active.IsChecked = curConfigJob.IsActive;

        // The table sync runs before LoadReports so that newly configured reports get a control.
        UpdateReportsTable();
        LoadReports();
      }
      catch (Exception ex)
      {
        MyMsgBox.Show(ex.Message, "Инициализация утилиты", MessageBoxButton.OK, MessageBoxImage.Error);
        Close();
      }
    }

    /// <summary>
    /// Swaps in the theme named by the stored theme parameter. If no merged dictionary already uses
    /// that theme file, the first one whose source starts with Themes is replaced at the same
    /// index; with no such dictionary nothing changes. Any exception is swallowed, so a theme
    /// problem does not stop the window from loading.
    /// </summary>
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        var value = TmpParamManager.GetParamValue(ParamType.Theme);
        if (value != null)
        {
          // For example, a stored value of Dark gives Themes\Dark.xaml.
          string strTheme = string.Format(@"Themes\{0}.xaml", value.ToString());
          var dicts = System.Windows.Application.Current.Resources.MergedDictionaries;
          if (dicts.All(x => !x.Source.OriginalString.Contains(strTheme)))
          {
            ResourceDictionary del = dicts.FirstOrDefault(x => x.Source.OriginalString.StartsWith(@"Themes"));
            if (del != null)
            {
              var newTheme = new ResourceDictionary();
              newTheme.Source = new Uri(strTheme, UriKind.Relative);
              dicts[dicts.IndexOf(del)] = newTheme;
            }
          }
        }
      }
      catch
      { }
    }

    private void btn_connect_Click(object sender, RoutedEventArgs e)
    {
      // The progress box is closed before either result message so the two windows are not shown
      // together.
      if (CheckMailValues())
      {
        ShowProcess("Отправка тестового сообщения ...");
        // int.Parse cannot fail here because CheckMailValues has already confirmed that the port
        // parses.
        MailSender mail = new MailSender(tb_smtp.Text, int.Parse(tb_port.Text), tb_mail.Text, tb_login.Text, tb_password.Text);
        if (mail.TestConnection(15))
        {
          CloseLoadDialog();
          MyMsgBox.Show("Тестовое сообщение отправлено", "Почтовый клиент", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        else
        {
          CloseLoadDialog();
          MyMsgBox.Show(mail.GetLastError(), "Почтовый клиент", MessageBoxButton.OK, MessageBoxImage.Error);
        }
      }
    }

    /// <summary>
    /// Checks the SMTP host, the port and the mailbox in that order and shows only the first
    /// failure, in red; login and password are not checked. Returns true when no message was set.
    /// The mailbox check only requires an @ somewhere in the text.
    /// </summary>
    private bool CheckMailValues()
    {
      lb_mail_error.Content = string.Empty;
      lb_mail_error.Visibility = Visibility.Collapsed;
      if (string.IsNullOrEmpty(tb_smtp.Text))
        lb_mail_error.Content = "Ошибка: Укажите SMTP сервер";
      else if (string.IsNullOrEmpty(tb_port.Text) || !int.TryParse(tb_port.Text, out int p))
        lb_mail_error.Content = "Ошибка: Укажите порт почтового сервера";
      else if (string.IsNullOrEmpty(tb_mail.Text) || !tb_mail.Text.Contains('@'))
        lb_mail_error.Content = "Ошибка: Укажите адрес электронного почтового ящика";

      if (lb_mail_error.Content.ToString() == string.Empty)
        return true;

      lb_mail_error.Visibility = Visibility.Visible;
      lb_mail_error.Foreground = Brushes.Red;
      return false;
    }

    /// <summary>
    /// After a binding pushes a value to its source, the error label stays visible only while it
    /// holds text.
    /// </summary>
    private void mailSourceUpdated(object sender, DataTransferEventArgs e)
    {
      if (lb_mail_error.Content.ToString() != string.Empty)
        lb_mail_error.Visibility = Visibility.Visible;
      else
        lb_mail_error.Visibility = Visibility.Collapsed;
    }

    private void btn_save_Click(object sender, RoutedEventArgs e)
    {
      Job.SMTP = tb_smtp.Text;
      // Port text that is not a number stops the save with an error message.
      if (!int.TryParse(tb_port.Text, out int port))
      {
        MyMsgBox.Show("Ошибка: Укажите порт почтового сервера", "Почтовый клиент", MessageBoxButton.OK, MessageBoxImage.Error);
        return;
      }
      Job.Port = port;
      Job.Mail = tb_mail.Text;
      Job.MailLogin = tb_login.Text;
      Job.Password = tb_password.Text;
      Job.TempDir = tb_path.Text;
      Job.RExtension = (ReportExtension)chb_ext.SelectedIndex;
      Job.IsOneMessage = cb_one_message.IsChecked.Value;

      curConfigJob.IsActive = cb_active.IsChecked.Value;

      // Each config property of the job is stored as a string on the record before InsertOrUpdate
      // persists it.
      var props = Job.GetConfigProperties();
      foreach (var prop in props)
        curConfigJob.SetConfigProperty(prop.Name, prop.GetValue(Job).ToString());
      curConfigJob.InsertOrUpdate();

      // Each report control edits its record through bindings, so saving the records here keeps
      // those edits; LoadReports then rebuilds the controls from the database.
      if (sp_reports.Children.Count > 0)
        foreach (var control in sp_reports.Children)
          if (control is ReportControl)
            ((control as ReportControl).DataContext as PSDBReport).Update();

      LoadReports();

      // Restart opens a modal window that stops and then starts the service.
      if (MyMsgBox.Show(this, "Перезапустить службу?", null, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
        ServiceWindow.Restart();
    }

    /// <summary>
    /// Upserts each configured report by file name. An existing record with the same FileName is
    /// updated and otherwise a new one is created, so fields other than name, hide flag and path
    /// keep their stored values. The loaded config is kept for server URL and credentials in
    /// R_control_OnSendClick.
    /// </summary>
    private void UpdateReportsTable()
    {
      if (f_db == null)
        f_db = PSStatic.GetDatabase(false);
      config = new ReportsConfigurator(f_db);
      config.LoadConfig();

      SSRSReport[] reports = config.GetReports();
      foreach (SSRSReport report in reports)
      {
        PSDBReport findRecord = f_db.Reports.Select((PSDBReport i) => i.FileName == report.FileName).FirstOrDefault();
        if (findRecord == null)
          findRecord = f_db.Reports.CreateEntityRecord();
        findRecord.FileName = report.FileName;
        findRecord.Name = report.Name;
        findRecord.Hide = report.Hide;
        findRecord.Path = report.Path;
        findRecord.InsertOrUpdate();
      }
    }

    /// <summary>
    /// Rebuilds the report list from scratch; a report with any daily, weekly or monthly schedule
    /// starts expanded, and each control's send event goes to R_control_OnSendClick.
    /// </summary>
    void LoadReports()
    {
      if (f_db == null)
        f_db = PSStatic.GetDatabase(false);

      var reports = f_db.Reports.SelectWithAutoSort().ToArray();
      sp_reports.Children.Clear();
      foreach (var report_record in reports)
      {
        bool autorun = report_record.IsDay || report_record.IsWeek || report_record.IsMonth;
        var report = new ReportControl();
        if (autorun)
          report.exp_report.IsExpanded = true;
        report.DataContext = report_record;
        report.OnSendClick += this.R_control_OnSendClick;
        sp_reports.Children.Add(report);
      }
    }

    private void CloseLoadDialog()
    {
      // The box belongs to its own dispatcher thread, so Close is marshalled there; its Closed
      // handler then shuts that dispatcher down, which ends the thread.
      if (f_msg_box != null)
       f_msg_box.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new ThreadStart(f_msg_box.Close));
    }

    /// <summary>
    /// Creates the progress box on a new thread with its own dispatcher loop, so it keeps redrawing
    /// while this thread does blocking work. The caller waits on the event until the box is shown
    /// or its creation has failed, so that on success f_msg_box is set before SetMessage or
    /// CloseLoadDialog use it.
    /// </summary>
    private void ShowProcess(string message)
    {
      var ready = new ManualResetEventSlim(false);
      var t = new System.Threading.Thread(() =>
      {
        try
        {
          f_msg_box = new MyMsgBox();
          f_msg_box.UpdateAsProgress(message);
          f_msg_box.Closed += (object sender1, EventArgs e) => { f_msg_box.Dispatcher.InvokeShutdown(); };
          f_msg_box.Show();
          ready.Set();
          System.Windows.Threading.Dispatcher.Run();
        }
        catch
        { ready.Set(); }
      }
      );
      // WPF windows need an STA thread.
      t.SetApartmentState(System.Threading.ApartmentState.STA);
      t.Start();
      ready.Wait();
    }

    /// <summary>
    /// Sends one report as a test. The server connection is initialized once and reused, the report
    /// path is checked, the report is rendered for a date range, and it is mailed only if the mail
    /// fields are valid and the control has addresses. Each failure closes the progress box and
    /// shows the server or mail error.
    /// </summary>
    private void R_control_OnSendClick(object sender)
    {
      rc = (ReportControl)sender;
      SSRSReport report = new SSRSReport((PSDBReport)rc.DataContext);

      if (server == null)
        server = new SSRS();

      try
      {
        ShowProcess("Подключение к серверу отчетов ...");
        if (!server.IsInitialize && !server.Initialize(config.ServerURL, config.Credentials))
        {
          CloseLoadDialog();
          MyMsgBox.Show(server.LastError, "Сервер отчетов", MessageBoxButton.OK, MessageBoxImage.Error);
          return;
        }

        if (!server.CheckReport(report.Path))
        {
          CloseLoadDialog();
          MyMsgBox.Show(server.LastError, "Сервер отчетов", MessageBoxButton.OK, MessageBoxImage.Error);
          return;
        }

        report.RepExtension = Job.RExtension;
        // The range starts at midnight today and ends 24 hours after now; for example, at 14:30 it
        // runs from 00:00 today to 14:30 tomorrow.
        report.AddParameter("start", RepParamType.DateTime, new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));
        report.AddParameter("end", RepParamType.DateTime, DateTime.Now.AddDays(1));

        string path;
        f_msg_box.SetMessage("Построение отчета ...");
        // Stops only when rendering reports failure and no output path came back.
        if (!server.RenderReport(report, Job.TempDir, out path) && path == null)
        {
          CloseLoadDialog();
          MyMsgBox.Show(server.LastError, "Сервер отчетов", MessageBoxButton.OK, MessageBoxImage.Error);
          return;
        }

        // Without valid mail settings or addresses, the report is only rendered to the temp folder
        // and no mail is sent.
        if (CheckMailValues() && !string.IsNullOrEmpty(rc.tb_address.Text))
        {
          f_msg_box.SetMessage("Отправка отчета ...");
          MailSender mail = new MailSender(tb_smtp.Text, int.Parse(tb_port.Text), tb_mail.Text, tb_login.Text, tb_password.Text);
          // Addresses may be separated by semicolons or commas, and the rendered file is the only
          // attachment.
          if (!mail.SendMessage(report.Name, "Тестовая отправка отчета", rc.tb_address.Text.Split(';', ','), new[] { path }))
          {
            CloseLoadDialog();
            MyMsgBox.Show(mail.GetLastError(), "Почтовый клиент", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
          }
        }

        CloseLoadDialog();
      }
      catch (Exception)
      {
        CloseLoadDialog();
        MyMsgBox.Show(server.LastError, "Отчет", MessageBoxButton.OK, MessageBoxImage.Error);
      }
    }

    private void btn_file_dlg_Click(object sender, RoutedEventArgs e)
    {
      FolderBrowserDialog dialog = new FolderBrowserDialog();
      // The folder picker starts at the current temp path, or at the user's documents folder when
      // the field is empty.
      if (string.IsNullOrEmpty(tb_path.Text))
        path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
      else
        path = tb_path.Text;
      dialog.SelectedPath = path;
      if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
        tb_path.Text = dialog.SelectedPath;
    }


    private void btn_exit_Click(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
