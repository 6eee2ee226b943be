/*
 * Maps one video channel of a point of sale to the camera table and exposes it through IPSDBCamera
 * and IPSNamedItem. The composite indexes make both the code and the name unique within one point
 * of sale. The record links to a titler for live video and one for archive video. It also holds a
 * nested table of cashes that point back to it through their camera field. A new camera starts
 * with a default name, the emulator driver and an empty identifier.
 */
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using PS3Intrf;
using TORDENO.DataModel;

namespace PSSDB
{
	[PSRefEditor(PSRefShowType.Grid, true, "PSClient2.CameraEditor"),
	 DMRecord("camera", "Каналы"),
	 DMIndex("pos_object;code", true), DMIndex("pos_object;name", true)]
	public class PSDBCamera : PSDBGUIDRecord, IPSDBCamera, IPSNamedItem
	{
		[DMDataField("code", "Код", "Номер камеры внутри данной точки продаж.", 0, false, false, false, true), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public int Code
		{
			get;
			set;
		}

		/// <summary>
		/// Точка продаж
		/// </summary>
		[DMMasterReference("pos_object", "pos_object", "Точка продаж"), DMColumn(null, null, DMVisualizationLevel.Standart)]
		public EntityMasterReference<int, PSDBPOSObject> POSObject
		{
			get;
			private set;
		}

		[DMDataField("name", "Наименование", null, 50, false, false, false, false, true), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public string Name
		{
			get;
			set;
		}

		[DMDataField("driver", "Драйвер", null, 1024, true), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public string Driver
		{
			get;
			set;
		}

		[DMDataField("show_queue", "Показывать очередь", null), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public bool ShowQueue
		{
			get;
			set;
		}

		[DMDataField("is_counter", "Счетчик посетителей", null), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public bool IsCounter
		{
			get;
			set;
		}

		[DMDataField("ident", "Идентификатор", "Специфичная для драйвера строка подключения к данной камере.", 1024, true), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public string Ident
		{
			get;
			set;
		}

		/// <summary>
		/// Титрователь живого видео
		/// </summary>
		[DMMasterReference("titler", "corner_titler", "Титрователь живого видео", null, 0, true), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public EntityMasterReference<int, PSDBTitler> CornerTitler
		{
			get;
			private set;
		}

		/// <summary>
		/// Титрователь для видео с архива
		/// </summary>
		[DMMasterReference("titler", "overlay_titler", "Титрователь архивного видео", null, 0, true), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public EntityMasterReference<int, PSDBTitler> OverlayTitler
		{
			get;
			private set;
		}

		[DMNestedTable("cash", "camera", null)]
		public EntityTable<PSDBCash> Cashes
		{
			get;
			private set;
		}


		public PSDBCamera(EntityRecord<PSDBCamera> wrapper)
			: base(wrapper)
		{
			Name = "Новая камера";
			Driver = "PSVDEmulator.dll";
			// Ident holds the driver-specific connection string for this camera and starts empty.
			Ident = "";
		}

		/// <summary>
		/// Формат представления имени на UI
		/// </summary>
		public override string ToString()
		{
			// For example, Code 2 and Name "Entrance" give "2 - Entrance".
			return string.Format("{0} - {1}", Code, Name);
		}
		
		#region IPSDBCamera Members

		Guid IPSDBCamera.ID
		{
			get { return ID; }
		}

		int IPSDBCamera.Code
		{
			get { return Code; }
		}

		string IPSDBCamera.Name
		{
			get { return Name; }
		}

		IReadOnlyList<IPSDBCash> IPSDBCamera.Cashes
		{
			// Builds a new sorted list on every read, so callers get a snapshot. OfType drops any
			// cash that does not implement IPSDBCash.
			get { return new ReadOnlyCollection<IPSDBCash>(Cashes.SelectWithAutoSort().OfType<IPSDBCash>().ToList()); }
		}

		object IPSDBRecord.Wrapper
		{
			get { return Wrapper; }
		}

		object IPSDBRecord.Key
		{
			// The key is the Guid ID, the same value that IPSDBCamera.ID returns.
			get { return ID; }
		}

		string IPSNamedItem.FriendlyName
		{
			get { return Name; }
			set { Name = value; }
		}

		string IPSNamedItem.Description
		{
			get { return null; }
			// This interface gives no description: reading always yields null and writing throws
			// NotSupportedException.
			set { throw new NotSupportedException(); }
		}
		#endregion

		/// <summary>
		/// HasChannel and CurrentEvent have no data-model attributes, so they are not mapped to
		/// columns and live only in memory.
		/// </summary>
		public bool HasChannel { get; set; }
		public PS3Intrf.IPSDBEvent CurrentEvent { get; set; }
	}
}
