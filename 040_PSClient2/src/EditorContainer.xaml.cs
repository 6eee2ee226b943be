/*
 * Wraps one record editor control in a panel with a shared save button, forwarding Record, Refresh
 * and change notifications to it and saving through the assigned Storage. The inner editor is
 * attached once through Element. Its Changed event enables the save button, and that button's
 * enabled state doubles as the WasChanged flag. Save validates, stores, refreshes the editor and
 * then raises Saved. Element must be set before Record, and Storage before Save.
 */
using System;
using PS3Intrf;
using LANVETRO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PSClient2
{
    /// <summary>
    /// Interaction logic for EditorContainer.xaml
    /// </summary>
    public partial class EditorContainer : UserControl, IPSRecordEditor
    {
        /// <summary>
        /// Casts the element on every access, so whatever is assigned to Element must implement
        /// IPSRecordEditor.
        /// </summary>
        private IPSRecordEditor Editor
        {
            get { return (IPSRecordEditor)f_element; }
        }
        private UIElement f_element;

        public UIElement Element
        {
            get { return f_element; }
            set
            {
                // Assigning the same element again does nothing, and assigning a different one
                // after the first throws, so the Changed subscription and the panel insertion
                // happen once.
                if (f_element != value)
                {
                    if (f_element != null)
                        throw new InvalidOperationException("EditorContainer element can be initialize only 1 time.");

                    f_element = value;

                    if (Editor != null)
                    {
                        //контейнер будет обрабатывать события изменения внутреннего редактора
                        Editor.Changed += new EventHandler(Editor_Changed);

                        // Index 0 places the editor ahead of whatever the panel already holds from
                        // XAML.
                        panel.Children.Insert(0, f_element);

                        if (f_element is IPSElementCuckoo)
                        {
                            Button[] clist = ((IPSElementCuckoo)f_element).StealElements(
                                (i) => i is Button).OfType<Button>().ToArray();

                            // Each stolen button is inserted at index 0, so the buttons end up
                            // before the save button in reverse of the order returned. They take
                            // the save button's margin and padding so they match it.
                            foreach (Button c in clist)
                            {
                                button_panel.Children.Insert(0, c);
                                c.Margin = save_button.Margin;
                                c.Padding = save_button.Padding;
                            }
                        }
                    }
                }
            }
        }

        public IPSRecordStorage Storage { get; set; }

        public object Record
        {
            get
            {
                if (f_element == null) return null;
                return Editor.Record;
            }

            set
            {
                if (Editor == null)
                    throw new InvalidOperationException("EditorContainer editor must be initialized first.");

                Editor.Record = value;
            }
        }

        public bool WasChanged
        {
            // The change state lives in the save button itself: enabled means there are unsaved
            // edits.
            get { return save_button.IsEnabled; }
            set { save_button.IsEnabled = value; }
        }

        public bool WasSaved { get; private set; }

        public EditorContainer()
        {
            this.InitializeComponent();
        }

        private void save_button_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        void Editor_Changed(object sender, EventArgs e)
        {
           WasChanged = true;

            // Rebroadcasts the editor's change with the container as sender.
            if (Changed != null) Changed(this, e);
        }

        public event EventHandler Changed;
        public event EventHandler Saved;

        public void Save()
        {
            if (Record == null)
                throw new InvalidOperationException("Record was not initialized.");

            // Reset first, so after a failed save WasSaved reads false while WasChanged stays true
            // and the save button stays enabled.
            WasSaved = false;

            try
            {
                Editor.CheckValues();
                Storage.InsertOrUpdate(Record);
                WasSaved = true;
                WasChanged = false;
                //сохраненная запись принудительно возвращается в редактор
                Editor.Refresh();
            }
            catch (Exception err)
            {
                // Failures from validation or storage are shown in a box instead of propagating.
                // The text is the heading, a line break, then the exception message.
                MyMsgBox.Show(String.Format("Ошибка сохранения: {0}",
                    Environment.NewLine) + err.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // Raised outside the try, so exceptions thrown by Saved handlers reach the caller of
            // Save.
            if (WasSaved && Saved != null)
                Saved(this, new EventArgs());
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //эта команда будет вызывать принудительное обновление шаблона (в том числе и EditorLib)
            this.ApplyTemplate();
        }

        public void Refresh()
        {
            if (Editor != null)
                Editor.Refresh();
        }

        public void CheckValues()
        {
        }
    }
}
