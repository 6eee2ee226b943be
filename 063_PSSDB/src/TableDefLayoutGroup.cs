using System;
using System.Linq;
using System.ComponentModel;
using LORSAVIO;
using PS3Intrf;
using TORDENO.DataModel;

namespace PSSDB
{
	/// <summary>
	/// Группа раскладок.
	/// </summary>
	[PSRefEditor(PSRefShowType.Grid, true, "PSClient2.Editors.LayoutGroupsEditor")]
	[DMRecord("layout_group", "Группы раскладок")]
	[DMIndex("pos_object;name", true)]
	public class PSDBLayoutGroup : PSDBGUIDRecord, IPSNamedItem
	{
		/// <summary>
		/// Пункт продаж.
		/// </summary>
		[DMMasterReference("pos_object", "pos_object", "Точка продаж")]
		[DMColumn(visualization_level: DMVisualizationLevel.System)]
		public EntityMasterReference<int, PSDBPOSObject> POSObject { get; private set; }

		/// <summary>
		/// Наименование группы раскладок.
		/// Под этим именем он виден в списке раскладок.
		/// Данное наименование обязательно и должно быть уникальным в пределах точки продаж.
		/// </summary>
		[DMDataField("name", "Наименование", length: 0x100, allow_nulls: false)]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public string Name { get; set; }

		/// <summary>
		/// Пользователь создавший раскладку.
		/// </summary>
		[DMDataField("user", "Пользователь")]
		[DMColumn(visualization_level: DMVisualizationLevel.System)]
		public Guid User { get; set; }

		/// <summary>
		/// Доступно всем пользователям.
		/// </summary>
		[DMDataField("all_users", "Доступно всем")]
		[DMColumn(visualization_level: DMVisualizationLevel.Standart)]
		public bool AllUsers { get; set; }

		/// <summary>
		/// Layouts of this group; a name may appear only once within a group.
		/// </summary>
		[DMNestedTable("layout", "layout_group")]
		public EntityTable<PSDBLayout> Layouts { get; private set; }

		/// <summary>
		/// Per-user group settings; the unique index on group and user allows one row per user.
		/// </summary>
		[DMNestedTable("layout_group_data", "layout_group")]
		public EntityTable<PSDBLayoutGroupData> LayoutGroupData { get; private set; }

		/// <summary>
		/// Deletion runs bottom-up: group data first, then each layout with its own data, then the
		/// group.
		/// </summary>
		public override bool Delete()
		{
			LayoutGroupData.Delete();

			// ToArray takes a snapshot of the layouts, so deleting them does not change the
			// sequence being walked.
			foreach (var layout in Layouts.Select().ToArray())
			{
				layout.Delete();
			}

			return base.Delete();
		}

		/// <summary>
		/// Отдельные камеры для группы.
		/// </summary>
		[DMDataField("individual_camaras", "Индивидуальные камеры")]
		[DMColumn(visualization_level: DMVisualizationLevel.Standart)]
		public bool IndividualCameras { get; set; } = true;

		/// <summary>
		/// A group created this way starts with a default name, because Name cannot be null.
		/// </summary>
		public PSDBLayoutGroup(Record wrapper) : base(wrapper) { Name = "Новая группа раскладок"; }
		public PSDBLayoutGroup() : base(null) { }

		/// <summary>
		/// Returns the name, so the group appears by name wherever it is turned into a string.
		/// </summary>
		public override string  ToString()
		{
			return Name;
		}

		#region IPSNamedItem Members

		string IPSNamedItem.Description
		{
			get { return Name; }

			// Description cannot be set; writing it throws NotSupportedException.
			set { throw new NotSupportedException(); }
		}

		string IPSNamedItem.FriendlyName
		{
			get { return Name; }

			// Setting FriendlyName renames the group, so the name must stay unique within its
			// sales point.
			set { Name = value; }
		}

		#endregion
	}


	/// <summary>
	/// Данные группы раскладок.
	/// </summary>
	[DMRecord("layout_group_data", "Данные группы раскладок")]
	[DMIndex("layout_group;user", true)]
	public class PSDBLayoutGroupData : PSDBGUIDRecord
	{
		/// <summary>
		/// Ссылка на головную раскладку (группу разкладок).
		/// </summary>
		[DMMasterReference("layout_group", "layout_group", "Группа раскладок")]
		[DMColumn(visualization_level: DMVisualizationLevel.System)]
		public EntityMasterReference<Guid, PSDBLayoutGroup> LayoutGroup { get; private set; }

		/// <summary>
		/// Пользователь для которого создана данная запись с частными параметрами.
		/// </summary>
		[DMDataField("user", "Пользователь")]
		[DMColumn(visualization_level: DMVisualizationLevel.System)]
		public Guid User { get; set; }

		/// <summary>
		/// Глобальный титрователь.
		/// </summary>
		[DMDataField("global_titler", "Глобальный титрователь")]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public bool GlobalTitler { get; set; }

		/// <summary>
		/// Боковой титрователь.
		/// </summary>
		[DMDataField("corner_titler", "Боковой титрователь")]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public bool CornerTitler { get; set; }

		/// <summary>
		/// Последняя раскладка.
		/// </summary>
		[DMDataField("last_layout", "Последняя раскладка")]
		[DMColumn(visualization_level: DMVisualizationLevel.System)]
		public Guid LastLayout { get; set; }

		/// <summary>
		/// Версия.
		/// Кстати ее можно смело использовать для увеличения счетчика при изменении записи,
		/// чтобы на клиенте не идентифицировать его по XML, что может занимать много времени.
		/// </summary>
		[DMDataField("version", "Версия")]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public int Version { get; set; }

		/// <summary>
		/// Данные внешней программы.
		/// </summary>
		[DMDataField("data", "Данные", length: 4086)]
		[DMColumn]
		public byte[] Data { get; set; }

		/// <summary>
		/// Наложенный титрователь.
		/// </summary>
		[DMDataField("overlay_titler", "Наложенный титрователь")]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public bool OverlayTitler { get; set; } = true;

		/// <summary>
		/// The key is assigned by the base constructor; OverlayTitler starts as true, the other
		/// titler flags as false.
		/// </summary>
		public PSDBLayoutGroupData(Record wrapper) : base(wrapper) { }
	}
}
