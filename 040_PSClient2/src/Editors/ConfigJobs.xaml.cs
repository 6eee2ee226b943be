/*
 * Lists saved job configurations as ConfigJobEditor rows and drives one shared edit panel for
 * adding or changing them. ReloadJobs rebuilds the rows from the database and subscribes each one
 * to EditControl_OnAction, which deletes a job, opens it for editing or toggles its active flag.
 * cur_configurator is the job the panel holds: Edit or picking a type sets it, and Cancel, Add or
 * deleting that job clears it. Save copies the name and parameter controls back into it, saves it
 * and rebuilds the rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using PS3Intrf;
using System.Xml.Linq;
using PSClientBase;
using PSSDB;
using System.Windows;
using System.ComponentModel;
using LANVETRO;
using TORDENO.DataModel;

namespace PSClient2.Editors
{
	/// <summary>
	/// Логика взаимодействия для ConfigJobs.xaml
	/// </summary>
	public partial class ConfigJobs : UserControl, IPSDBParamEditor, IPSRecordEditor
	{
		public ConfigJobs()
		{
			this.InitializeComponent();
		}

		public string Category { get { return "Конфигуратор задач"; } }
		public object Record { get { return null; } set { } }

		public event EventHandler Changed; 

		public void CheckValues()
		{
		}

		public void Refresh()
		{
		}

		#region jobs
		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			ReloadJobs();
			// The type list is filled only when it is empty, so a repeated Loaded event does not
			// add duplicate entries.
			if (edit_jobs.Items.Count == 0)
			{
				foreach(var i in PSClientStatic.Database.JobConfigs.Select(i => i.IsDefault == true))
				{
					edit_jobs.Items.Add(new JobConfigurator(i));
				}					
			}
		}

		private void ReloadJobs()
		{
			// Clearing first means each call rebuilds the rows from scratch; it does not append to
			// them.
			sp_jobs.Children.Clear();
			// Rows are made only for configurations whose IsDefault is false.
			foreach (var dr in PSClientStatic.Database.JobConfigs.SelectWithAutoSort().Where(i => !i.IsDefault))
			{
                var conf = new JobConfigurator(dr);
				var control = new ConfigJobEditor();
				control.OnAction += EditControl_OnAction;
				control.DataContext = conf;
				sp_jobs.Children.Add(control);
			}
		}

        /// <summary>
        /// The job being edited. It is null when nothing is open, and it is set by the Edit row action or
        /// by choosing a type.
        /// </summary>
        private JobConfigurator cur_configurator;
        
        void EditControl_OnAction(object sender, ConfigJobEditor.JobEditorAction action, object par)
        {
            // The sender is the row itself, and its DataContext is the JobConfigurator that
            // ReloadJobs gave it.
            var edit_control = ((ConfigJobEditor)sender);
            var conf = (JobConfigurator)edit_control.DataContext;

            if (action == ConfigJobEditor.JobEditorAction.Delete)
            {
                 sp_jobs.Children.Remove(edit_control);
                 PSClientStatic.Database.JobConfigs.Delete(i => i.ID == conf.ID);
                 // Dropping the reference makes a later Save return early instead of writing the
                 // deleted job back.
                 if (cur_configurator == conf) cur_configurator = null;
            }
            else if (action == ConfigJobEditor.JobEditorAction.Edit)
            {
                cur_configurator = conf;
                // Selecting the type below fires SelectionChanged; the lock keeps that handler
                // from swapping the edited job for the type entry.
                lock_job_selected = true;
                // First throws if no type entry has the same Shema; the catch-less handler lets
                // that exception escape.
                edit_jobs.SelectedItem = edit_jobs.Items.Cast<JobConfigurator>().First(i => i.Shema == cur_configurator.Shema); 
                edit_jobs.IsEnabled = false;
                SetEditCtrlValues();
                edit.Visibility =  Visibility.Visible;
                lock_job_selected = false;
            }
            else if (action == ConfigJobEditor.JobEditorAction.ActiveChange)
            {
                // par is a bool? from the checkbox; Convert.ToBoolean turns null into false.
                conf.SetJobActive(Convert.ToBoolean(par));
            }
        }

        private void btn_add_Click(object sender, RoutedEventArgs e)
        {
            // With no job set, Save returns at once until a type is picked from edit_jobs.
            cur_configurator = null;
            edit_jobs.Visibility =  Visibility.Visible;
            edit_name.Text = "";
            edit_jobs.IsEnabled = true;
            // Setting the index to -1 raises SelectionChanged with a null item, and the guard
            // there ignores it.
            edit_jobs.SelectedIndex = -1;
            edit.Visibility = Visibility.Visible;
        }

        private bool lock_job_selected = false;

        private void edit_jobs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (edit_jobs.SelectedItem == null || lock_job_selected)
            {
                return;
            }
            cur_configurator = (JobConfigurator)edit_jobs.SelectedItem;
            SetEditCtrlValues();
        }

        private void SetEditCtrlValues()
        {
            if (cur_configurator == null) return;
            edit_name.Text = cur_configurator.Name;
            cur_configurator.GetParameters(); //refresh value
            edit_params.Children.Clear();
            foreach (var c in cur_configurator.GetParamUIElements())
            {
                edit_params.Children.Add(c);
            }
        }

        private void edit_btn_save_Click(object sender, RoutedEventArgs e)
        {
            if (cur_configurator == null) return;
            if (edit_jobs.SelectedItem == null)
            {
                MessageBox.Show("Не выбран тип задачи");
                return;
            }
            cur_configurator.Name = edit_name.Text;
            // These are the controls GetParamUIElements built in SetEditCtrlValues, each handed
            // back so its value is written into the job.
            foreach (UIElement c in edit_params.Children)
            {
                cur_configurator.SetParamValue(c);
            }
            cur_configurator.Save(true);
            edit_params.Children.Clear();
            edit.Visibility = Visibility.Hidden;
            // The rows are rebuilt so a new or renamed job shows up in the list.
            ReloadJobs();
        }

        private void edit_btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            edit_params.Children.Clear();
            cur_configurator = null;
            edit.Visibility = Visibility.Hidden;
        }
        #endregion  
    }
    
}
