/*
 * Database record for a camera, exposing its identity fields and a read-only list of its cashes.
 */
using System;
using System.Collections.Generic;

namespace PS3Intrf
{
	public interface IPSDBCamera : IPSDBRecord
	{
		Guid ID { get; }
		int Code { get; }
		string Name { get; }

		IReadOnlyList<IPSDBCash> Cashes { get;}
	}
}
