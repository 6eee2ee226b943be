/*
 * Edits the message formats of operation records and previews each one rendered against one sample
 * sale transaction. The sample is built once, with a cash, cashier, document and good attached,
 * and a copy of it receives the selected operation to produce the preview text. Double-clicking a
 * transaction column inserts a {Name} placeholder into the message box, and editing the message
 * rebuilds the preview. Buttons reload the lists, save the selected or every operation, or export
 * all operations as escaped DefaultUpdateOper calls to a message box and the clipboard. A
 * generated resource accessor class follows the window.
 */
using TORDENO.DataModel;
using PSSDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using PSBase;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Windows.Data;
using System.Windows.Input;

namespace MessageEditor {
	public partial class MainWindow : Window {
		public MainWindow () {
			// Built before InitializeComponent so it exists before any handler wired there can
			// call UpdateCurrentOper. The f_db field initializer has already run at this point, so
			// the sample builders can use it.
			f_sample_transaction = CreateSampleTransaction();
			InitializeComponent();
		}
		readonly SELRABEXDatabase f_db = PSStatic.GetDatabase( false );
		private PSDBTransaction f_sample_transaction;
		
		private PSDBCash CreateSampleCash(){
			var rec = f_db.Cashes.CreateEntityRecord();
			rec.Code = 1;
			rec.ID = Guid.Empty;
			rec.Name = "Касса №1";
			return rec;
		}
		private PSDBDocument CreateSampleDocument(PSDBTransaction trans) {
			var rec = f_db.Documents.CreateEntityRecord();
			rec.Cash.SetRecord( trans.Cash.TypedRecord );
			rec.Cashier.SetRecord( trans.Cashier.TypedRecord );
			rec.CashierName = trans.CashierName;
			rec.Date = DateTime.Now;
			rec.Number = "1";
			rec.Type = trans.DocumentType;
			rec.Duration = TimeSpan.Zero;
			rec.ID = Guid.Empty;
			rec.IsClosed = false;
			rec.PositionCount = 5;
			rec.Total = 100.33M;
			rec.TransactionCount = 10;
			return rec;
		}
		/// <summary>
		/// Order matters here. Cash and Cashier are attached before CreateSampleDocument, which
		/// copies them from this record. Name and BarCode are set before CreateSampleGood, which
		/// reads both. Total is derived as 9.50 × 2 = 19.00.
		/// </summary>
		private PSDBTransaction CreateSampleTransaction() {
			var n = 2;
			var payment = 100;
			var rec = f_db.Transactions.CreateEntityRecord();
			rec.BarCode = "1234567890123";
			rec.BlockNumber = 0;
			rec.CardHolderName = "Иванов И.И.";
			rec.CardNumber = "3210987654321";
			rec.CardType = PSDBCardType.Credit;
			rec.Cash.SetRecord( CreateSampleCash() );
			rec.CashNo = rec.Cash.TypedRecord.Code;
			rec.Cashier.SetRecord( CreateSampleCashier() );
			rec.CashierName = rec.Cashier.TypedRecord.Name;
			rec.CashierType = PSDBCashierType.Administrator;
			rec.CashRegisterMode = 0;
			rec.Date = DateTime.Now;
			rec.Discount = 5.25M;
			rec.DocumentType = PSDBDocumentType.Sale;
			rec.Document.SetRecord( CreateSampleDocument( rec ) );
			rec.DocumentNumber = rec.Document.TypedRecord.Number;
			rec.Name = "Батон нарезной";
			rec.Price = 9.50M;
			rec.Quantity = n;
			rec.Total = rec.Price * rec.Quantity;
			rec.Good.SetRecord( CreateSampleGood( rec ) );
			rec.ID = Guid.Empty;
			rec.InputKind = PSDBInputKind.Manual;
			rec.Payback = 82.50M;
			rec.Payment = payment;
			rec.PayType = PSDBPayType.Cash;
			rec.Position = 1;
			rec.ScanTime = TimeSpan.FromSeconds( 15 );
			return rec;
		}
		private PSDBGood CreateSampleGood(PSDBTransaction trans) {
			var rec = f_db.Goods.CreateEntityRecord();
			rec.Code = "1";
			rec.BarCode = trans.BarCode;
			rec.Name = trans.Name;
			rec.Price = rec.Price;
			return rec;
		}
		private PSDBCashier CreateSampleCashier() {
			var rec = f_db.Cashiers.CreateEntityRecord();
			rec.Code = "1";
			rec.Name = "Сидоров М. М.";
			return rec;
		}
		/// <summary>
		/// Clears each selection before replacing its source. Operations are queried in ascending
		/// Name order, and transaction columns are sorted by Name into an array for the field
		/// picker.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e) {
			oper_grid.SelectedItem = null;
			oper_grid.ItemsSource = f_db.Opers.Select( f_db.Opers.Asc( i => i.Name ) );
			field_view.SelectedItem = null;
			field_view.ItemsSource = f_db.Transactions.Defination.Columns.OrderedList.OrderBy(i=>i.Name).ToArray();
		}
		private void Button_Click(object sender, RoutedEventArgs e) {
			// Refresh reuses the load logic to re-query both lists.
			Window_Loaded( sender, e );
		}
		private void Button_Click_1(object sender, RoutedEventArgs e) {
			if(oper_grid.SelectedItem != null ) {
				((PSDBOper)oper_grid.SelectedItem).Update();
			}
		}
		/// <summary>
		/// Saves every row currently in the grid by calling Update on each operation, not only the
		/// selected one.
		/// </summary>
		private void Button_Click_2(object sender, RoutedEventArgs e) {
			foreach(var i in oper_grid.Items ) {
				((PSDBOper)i).Update();
			}
		}

