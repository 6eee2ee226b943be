using System;
using System.Collections.Generic;

namespace G2_13
{
	/// <summary>
	/// Определение операции: типы полей записи события в порядке их следования.
	/// </summary>
	public sealed class G2OperDef
	{
		/// <summary>
		/// Код события. Val("EventID").
		/// </summary>
		public int EventID { get; private set; }

		/// <summary>
		/// Типы полей записи в порядке их следования.
		/// </summary>
		public G2FieldType[] FieldTypes { get; private set; }

		/// <summary>
		/// field_types: names of the owner's field types separated by ';'; an unknown name throws, so
		/// the field types must be registered first.
		/// </summary>
		public G2OperDef(G2_13_BaseSource owner, int event_id, string field_types)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			if (field_types == null)
				throw new ArgumentNullException("field_types");

			EventID = event_id;

			var lst = new List<G2FieldType>();
			foreach (string name in field_types.Split(';'))
			{
				G2FieldType ft;
				if (!owner.f_field_types.TryGetValue(name, out ft))
					throw new KeyNotFoundException(string.Format("Поле {0} не найдено.", name));
				lst.Add(ft);
			}
			FieldTypes = lst.ToArray();
		}
	}
}
