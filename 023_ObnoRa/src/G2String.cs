/*
 * Parses quoted string fields: the surrounding double quotes are removed, and blank text before or
 * after removing them gives null.
 */
namespace ObnoRa
{
	/// <summary>
	/// Тип данных строка.
	/// </summary>
	public sealed class G2String : G2FieldType
	{
		#region Constructor

		public G2String(ObnoRa_BaseSource owner, string name) : base(owner, name) { }

		#endregion

		public override object Parse(string source)
		{
			if (string.IsNullOrWhiteSpace(source))
			{
				return null;
			}

			// Trimming first lets padded input such as  "abc"  pass the quote check, while a lone
			// quote fails the length test and throws.
			source = source.Trim();

			if (source.Length >= 2 && source[0] == '"' && source[source.Length - 1] == '"')
			{
				source = source.Substring(1, source.Length - 2);
			}
			else
			{
				throw new System.FormatException("G2String: Неверный формат.");
			}

			// Inner quotes are kept, and "" or " " leave blank text, which returns null.
			if (string.IsNullOrWhiteSpace(source))
			{
				return null;
			}

			return source;
		}
	}
}
