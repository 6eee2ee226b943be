/*
 * Decodes a field's text into a string: trims it, strips enclosing double quotes, replaces each
 * ampersand plus two hex digits with a character decoded through the owner's encoding, and returns
 * null for blank results or the literal null.
 */
using System.IO;
using System.Text;

using System.Globalization;

namespace G2_13
{
	public sealed class G2String : G2FieldType
	{
		public G2String(G2_13_BaseSource owner, string name) : base(owner, name) { }

		public override object Parse(string source)
		{
			if (string.IsNullOrWhiteSpace(source))
			{
				return null;
			}
			source = source.Trim();
			if (source.Length >= 2 && source[0] == '"' && source[source.Length - 1] == '"')
			{
				source = source.Substring(1, source.Length - 2);

			}

			StringBuilder sb = new StringBuilder();
			StringReader sr = new StringReader(source);
			int rint;
			// The loop stops when Read returns -1 at the end of input, and also at a NUL
			// character.
			while ((rint = sr.Read()) > 0)
			{
				char rc = (char)rint;
				if (rc == '&')
				{
					char[] hexChars = new char[2];
					int readHexChars = sr.Read(hexChars, 0, 2);
					// An ampersand with fewer than two characters after it raises FormatException.
					if (readHexChars != 2)
					{
						throw new System.FormatException("G2String: Неверный формат.");
					}
					string hexStr = new string(hexChars);
					byte b;
					if (byte.TryParse(hexStr, NumberStyles.HexNumber, null, out b))
					{
						rc = Owner.Encoding.GetChars(new byte[] { b })[0];
						sb.Append(rc);
					}
					else
					{
						// A pair that is not hex stays literal, so &zz is kept as &zz.
						sb.Append(rc.ToString() + hexStr);
					}
				}
				else
				{
					sb.Append(rc);
				}
			}

			string result = sb.ToString();
			if (result == "null")
			{
				result = null;
			}

			if (string.IsNullOrWhiteSpace(result))
			{
				return null;
			}


			return result;
		}
	}
}
