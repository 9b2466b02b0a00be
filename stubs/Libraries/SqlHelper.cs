// Stand-in for the Data Access Application Block (Microsoft.ApplicationBlocks.Data), which no
// registry serves: only the SqlHelper calls that CustomerGateway makes, over System.Data.SqlClient.
using System.Data;
using System.Data.SqlClient;

namespace Microsoft.ApplicationBlocks.Data
{
	public sealed class SqlHelper
	{
		private SqlHelper()
		{
		}

		/// <summary>
		/// Runs the command on a new connection and returns its reader; closing the reader closes
		/// the connection.
		/// </summary>
		public static SqlDataReader ExecuteReader( string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters )
		{
			SqlConnection connection = new SqlConnection( connectionString );
			try
			{
				connection.Open();
				return CreateCommand( connection, commandType, commandText, commandParameters ).ExecuteReader( CommandBehavior.CloseConnection );
			}
			catch
			{
				connection.Close();
				throw;
			}
		}

		/// <summary>
		/// Runs the command on a new connection, closes it and returns the number of rows affected.
		/// </summary>
		public static int ExecuteNonQuery( string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters )
		{
			using( SqlConnection connection = new SqlConnection( connectionString ) )
			{
				connection.Open();
				return CreateCommand( connection, commandType, commandText, commandParameters ).ExecuteNonQuery();
			}
		}

		private static SqlCommand CreateCommand( SqlConnection connection, CommandType commandType, string commandText, SqlParameter[] commandParameters )
		{
			SqlCommand command = new SqlCommand( commandText, connection );
			command.CommandType = commandType;
			command.Parameters.AddRange( commandParameters );
			return command;
		}
	}
}
