/*
 * Converts field text to a boxed int, returning null for blank text or the literal null.
 */
namespace G2_13
{
	public sealed class G2Integer : G2FieldType
	{
		public G2Integer(G2_13_BaseSource owner, string name) : base(owner, name) { }

		public override object Parse(string source)
		{
			if (string.IsNullOrWhiteSpace(source) || source.Equals("null"))
			{
				return null;
			}
			else
			{
				// int.Parse throws on non-numeric or out-of-range text.
				return int.Parse(source);
			}
		}
	}
}
