/*
 * Edits the screenshot job's settings and the list of enabled violation types, then offers to
 * restart the service. The constructor picks a stored job configuration and loads it into a
 * PSDBScreenshot, which becomes the window's data context. It also adds one ViolationControl for
 * each enabled violation type. The save handler writes Job's config properties and the active flag
 * back to that configuration, updates each violation type, and can start a restart through
 * ServiceWindow. Window_Loaded separately swaps the application theme.
 */
using System;
using System.Windows;
using PSSDB;
using System.Windows.Controls;
using System.Windows.Threading;
using PSServerBase;
using System.ServiceProcess;
using System.Windows.Resources;
using Microsoft.Win32;
using SELRABEX;
using System.Linq;
using LANVETRO;
using PSBase;

namespace ViolationScreenshot
{
    /// <summary>
    /// MainWindow.xaml
    /// </summary> 
    public partial class MainWindow : Window
    {
        private SELRABEXDatabase f_db;

        /// <summary>
        /// Configuration being edited; it is chosen in the constructor and written back by the save
        /// handler.
        /// </summary>
        private PSDBJobConfig curConfigJob;

        /// <summary>
        /// Выбранный путь для сохранения
        /// </summary>
        private string path;

        public PSDBScreenshot Job
        {
            get;
            set;
        }

        public MainWindow()
        {
            InitializeComponent();

            try
            {
                f_db = PSStatic.GetDatabase(false);
                
                var jobConfigs = f_db.JobConfigs.Select(i => i.Shema == "PSDBScreenshot.xml").ToArray();

                // A non-default configuration is preferred; when only default ones exist, the
                // first is copied with a fresh ID and IsDefault cleared, so edits go to the copy
                // rather than the default record.
                curConfigJob = jobConfigs.FirstOrDefault(i => !i.IsDefault);
                if (curConfigJob == null)
                {
                    // First throws when no configuration matched; the catch below then shows the
                    // message and closes the window.
                    curConfigJob = (PSDBJobConfig)jobConfigs.First().CreateCopy();
                    curConfigJob.ID = Guid.NewGuid();
                    curConfigJob.IsDefault = false;
                }

                Job = new PSDBScreenshot();
                // Job's properties are filled from the configuration's XML root; the save handler
                // writes them back by property name.
                Job.LoadConfig(curConfigJob.XMLSource.Root);

                // Window bindings edit Job directly, so the save handler reads the current values
                // from it.
                this.DataContext = Job;

                // The active flag is not part of Job, so it is shown and saved through this
                // checkbox separately.
                chb_active.IsChecked = curConfigJob.IsActive;

                LoadViolations();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка");
                Close();
            }
        }

        /// <summary>
        /// Загружаем чек-боксы отчетов
        /// </summary>
        private void LoadViolations()
        {
            // Only types with IsOn set get a control, in the order SelectWithAutoSort returns;
            // each control is bound to its PSDBViolationType, which the save handler later
            // updates.
            foreach (var item in f_db.ViolationTypes.SelectWithAutoSort().Where(x => x.IsOn).ToArray())
            {
                var cntrl = new ViolationControl();
                cntrl.DataContext = item;
                sp_reports.Children.Add(cntrl);
            }
        }

        /// <summary>
        /// Применение изменений
        /// </summary>
        private void btn_savet_Click(object sender, RoutedEventArgs e)
        {
            curConfigJob.IsActive = chb_active.IsChecked.Value;
            foreach (var property in Job.GetConfigProperties())
            {
                // Every config property is stored as text; a property whose value is null is
                // stored as an empty string.
                curConfigJob.SetConfigProperty(property.Name, Convert.ToString(property.GetValue(Job)));
            }
            curConfigJob.InsertOrUpdate();

            if (sp_reports.Children.Count > 0)
            {
                foreach (var a in sp_reports.Children)
                {
                    // Only ViolationControl children are saved; each carries the PSDBViolationType
                    // assigned in LoadViolations.
                    if (a is ViolationControl)
                    {
                        (((ViolationControl)a).DataContext as PSDBViolationType).Update();
                    }
                }
            }

            // The restart prompt comes only after the configuration and violation types are
            // stored; choosing Yes blocks here until ServiceWindow has stopped and started the
            // service or hit an error.
            if (MyMsgBox.Show(this, "Перезапустить службу?", null, MessageBoxButton.YesNo, MessageBoxImage.Question, false, false) == MessageBoxResult.Yes)
            {
                ServiceWindow.Restart();
            }
        }

        /// <summary>
        /// Выбор пути для сохранения
        /// </summary>
        private void btn_file_dlg_Click(object sender, RoutedEventArgs e)
        {
            var fbd = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens on the path in the text box, or on the user's Personal (Documents)
            // folder when the box is empty.
            if (String.IsNullOrEmpty(tb_path.Text))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            else
            {
                path = tb_path.Text;
            }
            fbd.SelectedPath = path;
            // On OK the chosen folder goes to Job, the text box and the field together; on cancel
            // Job is unchanged and the field keeps the starting folder.
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Job.PathSave = tb_path.Text = path = fbd.SelectedPath;
            }
        }

        /// <summary>
        /// Закрыть окно
        /// </summary>
        private void btn_exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        
        /// <summary>
        /// Окно загружено
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // чтение темы оформления
                var pt = SELRABEX.TmpParamManager.GetParamValue(SELRABEX.ParamType.Theme);
                if (pt != null)
                {
                    // The theme parameter becomes a relative dictionary path; for example a value
                    // Dark gives Themes\Dark.xaml.
                    var theme = String.Format(@"Themes\{0}.xaml", pt.ToString());
                    var r = Application.Current.Resources.MergedDictionaries;
                    // ниодин из словарей не ссылается на загружаемую тему
                    if (r.All(x => !x.Source.OriginalString.Contains(theme)))
                    {
                        // получаем старый словарь
                        var oldResourceDictionary = r.FirstOrDefault(x => x.Source.OriginalString.StartsWith("Themes"));
                        // Replacement happens only when that theme is not already merged and some
                        // dictionary's source starts with Themes; otherwise the resources stay as
                        // they are.
                        if (oldResourceDictionary != null)
                        {
                            // добавляем новое оформление и скрываем неактивное
                            var newResourceDictionary = new ResourceDictionary();
                            newResourceDictionary.Source = new Uri(theme, UriKind.Relative);
                            // Replacing at the same index keeps the dictionary's place in the
                            // merge order, where later dictionaries override earlier ones.
                            r[r.IndexOf(oldResourceDictionary)] = newResourceDictionary;
                        }
                    }
                }
            }
            catch
            {
                // exceptions ... do not break main functions!!! 
            }
        }
    }
}
