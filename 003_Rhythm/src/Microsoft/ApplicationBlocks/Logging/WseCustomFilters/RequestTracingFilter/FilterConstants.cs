using System.Diagnostics;
using System.Runtime.Remoting.Messaging;
using Microsoft.Web.Services2;

namespace Microsoft.ApplicationBlocks.Logging.WseCustomFilters.RequestTracingFilter
{
	/// <summary>
	/// Summary description for FilterConstants.
	/// </summary>
	public struct FilterConstants
	{
		// Register the filter in the policy pipeline for both the input and output:
		//     You MUST have an outputMessageFilterProcessing element for both text and xml if sending text messages to the server!
		//	    (i.e. if the server handles both xml and text)
		//		You should have multiple filters in the pipeline if you wish to compress and encrypt.  In that case, you want to 
		//		place the compressing input filter first, and the encrypting input filter second.  Opposite for the output filters.
		//		.NET has compression and encryption filters that work with compatible .NET filters.
		//	    You want to compress first since the compression filter won't be able to compress encrypted messages.
	
		public const string RequestTraceHeader	 = "RequestTraceHeader";
		public const string RequestContext = "RequestContext";
		/// <summary>
		/// These tags wrap the base64 context inside the header. InputFilter finds the child by
		/// local name RequestContext, so the tags must keep that name.
		/// </summary>
		public const string RequestContextElementStart = "<RequestContext>";
		public const string RequestContextElementEnd = "</RequestContext>";
		public const string EifNamespace = "http://www.microsoft.com/schema/EnterpriseInstrumentation/v1";
		/// <summary>
		/// InputFilter stores the RequestContext under this slot name and OutputFilter reads it
		/// back, so both must use this exact string.
		/// </summary>
		public const string CallContextSlotName = "Request Trace Context {9019D60C-FBC0-41a6-92A3-D9ABDFD8B827}";
	}
}
