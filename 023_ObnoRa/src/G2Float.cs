using System.Globalization;

namespace ObnoRa
{
	public sealed class G2Float : G2FieldType
	{
		#region Static

		private static NumberFormatInfo f_nf;

		static G2Float()
		{
			f_nf = new NumberFormatInfo();
			f_nf.CurrencyDecimalSeparator = ".";
			f_nf.CurrencyGroupSeparator = "";
			f_nf.CurrencySymbol = "";
		}

		#endregion
		#region Constructor

		public G2Float(ObnoRa_BaseSource owner, string name) : base(owner, name) { }

		#endregion

		public override object Parse(string source)
		{
			if (string.IsNullOrWhiteSpace(source) || source.Equals("null"))
			{
				return null;
			}

			// A fresh NumberFormatInfo makes '.' the decimal point on any machine culture. As with
			// the other types, "null" text gives null. Spaces, which the G2 format ignores (e.g.
			// "- .25"), are removed first.
			return decimal.Parse(source.Replace(" ", string.Empty), f_nf);
		}
	}
}
