using System;
using System.Runtime.Remoting.Messaging;
using Microsoft.ApplicationBlocks.Logging.WseCustomFilters.RequestTracingFilter;
using Microsoft.EnterpriseInstrumentation.RequestTracing;
using Microsoft.Web.Services2;
using Rhythm.Framework.Instrumentation.Health;
using Rhythm.Framework.Instrumentation.Interception;
using Rhythm.Framework.Instrumentation.WSMetering;

namespace RhythmExample
{
	/// <summary>
	/// Each call to a Calculator is traced by the TraceAspect of its context.
	/// </summary>
	[Trace]
	public class Calculator : ContextBoundObject
	{
		public int Add( int a, int b )
		{
			return a + b;
		}
	}

	public class Program
	{
		public static void Main()
		{
			Console.WriteLine( "== Traced call" );
			// Called through a variable: Mono's JIT skips the context's proxy for a call made
			// straight on a new expression.
			Calculator calculator = new Calculator();
			Console.WriteLine( "2 + 3 = " + calculator.Add( 2, 3 ) );

			Console.WriteLine( "== Availability" );
			Console.WriteLine( AvailabilityUtil.GetAppAvailabilityXML( typeof( Program ).Assembly ) );

			// What WSE's pipeline does around a call: the output filter on the sending side, the
			// input filter on the receiving side.
			Console.WriteLine( "== Request trace" );
			SoapEnvelope envelope = new SoapEnvelope();
			envelope.LoadXml( "<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'><soap:Body><GetCustomers xmlns='http://tempuri.org/' /></soap:Body></soap:Envelope>" );
			CallContext.SetData( FilterConstants.CallContextSlotName, new RequestContext() );
			new OutputFilter().ProcessMessage( envelope );
			CallContext.FreeNamedDataSlot( FilterConstants.CallContextSlotName );
			Console.WriteLine( envelope.OuterXml );
			new InputFilter().ProcessMessage( envelope );
			Console.WriteLine( "Restored: " + CallContext.GetData( FilterConstants.CallContextSlotName ) );

			Console.WriteLine( "== Metering" );
			new WSMeteringInputFilter().ProcessMessage( envelope );
		}
	}
}
