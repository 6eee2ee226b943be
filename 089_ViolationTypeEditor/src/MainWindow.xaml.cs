/*
 * Edits the violation types in memory and writes them to the database only on Save. On load, the
 * handler list is read from the scenario module when that file exists, and the category, risk and
 * type lists come from the database sorted by code. Selecting a row binds the editor panel to that
 * record and shows its stored handler, while choosing a handler in the combo writes its module and
 * type into the record; f_handler_lock keeps the first path from triggering the second. Reload
 * throws away unsaved edits by rebuilding the list from the database.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PSBase;
using PSSDB;

namespace ViolationTypeEditor
{
    /// <summary>
    /// Типы нарушений: список, правка, выбор обработчика (сценария) и сохранение с перезапуском службы сервера.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Модуль сценариев, который регистрирует DBCreator; берётся из рабочей папки, как у сервера.
        /// </summary>
        const string SCENARIO_MODULE = "PSStandartScenario.dll";

        readonly SELRABEXDatabase f_db = PSStatic.GetDatabase(false);
        ObservableCollection<PSDBViolationType> f_types;
        /// <summary>
        /// Starts empty, so without the module file the handler combo has no items and no stored
        /// handler can be matched.
        /// </summary>
        ScnProcessorInfo[] f_processors = new ScnProcessorInfo[0];
        /// <summary>
        /// True only while a grid selection sets the combo, so handler_combo_SelectionChanged does
        /// not write back the handler it was merely showing.
        /// </summary>
        bool f_handler_lock;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The path is relative to the working folder.
            if (File.Exists(SCENARIO_MODULE))
                f_processors = ScnProcessorInfo.GetFromAssembly(SCENARIO_MODULE);
            handler_combo.ItemsSource = f_processors;
            category_combo.ItemsSource = f_db.ViolationCategories.Select(f_db.ViolationCategories.Asc(i => i.Code)).ToArray();
            risk_combo.ItemsSource = f_db.OperRisks.Select(f_db.OperRisks.Asc(i => i.Code)).ToArray();
            Reload();
        }

        private void Reload()
        {
            // A new collection replaces the old one, so records added but not saved are dropped.
            f_types = new ObservableCollection<PSDBViolationType>(f_db.ViolationTypes.Select(f_db.ViolationTypes.Asc(i => i.Code)));
            types_grid.ItemsSource = f_types;
        }

        private void types_grid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vt = types_grid.SelectedItem as PSDBViolationType;
            editor_panel.DataContext = vt;
            editor_panel.IsEnabled = vt != null;
            // The handler of the type is found by module file and type name, as they are stored.
            f_handler_lock = true;
            try
            {
                // No stored handler, or a module and type that match none of the loaded handlers,
                // leaves the combo with no selection.
                handler_combo.SelectedItem = vt == null || !vt.HasProcessorType ? null : f_processors.FirstOrDefault(i => i.Equals(vt.Assembly, vt.Type));
            }
            finally
            {
                // Reset in finally so an exception in the lookup cannot leave later handler
                // choices ignored.
                f_handler_lock = false;
            }
        }

        private void handler_combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var vt = types_grid.SelectedItem as PSDBViolationType;
            var info = handler_combo.SelectedItem as ScnProcessorInfo;
            // Clearing the combo (info null) leaves the record's stored handler unchanged.
            if (f_handler_lock || vt == null || info == null)
                return;
            // A type without a handler yet takes the handler's own name and description.
            if (!vt.HasProcessorType)
            {
                vt.Name = info.DefaultName;
                vt.Comment = info.DefaultComment;
            }
            vt.Assembly = info.ModuleFile;
            vt.Type = info.Type.ToString();
            // Redraws the rows so the new name, comment and handler show in the grid.
            types_grid.Items.Refresh();
        }

        private void add_button_Click(object sender, RoutedEventArgs e)
        {
            var vt = f_db.ViolationTypes.CreateEntityRecord();
            // One above the largest code in the list, records not yet saved included: codes 1, 2
            // and 5 give 6; an empty list starts at 1.
            vt.Code = f_types.Count == 0 ? 1 : f_types.Max(i => i.Code) + 1;
            vt.Category.TypedKey = 1;
            f_types.Add(vt);
            types_grid.SelectedItem = vt;
        }

        /// <summary>
        /// Сервер читает типы нарушений при запуске: после сохранения службу можно перезапустить.
        /// </summary>
        private void save_button_Click(object sender, RoutedEventArgs e)
        {
            // Each record in the list is written, changed or not.
            foreach (var vt in f_types)
                vt.InsertOrUpdate();
            if (MessageBox.Show(this, "Типы нарушений сохранены. Перезапустить службу сервера?", Title,
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                ServiceWindow.Restart();
        }

        private void reload_button_Click(object sender, RoutedEventArgs e)
        {
            Reload();
        }
    }
}
