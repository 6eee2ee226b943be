/*
 * Hosts one analytics view at a time in a grid, picking it from the Tag of the selected tree item.
 * Objects and reload requests are passed on to that view only if it supports the matching
 * interface. The main grid's layout is saved and restored per user under one parameter key.
 */
using System.Windows;
using System.Windows.Controls;

using PSSDB;
using LORSAVIO;
using PSClient2.SpecialTypes;
using PSClient2.AnaliticsControls;

namespace PSClient2
{
    /// <summary>
    /// Логика взаимодействия для AnaliticsControl.xaml
    /// </summary>
    public partial class AnaliticsControl : UserControl, IPSDBParamSupport, IPSTabControl
    {
        public PSGridSaver MainGridSaver { get; private set; }

        public AnaliticsControl()
        {
            InitializeComponent();
            // Created after InitializeComponent, since main_grid exists only once the XAML has
            // loaded.
            MainGridSaver = new PSGridSaver(main_grid, false, false);
        }

        /// <summary>
        /// The view now placed in grid, or null after a tag that matches no case.
        /// </summary>
        private System.Windows.UIElement f_current_ctrl = null;

        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            object t = ((TreeViewItem)e.NewValue).Tag;
            // Clearing first keeps at most one view in the grid.
            grid.Children.Clear();
            if (t != null)
            {
                // The tag is compared by its string form, so a tag of "2" or the number 2 both
                // open PeopleCounterControl.
                switch (t.ToString())
                {
                    case "0": f_current_ctrl = new QueueControl(); break;
                    case "1": f_current_ctrl = new QueueControlSearch(); break;
                    case "2": f_current_ctrl = new PeopleCounterControl(); break;
                    case "3": f_current_ctrl = new StaffControl(); break;
                    case "4": f_current_ctrl = new StaffGraphControl(); break;
                    default: f_current_ctrl = null; break;
                }
                if (f_current_ctrl != null)
                {
                    grid.Children.Add(f_current_ctrl);
                }
            }
        }

        public void ProcessObject(object obj)
        {
            // Null objects, or a view without this interface, are ignored.
            if (obj != null && f_current_ctrl != null &&
                f_current_ctrl as PSClientIntrf.IPSProcessObjControl != null)
            {
                ((PSClientIntrf.IPSProcessObjControl)f_current_ctrl).ProcessObject(obj);
            }
        }
        public void ReloadControl()
        {
            if (f_current_ctrl != null && f_current_ctrl as PSClientIntrf.IPSReloadControl != null)
            {
                ((PSClientIntrf.IPSReloadControl)f_current_ctrl).Reload();
            }
        }

        #region Блок интерфейса IPSDBParamSupport
        public void SaveParams(PSDBParamManager manager)
        {
            // Stored as bytes under the same key that LoadParams reads.
            manager.WriteUser<byte[]>("ANALITICS_CONTROL_MAIN_GRID", MainGridSaver.Save());
        }
        public void LoadParams(PSDBParamManager manager)
        {
            // Passes null to Load when nothing was stored for this user.
            MainGridSaver.Load(manager.ReadUser<byte[]>("ANALITICS_CONTROL_MAIN_GRID", null));
        }
        #endregion

        #region Блок интерфейса IPSTabControl
        /// <summary>
        /// Empty, so this tab never cancels closing.
        /// </summary>
        void IPSTabControl.Closing(object sender, System.ComponentModel.CancelEventArgs e, bool is_active)
        {
        }
        #endregion
    }
}
