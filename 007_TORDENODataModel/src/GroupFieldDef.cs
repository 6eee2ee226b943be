/*
 * Defines the field kinds a grouping result can hold: a copy of a source field, an aggregate over
 * one, an integer join field keyed by a reference value, and a lookup that pulls a field from a
 * referenced table. The copy-based kinds delegate ActiveTableDef to their source field, so a group
 * copy still resolves to the original base table during validation.
 */
using System;
using System.Linq;

namespace TORDENO.DataModel
{
	/// <summary>
	/// Поле группировки, дублирующее поле исходной таблицы
	/// </summary>
	public class GroupFieldDef : FieldDef
	{
		public FieldDef BaseDefination { get; private set; }

		public override TableDef ActiveTableDef
		{
			get
			{
				return BaseDefination.ActiveTableDef;
			}
		}

		/// <summary>
		/// Copies name, type and length from the source; length goes through the Length setter, so
		/// a fixed-length source contributes 0.
		/// </summary>
		public GroupFieldDef(FieldDef bd):
			base(bd.Name,bd.Type,bd.Length)
		{
			BaseDefination=bd;
			FriendlyName=bd.FriendlyName;
			Description=bd.Description;
		}
	}

	public sealed class GroupAggregateFieldDef : GroupFieldDef
	{
		public DMAggregateFunction Function { get; private set; }

		public GroupAggregateFieldDef(FieldDef bd,
			DMAggregateFunction function,
			string name=null,
			string friendly_name=null):
			base(bd)
		{
			Function=function;
			// A count always yields integers, whatever the source field's type.
			if(Function==DMAggregateFunction.Count)
			{
				Type=SqlTypes.Integer;
			}
			if(!string.IsNullOrWhiteSpace(name))
			{
				SetName(name);
			}
			// Replaces the friendly name copied from the source, even when friendly_name is null.
			FriendlyName=friendly_name;
		}
	}

	public sealed class GroupJoinFieldDef : GroupFieldDef
	{
		public object Key { get; private set; }

		public GroupJoinFieldDef(FieldDef bd,
			object key,
			string name=null,
			string friendly_name=null):
			base(bd)
		{
			if(!bd.IsReference)
			{
				throw new ArgumentOutOfRangeException("bd");
			}
			if(key==null || key is DBNull)
			{
				throw new ArgumentNullException("key");
			}
			Key=key;
			Type=SqlTypes.Integer;
			if(!string.IsNullOrWhiteSpace(name))
			{
				SetName(name);
			}
			else
			{
				// Without an explicit name, the field is named after the source's friendly name
				// plus a fixed suffix.
				SetName(bd.FriendlyName+": нет названия");
			}
			FriendlyName=friendly_name;
		}
	}

	public sealed class GroupLookupFieldDef : FieldDef
	{
		public FieldDef ReferenceFieldDef { get; private set; }
		public FieldDef LookupFieldDef { get; private set; }

		public override TableDef ActiveTableDef
		{
			get
			{
				return LookupFieldDef.ActiveTableDef;
			}
		}

		/// <summary>
		/// The generated name joins the lookup field and its table, so field Title in table Region
		/// becomes Title_Region.
		/// </summary>
		public GroupLookupFieldDef(FieldDef ref_field_def,FieldDef lookup_field_def):
			base(lookup_field_def.Name+"_"+lookup_field_def.TableDef.Name,
				lookup_field_def.Type,
				lookup_field_def.Length)
		{
			if(ref_field_def==null)
			{
				throw new ArgumentNullException("ref_field_def");
			}
			// The lookup field must belong to the table that the reference field points to.
			if(lookup_field_def.TableDef!=ref_field_def.MasterTableDef)
			{
				throw new ArgumentOutOfRangeException("lookup_field_def");
			}
			ReferenceFieldDef=ref_field_def;
			LookupFieldDef=lookup_field_def;
			FriendlyName=string.Format("{0}: {1}",
				LookupFieldDef.TableDef.FriendlyName,
				LookupFieldDef.FriendlyName);
		}
	}
}
