/*
 * Reads error-code text of the form number*text and returns the integer before the asterisk, with
 * blank text or "null" meaning no code.
 */
using System;

namespace ObnoRa
{
	/// <summary>
	/// Код ошибки. (Указывается в формате ???*Ошибка)
	/// </summary>
	public sealed class G2ErrorCode : G2FieldType
	{
		#region Constructor

		public G2ErrorCode(ObnoRa_BaseSource owner, string name) : base(owner, name) { }

		#endregion

		public override object Parse(string source)
		{
			if (string.IsNullOrWhiteSpace(source) || source.Equals("null"))
			{
				return null;
			}

			string[] fields = source.Split('*');
			// The text must have exactly one asterisk, so "12" or "12*a*b" throws.
			if (fields.Length != 2)
			{
				throw new FormatException(string.Format("{0} не верное занчение для {1}.", source, nameof(G2ErrorCode)));
			}

			// Only the part before '*' is kept, so "12*Timeout" gives 12, and a non-numeric prefix
			// makes Int32.Parse throw.
			return Int32.Parse(fields[0]);
		}
	}
}
