/*
 * Exercises the instrumentation framework: the Trace aspect on a context-bound class, the
 * availability XML, the three XML forms of a data class, the request-tracing SOAP filters and the
 * metering filters. The tracing filters move a RequestContext between the call context and a SOAP
 * header: the output filter writes it, the input filter restores it or publishes an error. Most
 * checks capture console text through CaptureConsole and search it, because events and log entries
 * go there.
 */
using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using Microsoft.ApplicationBlocks.Logging.WseCustomFilters.RequestTracingFilter;
using Microsoft.EnterpriseInstrumentation.RequestTracing;
using Microsoft.Web.Services2;
using Rhythm.Framework.Instrumentation.Health;
using Rhythm.Framework.Instrumentation.Interception;
using Rhythm.Framework.Instrumentation.WSMetering;
using Rhythm.Framework.Serialization;
using Xunit;

// The stand-ins write events and log entries to the console, which the tests capture.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The Trace attribute on a ContextBoundObject routes each call through the context's
	/// interception, which prints the arguments and raises a return event.
	/// </summary>
	[Trace]
	public class TracedCalculator : ContextBoundObject
	{
		/// <summary>
		/// The out parameter lets the test see whether the return event lists out parameters.
		/// </summary>
		public int Divide( int dividend, int divisor, out int remainder )
		{
			remainder = dividend % divisor;
			return dividend / divisor;
		}
	}

	/// <summary>
	/// The base class supplies the XML forms; Product gives one known element to look for.
	/// </summary>
	public class Order : SerializeableDataClassBase
	{
		public string Product = "Chai";
	}

	[Serializable]
	public class DeserializedProbe
	{
		/// <summary>
		/// The field is static, so the test can read it after the filter runs. It turns true only
		/// if an instance is actually deserialized.
		/// </summary>
		public static bool Built;

		[OnDeserialized]
		private void OnDeserialized( StreamingContext context )
		{
			Built = true;
		}
	}

	public class RhythmTests
	{
		/// <summary>
		/// {0} is filled with an optional Header placed before the Body.
		/// </summary>
		private const string Envelope = "<soap:Envelope xmlns:soap='http://schemas.xmlsoap.org/soap/envelope/'>{0}<soap:Body><GetCustomers xmlns='http://tempuri.org/' /></soap:Body></soap:Envelope>";

		/// <summary>
		/// Swaps Console.Out for a StringWriter and restores it in finally, so later output still
		/// reaches the console when the action throws. Returns only the text written during the
		/// action.
		/// </summary>
		public static string CaptureConsole( Action action )
		{
			TextWriter console = Console.Out;
			StringWriter captured = new StringWriter();
			Console.SetOut( captured );
			try
			{
				action();
			}
			finally
			{
				Console.SetOut( console );
			}
			return captured.ToString();
		}

		private static SoapEnvelope CreateEnvelope( string header )
		{
			SoapEnvelope envelope = new SoapEnvelope();
			envelope.LoadXml( string.Format( Envelope, header ) );
			return envelope;
		}

		private static SoapEnvelope CreateTraceHeaderEnvelope( string requestContext )
		{
			// Builds the header that the input filter reads: a RequestContext element in the EIF
			// namespace whose text is the given string.
			return CreateEnvelope( "<soap:Header><RequestTraceHeader xmlns='" + FilterConstants.EifNamespace + "'><RequestContext>" + requestContext + "</RequestContext></RequestTraceHeader></soap:Header>" );
		}

		[Fact]
		public void TracedCallPrintsArgumentsAndRaisesReturnEventWithOutParameters()
		{
			TracedCalculator calculator = new TracedCalculator();
			int remainder = 0;
			// 7 / 2 returns 3 and sets the remainder to 1; the lambda writes the captured local
			// through out.
			string output = CaptureConsole( () => calculator.Divide( 7, 2, out remainder ) );

			Assert.Equal( 1, remainder );
			Assert.Contains( "PreProcessing: TracedCalculator.Divide(dividend= 7, divisor= 2", output );
			// The return event reports out parameters by name with their values, here remainder=
			// 1.
			Assert.Contains( "[Application] TraceCallReturnEvent MemberSignature=Divide Arguments=out parameters[remainder= 1]", output );
		}

		[Fact]
		public void AvailabilityXmlNamesAssemblyAndMachine()
		{
			XmlDocument availability = new XmlDocument();
			availability.LoadXml( AvailabilityUtil.GetAppAvailabilityXML( typeof( RhythmTests ).Assembly ) );
			XmlNamespaceManager names = new XmlNamespaceManager( availability.NameTable );
			// XPath needs a prefix to match elements in a namespace, so the prefix a is bound to
			// the document's namespace.
			names.AddNamespace( "a", "http://tempuri.org/AppAvailability.xsd" );

			// The name is the assembly's simple name, Tests.
			Assert.Equal( "Tests", availability.SelectSingleNode( "/a:AppAvailability/a:AssemblyInfo/a:Name", names ).InnerText );
			Assert.Equal( Environment.MachineName, availability.SelectSingleNode( "/a:AppAvailability/a:General/a:MachineName", names ).InnerText );
		}

		[Fact]
		public void DataClassGivesItsThreeXmlForms()
		{
			Order order = new Order();

			// The same data must appear in all three forms: the string, the XmlDocument and the
			// stream.
			Assert.Contains( "<Product>Chai</Product>", order.GetXml() );
			Assert.Equal( "Chai", order.GetXmlDocument().DocumentElement[ "Product" ].InnerText );
			Assert.Contains( "<Product>Chai</Product>", new StreamReader( order.GetXmlStream() ).ReadToEnd() );
		}

		[Fact]
		public void RequestContextTravelsInHeaderAndIsRestored()
		{
			SoapEnvelope envelope = CreateEnvelope( "" );
			CallContext.SetData( FilterConstants.CallContextSlotName, new RequestContext() );
			new OutputFilter().ProcessMessage( envelope );
			// The slot is freed before the input filter runs, so any context found afterwards must
			// have come from the header.
			CallContext.FreeNamedDataSlot( FilterConstants.CallContextSlotName );

			new InputFilter().ProcessMessage( envelope );

			// The header was inserted ahead of the Body.
			Assert.Equal( "Header", envelope.DocumentElement.FirstChild.LocalName );
			Assert.IsType<RequestContext>( CallContext.GetData( FilterConstants.CallContextSlotName ) );
			// Freeing the slot again keeps later tests on this thread starting with no context;
			// the test at 448 expects the slot empty.
			CallContext.FreeNamedDataSlot( FilterConstants.CallContextSlotName );
		}

		[Fact]
		public void OutputFilterWithoutContextAddsNoHeader()
		{
			SoapEnvelope envelope = CreateEnvelope( "" );

			new OutputFilter().ProcessMessage( envelope );

			// With no context in the slot, the filter adds no header and the Body stays the first
			// child.
			Assert.Equal( "Body", envelope.DocumentElement.FirstChild.LocalName );
		}

		[Fact]
		public void BadRequestContextIsPublishedAsErrorAndNotRestored()
		{
			// Text that is not base64 must produce an error event on the Application source and
			// leave the slot empty.
			SoapEnvelope envelope = CreateTraceHeaderEnvelope( "not base64!" );

			string output = CaptureConsole( () => new InputFilter().ProcessMessage( envelope ) );

			Assert.Contains( "[Application] ExternalErrorMessageEvent Message=", output );
			Assert.Null( CallContext.GetData( FilterConstants.CallContextSlotName ) );
		}

		[Fact]
		public void RequestTraceHeaderBuildsNoTypeButRequestContext()
		{
			MemoryStream probe = new MemoryStream();
			// The header carries a valid BinaryFormatter payload of a type other than
			// RequestContext. The test expects it to be refused before any instance is built, so
			// OnDeserialized never runs.
			new BinaryFormatter().Serialize( probe, new DeserializedProbe() );
			SoapEnvelope envelope = CreateTraceHeaderEnvelope( Convert.ToBase64String( probe.ToArray() ) );

			string output = CaptureConsole( () => new InputFilter().ProcessMessage( envelope ) );

			Assert.False( DeserializedProbe.Built );
			Assert.Contains( "[Application] ExternalErrorMessageEvent Message=", output );
		}

		[Fact]
		public void FiltersRefuseNullEnvelope()
		{
			Assert.Throws<ArgumentNullException>( () => new InputFilter().ProcessMessage( null ) );
			Assert.Throws<ArgumentNullException>( () => new OutputFilter().ProcessMessage( null ) );
		}

		[Theory]
		[InlineData( typeof( WSMeteringInputFilter ) )]
		[InlineData( typeof( WSMeteringOutputFilter ) )]
		public void MeteringFilterLogsWholeEnvelope( Type filterType )
		{
			SoapEnvelope envelope = CreateEnvelope( "" );
			object filter = Activator.CreateInstance( filterType );

			// ProcessMessage is called by reflection because the input and output filters share no
			// common base type.
			string output = CaptureConsole( () => filterType.GetMethod( "ProcessMessage" ).Invoke( filter, new object[] { envelope } ) );

			// Splitting on the marker gives two parts for exactly one log entry: the text before
			// it and the entry itself.
			string[] entries = output.Split( new[] { "[Web Services Metering]" }, StringSplitOptions.None );
			Assert.Equal( 2, entries.Length );
			Assert.Contains( "<soap:Envelope", entries[1] );
			// The Body's inner XML must also appear, so the whole envelope is logged and not only
			// its outer tag.
			Assert.Contains( envelope.DocumentElement[ "soap:Body" ].InnerXml, entries[1] );
		}
	}
}
