using System;
using System.Data.SqlClient;
using System.Configuration;

// NOTE:  Using SqlHelper in a Data Access Gateway introduces a dependency
// on the SqlClient .NET Data Provider.  Accessing any database other
// than MSDE/SqlServer using these gateways will require that these 
// gateways be swapped to use a different .NET Data Provider.

public class SqlClientUtil 
{
	/// <summary>
	/// Opens the Northwind Connection.
	/// </summary>
	/// <returns></returns>
	public static SqlConnection NorthwindConnection() 
	{
		// A new connection is opened on every call, and the caller owns it and must close it.
		string strNorthwindConnectionString = ConfigurationSettings.AppSettings[ "NorthwindConnectionString" ];

		SqlConnection sqlcnNorthwindConnection = new SqlConnection();

		sqlcnNorthwindConnection.ConnectionString = strNorthwindConnectionString;
			
		sqlcnNorthwindConnection.Open();

		return sqlcnNorthwindConnection;	
	}

	/// <summary>
	/// Northwind Connection String
	/// </summary>
	public static string NorthwindConnectionString
	{
		get
		{
			// The value is read from the config file on every access. If the key is missing, this
			// returns null and the SqlHelper calls fail when they try to connect.
			return ConfigurationSettings.AppSettings[ "NorthwindConnectionString" ];
		}
	}
}
