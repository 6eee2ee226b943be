/*
 * Defines the activity_action reference record and builds a display name for each
 * PSDBActivityActionType value by turning underscores in its enum name into spaces.
 */
using System;

using TORDENO.DataModel;

namespace PSSDB
{
	public class PSDBActivityActionTypes : PSDBEnumNames<PSDBActivityActionType>
	{
		public PSDBActivityActionTypes()
			: base(Enum.GetValues(typeof(PSDBActivityActionType)).Length)
		{
			foreach (PSDBActivityActionType v in Enum.GetValues(typeof(PSDBActivityActionType)))
			{
				string t = Enum.GetName(typeof(PSDBActivityActionType), v);
				// For example, a value named Log_In would be shown as "Log In".
				t = t.Replace('_', ' ');
				this[v] = t;
			}
		}
	}

	[Serializable, DMRecord("activity_action", "Типы действий пользователя")]
	public class PSDBActivityAction : PSDBReferenceRecord
	{
		public PSDBActivityAction(Record wrapper)
			: base(wrapper)
		{
		}
	}
}
