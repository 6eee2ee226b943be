/*
 * Runs a prepared PostgreSQL SELECT text with its parameters and streams each row as a record
 * through a lazy enumerator. The enumerator opens its own connection and starts a transaction at
 * the isolation level taken from the query's instructions. It yields records while the reader
 * stays open. The live connection and running commands sit in fields so that Cancel, called from
 * another thread, can cancel the commands and close the connection in the background.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;

using Npgsql;

using TORDENO.DataModel;

namespace DataProviders.PostgreSQL
{
	public sealed class PGSQLCompiledQuery : CompiledQuery
	{
		private string f_connection_string;
		private string f_command;
		private KeyValuePair<string, object>[] f_params;

		private List<NpgsqlCommand> f_commands = new List<NpgsqlCommand>();

		private NpgsqlConnection f_connection;

		/// <summary>
		/// Blank connection strings and blank command text are rejected, as is a null parameter
		/// array; an empty array is accepted.
		/// </summary>
		public PGSQLCompiledQuery(PGSQLProvider provider, SelectQuery query,
			string connection_string, string command, KeyValuePair<string, object>[] _params) :
			base(provider, query)
		{
			if (string.IsNullOrWhiteSpace(connection_string))
			{
				throw new ArgumentOutOfRangeException("connection_string");
			}
			if (string.IsNullOrWhiteSpace(command))
			{
				throw new ArgumentOutOfRangeException("command");
			}
			if (_params == null)
			{
				throw new ArgumentNullException("_params");
			}

			f_connection_string = connection_string;
			f_command = command;
			f_params = _params;
		}

		public override void Cancel()
		{
			// The exchange takes the connection and clears the field atomically, so only one of
			// several concurrent Cancel calls gets it.
			var connection = Interlocked.Exchange(ref f_connection, null);

			if (connection != null)
			{
				// The connection goes in as task state because the field is already null by now.
				Task.Factory.StartNew((object state) =>
				{
					NpgsqlCommand[] commands;

					lock (f_commands)
					{
						// The list is copied under the lock so the commands are cancelled without
						// holding the lock the enumerator needs.
						commands = f_commands.ToArray();
					}

					foreach (var command in commands)
					{
						command.Cancel();
					}

					((NpgsqlConnection)state).Close();
				}, connection);
			}
		}

		protected override IEnumerator<Record> InternalGetEnumerator()
		{
			try
			{
				using (var connection = new NpgsqlConnection(f_connection_string))
				{
					f_connection = connection;

					connection.Open();

					var isolation_level = System.Data.IsolationLevel.ReadCommitted;

					// SingleOrDefault throws when there is more than one isolation instruction; no
					// instruction, or Unspecified, gives ReadCommitted.
					var instruction_isol = ((Query)Query).Instructions.OfType<QueryInstructionIsolationLevel>().SingleOrDefault();
					if (instruction_isol != null)
					{
						isolation_level = instruction_isol.Level;
						if (isolation_level == System.Data.IsolationLevel.Unspecified)
						{
							isolation_level = System.Data.IsolationLevel.ReadCommitted;
						}
					}
					using (var trans = connection.BeginTransaction(isolation_level))
					{
						using (var cmd = new NpgsqlCommand(f_command, connection, trans))
						{
							cmd.CommandTimeout = 0; // ? https://msdn.microsoft.com/en-us/library/system.data.sqlclient.sqlcommand.commandtimeout(v=vs.110).aspx

							foreach (var p in f_params)
							{
								cmd.Parameters.AddWithValue(p.Key, p.Value);
							}

							// The command is registered so Cancel can reach it, and the finally
							// removes it even when reading throws or the consumer stops early.
							lock (f_commands)
							{
								f_commands.Add(cmd);
							}

							try
							{
								using (var r = cmd.ExecuteReader())
								{
									while (r.Read())
									{
										var data = ((Query)Query).Table.CreateRecord();
										data.Load(r, Provider);
										// Yielding inside the using blocks keeps the connection,
										// transaction and reader open between MoveNext calls.
										yield return data;
									}
								}
							}
							finally
							{
								lock (f_commands)
								{
									f_commands.Remove(cmd);
								}
							}
						}
					}
				}
			}
			finally
			{
				// With the field cleared, a later Cancel finds null and does nothing.
				f_connection = null;
			}
		}
	}
}
