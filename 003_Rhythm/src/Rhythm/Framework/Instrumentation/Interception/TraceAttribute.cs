/*
 * Class-level context attribute that adds a TraceProperty to each new context, so calls into
 * instances pass through a TraceAspect sink.
 */
using System;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Activation;

namespace Rhythm.Framework.Instrumentation.Interception
{
	[AttributeUsage(AttributeTargets.Class)]
	public class TraceAttribute : ContextAttribute {
		public TraceAttribute() : base("TraceAttribute") {
		}
	
		public override void GetPropertiesForNewContext(IConstructionCallMessage ctorMsg) 
			=> ctorMsg.ContextProperties.Add(new TraceProperty());
	}
}
