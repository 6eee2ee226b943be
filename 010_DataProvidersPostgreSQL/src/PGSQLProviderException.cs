/*
 * Exception for PostgreSQL provider errors; both constructors pass the provider, message and
 * optional inner exception straight to DataProviderException.
 */
using System;

using TORDENO.DataModel;

namespace DataProviders.PostgreSQL
{
	/// <summary>
	/// Represents errors that are related to DataProvider.PostgreSQL.
	/// </summary>
	public class PGSQLProviderException : DataProviderException
	{
		public PGSQLProviderException(PGSQLProvider provider, string message, Exception inner_exception) : base(provider, message, inner_exception)
		{
		}

		public PGSQLProviderException(PGSQLProvider provider, string message) : base(provider, message)
		{
		}
	}
}
