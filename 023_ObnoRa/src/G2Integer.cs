namespace ObnoRa
{
	public sealed class G2Integer : G2FieldType
	{
		#region Constructor

		public G2Integer(ObnoRa_BaseSource owner, string name) : base(owner, name) { }

		#endregion

		public override object Parse(string source)
		{
			if (string.IsNullOrWhiteSpace(source) || source.Equals("null"))
			{
				return null;
			}

			if (int.TryParse(source, out var result))
			{
				return result;
			}

			// Malformed or out-of-range text, such as 2147483648, throws like the other field types.
			throw new System.FormatException("G2Integer: Неверный формат.");
		}
	}
}
