/*
 * Maps packet fields onto a transaction's record. Transformers are registered by source field
 * name, matched without regard to case. Fill passes each matching packet field through its
 * transformer and writes the result into the wrapper field at that transformer's index.
 */
using System;
using System.Collections.Generic;

using PS3Intrf;
using PSSDB;
using TORDENO.DataModel;

namespace PSServer3
{
	public class PSFieldsTransformer
	{
		Dictionary<string, PSFieldTransformer> f_by_source = new Dictionary<string, PSFieldTransformer>(StringComparer.InvariantCultureIgnoreCase);

		public void Add(PSFieldTransformer transformer)
		{
			if(transformer == null)
				throw new ArgumentNullException("transformer");

			// A second transformer for the same source field replaces the first.
			f_by_source[transformer.SourceField] = transformer;
		}

		// It's caller responsibility to call this method before insert or update record
		public void Fill(IPSPacket source, PSDBTransaction trans)
		{
			if(source == null)
				throw new ArgumentNullException("source");

			if(trans == null)
				throw new ArgumentNullException("trans");

			foreach(IPSField f in source)
			{
				PSFieldTransformer trans_t;
				if(f_by_source.TryGetValue(f.Name, out trans_t))
				{
					object v  = trans_t.Transform(source, f.Value);
					Field target = trans.Wrapper[trans_t.Defination.Index];

					// Null or DBNull results leave the target field unchanged.
					if(v != null && !(v is DBNull))
						target.Value = v;
				}
			}
		}
	}
}
