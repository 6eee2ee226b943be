/*
 * Maps Bolid configurations and their elements to two tables. A configuration has a name and a
 * source, each unique by index, plus an active flag, a device code and optional extra text. Each
 * element points to its configuration through config_id, which is indexed so that one
 * configuration's elements can be fetched quickly. An element also carries its code, name, Modbus
 * ID, main flag and an element type key.
 */
using System;

using TORDENO.DataModel;

namespace PSSDB
{
	[DMRecord("bolid_config", "Конфигурации Болид")]
	[DMIndex("name", true), DMIndex("source", true)]
	public class PSDBBolidConfig : PSDBGUIDRecord
	{
		[DMDataField("name", "Наименование", null, 127, false, false, false, false, true), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public string Name
		{
			get;
			set;
		}

		[DMDataField("is_active", "Активна", null, 0, false, false, false, false, false, false, NBOOL.Null, NBOOL.Null, NBOOL.True), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public bool IsActive
		{
			get;
			set;
		}

		[DMDataField("source", "Источник", null, 20), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public string Source
		{
			get;
			set;
		}

		[DMDataField("device_type", "Код устройства", null), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public int DeviceType
		{
			get;
			set;
		}

		[DMDataField("extra_info", "Доп.информация", null, 128, true), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public string ExtraInfo
		{
			get;
			set;
		}

		/// <summary>
		/// Формат представления имени на UI
		/// </summary>
		public string FormatName
		{
			// For example, Name "Main" and Source "COM1" give "Main (COM1)".
			get { return string.Format("{0} ({1})", Name, Source); }
		}


		public PSDBBolidConfig(EntityRecord<PSDBBolidConfig> wrapper)
			: base(wrapper)
		{
		}
	}

	[DMRecord("bolid_element", "Элементы конфигурации Болид")]
	[DMIndex("config_id")]
	public class PSDBBolidElement : PSDBGUIDRecord
	{
		[DMDataField("el_id", "EID", "Идентификатор элемента"), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public int Code
		{
			get;
			set;
		}

		[DMDataField("name", "Название элемента", null, 255, false, false, false, false, true), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// The parent element's code is held as a plain int field rather than a master reference,
		/// so the parent is found by matching it against the Code of other elements.
		/// </summary>
		[DMDataField("owner_id", "EID", "ID родительского элемента"), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public int OwnerCode
		{
			get;
			set;
		}

		[DMMasterReference("element_type", "type", "Тип", null, 0, true), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public EntityMasterReference<int, PSDBElementType> _Type
		{
			get;
			set;
		}

		public ElementType Type
		{
			// Casts the element_type key to ElementType and back, so the enum values must equal
			// the keys of element_type rows.
			get { return (ElementType)_Type.TypedKey; }
			set { _Type.TypedKey = (int)value; }
		}

		[DMMasterReference("bolid_config", "config_id", "Конфигурация"), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public EntityMasterReference<Guid, PSDBBolidConfig> Config
		{
			get;
			set;
		}

		/// <summary>
		/// Stored separately from Code, so an element's Modbus address does not have to equal its
		/// element code.
		/// </summary>
		[DMDataField("modbus_id", "ModbusID", "ModbusID"), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public int ModbusID
		{
			get;
			set;
		}

		[DMDataField("is_main", "Главное", "Главное"), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public bool IsMain
		{
			get;
			set;
		}


		public PSDBBolidElement(EntityRecord<PSDBBolidElement> wrapper)
			: base(wrapper)
		{
		}
	}
}
