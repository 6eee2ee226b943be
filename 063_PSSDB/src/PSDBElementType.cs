/*
 * Maps an element type onto the "element_type" table with an integer key, a unique name and a
 * reference to a service priority. PriorityCode exposes that reference's raw integer key.
 * PriorityName is read and written through a PSLookup that InitRecord builds over the reference,
 * selecting the priority's Name.
 */
using System;
using TORDENO.DataModel;
using PS3Intrf;
using System.Windows.Media;

namespace PSSDB {
	[DMRecord("element_type", "Типы элементов")]
	[DMIndex("name", true)]
	public class PSDBElementType : PSDBIntRecord, IPSNamedItem, IDMColorRecord {
		private PSLookup<Int32, PSDBServicePriority, String> f_lookup_priority_name;

		[DMDataField("name", "Наименование", length: 255)]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public new String Name { get; set; }
				
		[DMMasterReference(
			"service_priority", "priority", 
			friendly_name: "Приоритет",
			name_column: "priority_name")]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public EntityMasterReference<int, PSDBServicePriority> Priority { get; private set; }

		[DMLookup("priority->name", "priority_name", friendly_name: "Приоритет обслуживания")]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public String PriorityName {
			// Usable only after InitRecord, which creates f_lookup_priority_name.
			get { return f_lookup_priority_name.Value; }
			private set { f_lookup_priority_name.Value = value; }
		}

		/// <summary>
		/// Uses the same key as the Priority reference, as a plain int for callers that only need
		/// the code.
		/// </summary>
		public int PriorityCode {
			get { return Priority.TypedKey; }
			set { Priority.TypedKey = value; }
		}

		public PSDBElementType(EntityRecord<PSDBElementType> wrapper)
			: base(wrapper) {
			Name = "Новый элемент";
		}

		public override void InitRecord() {
			base.InitRecord();
			f_lookup_priority_name = new PSLookup<int, PSDBServicePriority, string>(Priority, priority => priority.Name);
		}

		public override String ToString() {
			return Name;
		}

		#region Explicit Interface Implementation.

		String IPSNamedItem.FriendlyName {
			get { return Name; }
			set { Name = value; }
		}

		String IPSNamedItem.Description {
			// Element types store no description: reads give null and writes are rejected.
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
