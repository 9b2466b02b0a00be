/*
 * Runs fixed SQL text for the Customers table through SqlHelper, using the connection string that
 * SqlClientUtil reads from app settings. The two read methods return a SqlDataReader for
 * CustomerAssemblier to turn into Customer objects. The write methods bind every value through
 * CreateParameter. Insert and update check the CustomerID before touching the database, write any
 * exception to the event log under "Northwind" and then rethrow it.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ApplicationBlocks.Data;
using System.Diagnostics;
using Northwind.DataAccess;
using Northwind.DataAccess.DTO;

// NOTE:  Using SqlHelper in a Data Access Gateway introduces a dependency
// on the SqlClient .NET Data Provider.  Accessing any database other
// than MSDE/SqlServer using these gateways will require that these 
// gateways be swapped to use a different .NET Data Provider.

namespace Northwind.DataAccess.Gateways
{
	/// <summary>
	/// Ths class defines all the SQL Server 2000 interaction for Northwind
	/// Customer table	
	/// </summary>
	public class CustomerGateway
	{
		public CustomerGateway(){}

		/// <summary>
		/// Executes SQL to Get All Customers
		/// </summary>
		/// <returns></returns>
		public SqlDataReader GetAllCustomers()
		{
			// The select list order must match the indexes 0 to 10 that
			// CustomerAssemblier.GetCustomerData reads, so reordering or adding columns here
			// shifts every field. The returned reader should be closed by the caller.
			return SqlHelper.ExecuteReader( SqlClientUtil.NorthwindConnectionString, CommandType.Text, "SELECT CustomerID, CompanyName, ContactName, ContactTitle, Address, City, Region, PostalCode, Country, Phone, Fax FROM Customers;" );
		}
	
		public SqlDataReader GetCustomer( string CustomerID )
		{
			// The ID is bound as a parameter rather than joined into the text. A null ID becomes
			// an empty string, and when nothing matches, AssembleSingleRecord returns a blank
			// Customer.
			string strSQL = "SELECT CustomerID, CompanyName, ContactName, ContactTitle, Address, City, Region, PostalCode, Country, Phone, Fax FROM Customers WHERE CustomerID = @CustomerID;";

			return SqlHelper.ExecuteReader( SqlClientUtil.NorthwindConnectionString, CommandType.Text, strSQL,
				CreateParameter( "@CustomerID", CustomerID ) );
		}
		
		public void InsertCustomer( Northwind.DataAccess.DTO.Customer dtoCustomer )
		{
			try
			{
				// Do some simple manual validation

				if( dtoCustomer.CustomerID == null || dtoCustomer.CustomerID.Length == 0 )
				{
					// The null or empty check comes first so that the Length test below cannot
					// fail on null.
					throw new System.ApplicationException( "CustomerID must be specified." );
				}
				// For example, "ALFKI" (5 characters) passes and "ALFKIX" (6) throws. These
				// validation exceptions are also caught and logged below.
				if( dtoCustomer.CustomerID.Length > 5 )
				{
					throw new System.ApplicationException( "CustomerID must be between 0 and 5 characters" );
				}
				// Do the insert												
				string strInsertSQL =
					"INSERT Customers (CustomerID, CompanyName, ContactName, ContactTitle, Address, City, Region, PostalCode, Country, Phone, Fax) " +
					" VALUES(@CustomerID, @CompanyName, @ContactName, @ContactTitle, @Address, @City, @Region, @PostalCode, @Country, @Phone, @Fax)";

				// Every field goes through CreateParameter, so a null Region, Fax or other value
				// is stored as an empty string rather than as a database NULL.
				SqlHelper.ExecuteNonQuery( SqlClientUtil.NorthwindConnectionString, System.Data.CommandType.Text, strInsertSQL,
					CreateParameter( "@CustomerID", dtoCustomer.CustomerID )
					,CreateParameter( "@CompanyName", dtoCustomer.CompanyName )
					,CreateParameter( "@ContactName", dtoCustomer.ContactName )
					,CreateParameter( "@ContactTitle", dtoCustomer.ContactTitle )
					,CreateParameter( "@Address", dtoCustomer.Address )
					,CreateParameter( "@City", dtoCustomer.City )
					,CreateParameter( "@Region", dtoCustomer.Region )
					,CreateParameter( "@PostalCode", dtoCustomer.PostalCode )
					,CreateParameter( "@Country", dtoCustomer.Country )
					,CreateParameter( "@Phone", dtoCustomer.Phone )
					,CreateParameter( "@Fax", dtoCustomer.Fax ) );
			}
			catch( Exception exException )
			{
				EventLog.WriteEntry( "Northwind", "The following exception occured: " + exException.ToString(), EventLogEntryType.Error);
				// The exception is rethrown after logging, so callers still see the failure.
				throw exException;
			}
		}

		public void UpdateCustomer( Northwind.DataAccess.DTO.Customer dtoCustomer )
		{
			try
			{
				// Do some simple manual validation

				if( dtoCustomer.CustomerID == null || dtoCustomer.CustomerID.Length == 0 )
				{
					throw new System.ApplicationException( "CustomerID must be specified." );
				}
				if( dtoCustomer.CustomerID.Length > 5 )
				{
					throw new System.ApplicationException( "CustomerID must be between 0 and 5 characters" );
				}

				// Do the update												
				string strInsertSQL =
					"UPDATE Customers SET CompanyName=@CompanyName, ContactName=@ContactName, ContactTitle=@ContactTitle, " +
					" Address=@Address, City=@City, Region=@Region, PostalCode=@PostalCode, Country=@Country, " +
					" Phone=@Phone, Fax=@Fax " +
					" WHERE CustomerID = @CustomerID";

				// CustomerID appears only in the WHERE clause, so this cannot change a customer's
				// key. An ID that matches no row updates nothing, and this code does not report
				// that case.
				SqlHelper.ExecuteNonQuery( SqlClientUtil.NorthwindConnectionString, CommandType.Text, strInsertSQL,
					CreateParameter( "@CustomerID", dtoCustomer.CustomerID )
					,CreateParameter( "@CompanyName", dtoCustomer.CompanyName )
					,CreateParameter( "@ContactName", dtoCustomer.ContactName )
					,CreateParameter( "@ContactTitle", dtoCustomer.ContactTitle )
					,CreateParameter( "@Address", dtoCustomer.Address )
					,CreateParameter( "@City", dtoCustomer.City )
					,CreateParameter( "@Region", dtoCustomer.Region )
					,CreateParameter( "@PostalCode", dtoCustomer.PostalCode )
					,CreateParameter( "@Country", dtoCustomer.Country )
					,CreateParameter( "@Phone", dtoCustomer.Phone )
					,CreateParameter( "@Fax", dtoCustomer.Fax ) );
			}
			catch( Exception exException )
			{
				EventLog.WriteEntry( "Northwind", "The following exception occured: " + exException.ToString(), EventLogEntryType.Error);
				throw exException;
			}
		}

		public void DeleteCustomer( String CustomerID )
		{
			// Unlike insert and update, delete does no ID validation and no event logging.
			string strSQL = "DELETE Customers WHERE CustomerID = @CustomerID";

			SqlHelper.ExecuteNonQuery( SqlClientUtil.NorthwindConnectionString, CommandType.Text, strSQL,
				CreateParameter( "@CustomerID", CustomerID ) );
		}

		/// <summary>
		/// Creates a parameter; a missing value is stored as an empty string.
		/// </summary>
		private static SqlParameter CreateParameter( string strName, string strValue )
		{
			// For example, ("@Fax", null) yields @Fax = "" while ("@City", "Berlin") passes
			// through unchanged.
			return new SqlParameter( strName, strValue == null ? string.Empty : strValue );
		}
	}
}
