using System;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Activation;
using Microsoft.ApplicationBlocks.Logging.Schema;
using Microsoft.EnterpriseInstrumentation;

namespace Rhythm.Framework.Instrumentation.Interception
{

/// <summary>
/// TraceProperty creates one sink per object. m_typeAndName holds the name from the latest
/// Preprocess on that object, and Trace prints it.
/// </summary>
public class TraceAspect: IMessageSink {
	private IMessageSink m_next;
	private string m_typeAndName;

	/* construct TraceAspect and save next message sink in chain  */
	public TraceAspect(IMessageSink next) => m_next = next;

	/* implement IMessageSink.NextSink to provide access to next sink in chain  */
	public IMessageSink NextSink { get => m_next; }

	/* synchronously process message */
	public IMessage SyncProcessMessage(IMessage msg) {
		Preprocess(msg);
		// Preprocess must run before the call so the method being called can find this aspect in
		// the call context and trace under the right name.
		IMessage retMsg = m_next.SyncProcessMessage(msg);
		PostProcess(msg, retMsg);
		return retMsg;
	}

	public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink) {
		// Only synchronous calls are supported. Every asynchronous message throws.
		throw new InvalidOperationException();
	}

	/* name for our context property */
	public static string ContextName { get => "CallTrace"; }

	/* we process IMethodCallMessages here to find out about method signature and 
	 * pass our TraceAspect context along the logical call context */
	private void Preprocess(IMessage msg) {
		if (!(msg is IMethodMessage)) return;
		IMethodMessage mcm = msg as IMethodMessage;
		Type type = Type.GetType(mcm.TypeName);
		m_typeAndName = type.Name + "." + mcm.MethodName;

		/* trace arguments of method call */
		Console.Write("PreProcessing: " + m_typeAndName + "(");
		for (int i=0; i<mcm.ArgCount; i++) {
			if (i > 0) Console.Write(", ");
			Console.Write(mcm.GetArgName(i) + "= " + mcm.GetArg(i));
		}
		Console.WriteLine(")");

		/* pass our trace aspect along the logical call context */
		mcm.LogicalCallContext.SetData(ContextName, this);
	}

	/// <summary>
	/// Called from inside the intercepted method after it fetches this aspect under ContextName.
	/// </summary>
	public void Trace(string s) => Console.WriteLine("During: " + m_typeAndName + ": " + s);

	private void PostProcess(IMessage msg, IMessage msgReturn) {
		string arguments = "";
		string returnValue = "";
		string returnType = "";

		// Only calls that return without an exception raise a TraceCallReturnEvent. A call that
		// threw raises nothing.
		if (msg is IMethodMessage && msgReturn is IMethodReturnMessage) {
			IMethodReturnMessage mrm = (IMethodReturnMessage)msgReturn;
			Exception e = mrm.Exception;
		
			if (e == null) { /* processing of method result if no error */
				returnType = mrm.MethodName+"->"+mrm.MethodSignature.ToString();

				if (mrm.OutArgCount > 0) {
					arguments = "out parameters[";
					for (int i=0; i<mrm.OutArgCount; i++)  {
						if (i > 0) arguments += ", ";
						arguments += mrm.GetOutArgName(i) + "= " + mrm.GetOutArg(i);
					}
					arguments += "]";
				}
				if (mrm.ReturnValue != null && mrm.ReturnValue.GetType() != typeof(void))
					returnValue += "returned [" + mrm.ReturnValue + "]";

				// WIRE IN EIF
				// Create the trace call return event instance
				TraceCallReturnEvent ev = new TraceCallReturnEvent();
				// Holds the method name only, so overloads of one method look the same in the
				// event.
				ev.MemberSignature = mrm.MethodName;

				ev.Arguments = arguments;

				// We can't know which exact software element calls this, because this is managed AOP code that
                // will occur for all executable that use the DLL.
				ev.SoftwareElement = "";

				EventSource.Application.Raise(ev);
			}
		}
	}

}
}
