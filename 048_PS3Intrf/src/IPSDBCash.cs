/*
 * Database record for a cash, with identity fields and a link back to its camera.
 */
using System;

namespace PS3Intrf
{
	public interface IPSDBCash : IPSDBRecord
	{
		Guid ID { get; }
		int Code { get; }
		string Name { get; }
		IPSDBCamera Camera { get; }
	}
}
