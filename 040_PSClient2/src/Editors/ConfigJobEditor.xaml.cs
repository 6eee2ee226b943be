/*
 * One row control for a job. Its edit button, delete button and active checkbox each raise
 * OnAction with the matching JobEditorAction, so the owning list does the actual work.
 */
using System.Windows.Controls;
using System.Windows;
using LANVETRO;

namespace PSClient2.Editors
{
    public partial class ConfigJobEditor : UserControl
    {

        #region event
        /// <summary>
        /// par defaults to null; only ActiveChange supplies it, with the checkbox's IsChecked
        /// value.
        /// </summary>
        public delegate void ControlAction(object sender, JobEditorAction action, object par = null);
        public event ControlAction OnAction;

        public enum JobEditorAction
        {
            Edit,
            Delete,
            ActiveChange
        }
        #endregion event

        public ConfigJobEditor()
        {
            InitializeComponent();
        }

        private void btn_edit_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber attached, the click does nothing.
            if (OnAction != null)
                OnAction(this, JobEditorAction.Edit);
        }

        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            if (OnAction != null)
                OnAction(this, JobEditorAction.Delete);
        }

        private void cb_active_Checked(object sender, RoutedEventArgs e)
        {
            if (OnAction != null)
                OnAction(this, JobEditorAction.ActiveChange, cb_active.IsChecked); 
        }
    }
}
