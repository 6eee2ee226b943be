/*
 * A field type for hex-array values; Parse discards the source text and returns null for every
 * input.
 */
namespace ObnoRa
{
	public sealed class G2HEXARRAY : G2FieldType
	{
		#region Constructor

		public G2HEXARRAY(ObnoRa_BaseSource owner, string name) : base(owner, name) { }

		#endregion

		public override object Parse(string source)
		{
			return null;
		}
	}
}
