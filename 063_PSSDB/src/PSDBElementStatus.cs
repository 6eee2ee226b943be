/*
 * Holds one stored status record of an element, mapped to the "element_status" table through DM
 * attributes, with fields for date, codes, owner, status, state, test and error. The element type
 * is kept as a master reference keyed by int: Type casts that key to and from ElementType, and
 * TypeName reads the type's name through a lookup built in InitRecord. The record also serves as
 * an IPSNamedItem, where Name and FriendlyName both map to Name and Description is fixed at null.
 */
using System;
using System.Linq;
using TORDENO.DataModel;
using System.Windows;

namespace PSSDB
{
	[DMRecord("element_status", "Состояние элемента")]
	public class PSDBElementStatus : PSDBGUIDRecord, PS3Intrf.IPSNamedItem
	{
		/// <summary>
		/// This stays null until InitRecord creates it, so TypeName can only be read after
		/// InitRecord has run.
		/// </summary>
		private PSLookup<int, PSDBElementType, string> f_lookup_eltype_name;

		[DMDataField("date", "Дата")]
		[DMColumn(string_format: "dd.MM.yyyy HH:mm:ss")]
		public DateTime Date { get; set; }

		[DMDataField("el_id", "EID", "Идентификатор элемента", length: 50)]
		[DMColumn]
		public string Code { get; set; }

		[DMDataField("el_path", "EPath", "Путь элемента", allow_nulls: true, length: 50)]
		[DMColumn]
		public string ElPath { get; set; }

		[DMDataField("name", "Название элемента", length: 255)]
		[DMColumn]
		public string Name { get; set; }

		[DMDataField("owner_id", "EID", "ID родительского элемента", allow_nulls: true, length: 50)]
		[DMColumn]
		public string OwnerCode { get; set; }

		[DMDataField("owner_name", "Название родительского элемента", allow_nulls: true, length: 255)]
		[DMColumn]
		public string OwnerName { get; set; }

		[DMMasterReference("element_type", "type", "Тип", 
			 allow_nulls: true, 
			 name_column: "type_name"
        ) 
        ]
    
    [DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public EntityMasterReference<int, PSDBElementType> _Type { get; set; }
		public ElementType Type
		{
			// This casts the int key directly, so a key with no matching ElementType member still
			// casts without error.
			get { return (ElementType)_Type.TypedKey; }
			set { _Type.TypedKey = (int)value; }
		}
		[DMLookup("type->name", "type_name",  "Тип")]
		[DMColumn(visualization_level: DMVisualizationLevel.Standart)]
		public string TypeName
		{
			// The value comes from the selector el_type => el_type.Name, applied to the
			// PSDBElementType that _Type refers to.
			get { return f_lookup_eltype_name.Value; }
			private set { f_lookup_eltype_name.Value = value; }
		}


		[DMDataField("status", "Статус")]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public int Status { get; set; }

		[DMDataField("updated", "Обновлено", allow_nulls: true)]
		[DMColumn(string_format: "dd.MM.yyyy HH:mm:ss")]
		public DateTime? Updated { get; set; }


		[DMDataField("test", "Код теста")]
		[DMColumn]
		public int TestID { get; set; }


		[DMDataField("state", "Состояние")]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public int State { get; set; }


		[DMDataField("extra_info", "Доп.инфо", "Доп.инфо", length: 255, allow_nulls: true)]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public string ExtraInfo { get; set; }


		[DMDataField("error", "Ошибка", "Ошибка", length: 255, allow_nulls: true)]
		[DMColumn(visualization_level: DMVisualizationLevel.Administration)]
		public string Error { get; set; }


		public PSDBElementStatus(TORDENO.DataModel.EntityRecord<PSDBElementStatus> wrapper) : base(wrapper)
		{
		}

		public override void InitRecord()
		{
			base.InitRecord();
			
			// The lookup is built after base.InitRecord and is bound to the _Type reference held
			// at that moment.
			f_lookup_eltype_name = new PSLookup<int, PSDBElementType, string>(_Type, el_type => el_type.Name);
		}

		// ================================================================================
		public override string ToString()
		{
			// This returns null when Name has not been set.
			return Name;
		}

		// ================================================================================
		string PS3Intrf.IPSNamedItem.Name
		{
			get { return Name; }
			set { Name = value; }
		}

		string PS3Intrf.IPSNamedItem.FriendlyName
		{
			// FriendlyName shares storage with Name, so setting either one changes both.
			get { return Name; }
			set { Name = value; }
		}

		string PS3Intrf.IPSNamedItem.Description
		{
			get { return null; }
			// Any write to Description throws NotSupportedException, and reads always return null.
			set { throw new NotSupportedException(); }
		}
	}
}
