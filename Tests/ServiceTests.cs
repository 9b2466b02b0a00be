/*
 * Starts the whole service with start.sh, calls it over HTTP with hand-built SOAP requests, and
 * checks both the answers and the metering lines that the running service prints to its output.
 */
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Tests
{
	public class ServiceTests
	{
		/// <summary>
		/// {0} is the method element and {1} holds its parameter elements, both in the tempuri
		/// namespace.
		/// </summary>
		private const string Envelope = "<?xml version='1.0' encoding='utf-8'?><soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body><{0} xmlns='http://tempuri.org/'>{1}</{0}></soap:Body></soap:Envelope>";

		private static string Call( string method, string parameters )
		{
			WebClient client = new WebClient();
			client.Headers[ "Content-Type" ] = "text/xml; charset=utf-8";
			// The quoted SOAPAction names the method in the same namespace as the body element.
			client.Headers[ "SOAPAction" ] = "\"http://tempuri.org/" + method + "\"";
			return client.UploadString( "http://127.0.0.1:8080/AccountService.asmx", string.Format( Envelope, method, parameters ) );
		}

		[Fact]
		public void StartedServiceAnswersSoapAndMetersTheRequest()
		{
			StringBuilder output = new StringBuilder();
			Process start = new Process { StartInfo = new ProcessStartInfo( "bash", "start.sh" )
				{ WorkingDirectory = NorthwindDatabase.Root(), UseShellExecute = false, RedirectStandardOutput = true } };
			// Output lines arrive on another thread, so every use of the builder takes its lock.
			start.OutputDataReceived += ( sender, line ) => { lock( output ) output.AppendLine( line.Data ); };
			start.Start();
			start.BeginOutputReadLine();
			try
			{
				// Waits on port 9000 and then on 8080 before the first call; 8080 is the one the
				// service URL uses.
				NorthwindDatabase.WaitForPort( 9000 );
				NorthwindDatabase.WaitForPort( 8080 );
				Call( "CreateCustomer", "<dtoCustomer><CustomerID>CHOPS</CustomerID><CompanyName>Chop-suey Chinese</CompanyName></dtoCustomer>" );

				string answer = Call( "GetCustomerByID", "<CustomerID>CHOPS</CustomerID>" );

				Assert.Contains( "<CompanyName>Chop-suey Chinese</CompanyName>", answer );
				// The expected line is the logger's format, [Category] Severity Title: Message,
				// with the request envelope exactly as it was sent.
				string metered = "[Web Services Metering] Information Web Service Metering: " + string.Format( Envelope, "GetCustomerByID", "<CustomerID>CHOPS</CustomerID>" );
				// The metering line can appear after the answer arrives, so the output is polled
				// for up to 10 s; on failure the message shows everything captured.
				Assert.True( SpinWait.SpinUntil( () => { lock( output ) return output.ToString().Contains( metered ); }, 10000 ), output.ToString() );
				// The two calls together must leave exactly two metering lines.
				lock( output ) Assert.Equal( 2, Regex.Matches( output.ToString(), Regex.Escape( "[Web Services Metering]" ) ).Count );
			}
			finally
			{
				// kill sends SIGTERM to the bash process that runs start.sh; the test then waits
				// for that process to end.
				Process.Start( "kill", "-TERM " + start.Id ).WaitForExit();
				start.WaitForExit();
			}
		}
	}
}
