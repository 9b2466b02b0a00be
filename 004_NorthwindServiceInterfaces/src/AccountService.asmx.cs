/*
 * Exposes customer read, insert, update and delete operations as ASMX web methods, each creating a
 * fresh CustomerGateway per call so no data-access state is shared between requests. Reads take
 * the SqlDataReader the gateway returns and hand it to CustomerAssemblier, which turns it into
 * Customer DTOs. Writes pass the received DTO or ID straight to the gateway. Exceptions are
 * rethrown to the caller, and only GetCustomers writes them to the event log first.
 */
namespace Northwind.ServiceInterfaces
{
	#region Using Directives
	using System;
	using System.Web;
	using System.Diagnostics;
	using System.ComponentModel;
	using System.Web.Services;
	using Northwind.DataAccess.DTO;
	using Northwind.DataAccess.Gateways;
	using Northwind.DataAccess.Assembliers;
	#endregion
	
	public class AccountService : System.Web.Services.WebService
	{

		/// <summary>
		/// Stays null because InitializeComponent adds nothing, so Dispose skips disposing it.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public AccountService()
		{
			//CODEGEN: Esta llamada es requerida por el Diseñador de servicios Web ASP.NET.
			InitializeComponent();
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{

		}

		/// <summary> 
		/// Limpiar los recursos que se estén utilizando.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);		
		}
		#endregion
		
		#region Customers
		[WebMethod]
		public Customer[] GetCustomers()
		{
			try
			{
				//gateway
				CustomerGateway gw = new CustomerGateway();
				
				//datareader
				System.Data.SqlClient.SqlDataReader dr = gw.GetAllCustomers();
				
				//assemblier
				return CustomerAssemblier.Assemble(dr);
			}
			catch(Exception ex)
			{
				// Logged under the Northwind event source with event ID 0 before rethrowing, so
				// the failure is recorded on the server and still reaches the client.
				EventLog.WriteEntry("Northwind", "The following exception occured: " + ex.ToString(), EventLogEntryType.Error, 0);
				throw ex;
			}
		}
		
		[WebMethod]
		public Customer GetCustomerByID(string CustomerID)
		{
			try
			{
				//gateway
				CustomerGateway gw = new CustomerGateway();
				
				//datareader
				System.Data.SqlClient.SqlDataReader dr = gw.GetCustomer(CustomerID);
				
				//assemblier
				return CustomerAssemblier.AssembleSingleRecord(dr);
			}
			catch(Exception ex)
			{
				throw ex;
			}			
		}
		
		[WebMethod]
		public void CreateCustomer(Customer dtoCustomer)
		{
			try
			{
				//gateway
				CustomerGateway gw = new CustomerGateway();
				
				// The DTO is forwarded unchanged, and this method does no validation of its own.
				gw.InsertCustomer(dtoCustomer);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		[WebMethod]
		public void UpdateCustomer(Customer dtoCustomer)
		{
			try
			{
				//gateway
				CustomerGateway gw = new CustomerGateway();
				
				gw.UpdateCustomer(dtoCustomer);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}

		[WebMethod]
		public void DeleteCustomer(string CustomerID)
		{
			try
			{
				//gateway
				CustomerGateway gw = new CustomerGateway();
				
				gw.DeleteCustomer(CustomerID);
			}
			catch(Exception ex)
			{
				throw ex;
			}
		}
		#endregion
	}
}
