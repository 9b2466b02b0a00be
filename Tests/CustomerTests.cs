/*
 * Runs the account service's customer operations against a SqlServer.exe process that a class
 * fixture starts with the Northwind schema and kills once the class's tests end. All tests share
 * that one database for the fixture's lifetime, so each test creates rows under its own IDs and
 * none depends on the order in which they run.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using Northwind.DataAccess.DTO;
using Northwind.ServiceInterfaces;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Starts the SQL Server stand-in at the port that App.config names, for the tests' lifetime.
	/// </summary>
	public sealed class NorthwindDatabase : IDisposable
	{
		/// <summary>
		/// The same port is also passed to the server on its command line.
		/// </summary>
		public const int Port = 14331;
		private readonly Process _Server;

		public NorthwindDatabase()
		{
			// The working directory is the repository root, so the relative paths to the
			// executable and the schema resolve. Output is redirected, so the server's listening
			// line stays out of the runner's console.
			_Server = Process.Start( new ProcessStartInfo( "mono", "stubs/SqlServer/bin/Debug/SqlServer.exe " + Port + " 001_DataAccess/Northwind.sql" )
				{ WorkingDirectory = Root(), UseShellExecute = false, RedirectStandardOutput = true } );
			WaitForPort( Port );
		}

		/// <summary>
		/// CallerFilePath supplies the compile-time path of this source file, which lies in Tests,
		/// so one level up is the repository root.
		/// </summary>
		public static string Root( [CallerFilePath] string path = "" )
		{
			return Path.GetFullPath( Path.Combine( Path.GetDirectoryName( path ), ".." ) );
		}

		public static void WaitForPort( int port )
		{
			// Connects up to 301 times, 100 ms apart, which is about 30 s. At attempt 300 the
			// filter no longer matches, so that SocketException escapes and the caller fails.
			for( int attempt = 0; ; attempt++ )
			{
				try
				{
					new TcpClient( "127.0.0.1", port ).Close();
					return;
				}
				catch( SocketException ) when( attempt < 300 )
				{
					Thread.Sleep( 100 );
				}
			}
		}

		public void Dispose()
		{
			// Killing the process also discards every row that the tests created.
			_Server.Kill();
		}
	}

	public class CustomerTests : IClassFixture<NorthwindDatabase>
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own AccountService,
		/// while the database fixture is shared.
		/// </summary>
		private readonly AccountService _Service = new AccountService();

		private void Create( string id, string companyName )
		{
			_Service.CreateCustomer( new Customer { CustomerID = id, CompanyName = companyName, City = "Berlin" } );
		}

		[Fact]
		public void CreatedCustomersAreListed()
		{
			Create( "LIST1", "Alfreds Futterkiste" );
			Create( "LIST2", "Ana Trujillo" );

			Customer[] customers = _Service.GetCustomers();

			Assert.Equal( "Alfreds Futterkiste", customers.Single( c => c.CustomerID == "LIST1" ).CompanyName );
			Assert.Equal( "Ana Trujillo", customers.Single( c => c.CustomerID == "LIST2" ).CompanyName );
		}

		[Fact]
		public void CustomerIsFoundByID()
		{
			Create( "GET1", "Antonio Moreno" );

			Customer customer = _Service.GetCustomerByID( "GET1" );

			Assert.Equal( "Antonio Moreno", customer.CompanyName );
			Assert.Equal( "Berlin", customer.City );
			// Fax was never set, yet it reads back as an empty string rather than null.
			Assert.Equal( "", customer.Fax );
		}

		[Fact]
		public void UnknownIDGivesCustomerWithNullFields()
		{
			// An unknown ID yields a Customer object rather than null, with its fields left null.
			Customer customer = _Service.GetCustomerByID( "NONE" );

			Assert.Null( customer.CustomerID );
			Assert.Null( customer.CompanyName );
		}

		[Fact]
		public void UpdatedCustomerIsReadBack()
		{
			Create( "UPD1", "Around the Horn" );

			_Service.UpdateCustomer( new Customer { CustomerID = "UPD1", CompanyName = "Berglunds", Country = "Sweden" } );

			Customer customer = _Service.GetCustomerByID( "UPD1" );
			Assert.Equal( "Berglunds", customer.CompanyName );
			Assert.Equal( "Sweden", customer.Country );
			// City is not in the update and comes back empty, so the update replaces the whole row
			// instead of merging into it.
			Assert.Equal( "", customer.City );
		}

		[Fact]
		public void DeletedCustomerIsGone()
		{
			Create( "DEL1", "Blauer See" );

			_Service.DeleteCustomer( "DEL1" );

			Assert.Null( _Service.GetCustomerByID( "DEL1" ).CustomerID );
		}

		[Theory]
		[InlineData( "", "CustomerID must be specified." )]
		[InlineData( "SIXSIX", "CustomerID must be between 0 and 5 characters" )]
		public void CreateRefusesMissingOrLongID( string id, string message )
		{
			ApplicationException exception = Assert.Throws<ApplicationException>( () => Create( id, "Bólido Comidas" ) );

			Assert.Equal( message, exception.Message );
		}

		[Fact]
		public void SecondCreateWithSameIDFails()
		{
			Create( "DUP1", "Bon app'" );

			// The service accepts the second create; the database refuses it, so the error is a
			// SqlException, not the service's ApplicationException.
			Assert.Throws<SqlException>( () => Create( "DUP1", "Bottom-Dollar" ) );
		}

		[Fact]
		public void NorthwindConnectionOpensFromConfig()
		{
			// The connection comes back already open, so the test only checks its state.
			using( SqlConnection connection = SqlClientUtil.NorthwindConnection() )
				Assert.Equal( ConnectionState.Open, connection.State );
		}
	}
}
