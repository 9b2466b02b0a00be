namespace Northwind.DataAccess.DTO
{
	/// <summary>
	/// Defines the structure of a Customer, which is taken from the
	/// SqlDataReader supplied by the CustomerGateway.
	/// </summary>
	public class Customer
	{		
		/// <summary>
		/// Code of up to 5 letters assigned to a customer
		/// </summary>
		public string CustomerID; 
		
		/// <summary>
		/// Company name of a customer
		/// </summary>
		public string CompanyName;
		
		/// <summary>
		/// Title of the contact person within the customer
		/// </summary>
		public string ContactTitle;

		/// <summary>
		/// Contact name of the customer
		/// </summary>
		public string ContactName;
		
		/// <summary>
		/// Address of the person or the company
		/// </summary>
		public string Address;
		
		/// <summary>
		/// City
		/// </summary>
		public string City;
		
		/// <summary>
		/// Region
		/// </summary>
		public string Region;
		
		/// <summary>
		/// ZIP or Postal code
		/// </summary>
		public string PostalCode;
		
		/// <summary>
		/// Country
		/// </summary>
		public string Country;
		
		/// <summary>
		/// Phone where the customer can be reached
		/// </summary>
		public string Phone;
		
		/// <summary>
		/// Fax where the customer can be reached
		/// </summary>
		public string Fax;
	}
}
