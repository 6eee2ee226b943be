/*
 * Runs one prepared SQL Server command and streams its rows as records built from the query's
 * table. Enumerating opens a connection and a transaction at the isolation level the query
 * requests, and both stay open until the caller stops. Cancel may be called from another thread:
 * it takes the stored connection, then cancels the registered commands and closes that connection
 * on a background task.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TORDENO.DataModel;

namespace DataProviders.MSSQL
{
	public sealed class MSSQLCompiledQuery : CompiledQuery
	{
		private string f_connection_string;
		private string f_command;
		private KeyValuePair<string, object>[] f_params;
		private SqlConnection f_connection;
		/// <summary>
		/// Commands currently executing; every access is locked because Cancel reads the list from
		/// another thread.
		/// </summary>
		private List<SqlCommand> f_commands = new List<SqlCommand>();

		public MSSQLCompiledQuery( MSSQLProvider provider, SelectQuery query, string connection_string, string command, KeyValuePair<string, object>[] _params )
			: base( provider, query )
		{
			if( string.IsNullOrWhiteSpace( connection_string ) )
				throw new ArgumentOutOfRangeException( "connection_string" );
			if( string.IsNullOrWhiteSpace( command ) )
				throw new ArgumentOutOfRangeException( "command" );
			if( _params == null )
				throw new ArgumentNullException( "_params" );

			f_connection_string = connection_string;
			f_command = command;
			f_params = _params;
		}

		protected override IEnumerator<Record> InternalGetEnumerator()
		{
			try
			{
				using( var con = new SqlConnection( f_connection_string ) )
				{
					f_connection = con;
					con.Open();

					var level = IsolationLevel.ReadCommitted;
					var instr = Query.Instructions.OfType<QueryInstructionIsolationLevel>().SingleOrDefault();
					if( instr != null )
					{
						level = instr.Level;
						// A requested level of Unspecified falls back to the same ReadCommitted
						// default used when the query has no such instruction.
						if( level == IsolationLevel.Unspecified )
							level = IsolationLevel.ReadCommitted;
					}

					using( var trans = con.BeginTransaction( level ) )
					using( var cmd = new SqlCommand( f_command, con, trans ) )
					{
						// Zero disables the command timeout, so a long query ends only by
						// finishing or by Cancel.
						cmd.CommandTimeout = 0;
						foreach( var i in f_params )
							cmd.Parameters.AddWithValue( i.Key, i.Value );

						lock( f_commands )
							f_commands.Add( cmd );

						try
						{
							using( var r = cmd.ExecuteReader() )
							{
								while( r.Read() )
								{
									var rec = Query.Table.CreateRecord();
									rec.Load( r, Provider );
									// Yielding inside the using blocks keeps the reader,
									// transaction and connection open until the caller disposes
									// the enumerator.
									yield return rec;
								}
							}
						}
						finally
						{
							lock( f_commands )
								f_commands.Remove( cmd );
						}
					}
				}
			}
			finally
			{
				f_connection = null;
			}
		}

		public override void Cancel()
		{
			// Exchange hands the connection to only one caller, so repeated or concurrent Cancel
			// calls close it at most once.
			var con = Interlocked.Exchange( ref f_connection, null );
			if( con != null )
			{
				Task.Factory.StartNew( ( state ) =>
				{
					SqlCommand[] cmds;
					lock( f_commands )
						cmds = f_commands.ToArray();

					foreach( var i in cmds )
						i.Cancel();

					((SqlConnection)state).Close();
				}, con );
			}
		}
	}
}
