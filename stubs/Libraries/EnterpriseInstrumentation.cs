// Stand-in for Enterprise Instrumentation (Microsoft.EnterpriseInstrumentation), which no registry
// serves: an EventSource whose Raise writes the event, with its source's name and fields, to the
// console.
using System;
using System.Reflection;

namespace Microsoft.EnterpriseInstrumentation
{
	public class EventSource
	{
		private static readonly EventSource _Application = new EventSource( "Application" );
		private readonly string _Name;

		public EventSource( string name )
		{
			this._Name = name;
		}

		public static EventSource Application
		{
			get { return _Application; }
		}

		public void Raise( object eventToRaise )
		{
			string strLine = "[" + this._Name + "] " + eventToRaise.GetType().Name;
			foreach( FieldInfo field in eventToRaise.GetType().GetFields() )
				strLine += " " + field.Name + "=" + field.GetValue( eventToRaise );
			Console.WriteLine( strLine );
		}
	}
}

namespace Microsoft.EnterpriseInstrumentation.RequestTracing
{
	/// <summary>
	/// The context of a traced request, carried from call to call.
	/// </summary>
	[Serializable]
	public class RequestContext
	{
	}
}
