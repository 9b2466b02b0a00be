using System;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;

namespace Rhythm.Framework.Instrumentation.Interception
{
	/* our context property providing a trace aspect in a chain of message sinks */
	public class TraceProperty : IContextProperty, IContributeObjectSink {
		/// <summary>
		/// Each object gets its own TraceAspect, chained ahead of the next sink.
		/// </summary>
		public IMessageSink GetObjectSink(MarshalByRefObject o, IMessageSink next) => new TraceAspect(next);
  
		/// <summary>
		/// Any context is accepted.
		/// </summary>
		public bool IsNewContextOK(Context newCtx) => true;
		public void Freeze(Context newContext) {}
		public string Name { get => "TraceProperty"; }
	}

}
