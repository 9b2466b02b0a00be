// Stand-in for SQL Server, which cannot be had here: a TDS 7.4 server on 127.0.0.1 that accepts
// any login and hands each statement to an in-memory SQLite database, loaded from a schema file
// when it starts. It speaks only what System.Data.SqlClient sends for the Northwind gateways:
// PRELOGIN (no encryption), LOGIN7, SQL batches and sp_executesql RPCs with nvarchar parameters,
// and it answers rows as nvarchar columns. Protocol: [MS-TDS].
// Usage: mono SqlServer.exe PORT SCHEMA.sql
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	public class Program
	{
		#region Protocol Constants
		private const byte PACKET_SQLBATCH = 0x01;
		private const byte PACKET_RPC = 0x03;
		private const byte PACKET_REPLY = 0x04;
		private const byte PACKET_LOGIN7 = 0x10;
		private const byte PACKET_PRELOGIN = 0x12;
		private const int PACKET_SIZE = 4096;

		private const byte TOKEN_COLMETADATA = 0x81;
		private const byte TOKEN_ERROR = 0xAA;
		private const byte TOKEN_LOGINACK = 0xAD;
		private const byte TOKEN_ROW = 0xD1;
		private const byte TOKEN_ENVCHANGE = 0xE3;
		private const byte TOKEN_DONE = 0xFD;
		private const byte TYPE_NVARCHAR = 0xE7;

		private const ushort DONE_FINAL = 0x00;
		private const ushort DONE_MORE = 0x01;
		private const ushort DONE_ERROR = 0x02;
		private const ushort DONE_COUNT = 0x10;
		private const ushort CMD_SELECT = 0xC1;

		// SQL_Latin1_General_CP1_CI_AS
		private static readonly byte[] COLLATION = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
		#endregion Protocol Constants

		/// <summary>
		/// One in-memory SQLite database serves every connection and lasts only as long as the
		/// process, unlike SQL Server, which keeps its data on disk.
		/// </summary>
		private static SqliteConnection _Database;

		public static void Main( string[] args )
		{
			int port = int.Parse( args[0] );
			_Database = new SqliteConnection( "Data Source=:memory:" );
			_Database.Open();
			using( SqliteCommand schema = new SqliteCommand( File.ReadAllText( args[1] ), _Database ) )
				schema.ExecuteNonQuery();

			TcpListener listener = new TcpListener( IPAddress.Loopback, port );
			listener.Start();
			Console.WriteLine( "SQL Server stand-in listening on 127.0.0.1:" + port );
			while( true )
			{
				TcpClient client = listener.AcceptTcpClient();
				new Thread( () => Serve( client ) ) { IsBackground = true }.Start();
			}
		}

		private static void Serve( TcpClient client )
		{
			using( client )
			{
				Stream stream = client.GetStream();
				byte type;
				byte[] message;
				while( ( message = ReadMessage( stream, out type ) ) != null )
				{
					MemoryStream reply = new MemoryStream();
					BinaryWriter writer = new BinaryWriter( reply );
					if( type == PACKET_PRELOGIN )
						// VERSION 11.0, ENCRYPTION not supported, INSTOPT and MARS off.
						writer.Write( new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
							11, 0, 0, 0, 0, 0, 2, 0, 0 } );
					else if( type == PACKET_LOGIN7 )
						WriteLoginAck( writer );
					else if( type == PACKET_SQLBATCH )
					{
						int headers = BitConverter.ToInt32( message, 0 );
						Execute( writer, Encoding.Unicode.GetString( message, headers, message.Length - headers ), new List<SqliteParameter>() );
					}
					else if( type == PACKET_RPC )
						ExecuteSql( writer, message );
					Send( stream, reply.ToArray() );
				}
			}
		}

		#region Packets
		private static byte[] ReadMessage( Stream stream, out byte type )
		{
			MemoryStream message = new MemoryStream();
			byte[] header = new byte[8];
			type = 0;
			do
			{
				if( !ReadFully( stream, header ) )
					return null;
				byte[] data = new byte[( header[2] << 8 | header[3] ) - header.Length];
				if( !ReadFully( stream, data ) )
					return null;
				message.Write( data, 0, data.Length );
			}
			while( ( header[1] & 0x01 ) == 0 );
			type = header[0];
			return message.ToArray();
		}

		private static bool ReadFully( Stream stream, byte[] buffer )
		{
			for( int read = 0, count; read < buffer.Length; read += count )
				if( ( count = stream.Read( buffer, read, buffer.Length - read ) ) == 0 )
					return false;
			return true;
		}

		private static void Send( Stream stream, byte[] reply )
		{
			int offset = 0;
			do
			{
				int length = Math.Min( reply.Length - offset, PACKET_SIZE - 8 );
				byte status = (byte)( offset + length == reply.Length ? 0x01 : 0x00 );
				stream.Write( new byte[] { PACKET_REPLY, status, (byte)( ( length + 8 ) >> 8 ), (byte)( length + 8 ), 0, 0, 1, 0 }, 0, 8 );
				stream.Write( reply, offset, length );
				offset += length;
			}
			while( offset < reply.Length );
		}
		#endregion Packets

		#region Requests
		/// <summary>
		/// Reads an RPC of sp_executesql: the statement, the parameter declarations, then the
		/// named values, each an nvarchar.
		/// </summary>
		private static void ExecuteSql( BinaryWriter writer, byte[] message )
		{
			int position = BitConverter.ToInt32( message, 0 );
			int nameLength = BitConverter.ToUInt16( message, position );
			position += 2 + ( nameLength == 0xFFFF ? 2 : nameLength * 2 ) + 2;

			string statement = null;
			List<SqliteParameter> parameters = new List<SqliteParameter>();
			for( int index = 0; position < message.Length; index++ )
			{
				string name = Encoding.Unicode.GetString( message, position + 1, message[position] * 2 );
				position += 1 + message[position] * 2 + 1;
				// Any other parameter type throws NotSupportedException instead of being answered,
				// whereas SQL Server accepts all of its types.
				if( message[position] != TYPE_NVARCHAR )
					throw new NotSupportedException( "Only nvarchar parameters are understood." );
				position += 1 + 2 + COLLATION.Length;
				int length = BitConverter.ToUInt16( message, position );
				position += 2;
				object value = DBNull.Value;
				if( length != 0xFFFF )
				{
					value = Encoding.Unicode.GetString( message, position, length );
					position += length;
				}
				// The declarations at index 1 are skipped and every value is passed as text,
				// whereas SQL Server types each value from its declaration.
				if( index == 0 )
					statement = (string)value;
				else if( index >= 2 )
					parameters.Add( new SqliteParameter( name, value ) );
			}
			Execute( writer, statement, parameters );
		}

		private static void Execute( BinaryWriter writer, string statement, List<SqliteParameter> parameters )
		{
			// T-SQL lets INSERT go without INTO and DELETE without FROM; SQLite does not.
			statement = Regex.Replace( statement, @"^\s*INSERT\s+(?!INTO\b)", "INSERT INTO ", RegexOptions.IgnoreCase );
			statement = Regex.Replace( statement, @"^\s*DELETE\s+(?!FROM\b)", "DELETE FROM ", RegexOptions.IgnoreCase );
			// Statements run one at a time under this lock, whereas SQL Server runs different
			// sessions' statements concurrently.
			lock( _Database )
			{
				try
				{
					using( SqliteCommand command = new SqliteCommand( statement, _Database ) )
					{
						command.Parameters.AddRange( parameters.ToArray() );
						using( SqliteDataReader reader = command.ExecuteReader() )
						{
							bool hasRows = false;
							do
							{
								if( reader.FieldCount == 0 )
									continue;
								hasRows = true;
								WriteColumns( writer, reader );
								long count = 0;
								for( ; reader.Read(); count++ )
									WriteRow( writer, reader );
								WriteDone( writer, DONE_MORE | DONE_COUNT, CMD_SELECT, count );
							}
							while( reader.NextResult() );
							if( hasRows )
								WriteDone( writer, DONE_FINAL, 0, 0 );
							else
								WriteDone( writer, DONE_COUNT, 0, reader.RecordsAffected );
						}
					}
				}
				catch( SqliteException exception )
				{
					WriteError( writer, exception.Message );
					WriteDone( writer, DONE_ERROR, 0, 0 );
				}
			}
		}
		#endregion Requests

		#region Tokens
		private static void WriteLoginAck( BinaryWriter writer )
		{
			WriteEnvChange( writer, 1, "Northwind", "master" );
			writer.Write( TOKEN_ENVCHANGE );
			writer.Write( (ushort)( 1 + 1 + COLLATION.Length + 1 ) );
			writer.Write( (byte)7 );
			writer.Write( (byte)COLLATION.Length );
			writer.Write( COLLATION );
			writer.Write( (byte)0 );
			WriteEnvChange( writer, 4, PACKET_SIZE.ToString(), PACKET_SIZE.ToString() );

			string strProgram = "SQL Server stand-in";
			writer.Write( TOKEN_LOGINACK );
			writer.Write( (ushort)( 1 + 4 + 1 + strProgram.Length * 2 + 4 ) );
			writer.Write( (byte)1 );
			writer.Write( new byte[] { 0x74, 0x00, 0x00, 0x04 } );
			WriteBVarChar( writer, strProgram );
			writer.Write( new byte[] { 11, 0, 0, 0 } );
			WriteDone( writer, DONE_FINAL, 0, 0 );
		}

		private static void WriteEnvChange( BinaryWriter writer, byte type, string newValue, string oldValue )
		{
			writer.Write( TOKEN_ENVCHANGE );
			writer.Write( (ushort)( 1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2 ) );
			writer.Write( type );
			WriteBVarChar( writer, newValue );
			WriteBVarChar( writer, oldValue );
		}

		private static void WriteColumns( BinaryWriter writer, SqliteDataReader reader )
		{
			writer.Write( TOKEN_COLMETADATA );
			writer.Write( (ushort)reader.FieldCount );
			for( int i = 0; i < reader.FieldCount; i++ )
			{
				writer.Write( 0 );				// user type
				writer.Write( (ushort)0x01 );	// nullable
				writer.Write( TYPE_NVARCHAR );
				writer.Write( (ushort)8000 );
				writer.Write( COLLATION );
				WriteBVarChar( writer, reader.GetName( i ) );
			}
		}

		private static void WriteRow( BinaryWriter writer, SqliteDataReader reader )
		{
			writer.Write( TOKEN_ROW );
			for( int i = 0; i < reader.FieldCount; i++ )
			{
				if( reader.IsDBNull( i ) )
				{
					writer.Write( (ushort)0xFFFF );
					continue;
				}
				byte[] value = Encoding.Unicode.GetBytes( Convert.ToString( reader.GetValue( i ), CultureInfo.InvariantCulture ) );
				writer.Write( (ushort)value.Length );
				writer.Write( value );
			}
		}

		private static void WriteError( BinaryWriter writer, string message )
		{
			writer.Write( TOKEN_ERROR );
			writer.Write( (ushort)( 4 + 1 + 1 + 2 + message.Length * 2 + 1 + 1 + 4 ) );
			writer.Write( 50000 );			// number
			writer.Write( (byte)1 );		// state
			writer.Write( (byte)16 );		// class: an error the user can correct
			writer.Write( (ushort)message.Length );
			writer.Write( Encoding.Unicode.GetBytes( message ) );
			writer.Write( (byte)0 );		// server name
			writer.Write( (byte)0 );		// procedure name
			writer.Write( 1 );				// line number
		}

		private static void WriteDone( BinaryWriter writer, ushort status, ushort command, long count )
		{
			writer.Write( TOKEN_DONE );
			writer.Write( status );
			writer.Write( command );
			writer.Write( count );
		}

		private static void WriteBVarChar( BinaryWriter writer, string value )
		{
			writer.Write( (byte)value.Length );
			writer.Write( Encoding.Unicode.GetBytes( value ) );
		}
		#endregion Tokens
	}
}
