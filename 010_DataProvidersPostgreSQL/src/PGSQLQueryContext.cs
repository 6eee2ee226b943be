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
		/// Quotes the name as the provider's DDL does, so reserved words (user, end, table) and
		/// capitals stay as the model names them.
		/// </summary>
		public override string TransformName(string name)
		{
			return PGSQLProvider.QuoteName(base.TransformName(name));
		}
	}
}
