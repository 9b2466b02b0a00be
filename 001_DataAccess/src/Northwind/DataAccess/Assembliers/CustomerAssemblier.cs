using System.Data.SqlClient;
using System.Collections;

using Northwind.DataAccess.DTO;

namespace Northwind.DataAccess.Assembliers
{
	/// <summary>
	/// Used for converting SqlDataReaders into Customers,
	/// which does the retrieving from the database.
	/// NOTE:  All methods are static, so there is no need to 
	/// instantiate the CustomerAssemblier class.
	/// </summary>
	public class CustomerAssemblier
	{
		/// <summary>
		/// Assembles a SqlDataReader containing one record
		/// into a Customer.  If there are no records, a new
		/// Customer is instantiated and returned.
		/// </summary>
		/// <param name="sqldrCustomers"></param>
		/// <returns></returns>
		public static Customer AssembleSingleRecord( SqlDataReader sqldrCustomers )
		{
			// Only the first row is read; any further rows in the reader are ignored. When the
			// reader is empty the caller gets a Customer whose fields are all null, not null
			// itself, so it cannot test for null to detect a missing customer.
			Customer dtoCustomer = null;
			
			if( sqldrCustomers.Read() )
				dtoCustomer = GetCustomerData( sqldrCustomers );
			else
				dtoCustomer = new Customer();

			return dtoCustomer;
		}

		/// <summary>
		/// Assembles a SqlDataReader containing Customer records
		/// into an array of Customers.  If there are no records,
		/// an array containing zero Customers is returned.
		/// </summary>
		/// <param name="sqldrCustomers"></param>
		/// <returns></returns>
		public static Customer[] Assemble( SqlDataReader sqldrCustomers )
		{
			ArrayList arrayList = new ArrayList();
			
			while( sqldrCustomers.Read() )
			{
				Customer dtoCustomer = GetCustomerData( sqldrCustomers );

				arrayList.Add( dtoCustomer );
			}

			// ToArray with the element type gives a typed Customer[]; with no rows this is an
			// empty array, never null.
			return (Customer[])arrayList.ToArray( typeof( Customer ) );
		}

		/// <summary>
		/// Copies the data from the SqlDataReader to a Customer.
		/// </summary>
		/// <param name="sqldrCustomers"></param>
		/// <returns></returns>
		private static Customer GetCustomerData( SqlDataReader sqldrCustomers )
		{
			Customer dtoCustomer = new Customer();

			// Columns are read by position, so the SELECT lists in CustomerGateway must keep this
			// order. GetString throws on a database null, so columns 0 to 5 must never be null.
			dtoCustomer.CustomerID = sqldrCustomers.GetString(0);
			dtoCustomer.CompanyName = sqldrCustomers.GetString(1);
			dtoCustomer.ContactName = sqldrCustomers.GetString(2);
			dtoCustomer.ContactTitle = sqldrCustomers.GetString(3);
			dtoCustomer.Address = sqldrCustomers.GetString(4);
			dtoCustomer.City = sqldrCustomers.GetString(5);
			// GetValue(...).ToString() turns a database null into an empty string, so Region to
			// Fax come back as "" rather than null.
			dtoCustomer.Region = sqldrCustomers.GetValue(6).ToString();
			dtoCustomer.PostalCode = sqldrCustomers.GetValue(7).ToString();
			dtoCustomer.Country = sqldrCustomers.GetValue(8).ToString();
			dtoCustomer.Phone = sqldrCustomers.GetValue(9).ToString();
			dtoCustomer.Fax = sqldrCustomers.GetValue(10).ToString();
			
			return dtoCustomer;
		}
	}
}
