using NpgsqlTypes;
using TORDENO.DataModel;

namespace DataProviders.PostgreSQL
{
	/// <summary>
	/// Контекст запросов для PostgreSQL.
	/// </summary>
	internal sealed class PGSQLQueryContext : StandartDataQueryContext
	{
		public PGSQLQueryContext(PGSQLProvider provider, Query query) : base(provider, query)
		{
		}

		/// <summary>
		/// Создание имени параметра на основе ID.
		/// </summary>
		/// <param name="id">ID параметра.</param>
		/// <returns>Созданное имя.</returns>
		protected override string GenerateParamName(int id)
		{
			// Prefixes the base name with "@" so the text placed in the query matches the
			// parameter marker the driver binds.
			return "@" + base.GenerateParamName(id);
		}

		/// <summary>
		/// Kept as an override only to pass through; names reach the query exactly as the base
		/// context produces them.
		/// </summary>
		public override string TransformName(string name)
		{
			return base.TransformName(name);
		}
	}
}
