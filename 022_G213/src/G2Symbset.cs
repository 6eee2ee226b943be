/*
 * Returns field text unchanged, but maps null, the exact word Нет, or the literal null to null.
 */
namespace G2_13
{
	public sealed class G2Symbset : G2FieldType
	{
		public G2Symbset(G2_13_BaseSource owner, string name) : base(owner, name) { }

		public override object Parse(string source)
		{
			if (source == null)
			{
				return null;
			}
			if (source == "Нет" || source == "null")
			{
				return null;
			}
			return source;
		}
	}
}
