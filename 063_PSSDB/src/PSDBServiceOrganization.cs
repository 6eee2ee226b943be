/*
 * Maps the service_organization table, keyed by integer Code with a unique Name, and exposes each
 * row as an IPSNamedItem. The comma- or semicolon-separated EMail and IDObjects strings are split
 * into lists on demand, and ToString shows the row as its code and name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TORDENO.DataModel;

using PS3Intrf;

namespace PSSDB
{
	[DMRecord("service_organization", "Обслуживающие организации")]
	[DMIndex("name", is_unique: true)]
	[PSRefEditor(PSRefShowType.Grid, true, "PSClient2.ServiceOrganizationEditor")]
	public class PSDBServiceOrganization : PSDBRecord, IPSNamedItem
	{
		public PSDBServiceOrganization(EntityRecord<PSDBServiceOrganization> wrapper) : base(wrapper)
		{
			Name = "Организация";
		}

		/// <summary>
		/// For example, Code 7 with the default name gives "7 - Организация".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0} - {1}", Code, Name);
		}

		public List<string> GetIDObjects()
		{
			List<string> list = new List<string>();
			// All spaces are removed before splitting on ',' and ';', and empty entries are kept,
			// so "1, 2;;3" gives "1", "2", "", "3". Null or empty text yields an empty list.
			if (!string.IsNullOrEmpty(IDObjects))
				list = IDObjects.Replace(" ", "").Split(new char[] { ',', ';' }).ToList();
			return list;
		}

		/// <summary>
		/// Uses the same parsing as GetIDObjects, applied to EMail.
		/// </summary>
		public List<string> GetEMails()
		{
			List<string> list = new List<string>();
			if (!string.IsNullOrEmpty(EMail))
				list = EMail.Replace(" ", "").Split(new char[] { ',', ';' }).ToList();
			return list;
		}

		[DMDataField("code", "Код", "Обслуживающая организация", allow_nulls: false, is_primary_key: true)]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public int Code { get; set; }

		[DMDataField("name", "Наименование", length: 255, allow_nulls: false)]
		[DMColumn(visualization_level: DMVisualizationLevel.Compact)]
		public string Name { get; set; }

		[DMDataField("email", "Электронная почта", length: 255)]
		[DMColumn(visualization_level: DMVisualizationLevel.Standart)]
		public string EMail { get; set; }

		[DMDataField("phone", "Телефон", length: 20)]
		[DMColumn(visualization_level: DMVisualizationLevel.Standart)]
		public string Phone { get; set; }

		[DMDataField("fio", "Контактное лицо", length: 255)]
		[DMColumn(visualization_level: DMVisualizationLevel.Standart)]
		public string FIO { get; set; }

		[DMDataField("id_obj", "ID объектов", length: 255)]
		[DMColumn(visualization_level: DMVisualizationLevel.Standart)]
		public string IDObjects { get; set; }

		#region IPSNamedItem Members

		/// <summary>
		/// Both Name and FriendlyName read and write the same Name column.
		/// </summary>
		string IPSNamedItem.Name
		{
			get { return this.Name; }
			set { this.Name = value; }
		}

		string IPSNamedItem.FriendlyName
		{
			get { return this.Name; }
			set { this.Name = value; }
		}

		/// <summary>
		/// Description is always null and cannot be set.
		/// </summary>
		string IPSNamedItem.Description
		{
			get { return null; }
			set { throw new NotSupportedException(); }
		}

		#endregion
	}
}
