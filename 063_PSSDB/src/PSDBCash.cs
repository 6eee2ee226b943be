/*
 * Maps a cash register record, keyed by GUID, onto the "cash" table through DataModel attributes.
 * Each register belongs to one sales point and may link to one camera, whose code and name come in
 * through lookup columns. Explicit members forward IPSDBCash and IPSNamedItem to the record's own
 * properties, and IDMColorRecord always reports black on white. Documents, transactions and
 * violations are nested tables joined on cash_id. GetExtraCameras turns the free-text list of
 * extra cameras into integer codes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TORDENO.DataModel;
using PS3Intrf;
using System.Windows.Media;

namespace PSSDB {
	/// <summary>
	/// These two unique indexes make Code and Name each unique only within one sales point, so the
	/// same code can recur under different sales points.
	/// </summary>
	[DMRecord("cash", "Кассы")]
	[DMIndex("pos_object;code", true)]
	[DMIndex("pos_object;name", true)]
	[PSRefEditor(PSRefShowType.Grid, true, "PSClient2.CashEditor")]
	public class PSDBCash : PSDBGUIDRecord, IPSNamedItem, IPSDBCash, IDMColorRecord {
		[DMDataField("code", "Код", "Номер кассы внутри данной точки продаж.", allow_nulls: false)]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public int Code { get; set; }

		/// <summary>
		/// Required link to the owning sales point; it is part of both unique indexes above.
		/// </summary>
		[DMMasterReference(
			"pos_object", "pos_object",
			friendly_name: "Точка продаж",
			allow_nulls: false
		)]
		[DMColumn(visualization_level: DMVisualizationLevel.Standart)]
		public EntityMasterReference<int, PSDBPOSObject> POSObject { get; private set; }

		[DMMasterReference("camera", "camera", 
			allow_nulls: true, name_column: "camera_name",
			friendly_name: "Камера")]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public EntityMasterReference<Guid, PSDBCamera> Camera { get; private set; }

		/// <summary>
		/// Nullable because the camera reference itself allows nulls.
		/// </summary>
		[DMLookup("camera->code", "camera_code", friendly_name: "Камера(код)")]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public int? CameraCode { get; private set; }

		[DMLookup("camera->name", "camera_name", friendly_name: "Камера(Наименование)")]
		[DMColumn(visualization_level: DMVisualizationLevel.Standart)]
		public String CameraName { get; private set; }
		
		[DMDataField("name", "Наименование", length: 255)]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public String Name { get; set; }

		[DMDataField("ip", "IP", allow_nulls: true, length: 20)]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public String IP { get; set; }

		/// <summary>
		/// Holds comma-separated integer camera codes, which GetExtraCameras parses.
		/// </summary>
		[DMDataField("extra_cameras", "Дополнительные камеры", allow_nulls: true, length: 255)]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public String ExtraCameras { get; set; }

		[DMDataField("not_active", "Не активна")]
		[DMColumn(visualization_level: DMVisualizationLevel.VisitCard)]
		public Boolean IsNotActive { get; set; }

		[DMNestedTable("document", "cash_id")]
		public EntityTable<PSDBDocument> Documents { get; private set; }
		[DMNestedTable("transaction", "cash_id")]
		public EntityTable<PSDBTransaction> Transactions { get; private set; }
		[DMNestedTable("violation", "cash_id")]
		public EntityTable<PSDBViolation> Violations { get; private set; }

		public PSDBCash(EntityRecord<PSDBCash> wrapper)
			: base(wrapper) {
			// -1 and the placeholder name mark a new record until real values are set, as
			// PSDBCashCache.CreateCash does.
			Code = -1;
			Name = "Новая касса";
		}

		public override String ToString() {
			return String.Format("{0} - {1}", Code, Name);
		}

		#region Explicit Interface Implementation.

		Guid IPSDBCash.ID { get { return ID; } }
		int IPSDBCash.Code { get { return Code; } }
		String IPSDBCash.Name { get { return Name; } }
		IPSDBCamera IPSDBCash.Camera { get { return Camera.TypedRecord; } }

		Object IPSDBRecord.Wrapper { get { return Wrapper; } }
		Object IPSDBRecord.Key { get { return ID; } }

		String IPSNamedItem.FriendlyName {
			get { return Name; }
			set { Name = value; }
		}

		String IPSNamedItem.Description {
			get { return null; }
			// Registers store no description, so reads give null and writes are rejected.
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

		/// <summary>
		/// Returns the parsed codes, or the single sentinel -1 when the field is empty or no piece
		/// parses, so the result is never an empty array. Example: "3, x,5" gives {3, 5}, because
		/// int.TryParse accepts the leading space in " 5" and skips "x"; "x" alone gives {-1}.
		/// </summary>
		public int[] GetExtraCameras() {
			if (String.IsNullOrEmpty(ExtraCameras)) {
				return new int[] { -1 };
			}
			else {
				List<int> tmp = new List<int>();
				int t;
				foreach (string s in ExtraCameras.Split(new char[] { ',' })) {
					if (int.TryParse(s, out t)) {
						tmp.Add(t);
					}
				}
				// Reached when text exists but every piece fails to parse, for example ",,".
				if (tmp.Count() > 0) {
					return tmp.ToArray();
				}
				else {
					return new int[] { -1 };
				}
			}
		}
	}
}
