using System;

using PS3Intrf;
using TORDENO.DataModel;

namespace PSServer3
{
	/// <summary>
	/// One entry of a field map: the packet field SourceField goes into the column Defination,
	/// through the conversion when one is given (it gets the whole packet and the field's value).
	/// </summary>
	public class PSFieldTransformer
	{
		private readonly Func<IPSPacket, object, object> f_convert;

		public PSFieldTransformer(string source_field, FieldDef defination, Func<IPSPacket, object, object> convert = null)
		{
			if (source_field == null)
				throw new ArgumentNullException("source_field");
			if (defination == null)
				throw new ArgumentNullException("defination");

			SourceField = source_field;
			Defination = defination;
			f_convert = convert;
		}

		public string SourceField { get; private set; }

		public FieldDef Defination { get; private set; }

		/// <summary>
		/// The value to write into the column; null leaves the column as it is.
		/// </summary>
		public object Transform(IPSPacket packet, object value)
		{
			return f_convert == null ? value : f_convert(packet, value);
		}
	}
}
