// Stand-in for the Logging Application Block's event schema
// (Microsoft.ApplicationBlocks.Logging.Schema), which no registry serves: the events that the
// project raises, with the fields that it sets.
namespace Microsoft.ApplicationBlocks.Logging.Schema
{
	public enum LogLevel
	{
		Info
	}

	public class ExternalErrorMessageEvent
	{
		public string Message;
	}

	public class TraceCallReturnEvent
	{
		public string MemberSignature;
		public string Arguments;
		public string SoftwareElement;
	}

	public class TraceMessageEvent
	{
		public string Message;
		public LogLevel EventPublishLogLevel;
	}
}
