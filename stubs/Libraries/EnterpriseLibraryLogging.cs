// Stand-in for Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging), which no
// registry serves: a LogEntry and a Logger that writes each entry to the console.
using System;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
	public enum Severity
	{
		Information
	}

	public class LogEntry
	{
		public string Category;
		public Severity Severity;
		public string Title;
		public string Message;
	}

	public class Logger
	{
		private Logger()
		{
		}

		public static void Write( LogEntry log )
		{
			Console.WriteLine( "[" + log.Category + "] " + log.Severity + " " + log.Title + ": " + log.Message );
		}
	}
}
