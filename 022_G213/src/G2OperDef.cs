using System;
using System.Collections.Generic;
using System.Linq;

namespace G2_13
{
	/// <summary>
	/// Определение операции: типы полей записи события в порядке их следования.
	/// </summary>
	public sealed class G2OperDef
	{
		private G2FieldType[] f_field_types;

		public G2_13_BaseSource Owner { get; private set; }

		/// <summary>
		/// Код события. Val("EventID").
		/// </summary>
		public int EventID { get; private set; }

		/// <summary>
		/// Наследуемая операция: её поля идут первыми.
		/// </summary>
		public G2OperDef BaseOper { get; private set; }

		/// <summary>
		/// field_types: names of the owner's field types separated by ';'; an unknown name throws, so
		/// the field types must be registered first.
		/// </summary>
		public G2OperDef(G2_13_BaseSource owner, int event_id, string field_types, G2OperDef base_oper = null)
		{
			if (owner == null)
				throw new ArgumentNullException("owner");
			if (field_types == null)
				throw new ArgumentNullException("field_types");

			Owner = owner;
			EventID = event_id;
			BaseOper = base_oper;

			var lst = new List<G2FieldType>();
			foreach (string name in field_types.Split(';'))
			{
				G2FieldType ft;
				if (!Owner.f_field_types.TryGetValue(name, out ft))
					throw new KeyNotFoundException(string.Format("Поле {0} не найдено.", name));
				lst.Add(ft);
			}
			f_field_types = lst.ToArray();
		}

		/// <summary>
		/// Типы полей записи, начиная с полей наследуемой операции.
		/// </summary>
		public IEnumerable<G2FieldType> GetFieldTypes()
		{
			if (BaseOper != null)
				foreach (G2FieldType ft in BaseOper.GetFieldTypes())
					yield return ft;

			foreach (G2FieldType ft in f_field_types)
				yield return ft;
		}
	}
}
