/*
 * Adapts the shared query context to SQL Server syntax: parameter names get an @ prefix and
 * identifiers are wrapped in square brackets.
 */
using TORDENO.DataModel;

namespace DataProviders.MSSQL
{
	internal sealed class MSSQLQueryContext : StandartDataQueryContext
	{
		public MSSQLQueryContext( MSSQLProvider provider, Query query )
			: base( provider, query )
		{
		}

		protected override string GenerateParamName( int id )
		{
			return "@" + base.GenerateParamName( id );
		}

		public override string TransformName( string name )
		{
			return "[" + base.TransformName( name ) + "]";
		}
	}
}
