/*
 * Edits a good list record: a new record gets the next free code, and the list of goods is shown
 * only once the record is stored in its table. The user can add or remove one good at a time, or
 * replace the whole list from XML files. The picker (edit_ref) and the grid stay in step:
 * selecting a row sets the picker, and the picker's key decides whether the button shows "X"
 * (remove) or "+" (add). Import checks every file against a schema and collects code/name pairs
 * into dic_goods. It then deletes the existing references and refills them on a worker thread
 * while a modal LoadDialog is shown, and finally reloads the grid through Refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using PS3Intrf;
using PSClient2.Dialogs;
using PSClientBase;
using TORDENO.DataModel;
using TORDENO.DataModel.Visualization;
using PSSDB;
using MessageBox = System.Windows.MessageBox;

namespace PSClient2.Editors
{
	/// <summary>
	/// Логика взаимодействия для GoodListEditor.xaml
	/// </summary>
	public partial class GoodListEditor : UserControl, IPSRecordEditor
	{
		/// <summary>
		/// The record being edited; null when no record is set.
		/// </summary>
		private PSDBGoodList f_record;
	    /// <summary>
	    /// Progress dialog shared between btn_import_Click and the worker thread in UpdateGoodRefs,
	    /// which closes it when done.
	    /// </summary>
	    private LoadDialog dlg;
	    /// <summary>
	    /// Goods collected by the import, keyed by code; read by UpdateGoodRefs and cleared once
	    /// the dialog has closed.
	    /// </summary>
	    private Dictionary<string, string> dic_goods;

		public bool IsListVisible
		{
			get { return grid.Visibility == Visibility.Visible; }
			// The grid, the add/remove button, the picker and the import button are shown or
			// hidden together.
			set
			{
				grid.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
				edit_button.Visibility = grid.Visibility;
				edit_ref.Visibility = grid.Visibility;
                btn_import.Visibility = grid.Visibility;
			}
		}

		
		public GoodListEditor()
		{
			InitializeComponent();
		    // The picker offers every good in the database, whatever the current list.
		    this.edit_ref.Query = PSClientStatic.Database.Goods.TypedSelectWithAutoSort();
		}

		public object Record
		{
			get { return f_record; }
			set
			{
				// Assigning the same record again does nothing, so the grid is not reloaded.
				if (f_record != value)
				{
					if (value != null)
					{
						f_record = (PSDBGoodList)value;

					    // A code of zero or less marks a new record, which gets one above the
					    // highest code among lists other than 1005; e.g. lists coded 1, 2 and 1005
					    // give 3, and with no such lists the code is 1.
					    if (f_record.Code <= 0)
					    {
					        PSDBGoodList[] arr = f_record.Database.GoodLists
					                                     .Select(i => i.Code != 1005).ToArray();
                            if (arr.Count() == 0)
					        {
					             f_record.Code = 1;
					        }
					        else
					        {
					            f_record.Code = arr.Max(i => i.Code) + 1;
					        }
					        
					    }
					    
                        DataContext = f_record;

						// The list and its controls appear only when a record with this code
						// already exists in the table, so a new unsaved list shows just its own
						// fields.
						IsListVisible = f_record.Table.GetByKey(f_record.Code) != null;

						grid.Query = f_record.GoodRefs.TypedSelectWithAutoSort();
					}
					else
					{
						f_record = null;
						grid.Query = null;
						DataContext = null;
						IsListVisible = false;
					}
				}
			}
		}

		public event EventHandler Changed;

		private void ChangedHandler(object sender, EventArgs e)
		{
			if (Changed != null)
				Changed(this, e);
		}

		/// <summary>
		/// Selecting a row puts its good into the picker, which in turn sets the button through
		/// edit_ref_SelectedKeyChanged.
		/// </summary>
		private void grid_SelectedRecordChanged(object sender, RoutedEventArgs e)
		{
			if (grid.SelectedRecord != null)
			{
				var rec = (PSDBGoodReference)grid.SelectedRecord;
				edit_ref.SelectedKey = rec.Good.Key;
			}
			else
				edit_ref.SelectedKey = null;
		}

		private void edit_ref_SelectedKeyChanged(object sender, EventArgs e)
		{
            System.Diagnostics.Trace.WriteLine(string.Format("edit_ref.SelectedKey=\"{0}\"", edit_ref.SelectedKey));
		    // With a good chosen, the button is enabled and shows "X" if the good is already in
		    // the list and "+" if not; with none chosen it is disabled and shows "+".
		    if (edit_ref.SelectedKey != null && !string.IsNullOrWhiteSpace(edit_ref.ToString()))
		    {
		        edit_button.IsEnabled = true;
		        var query = ((EntityCompiledQuery<PSDBGoodReference>)grid.Query).Table as EntityTable<PSDBGoodReference>;

		        // SingleOrDefault expects a good to appear at most once in the list.
		        if (query.Select(i => i.Good.Key == edit_ref.SelectedKey).SingleOrDefault() != null)
		        {
                    edit_button.Content = "X";
		        }
		        else
		        {
		            edit_button.Content = "+";
		        }
		    }
		    else
		    {
		        edit_button.IsEnabled = false;
                edit_button.Content = "+";
		    }
		}

		/// <summary>
		/// Toggles the chosen good: deletes its reference if present, otherwise inserts one, then
		/// refreshes the grid and selects the affected row (none after a deletion).
		/// </summary>
		private void edit_button_Click(object sender, RoutedEventArgs e)
		{
            if (edit_ref.SelectedKey != null && !string.IsNullOrWhiteSpace(edit_ref.ToString()))
            {
                edit_button.IsEnabled = true;
                var query = ((EntityCompiledQuery<PSDBGoodReference>)grid.Query).Table as EntityTable<PSDBGoodReference>;

                var rec = query.Select(i => i.Good.Key == edit_ref.SelectedKey).SingleOrDefault();
                if (rec != null)
                {
                    rec.Delete();
                    rec = null;
                    edit_button.Content = "+";
                }
                else
                {
                    rec = query.CreateEntityRecord();
                    rec.Good.Key = edit_ref.SelectedKey;
                    rec.Insert();
                    edit_button.Content = "X";
                }

                grid.Refresh(false);
                grid.SelectedRecord = rec;
            }
		}

        /// <summary>
        /// Re-checks whether the list is stored and, if so, rebinds the grid to its references;
        /// f_record must be set.
        /// </summary>
        public void Refresh()
        {
            var temp = f_record.Table.GetByKey(f_record.Code) != null;

            IsListVisible = temp;

            if (IsListVisible)
            {
                grid.Query = f_record.GoodRefs.TypedSelectWithAutoSort();
            }
        }

        private void btn_import_Click(object sender, RoutedEventArgs e)
        {
            var ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Title = "Выберите файлы для импорта";
            ofd.Filter = "XML-файлы|*.xml";
            ofd.Multiselect = true;
            ofd.RestoreDirectory = true;

            // Cancelling the dialog leaves the list untouched.
            if (ofd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string[] files = ofd.FileNames;

            // Every file must pass schema validation before anything is read or deleted, so one
            // bad file stops the whole import.
            if (!CheckXMLFiles(files))
            {
                return;
            }

            dic_goods = new Dictionary<string, string>();

            try
            {
                foreach (var file in files)
                {
                    XDocument doc = LoadXmlDocument(file);
                    // Each child of the root is one good with GoodCode and GoodName; entries with
                    // an empty code or name are skipped and a repeated code keeps its first name,
                    // e.g. A/x, A/y, B/"" give only A -> x.
                    foreach (var node in doc.Root.Nodes())
                    {
                        string code = ((XElement)node).Element("GoodCode").Value;
                        string name = ((XElement)node).Element("GoodName").Value;

                        if (!string.IsNullOrEmpty(code) && !string.IsNullOrEmpty(name) && !dic_goods.ContainsKey(code))
                        {
                            dic_goods.Add(code, name);
                        }

                    }
                }

                // All existing references are removed first, so the import replaces the list
                // rather than merging into it.
                f_record.GoodRefs.Delete((IDataFilter)null);

                // The worker starts before ShowDialog, which blocks here until the worker or the
                // user closes the dialog.
                var t = new Thread(UpdateGoodRefs);
                dlg = new LoadDialog();
                t.Start();
                dlg.ShowDialog();


                // If the dialog closed while the worker still runs, the thread is aborted;
                // references inserted so far stay.
                if (t.IsAlive)
                {
                    t.Abort();
                }

                dic_goods.Clear();

                Refresh();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка");
            }
        }

        /// <summary>
        /// Runs on the worker thread: for each imported code not yet referenced, inserts or updates
        /// the good's code and name, then adds a reference; progress counts all entries, skipped
        /// ones included.
        /// </summary>
        private void UpdateGoodRefs()
        {
            try
            {
                int count = 0;

                foreach (var good in dic_goods)
                {
                    count++;
                    if (f_record.GoodRefs.Select(i => i.Good.Key == (object)good.Key).SingleOrDefault() == null)
                    {

                        var j = PSClientStatic.Database.Goods.CreateEntityRecord();
                        j.Code = good.Key;
                        j.Name = good.Value;
                        j.InsertOrUpdate();

                        var qw = f_record.GoodRefs.CreateEntityRecord();
                        qw.Good.Key = good.Key;
                        qw.Insert();
                        dlg.UpdateProgress(string.Format("Обработано {0} из {1} записей", count, dic_goods.Count));
                    }

                }

                // The dialog belongs to the UI thread, so it is closed through the Dispatcher; an
                // abort from btn_import_Click is caught below and ends the thread quietly.
                this.Dispatcher.Invoke(() => dlg.Close());


            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                this.Dispatcher.Invoke(() => dlg.Close());
                MessageBox.Show(ex.Message, "Ошибка");
            }
        }

        /// <summary>
        /// Validates all files against the schema at the relative path Shemas/GoodsShema.xsd; with
        /// a null handler Validate throws on the first error, which is shown and yields false.
        /// </summary>
        private bool CheckXMLFiles(string[] files)
        {
            try
            {
                XmlSchemaSet schemaSet = new XmlSchemaSet();
                schemaSet.Add(null, "Shemas/GoodsShema.xsd");

                foreach (var file in files)
                {
                    XDocument doc = LoadXmlDocument(file);
                    doc.Validate(schemaSet, null);
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ошибка");
                return false;
            }
        }

        /// <summary>
        /// DTDs are prohibited and no resolver is set, so a file with a DTD fails to load; ignoring
        /// whitespace keeps text nodes out of the import loop's cast of root children to XElement.
        /// </summary>
        private static XDocument LoadXmlDocument(string file)
        {
            var settings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null,
                IgnoreWhitespace = true
            };
            using (var reader = XmlReader.Create(file, settings))
            {
                return XDocument.Load(reader);
            }
        }


        public void CheckValues()
        {

            
        }
	}
}
