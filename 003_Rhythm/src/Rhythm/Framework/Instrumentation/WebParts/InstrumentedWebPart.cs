/*
 * SharePoint web part base class that raises an Enterprise Instrumentation trace event at each
 * page lifecycle step it overrides. A derived part may carry
 * WebPartInstrumentationSettingsAttribute to name its event source. The EventSource property reads
 * that attribute on first use, then creates and caches the source. Every override raises a
 * TraceMessageEvent through that source before calling the base handler.
 */
using System;
using Microsoft.ApplicationBlocks.Logging.Schema;
using Microsoft.EnterpriseInstrumentation;
using System.Web.UI;
using Microsoft.SharePoint.WebPartPages;
using System.Xml.Serialization;
using System.ComponentModel;

namespace Rhythm.Framework.Instrumentation.WebParts
{
	/// <summary>
	/// Summary description for InstrumentedWebPart.
	/// </summary>
	[ XmlRoot(Namespace="WebPartInstrumentation")]
	[ ToolboxData("<{0}:InstrumentedWebPartBase runat=server></{0}:InstrumentedWebPartBase>") 
	]
	public class InstrumentedWebPartBase: WebPart
	{
		private string _EventSourceName = DEFAULT_EVENTSOURCE_NAME;
		private Microsoft.EnterpriseInstrumentation.EventSource _EventSource = null;
		private const string	DEFAULT_EVENTSOURCE_NAME = "Application";

		public InstrumentedWebPartBase()
		{
		}

		/// <summary>
		/// Gets the configured event source name.
		/// </summary>
		[ WebPartStorage(Storage.None),
				Browsable(false)
		]
		public Microsoft.EnterpriseInstrumentation.EventSource EventSource
		{
			get
			{
				// Built once and cached, so later calls reuse the same source; a value set through
				// the setter replaces it, and the attribute is then not read.
				if (this._EventSource==null)
				{
					// Inherit is false, so only an attribute declared on the concrete derived type
					// counts, not one on a base class.
					System.Object[] attributes = this.GetType().GetCustomAttributes(typeof(WebPartInstrumentationSettingsAttribute), false);
					_EventSourceName = DEFAULT_EVENTSOURCE_NAME;
					if (attributes.Length > 0)
					{
						WebPartInstrumentationSettingsAttribute attrib = (WebPartInstrumentationSettingsAttribute)attributes[0];
						// An empty name keeps the default, so a part marked with an empty event
						// source name still uses the Application source.
						if (attrib.EventSourceName.Length>0)
							_EventSourceName = attrib.EventSourceName;
					}

					_EventSource = new Microsoft.EnterpriseInstrumentation.EventSource(_EventSourceName);
				}
				return _EventSource;
			}
			set
			{
				this._EventSource = value;
			}
		}

		/// <summary>
		/// The event is raised before the base call, so it comes before anything the base handler
		/// does.
		/// </summary>
		protected override void OnDataBinding(EventArgs e)
		{
			EventSource.Raise(CreateTraceMessageEvent("OnDataBinding"));
			base.OnDataBinding (e);
		}

		protected override void OnInit(EventArgs e)
		{
			EventSource.Raise(CreateTraceMessageEvent("OnInit"));
			base.OnInit (e);
		}

		protected override void OnLoad(EventArgs e)
		{
			EventSource.Raise(CreateTraceMessageEvent("OnLoad"));
			base.OnLoad (e);
		}

		protected override void OnPreRender(EventArgs e)
		{
			EventSource.Raise(CreateTraceMessageEvent("OnPreRender"));
			base.OnPreRender (e);
		}

		protected override void OnUnload(EventArgs e)
		{
			EventSource.Raise(CreateTraceMessageEvent("OnUnload"));
			base.OnUnload (e);
		}

		private TraceMessageEvent CreateTraceMessageEvent(string strMethodName)
		{
			// Create the trace message event instance
			TraceMessageEvent evTrace = new TraceMessageEvent();
			// Full type name plus the handler name, for example MyParts.NewsPart.OnLoad().
			evTrace.Message = this.GetType().FullName+"."+strMethodName+"()";

			// opt-out of publishing
			evTrace.EventPublishLogLevel = LogLevel.Info;
			return evTrace;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class WebPartInstrumentationSettingsAttribute: Attribute
	{
		/// <summary>
		/// Empty by default, which the EventSource getter treats as no name given.
		/// </summary>
		private string _EventSourceName ="";

		public WebPartInstrumentationSettingsAttribute()
		{
		}

		public WebPartInstrumentationSettingsAttribute(string EventSourceName)
		{
			this._EventSourceName = EventSourceName;
		}

		public string EventSourceName
		{
			get
			{
				return this._EventSourceName;
			}
			set
			{
				this._EventSourceName = value;
			}
		}

		
	}
}
