/*
 * Passes name or key text through unchanged, mapping null and the exact markers "Нет" and "null"
 * to null.
 */
using System;

namespace ObnoRa
{
	/// <summary>
	/// Имя или ключ.
	/// </summary>
	public sealed class G2Symbset : G2FieldType
	{
		#region Constructor

		public G2Symbset(ObnoRa_BaseSource owner, String name) : base(owner, name) { }

		#endregion

		public override object Parse(string source)
		{
			if (source == null)
			{
				return null;
			}

			// Matching is exact and case-sensitive, so "NULL" or padded text is returned as it is.
			if (source == "Нет" || source == "null")
			{
				return null;
			}

			return source;
		}
	}
}
