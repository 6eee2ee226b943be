/*
 * Abstract base for a record's value cell. It takes its name from a required FieldDef and may only
 * be owned by a Record. Value storage and chunked byte or char reads are left to subclasses.
 */
using System;

namespace TORDENO.DataModel
{
	public abstract class Field : DBNamedObject
	{
		public abstract object Value { get; set; }

		public abstract Int64 GetBytes(Int64 fieldOffset,
			byte[] buffer,
			int bufferoffset, int length);

		public abstract Int64 GetChars(Int64 fieldOffset,
			char[] buffer,
			int bufferoffset, int length);

		public FieldDef Defination{get; private set;}

		public Record Record
		{
			get
			{
				// SetOwner admits only a Record or null, so this cast yields null while the field
				// is unowned.
				return (Record)Owner;
			}
		}

		public virtual bool HasValue
		{
			get
			{
				// Both null and DBNull count as no value.
				return Value!=null &&
					!(Value is DBNull);
			}
		}

		public override string Name
		{
			get
			{
				return Defination.Name;
			}
		}

		public Field(FieldDef defination):
			base(null)
		{
			if(defination==null)
			{
				throw new ArgumentNullException("defination");
			}
			Defination=defination;
		}

		public override void SetOwner(DBObject owner)
		{
			if(owner!=null && !(owner is Record))
			{
				throw new DBObjectEception(this,"Владелец должен быть Record.");
			}
			base.SetOwner(owner);
		}

		public override string ToString()
		{
			return string.Format("{0}={1}",Name,Value);
		}
	}
}
