
/*
 * Report browser. Reports are created by reflection from MiviRex.dll and placed in a tree whose
 * folders come from each report's Category path. Selecting a report shows either its own parameter
 * control or a generic parameter host. The generate button then runs it, RDLC reports through the
 * report viewer window and all others through the report's own Show. The tree is built once per
 * control unless PSClientStatic.NeedReloadReports asks for a rebuild, and the main grid layout is
 * saved and restored per user through the param manager.
 */
using Microsoft.Reporting.WinForms;

using PS3Intrf;

using PSBase;

using PSClient2.SpecialTypes;

using PSClientBase;

using PSClientIntrf;



using PSReport;

using PSSDB;

using LANVETRO;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2
{
    public partial class ReportsControl : UserControl, IPSDBParamSupport
    {
        /// <summary>
        /// Activity log name used when a report is built.
        /// </summary>
        public static readonly string ALogName = "Отчеты";

        /// <summary>
        /// Parameter control supplied by the selected report, if any; at most one is in params_grid
        /// at a time.
        /// </summary>
        Control f_special_control;

        /// <summary>
        /// Category nodes are TreeViewItems, so selecting one gives null here and disables
        /// generation.
        /// </summary>
        public PSBaseReport ActiveReport
        {
            get
            {
                if (tree.SelectedItem != null)
                {
                    if (tree.SelectedItem is PSBaseReport) return (PSBaseReport)tree.SelectedItem;
                    return null;
                }
                return null;
            }
        }

        public PSGridSaver MainGridSaver { get; private set; }

        public PSGridColWidth ReportColWidth { get; private set; }

        bool f_tree_loaded = false;

        public ReportsControl()
        {
            InitializeComponent();
            MainGridSaver = new PSGridSaver(main_grid, true, false);
            // The report column's width is tracked by the saver and forced visible.
            ReportColWidth = MainGridSaver.GetCol(report_col);
            ReportColWidth.IsVisible = true;
        }

        private void tree_Loaded(object sender, RoutedEventArgs e)
        {
            ReloadControl();
        }

        ItemCollection GetTreeIC(string[] path)
        {
            return GetTreeIC(path, 0, tree.Items);
        }

        /// <summary>
        /// Walks or builds the category folders. E.g. path ["Sales","Monthly"]: at index 0 it finds
        /// or creates an expanded "Sales" node, at index 1 does the same for "Monthly" inside it,
        /// and at index 2, equal to the length, returns that node's Items. An empty path returns
        /// the root tree.Items. Names match case-insensitively. Two matching siblings make
        /// SingleOrDefault throw, and a segment that matches a report instead of a folder throws a
        /// PSReportException.
        /// </summary>
        static ItemCollection GetTreeIC(string[] path, int index, ItemCollection cl)
        {
            if (index == path.Length) return cl;
            var pi = path[index];
            var ti = cl.OfType<object>()
                .SingleOrDefault(i =>
                {
                    string s;
                    // Folder headers are always the path segment strings set below, so ToString
                    // gives the name back.
                    if (i is TreeViewItem) s = ((TreeViewItem)i).Header.ToString();
                    else if (i is PSBaseReport) s = ((PSBaseReport)i).Name;
                    else
                        throw new PSReport.PSReportException("Invalid types in tree.");
                    return pi.Equals(s, StringComparison.InvariantCultureIgnoreCase);
                });
            if (ti == null)
            {
                TreeViewItem c = new TreeViewItem();
                c.IsExpanded = true;
                c.Header = pi;
                cl.Add(c);
                return GetTreeIC(path, index + 1, c.Items);
            }
            else
            {
                if (!(ti is TreeViewItem)) throw new PSReport.PSReportException(string.Format("{0} не является категорией.", pi));
                var d = (TreeViewItem)ti;
                return GetTreeIC(path, index + 1, d.Items);
            }
        }

        PSBaseReport[] LoadReports()
        {
            var l = new List<PSBaseReport>();

            // If loading throws, nothing from the assembly is added and an empty array is
            // returned. The error box is queued on the dispatcher at Background priority rather
            // than shown here.
            try
            {
                l.AddRange(LoadReportsFromAssembly("MiviRex.dll"));
            }
            catch (System.Reflection.TargetInvocationException x)
            {
                // Activator.CreateInstance wraps constructor exceptions in
                // TargetInvocationException, so the inner exception is shown instead.
                Dispatcher.BeginInvoke((Action<Exception>)((ex) => MyMsgBox.Show(string.Format("Ошибка загрузки MiviRex.dll: {0}: {1}\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace), null, MessageBoxButton.OK, MessageBoxImage.Error)),
                    System.Windows.Threading.DispatcherPriority.Background, x.InnerException);
            }
            catch (Exception x)
            {
                Dispatcher.BeginInvoke((Action<Exception>)((ex) => MyMsgBox.Show(string.Format("Ошибка загрузки MiviRex.dll: {0}: {1}\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace), null, MessageBoxButton.OK, MessageBoxImage.Error)),
                    System.Windows.Threading.DispatcherPriority.Background, x);
            }

            return l.ToArray();
        }

        static PSBaseReport[] LoadReportsFromAssembly(string assembly_file)
        {
            return LoadReportsFromAssembly(System.Reflection.Assembly.LoadFrom(assembly_file));
        }

        /// <summary>
        /// Two modes. If exactly one type is assignable to IEnumerable&lt;PSBaseReport&gt;, it is
        /// constructed with the database and its items are used. Otherwise every PSBaseReport
        /// subclass marked with PSReportAttribute is built with its parameterless constructor. More
        /// than one collection type makes SingleOrDefault throw, which reaches the caller. Each
        /// report is initialized with the database; one that fails is reported and left out, and
        /// the rest still load.
        /// </summary>
        static PSBaseReport[] LoadReportsFromAssembly(System.Reflection.Assembly assembly)
        {
            Type[] types = assembly.GetTypes();

            var l = new List<PSBaseReport>(types.Length);

            var collection_type = types.SingleOrDefault((i) => typeof(IEnumerable<PSBaseReport>).IsAssignableFrom(i));

            if (collection_type == null)
                foreach (Type type in types)
                {
                    if (type.IsSubclassOf(typeof(PSBaseReport)))
                    {
                        // Subclasses without the attribute are not treated as reports.
                        if (type.GetCustomAttribute<PSReportAttribute>() == null) continue;
                        try
                        {
                            var obj = (PSBaseReport)Activator.CreateInstance(type);
                            obj.Initialize(PSClientStatic.Database);
                            l.Add(obj);
                        }
                        catch (Exception x)
                        {
                            MyMsgBox.Show(string.Format("Ошибка создания отчета {0}: {1}", type, x.Message),
                                null, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            else foreach (var obj in (IEnumerable<PSBaseReport>)Activator.CreateInstance(collection_type, PSClientStatic.Database))
                {
                    try
                    {
                        obj.Initialize(PSClientStatic.Database);
                        l.Add(obj);
                    }
                    catch (Exception x)
                    {
                        MyMsgBox.Show(string.Format("Ошибка создания отчета {0}: {1}", obj.Name, x.Message),
                            null, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

            return l.ToArray();
        }

        /// <summary>
        /// Resets the parameter area first so only the new report's UI is left. A report that
        /// returns a special control gets it added to params_grid; otherwise the generic container
        /// hosts the report.
        /// </summary>
        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            params_container.Host = null;
            params_container.Visibility = System.Windows.Visibility.Collapsed;

            if (f_special_control != null) params_grid.Children.Remove(f_special_control);
            f_special_control = null;

            if (ActiveReport != null)
            {
                if ((f_special_control = ActiveReport.CreateSpecialParamsControl()) != null)
                    params_grid.Children.Add(f_special_control);
                else
                {
                    params_container.Host = ActiveReport;
                    params_container.Visibility = System.Windows.Visibility.Visible;
                }
            }

            generate_button.Visibility = ActiveReport == null ? Visibility.Hidden : Visibility.Visible;
        }

        private void generate_button_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveReport != null)
            {
                // Values are copied from the generic controls only when they are in use; a special
                // control keeps its own values.
                if (f_special_control == null)
                    params_container.ControlsToValues();

                ActiveReport.Check();

                // RDLC reports skip the special-control hook and the activity log entry and go
                // straight to the viewer.
                if (ActiveReport is PSRDLCReport)
                    ExecuteRDLC((PSRDLCReport)ActiveReport);
                else
                {
                    if (f_special_control != null)
                    {
                        // The special control can cancel generation by returning false.
                        if (!ActiveReport.SpecialParamsControlBeforeGenerate(f_special_control)) return;
                    }

                    PSActivityLogger.Log(PSDBActivityActionType.Построение_отчета, ALogName, ActiveReport.Name);

                    ActiveReport.Show(Window.GetWindow(this), true);
                }
            }
        }

        private void ExecuteRDLC(PSRDLCReport rdlc)
        {
            // Only parameters without a Destination become viewer parameters. Each data source's
            // object is created now, at generation time.
            ReportParameter[] pars =
                rdlc.Parameters.Where(i => i.Destination == null)
                    .Select(i => new ReportParameter(i.Name, i.StringValue)).ToArray();

            ReportDataSource[] sours =
                rdlc.Sources.Select(i => new ReportDataSource(i.Name, i.CreateDataObject())).ToArray();

            ReportViewerWindow.Execute(Window.GetWindow(this), rdlc.Path, rdlc.Embedded, rdlc.Assembly, pars, sours);
        }

        public void SaveParams(PSDBParamManager manager)
        {
            manager.WriteUser(REPORTS_CONTROL_MAIN_GRID, MainGridSaver.Save());
        }

        const string REPORTS_CONTROL_MAIN_GRID = "REPORTS_CONTROL_MAIN_GRID";

        public void LoadParams(PSDBParamManager manager)
        {
            // Passing null as the default covers a user with no saved layout yet.
            MainGridSaver.Load(manager.ReadUser(REPORTS_CONTROL_MAIN_GRID, (byte[])null));
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is a boxed bool, so Equals(true) logs each time the control becomes
            // visible.
            if (e.NewValue.Equals(true))
            {
                PSActivityLogger.Log(PSDBActivityActionType.Работа_с_отчетами, MainWindow.ALogName);
            }
        }

        public void ReloadControl()
        {
            // Set by the reports editor's save. Clearing the tree and f_tree_loaded forces the
            // full load below.
            if (PSClientStatic.NeedReloadReports)
            {
                tree.Items.Clear();
                f_tree_loaded = false;

                PSClientStatic.NeedReloadReports = false;
            }

            if (!f_tree_loaded && !DesignerProperties.GetIsInDesignMode(this))
            {
                var ls = LoadReports();
                for (int i = 0; i < ls.Length; i++)
                {
                    var sub = ls[i];
                    // Category is split on either slash, e.g. "Finance/Monthly" gives
                    // ["Finance","Monthly"]; an empty category puts the report at the root.
                    var path = string.IsNullOrEmpty(sub.Category) ? new string[] { } : sub.Category.Split(new char[] { '\\', '/' });
                    var cat = GetTreeIC(path);
                    // Report names must be unique within one folder, compared case-insensitively.
                    if (cat.OfType<PSBaseReport>().Any(j => j.Name.Equals(sub.Name, StringComparison.InvariantCultureIgnoreCase)))
                        throw new PSReport.PSReportException(string.Format("Дублирование отчета {0}.", sub.Name));
                    cat.Add(sub);
                }

                f_tree_loaded = true;
            }
        }
    }
}
