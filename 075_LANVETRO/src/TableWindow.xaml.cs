/*
 * Provides a modal picker that lists a compiled query's records in data_view and returns the
 * record the user chooses. SelectRecord creates a window, copies the owner's background, and calls
 * ShowDialog. ShowDialog stores the startup key before assigning the query and returns
 * SelectedRecord only when the dialog result is true. When loaded, the window notifies the nearest
 * ITableWindowNotify among the caller and its visual ancestors, then raises the static
 * GlobalLoaded event; GlobalClosed is raised when it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PS3Intrf;
using TORDENO.DataModel;
using TORDENO.DataModel.Visualization;


namespace LANVETRO
{
    public partial class TableWindow : Window
    {
        DependencyObject f_caller;

        public static event RoutedEventHandler GlobalLoaded;
        public static event EventHandler GlobalClosed;

        public BaseEntityCompiledQuery Query
        {
            get { return (BaseEntityCompiledQuery)data_view.Query; }
            set 
            {
                // KeyToLoad is taken from StartupKey before the query is assigned, so the key is
                // already in place when data_view receives the query.
                data_view.KeyToLoad = StartupKey;
                data_view.Query = value;
            }
        }

        public object SelectedRecord 
        {
            get { return data_view.SelectedRecord; }
            set { data_view.SelectedRecord = value; }
        }

        public object StartupKey { get; private set; }

        public TableWindow()
        {
            InitializeComponent();
        }

        public Object ShowDialog(BaseEntityCompiledQuery query, Object startup_key = null, string caption = null, Window owner = null, DependencyObject caller = null)
        {
            if(query == null) throw new ArgumentNullException("query");

            // A blank or whitespace-only string key counts as no key; for example, "  " becomes
            // null.
            if((startup_key is string) && string.IsNullOrWhiteSpace(startup_key as string)) 
                startup_key = null;

            StartupKey = startup_key;
            Query = query;
            if(caption != null) Title = caption;
            Owner = owner;
            f_caller = caller;

            // ShowDialog returns a nullable bool; closing without ReturnSelected leaves it false
            // or null, and both cases return null here.
            if(ShowDialog() ?? false) return SelectedRecord;

            return null;
        }

        public static Object SelectRecord(BaseEntityCompiledQuery query, Object startup_key = null, string caption = null, Window owner = null, DependencyObject caller = null)
        {
            TableWindow w = new TableWindow();

            if(owner != null) w.Background = owner.Background;

            return w.ShowDialog(query, startup_key, caption, owner, caller);
        }

        public byte[] Save()
        {
            return data_view.Save();
        }

        public void Load(byte[] data)
        {
            data_view.Load(data);
        }

        void UpdateControls()
        {
            select_button.IsEnabled = SelectedRecord != null;
        }

        /// <summary>
        /// обработка событий
        /// </summary>
        void data_view_SelectedRecordChanged(object sender, RoutedEventArgs e)
        {
            UpdateControls();
        }

        void data_view_DoubleClick(object sender, RoutedEventArgs e)
        {
            ReturnSelected();
        }

        void ReturnSelected()
        {
            DialogResult = true;
            Close();
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if(f_caller != null) NotifyCaller(f_caller);

            UpdateControls();

            if(GlobalLoaded != null)
              GlobalLoaded(this, e);
        }

        void Window_Closed(object sender, EventArgs e)
        {
            if(GlobalClosed != null)
              GlobalClosed(this, e);
        }

        void NotifyCaller(DependencyObject caller)
        {
            // Walks up the visual tree from the caller and notifies only the first element that
            // implements ITableWindowNotify, which may be the caller itself.
            while(caller != null)
              {
              if(caller is ITableWindowNotify) { (caller as ITableWindowNotify).TableWindowOpened(this); break; }
              caller = VisualTreeHelper.GetParent(caller);
              }
        }
    }
}
