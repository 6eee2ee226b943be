using System;
using System.Linq;
using TORDENO.DataModel;
using System.Windows;

namespace PSSDB
{
	[DMRecord("element_status", "Состояние элемента")]
	public class PSDBElementStatus : PSDBGUIDRecord, PS3Intrf.IPSNamedItem
	{
		private PSLookup<int, PSDBElementType, string> f_lookup_eltype_name;

		[DMDataField("date", "Дата", AddToReportWidth = 15)]
		[DMColumn(Format="dd.MM.yyyy HH:mm:ss")]
		public DateTime Date { get; set; }

		[DMDataField("el_id", "EID", "Идентификатор элемента", Size = 50)]
		[DMColumn]
		public string Code { get; set; }

		[DMDataField("el_path", "EPath", "Путь элемента", IsNullable = true, Size = 50)]
		[DMColumn]
		public string ElPath { get; set; }

		[DMDataField("name", "Название элемента", Size = 255, IsTranslatable = true)]
		[DMColumn]
		public string Name { get; set; }

		[DMDataField("owner_id", "EID", "ID родительского элемента", IsNullable = true, Size = 50)]
		[DMColumn]
		public string OwnerCode { get; set; }

		[DMDataField("owner_name", "Название родительского элемента", IsNullable = true, Size = 255)]
		[DMColumn]
		public string OwnerName { get; set; }

		[DMMasterReference("element_type", "type", "Тип", 
			 IsNullable = true, 
			 Lookup="type_name"
        ) 
        ]
    
    [DMColumn(Level=DMVisualizationLevel.Brief)]
		public EntityMasterReference<int, PSDBElementType> _Type { get; set; }
		public ElementType Type
		{
			// Reads the key through _Type, so _Type must be set before Type is used; the int key
			// is cast straight to ElementType without a range check.
			get { return (ElementType)_Type.TypedKey; }
			set { _Type.TypedKey = (int)value; }
		}
		/// <summary>
		/// Filled from the "type_name" lookup of the type reference, which is why the setter is
		/// private.
		/// </summary>
		[DMLookup("type->name", "type_name",  "Тип", AddToReportWidth = 15)]
		[DMColumn(Level=DMVisualizationLevel.Page)]
		public string TypeName
		{
			// f_lookup_eltype_name is only created in InitRecord, so TypeName must not be read or
			// set before InitRecord has run.
			get { return f_lookup_eltype_name.Value; }
			private set { f_lookup_eltype_name.Value = value; }
		}


		[DMDataField("status", "Статус")]
		[DMColumn(Level=DMVisualizationLevel.Miniboard)]
		public int Status { get; set; }

		/// <summary>
		/// Nullable, unlike Date, so a record can exist that has never been updated.
		/// </summary>
		[DMDataField("updated", "Обновлено", IsNullable=true)]
		[DMColumn(Format="dd.MM.yyyy HH:mm:ss")]
		public DateTime? Updated { get; set; }


		[DMDataField("test", "Код теста")]
		[DMColumn]
		public int TestID { get; set; }


		[DMDataField("state", "Состояние")]
		[DMColumn(Level=DMVisualizationLevel.Miniboard)]
		public int State { get; set; }


		[DMDataField("extra_info", "Доп.инфо", "Доп.инфо", Size = 255, IsNullable=true)]
		[DMColumn(Level=DMVisualizationLevel.Brief)]
		public string ExtraInfo { get; set; }


		[DMDataField("error", "Ошибка", "Ошибка", Size = 255, IsNullable=true)]
		[DMColumn(Level=DMVisualizationLevel.Brief)]
		public string Error { get; set; }


		public PSDBElementStatus(TORDENO.DataModel.EntityRecord<PSDBElementStatus> wrapper) : base(wrapper)
		{
		}

		public override void InitRecord()
		{
			base.InitRecord();
			
			// The lookup is built after base.InitRecord() so that _Type, which it reads the type
			// name through, is already in place.
			f_lookup_eltype_name = new PSLookup<int, PSDBElementType, string>(_Type, el_type => el_type.Name);
		}

		// ================================================================================
		public override string ToString()
		{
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
			get { return Name; }
			set { Name = value; }
		}

		/// <summary>
		/// The record has no description field: reads always give null and writes always throw.
		/// </summary>
		string PS3Intrf.IPSNamedItem.Description
		{
			get { return null; }
			set { throw new NotSupportedException(); }
		}
	}
}
