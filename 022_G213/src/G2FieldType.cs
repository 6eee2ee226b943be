using System;
using System.Runtime.CompilerServices;

using PSBase;
using PSSDB;
using PS3Intrf;
using PSServer3;

namespace G2_13
{
	/// <summary>
	/// Определение тип поля.
	/// </summary>
	public abstract class G2FieldType
	{
		public G2FieldType(G2_13_BaseSource owner, string name)
		{
			// Both checks run before any assignment, so a type never exists without an owner and a
			// non-blank name.
			if (owner == null)
				throw new ArgumentNullException("owner");

			if (string.IsNullOrWhiteSpace(name))
				throw new ArgumentOutOfRangeException("name");

			Owner = owner;
			Name = name;
		}

		public G2_13_BaseSource Owner { get; private set; }

		public string Name { get; private set; }
		
		/// <summary>
		/// Разбор поля данных. Возвращает заполненый объект PSDicValue
		/// </summary>
		public abstract object Parse(string source);
	}
}
