/*
 * Defines the camera layout record and its per-user data rows. A layout belongs to one layout
 * group, and its name is unique within that group through the "layout_group;name" index. Width and
 * Height are grid sizes limited to 1..10. Deleting a layout first clears its nested data table.
 */
using System;
using System.ComponentModel;
using LORSAVIO;
using TORDENO.DataModel;
using PS3Intrf;

namespace PSSDB
{
	/// <summary>
	/// Раскладка камер.
	/// </summary>
	[DMRecord("layout", "Раскладки")]
	[DMIndex("layout_group;name", true)]
	[DMIndex("sorter")]
	public class PSDBLayout : PSDBGUIDRecord, IPSNamedItem
	{
		/// <summary>
		/// Группа раскладок.
		/// </summary>
		[DMMasterReference("layout_group", "layout_group", "Группа раскладок")]
		[DMColumn(visualization_level: DMVisualizationLevel.System)]
		public EntityMasterReference<Guid, PSDBLayoutGroup> LayoutGroup { get; private set; }

		/// <summary>
		/// Наименование раскладки.
		/// Под этим именем она видна в списке раскладок группы.
		/// Данное наименование обязательно и должно быть уникальным в группе.
		/// </summary>
		[DMDataField("name", "Наименование", length: 0x100, allow_nulls: false)]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public string Name { get; set; }

		[DMDataField("width", "Ширина")]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public int Width
		{
			get { return f_width; }
			set
			{
				// Any value outside 1..10 is rejected before it is stored. For example, 0 or 11
				// throws InvalidOperationException, while 10 is accepted.
				if (value <= 0 || value > 10)
					throw new InvalidOperationException(
						string.Format("{0}: {1} может быть от 1 до 10.", nameof(PSDBLayout), "Width"));

				f_width = value;
			}
		}

		[DMDataField("height", "Высота")]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public int Height
		{
			get { return f_height; }
			set
			{
				// Height uses the same 1..10 rule as Width, and its message names Height.
				if (value <= 0 || value > 10)
					throw new InvalidOperationException(
						string.Format("{0}: {1} может быть от 1 до 10.", nameof(PSDBLayout), "Height"));

				f_height = value;
			}
		}

		/// <summary>
		/// Локальный порядок сортировки.
		/// </summary>
		[DMDataField("sorter", "Порядок")]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public int Sorter { get; set; }

		[DMNestedTable("layout_data", "layout")]
		public EntityTable<PSDBLayoutData> LayoutData { get; private set; }

		public override bool Delete()
		{
			// Nested data rows are deleted before the layout itself. Only the result of
			// base.Delete is returned.
			LayoutData.Delete();
			return base.Delete();
		}

		//-------------------------------------

		private int	f_width = 1;
		/// <summary>
		/// Both sizes start at 1, so a new layout is a valid 1x1 grid without going through the
		/// setters.
		/// </summary>
		private int	f_height = 1;

		public PSDBLayout(Record wrapper) : base(wrapper) { Name = "Новая раскладка"; }
		/// <summary>
		/// This constructor leaves Name unset, unlike the wrapper constructor, which gives it a
		/// default.
		/// </summary>
		public PSDBLayout() : base(null) { }

		#region IPSNamedItem Members

		string IPSNamedItem.Description
		{
			get { return Name; }

			// Description is read-only through the interface and always mirrors Name.
			set { throw new NotSupportedException(); }
		}

		string IPSNamedItem.FriendlyName
		{
			get { return Name; }

			// Writing FriendlyName changes Name, so both interface properties then read the new
			// value.
			set { Name = value; }
		}

		#endregion
	}

	/// <summary>
	/// Данные раскладки.
	/// </summary>
	[DMRecord("layout_data", "Данные раскладки")]
	[DMIndex("layout;user", true)]
	public class PSDBLayoutData : PSDBGUIDRecord
	{
		/// <summary>
		/// Ссылка на головную раскладку.
		/// </summary>
		[DMMasterReference("layout", "layout", "Раскладка")]
		[DMColumn(visualization_level: DMVisualizationLevel.System)]
		public EntityMasterReference<Guid, PSDBLayout> Layout { get; private set; }

		/// <summary>
		/// Together with the layout reference, the unique "layout;user" index allows at most one
		/// data row per user for each layout.
		/// </summary>
		[DMDataField("user", "Пользователь")]
		[DMColumn(visualization_level: DMVisualizationLevel.System)]
		public Guid User { get; set; }

		[DMDataField("version", "Версия")]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public int Version { get; set; }
		
		/// <summary>
		/// The stored blob is declared with a length of 4086.
		/// </summary>
		[DMDataField("data", "Данные", length: 4086)]
		[DMColumn]
		public byte[] Data { get; set; }

		public PSDBLayoutData(Record wrapper)	: base(wrapper) { }
	}
}
