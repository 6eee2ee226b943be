/*
 * Definition of a grouping table named grp_ plus the source name and registered under the source
 * definition's owner. It adds one join way per lookup field to the inherited ones.
 */
using System.Collections.Generic;
using System.Linq;

namespace TORDENO.DataModel
{
	public class GroupTableDef: TableDef
	{
		public TableDef BaseDefination { get; private set; }

		public GroupTableDef(TableDef bd)
			: base("grp_"+bd.Name)
		{
			BaseDefination = bd;
			FriendlyName
				= string.Format("Статистика по объектам: \"{0}\"",
					bd.FriendlyName);
			SetOwner(bd.Owner);
		}

		public override JoinWay[] GetJoinWays()
		{
			var ways=new List<JoinWay>(base.GetJoinWays());

			foreach(var field_def in FieldDefs.OrderedList.OfType<GroupLookupFieldDef>())
			{
				// Each added way runs from the reference field's ident to the lookup table's
				// ident.
				var way=new JoinWay();
				way.Add(new TableDefIdent(field_def.ReferenceFieldDef));
				way.Add(field_def.LookupFieldDef.ActiveTableDef.CreateIdent());

				ways.Add(way);
			}

			return ways.ToArray();
		}
	}
}
