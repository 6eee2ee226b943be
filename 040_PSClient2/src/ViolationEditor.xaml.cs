/*
 * Copies the violation's type, resolution and comment into the controls whenever DataContext
 * changes. On OK, it writes them back with the signed-in user as the author, then inserts or
 * updates the record.
 */
using System;
using System.Linq;
using System.Windows;
using PSClientBase;
using PSSDB;

namespace PSClient2
{
    /// <summary>
    /// Edits the type, state and comment of the violation in DataContext; in CreateMode (a violation filed by the
    /// operator from the video) OK inserts it, otherwise OK updates it. Cancel leaves the record as it was.
    /// </summary>
    public partial class ViolationEditor : Window
    {
        /// <summary>
        /// Set this before showing the window; it picks Insert over Update when OK is pressed.
        /// </summary>
        public bool CreateMode { get; set; }

        public ViolationEditor()
        {
            InitializeComponent();
            // The types come from the reference cache that ClientLogin reloads at sign-in.
            cb_type.ItemsSource = PSClientStatic.ClientContent.ViolationTypes;
            cb_resolve.ItemsSource = new ResolveTypes();
        }

        private PSDBViolation Violation
        {
            get { return DataContext as PSDBViolation; }
        }

        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var violation = Violation;
            if (violation == null)
                return;
            // The type is looked up in the same cache by its key, so the selection is one of
            // cb_type's own items.
            cb_type.SelectedItem = PSClientStatic.ClientContent.GetViolationType(violation.ViolationType.TypedKey);
            // One resolve item can cover several resolve values; the item holding the violation's
            // value is selected, or none if no item holds it.
            cb_resolve.SelectedItem = new ResolveTypes().FirstOrDefault(i => i.Resolves.Contains(violation.Resolve));
            tb_comment.Text = violation.Comment;
        }

        private void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            var violation = Violation;
            var type = cb_type.SelectedItem as PSDBViolationType;
            // A window without a violation in DataContext also ends up here, with the message
            // about the type.
            if (violation == null || type == null)
            {
                LANVETRO.MyMsgBox.Show("Не выбран тип тревожного события.", Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            violation.ViolationType.SetRecord(type);
            if (cb_resolve.SelectedItem is ResolveTypeItem)
                violation.Resolve = ((ResolveTypeItem)cb_resolve.SelectedItem).Resolves[0];
            violation.Comment = tb_comment.Text;
            violation.User.TypedKey = PSClientStatic.User.ID;
            violation.IsUpdated = true;
            // The fields are written to the record before the save.
            if (CreateMode)
                violation.Insert();
            else
                violation.Update();
            // Setting DialogResult closes the dialog, and ShowDialog returns true.
            DialogResult = true;
        }
    }
}
