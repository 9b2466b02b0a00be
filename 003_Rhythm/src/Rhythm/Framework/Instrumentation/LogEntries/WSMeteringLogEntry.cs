/*
 * Log entry preset with the metering category, Information severity and a fixed title. Its
 * SOAPMessage property reads and writes the base Message text, so setting either one changes both.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Rhythm.Framework.Instrumentation.LogEntries
{
	/// <summary>
	/// Summary description for ApplicationLogEntry.
	/// </summary>
	public class WSMeteringLogEntry: LogEntry
	{
		#region constructors
        
		public WSMeteringLogEntry()
		{
			base.Category = "Web Services Metering";
            base.Severity = Severity.Information;
			base.Title = "Web Service Metering";
			base.Message = this.SOAPMessage;
		}
		#endregion 

		#region properties
		public string SOAPMessage
		{
			set
			{
				base.Message = value;
			}
			get
			{
				return base.Message;
			}
		}

        
		#endregion

	}
}
