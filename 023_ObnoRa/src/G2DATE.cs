/*
 * Parses date-time text in one fixed digit pattern into a DateTime.
 */
using System;

namespace ObnoRa
{
	public sealed class G2DATE : G2FieldType
	{
		#region Constructor

		public G2DATE(ObnoRa_BaseSource owner, string name) : base(owner, name) { }

		#endregion

		public override object Parse(string source)
		{
			// A null provider means the current culture is used, and null or non-matching text
			// throws instead of returning null.
			return DateTime.ParseExact(source, "ddMMyyyyHHmmssFFF", null);
		}
	}
}