		/// <summary>
		/// Replaces any selected text with the placeholder and leaves the caret after it. For
		/// example, with text "Hi X", selection start 3 and length 1, the column Total gives "Hi
		/// {Total}" with the caret at 3 + 7 = 10. The char '{' plus a string concatenates into a
		/// string.
		/// </summary>
		private void field_view_MouseDoubleClick( object sender, MouseButtonEventArgs e ) {
			if(field_view.SelectedItem!=null && e.ChangedButton == MouseButton.Left ) {
				var col = (EntityColumn)field_view.SelectedItem;
				var str = msg_box.Text;
				var idx = msg_box.SelectionStart;
				if(msg_box.SelectionLength > 0 )
					str = str.Remove(idx, msg_box.SelectionLength );
				var field = '{' + col.Name + '}';
				str = str.Insert(idx, field );
				msg_box.Text = str;
				msg_box.Select(idx + field.Length, 0);
			}
		}

		private void oper_grid_SelectionChanged( object sender, SelectionChangedEventArgs e ) {
			UpdateCurrentOper();
		}
		/// <summary>
		/// Sets the selected operation on the result of CreateCopy rather than on the stored
		/// sample, then shows that record's ToString as the preview. With no selection, the preview
		/// is emptied.
		/// </summary>
		private void UpdateCurrentOper() {
			var oper = (PSDBOper)oper_grid.SelectedItem;
			if(oper != null ) {
				var trans = (PSDBTransaction)f_sample_transaction.CreateCopy();
				trans.Oper.SetRecord( oper );
				test_block.Text = trans.ToString();
			} else
				test_block.Text = "";
		}

		/// <summary>
		/// Fires when the message box's binding pushes its text to the source, so the preview
		/// follows the edited format.
		/// </summary>
		private void msg_box_SourceUpdated( object sender, DataTransferEventArgs e ) {
			Trace.WriteLine( "Source updated" );
			UpdateCurrentOper();
		}

		/// <summary>
		/// Backslashes are doubled first, so the backslashes added by the later replacements are
		/// not doubled again. For example, a"b followed by a newline becomes a\"b\n. Each operation
		/// yields one line with its Code, Name, Risk key and escaped format.
		/// </summary>
		private void default_update_oper( object sender, RoutedEventArgs e ) {
			var sw = new System.IO.StringWriter();
			foreach(var i in oper_grid.Items ) {
				var msg = ((PSDBOper)i).MessageFormat;
				msg = msg.Replace( "\\", "\\\\" );
				msg = msg.Replace( "\r", "\\r" );
				msg = msg.Replace( "\n", "\\n" );
				msg = msg.Replace( "\t", "\\t" );
				msg = msg.Replace( "\"", "\\\"" );
				msg = msg.Replace( "'", "\\'" );
				sw.WriteLine( "DefaultUpdateOper(check_exists, {0}, \"{1}\", {2}, \"{3}\");",
					((PSDBOper)i).Code,
					((PSDBOper)i).Name,
					((PSDBOper)i).Risk.TypedKey,
					msg
				);
			}
			var text = sw.ToString();
			MessageBox.Show(text);
			Clipboard.SetText(text);
		}
	}
	namespace Properties {
		/// <summary>
		/// Lazily creates one ResourceManager for "MessageEditor.Properties.Resources" in this
		/// assembly and caches it in a static field. Culture stores a value that callers can set or
		/// read.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
		[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
		[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
		internal class Resources {
		
			private static global::System.Resources.ResourceManager resourceMan;
		
			private static global::System.Globalization.CultureInfo resourceCulture;
		
			[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
			internal Resources() {
			}
		
			[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
			internal static global::System.Resources.ResourceManager ResourceManager {
				get {
					if ((resourceMan == null)) {
						global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MessageEditor.Properties.Resources", typeof(Resources).Assembly);
						resourceMan = temp;
					}
					return resourceMan;
				}
			}
		
			[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
			internal static global::System.Globalization.CultureInfo Culture {
				get {
					return resourceCulture;
				}
				set {
					resourceCulture = value;
				}
			}
		}
	}
}
