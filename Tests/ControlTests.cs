/*
 * Checks the HTML that the Office Web Components server controls render and the lifecycle trace of
 * instrumented web parts, and makes xUnit run this class's collection after every other one.
 * Controls are built by reflection from each theory's type, rendered to a string, and matched on
 * their object tag or their PARAM tags. Web parts have their protected OnInit invoked while the
 * console is captured, because the event source writes its lines there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web.UI;
using OWCServerControls;
using Rhythm.Framework.Instrumentation.WebParts;
using Xunit;
using Xunit.Abstractions;

// Under Mono, rendering a web control hands the test domain's configuration to System.Web, which
// does not read Tests.dll.config, so the control tests run after those that read App.config.
[assembly: TestCollectionOrderer( "Tests.ControlTestsLastOrderer", "Tests" )]

namespace Tests
{
	/// <summary>
	/// Sorts collections by whether the display name ends in .ControlTests. OrderBy puts false
	/// before true and keeps the other collections in their given order, so A.X, B.ControlTests,
	/// C.Y run as A.X, C.Y, B.ControlTests.
	/// </summary>
	public class ControlTestsLastOrderer : ITestCollectionOrderer
	{
		public IEnumerable<ITestCollection> OrderTestCollections( IEnumerable<ITestCollection> testCollections )
		{
			return testCollections.OrderBy( collection => collection.DisplayName.EndsWith( ".ControlTests" ) );
		}
	}

	/// <summary>
	/// The three web parts cover the event-source cases: a named source, an empty name and no
	/// settings attribute. The test below expects both of the last two to trace to Application.
	/// </summary>
	[WebPartInstrumentationSettings( "Orders" )]
	public class OrdersWebPart : InstrumentedWebPartBase
	{
	}

	[WebPartInstrumentationSettings( "" )]
	public class UnnamedWebPart : InstrumentedWebPartBase
	{
	}

	public class PlainWebPart : InstrumentedWebPartBase
	{
	}

	public class ControlTests
	{
		/// <summary>
		/// Renders the control's complete HTML into a string through an HtmlTextWriter over a
		/// StringWriter.
		/// </summary>
		private static string Render( OWCServerControlBase control )
		{
			StringWriter html = new StringWriter();
			control.RenderControl( new HtmlTextWriter( html ) );
			return html.ToString();
		}

		[Theory]
		[InlineData( typeof( Chart ), OfficeVersionEnum.Office2003, "clsid:0002E55D-0000-0000-C000-000000000046" )]
		[InlineData( typeof( Chart ), OfficeVersionEnum.OfficeXP, "clsid:0002E556-0000-0000-C000-000000000046" )]
		[InlineData( typeof( Chart ), OfficeVersionEnum.Office2000, "clsid:0002E500-0000-0000-C000-000000000046" )]
		[InlineData( typeof( PivotTable ), OfficeVersionEnum.Office2003, "clsid:0002E55A-0000-0000-C000-000000000046" )]
		[InlineData( typeof( PivotTable ), OfficeVersionEnum.OfficeXP, "clsid:0002E552-0000-0000-C000-000000000046" )]
		[InlineData( typeof( PivotTable ), OfficeVersionEnum.Office2000, "clsid:0002E520-0000-0000-C000-000000000046" )]
		[InlineData( typeof( SpreadSheet ), OfficeVersionEnum.Office2003, "clsid:0002E559-0000-0000-C000-000000000046" )]
		[InlineData( typeof( SpreadSheet ), OfficeVersionEnum.OfficeXP, "clsid:0002E551-0000-0000-C000-000000000046" )]
		[InlineData( typeof( SpreadSheet ), OfficeVersionEnum.Office2000, "clsid:0002E510-0000-0000-C000-000000000046" )]
		public void ObjectTagCarriesClassidOfTargetVersion( Type controlType, OfficeVersionEnum version, string classid )
		{
			// Built by reflection from the theory's type, so all three control classes run through
			// one test body.
			OWCServerControlBase control = (OWCServerControlBase)Activator.CreateInstance( controlType );
			control.TargetOfficeVersion = version;

			// Only the opening is checked: the text must start with the object tag that carries
			// the classid listed for that control and Office version.
			Assert.StartsWith( "<object classid=\"" + classid + "\">", Render( control ) );
		}

		[Theory]
		[InlineData( typeof( Chart ), "" )]
		[InlineData( typeof( PivotTable ), "" )]
		[InlineData( typeof( SpreadSheet ), "<PARAM name='EnableResize' value='0'>" )]
		public void ParamsComeInOrderAsMinusOneOrZero( Type controlType, string ownParams )
		{
			OWCServerControlBase control = (OWCServerControlBase)Activator.CreateInstance( controlType );
			// Set to false so it renders as 0 and stands apart from the two flags left at their
			// defaults, which the expected text shows as -1.
			control.DisplayToolbar = false;

			// Keeps every PARAM tag in document order and drops all text between them, so the
			// comparison sees only their order and values.
			string rendered = string.Concat( Regex.Matches( Render( control ), "<PARAM[^>]*>" ).Cast<Match>().Select( param => param.Value ) );

			// SpreadSheet's own EnableResize parameter comes ahead of the three common ones; Chart
			// and PivotTable add none.
			Assert.Equal( ownParams + "<PARAM name='AllowFiltering' value='-1'><PARAM name='AllowPropertyToolbox' value='-1'><PARAM name='DisplayToolbar' value='0'>", rendered );
		}

		[Theory]
		[InlineData( typeof( OrdersWebPart ), "Orders" )]
		[InlineData( typeof( UnnamedWebPart ), "Application" )]
		[InlineData( typeof( PlainWebPart ), "Application" )]
		public void WebPartTracesLifecycleToItsEventSource( Type webPartType, string eventSource )
		{
			Control webPart = (Control)Activator.CreateInstance( webPartType );
			// OnInit is protected on Control, so it is found by reflection and invoked directly,
			// without a page or a lifecycle around it.
			MethodInfo onInit = typeof( Control ).GetMethod( "OnInit", BindingFlags.Instance | BindingFlags.NonPublic );

			string output = RhythmTests.CaptureConsole( () => onInit.Invoke( webPart, new object[] { EventArgs.Empty } ) );

			// The line has the event source's console format, [source] EventType Field=value.
			// Message is its first field and holds the web part's full type name with the method.
			Assert.Contains( "[" + eventSource + "] TraceMessageEvent Message=Tests." + webPartType.Name + ".OnInit()", output );
		}
	}
}
