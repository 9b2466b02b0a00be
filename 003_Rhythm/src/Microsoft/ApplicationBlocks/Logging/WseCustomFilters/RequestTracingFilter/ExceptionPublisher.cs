using System;
using Microsoft.EnterpriseInstrumentation;
using Microsoft.ApplicationBlocks.Logging.Schema;


namespace Microsoft.ApplicationBlocks.Logging.WseCustomFilters.RequestTracingFilter
{
	/// <summary>
	/// Utility class responsible for writing out exception and information.
	/// </summary>
	public sealed class ExceptionPublisher
	{
		/// <summary>
		/// Ensure class cannot be instaniated
		/// </summary>
		private ExceptionPublisher()
		{
		}



		/// <summary>
		/// Method responsible for publishing the error message and event to EIF
		/// </summary>
		/// <param name="exception">The exception that was thrown.</param>
		public static void PublishException(Exception exception)
		{
			// Create the external error message instance
			ExternalErrorMessageEvent ev = new ExternalErrorMessageEvent();
			// The exception must not be null. Only its message reaches the raised event; the type,
			// stack trace and inner exceptions are dropped.
			ev.Message = exception.Message;
			EventSource.Application.Raise(ev);
		}
	}
}
