/*
 * WPF editor for an operation record. Assigning Record gives a new record a code, fills the risk
 * combo box, picks a default risk and binds the record as DataContext. Double-clicking a column in
 * the grid inserts a {Name} placeholder into the message-format text box. Refresh passes the
 * record to the client content's InsertOrUpdate.
 */
using PS3Intrf;
using PSClientBase;
using TORDENO.DataModel;
using PSSDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PSClient2.Editors
{
	/// <summary>
	/// Interaction logic for OperEditor.xaml
	/// </summary>
	public partial class OperEditor : UserControl, IPSRecordEditor
	{
		PSDBOper f_oper;
		public OperEditor()
		{
			InitializeComponent();


			// The grid shows the transaction columns sorted by name; these are the columns offered
			// for insertion as placeholders.
			column_grid.ItemsSource = PSClientStatic.Database.Transactions.Defination.Columns.OrderedList.OrderBy(i => i.Name).ToArray();

		}

		public object Record
		{
			get
			{
				return f_oper;
			}
			set
			{
				if (value == null || value is PSDBOper)
				{
					f_oper = (PSDBOper)value;

					if (f_oper == null)
					{
						DataContext = null;
						return;
					}

					// A code of zero or less marks a new record, which gets one more than the
					// highest existing code; for example, existing codes 3 and 7 give 8.
					if (f_oper.Code <= 0)
						f_oper.Code = f_oper.Database.Opers.Max(i=>i.Code) + 1;

					risk_combo.ItemsSource = f_oper.Database.OperRisks.
						SelectWithAutoSort();
					
					// A record with no risk reference gets the first risk from the same sorted
					// list the combo box shows.
					if(!f_oper.Risk.HasReference)
					{
						f_oper.Risk.TypedRecord = f_oper.Database.OperRisks.
							SelectWithAutoSort().FirstOrDefault();
					}
					
					DataContext = f_oper;
				}
				else
					throw new InvalidCastException("Ожидалось PSDBOper");
			}
		}

		public event EventHandler Changed;

		private void ChangedHandler(object sender, EventArgs e)
		{
			if (Changed != null)
				Changed(this, e);
		}

		public void Refresh()
		{
			PSClientStatic.ClientContent.InsertOrUpdate(f_oper);
		}

		private void clear_risk_button_Click(object sender, RoutedEventArgs e)
		{
			risk_combo.SelectedItem = null;
		}

		private void column_grid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (column_grid.SelectedItem != null && e.ChangedButton == MouseButton.Left)
			{
				EntityColumn ec = (EntityColumn)column_grid.SelectedItem;


				string tmp = msg_format_tb.Text;

				int selstart = msg_format_tb.SelectionStart;

				// Any selected text is removed first, so the placeholder replaces the selection.
				// For example, text "ab" with the caret at 1 and column X becomes "a{X}b".
				if (msg_format_tb.SelectionLength > 0)
					tmp = tmp.Remove(selstart, msg_format_tb.SelectionLength);

				string ins_str = "{" + ec.Name + "}";

				tmp = tmp.Insert(selstart, ins_str);

				msg_format_tb.Text = tmp;

				// The caret moves to just after the inserted placeholder, which is position 4 in
				// the "a{X}b" example.
				msg_format_tb.Select(selstart + ins_str.Length, 0);


				msg_format_tb.Focus();

			}
		}

		public void CheckValues()
		{
		}
	}
}
