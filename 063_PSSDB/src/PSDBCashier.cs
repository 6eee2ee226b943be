/*
 * Maps a cashier onto the "cashier" table, with the string Code as primary key and a reference to
 * a cashier type row. Type casts between the PSDBCashierType enum and that reference's integer
 * key. TypeName reads and writes through a PSReferenceLookup built in InitRecord. Documents,
 * transactions and violations are nested tables joined on cashier_code, and the colour members
 * always report black on white.
 */
using System;
using System.Linq.Expressions;
using TORDENO.DataModel;
using PS3Intrf;
using System.Windows.Media;

namespace PSSDB
{
	[DMRecord("cashier", "Кассиры")]
	[DMIndex("name", false)]
	public class PSDBCashier : PSDBRecord, IPSNamedItem, IDMColorRecord {
		private PSReferenceLookup<int, PSDBCashierTypeRecord> f_lookup_type_name;

		[DMDataField("code", "Код кассира", 
			description: "Код кассира внутри данной точки продаж.", 
			length: 50, allow_nulls: false, is_primary_key: true)]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public String Code { get; set; }

		[DMDataField("name", "Имя", length: 255)]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public String Name { get; set; }
		
		[DMMasterReference(
			"cashier_type", "type", 
			friendly_name: "Тип",
			name_column: "type_name")]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public EntityMasterReference<int, PSDBCashierTypeRecord> _Type { get; set; }

		/// <summary>
		/// The casts do no range check, so an integer key with no matching PSDBCashierType member
		/// still converts to an enum value.
		/// </summary>
		public PSDBCashierType Type {
			get { return (PSDBCashierType)_Type.TypedKey; }
			set { _Type.TypedKey = (int)value; }
		}

		[DMLookup("type->name", "type_name", friendly_name: "Тип")]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public String TypeName {
			// f_lookup_type_name is assigned only in InitRecord, so this property depends on
			// InitRecord having run first.
			get { return f_lookup_type_name.Value; }
			private set { f_lookup_type_name.Value = value; }
		}

		[DMDataField("scan_time", "Среднее врямя сканирования")]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public TimeSpan ScanTime { get; set; }
				
		[DMNestedTable("document", "cashier_code")]
		public EntityTable<PSDBDocument> Documents { get; private set; }
		[DMNestedTable("transaction", "cashier_code")]
		public EntityTable<PSDBTransaction> Transactions { get; private set; }
		[DMNestedTable("violation", "cashier_code")]
		public EntityTable<PSDBViolation> Violations { get; private set; }

		public PSDBCashier(EntityRecord<PSDBCashier> wrapper)
			: base(wrapper) {
			ScanTime = TimeSpan.Zero;
		}

		public override void InitRecord() {
			base.InitRecord();
			f_lookup_type_name = new PSReferenceLookup<int, PSDBCashierTypeRecord>(_Type);
		}

		public override String ToString() {
			return Name;
		}

		#region Explicit Interface Implementation.

		/// <summary>
		/// Name and FriendlyName both map to the same Name property, so setting either one changes
		/// both.
		/// </summary>
		String IPSNamedItem.Name {
			get { return Name; }
			set { Name = value; }
		}

		String IPSNamedItem.FriendlyName {
			get { return Name; }
			set { Name = value; }
		}

		String IPSNamedItem.Description {
			// Cashiers store no description: reads give null and writes are rejected.
			get { return null; }
			set { throw new NotSupportedException(); }
		}

		#endregion

		#region IDMColourRecord

		public Boolean UseDefaultBackColor {
			get { return false; }
		}

		public Boolean UseDefaultForeColor {
			get { return false; }
		}
		public System.Windows.Media.Color BackColor {
			get { return Colors.White; }
		}
		public System.Windows.Media.Color ForeColor {
			get { return Colors.Black; }
		}
		public Brush BackColorBrush {
			get { return System.Windows.Media.Brushes.White; }
		}
		public Brush ForeColorBrush {
			get { return System.Windows.Media.Brushes.Black; }
		}
		#endregion
	}
}
