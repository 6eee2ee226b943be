/*
 * Maps one user activity entry to the activity_log table: its time, action, source, user, optional
 * duration and three free-text parameters. The action and the user are stored as keys to other
 * records. ActionName and LoginName have private setters and are filled by lookup from the action
 * name and the user login. A new entry takes the current time as its date.
 */
using System;
using System.Data;

using TORDENO.DataModel;

namespace PSSDB
{
	[DMRecord("activity_log", "Действия пользователя"),
	DMIndex("date"), DMIndex("source"), DMIndex("user"), DMIndex("duration"),
	DefaultIsolationLevel(IsolationLevel.ReadUncommitted)]
	public class PSDBActivityLog : PSDBGUIDRecord
	{
		/// <summary>
		/// Время действия
		/// </summary>
		[DMDataField("date", "Дата", null, 0, false, false, false, false, false, true), DMColumn(null, "dd.MM.yyyy HH:mm:ss", DMVisualizationLevel.VisitCard)]
		public DateTime Date
		{
			get;
			set;
		}

		/// <summary>
		/// Действие
		/// </summary>
		[DMMasterReference("activity_action", "action", "Действие"), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public EntityMasterReference<int, PSDBActivityAction> DB_Action
		{
			get;
			private set;
		}

		public PSDBActivityActionType Action
		{
			// Casts the stored int key to the enum and back, so each enum value must equal the key
			// of its activity_action row. For example, setting an action whose value is 3 stores
			// key 3.
			get { return (PSDBActivityActionType)DB_Action.TypedKey; }
			set { DB_Action.TypedKey = (int)value; }
		}

		/// <summary>
		/// Название действия
		/// </summary>
		[DMLookup("action->name", "action_name", "Действие"), DMColumn(null, null, DMVisualizationLevel.VisitCard)]
		public string ActionName
		{
			get;
			private set;
		}

		/// <summary>
		/// Источник действия
		/// </summary>
		[DMDataField("source", "Источник", null, 128), DMColumn(null, null, DMVisualizationLevel.Standart)]
		public string Source
		{
			get;
			set;
		}

		/// <summary>
		/// Пользователь
		/// </summary>
		[DMMasterReference("user", "user", "Пользователь", null, 0, false, false, false, false, true), DMColumn(null, null, DMVisualizationLevel.Administration)]
		public EntityMasterReference<Guid, PSDBUser> User
		{
			get;
			set;
		}

		/// <summary>
		/// Название пользователя
		/// </summary>
		[DMLookup("user->login", "login", "Пользователь"), DMColumn(null, null, DMVisualizationLevel.Compact)]
		public string LoginName
		{
			get;
			private set;
		}

		/// <summary>
		/// Продолжительность
		/// </summary>
		[DMDataField("duration", "Продолжительность", null, 0, true), DMColumn(null, "hh\\:mm\\:ss", DMVisualizationLevel.Compact)]
		public TimeSpan? Duration
		{
			// Nullable, so an entry can carry no duration at all; the column format shows only
			// hours, minutes and seconds.
			get;
			set;
		}

		/// <summary>
		/// Параметр 1
		/// </summary>
		[DMDataField("p1", "Параметр 1", null, 1024, true), DMColumn(null, null, DMVisualizationLevel.Standart)]
		public string P1
		{
			// The three parameters are free text of up to 1024 characters each, and their meaning
			// depends on the action.
			get;
			set;
		}
		
		/// <summary>
		/// Параметр 2
		/// </summary>
		[DMDataField("p2", "Параметр 2", null, 1024, true), DMColumn(null, null, DMVisualizationLevel.Standart)]
		public string P2
		{
			get;
			set;
		}

		/// <summary>
		/// Параметр 3
		/// </summary>
		[DMDataField("p3", "Параметр 3", null, 1024, true), DMColumn(null, null, DMVisualizationLevel.Standart)]
		public string P3
		{
			get;
			set;
		}


		public PSDBActivityLog(EntityRecord<PSDBActivityLog> wrapper)
			: base(wrapper)
		{
			// Uses DateTime.Now, which is local time rather than UTC, so stored dates follow the
			// clock zone of the machine that creates the entry.
			Date = DateTime.Now;
		}
	}
}
