/*
 * ASP.NET SOAP extension that logs the raw text of each message just before it is deserialized,
 * through the Enterprise Library Logger. Putting MeteringExtensionAttribute on a web method
 * selects this extension. The framework passes the attribute's Category through GetInitializer
 * into Initialize, then calls ChainStream, and then calls ProcessMessage once per stage.
 * ProcessMessage reads the stream kept by ChainStream, and only at the BeforeDeserialize stage.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Rhythm.Framework.Instrumentation.WSMetering
{
	/// <summary>
	/// Summary description for SOAPMessageLoggerClass.
	/// </summary>
	public class MeteringExtension : SoapExtension
	{
		private Stream m_strmOldStream;
		private Stream m_strmNewStream;

        private string _Category = "";

		#region Overrides for SOAPExtension

		public override Stream ChainStream(Stream stream)
		{
			m_strmOldStream = stream;
			return stream;
		}


		/// <summary>
		/// Per-method initializer: the attribute's Category string, which Initialize later casts
		/// back to string.
		/// </summary>
		public override object GetInitializer(LogicalMethodInfo methodInfo, SoapExtensionAttribute attribute) 
		{ 
			return ((MeteringExtensionAttribute)attribute).Category; 
		}


		/// <summary>
		/// When the extension is configured for a whole service type, the service type's namespace
		/// becomes the category.
		/// </summary>
		public override object GetInitializer(Type WebServiceType) 
		{ 
			return WebServiceType.Namespace;
		}

		public override void Initialize(object initializer) 
		{ 
			// Retrieve the config object from the initializer and save it locally for later use.
            _Category = (string)initializer;
		}


		public override void ProcessMessage(SoapMessage message)
		{
			Rhythm.Framework.Instrumentation.LogEntries.WSMeteringLogEntry wme = 
				new Rhythm.Framework.Instrumentation.LogEntries.WSMeteringLogEntry();
			switch (message.Stage)
			{
				case SoapMessageStage.BeforeSerialize:
					break;
				case SoapMessageStage.AfterSerialize:
					break;
				case SoapMessageStage.BeforeDeserialize:
					// Reads the whole message, then rewinds the same stream to 0 so the framework
					// can still deserialize it from the start; this needs a seekable stream.
					StreamReader reader = new StreamReader(m_strmOldStream);
					wme.Message = reader.ReadToEnd();
					m_strmOldStream.Position = 0;
					Logger.Write(wme);
					break;
				case SoapMessageStage.AfterDeserialize:
					break;
				default:
					throw new Exception("invalid stage");
			}
		}






		private void Copy(Stream strmInput, Stream strmOutput)
		{
			TextReader reader = new StreamReader(strmInput);
			TextWriter  writer = new StreamWriter(strmOutput);
			writer.WriteLine(reader.ReadToEnd());
			writer.Flush();
		}

		#endregion
	}


	[AttributeUsage(AttributeTargets.Method)]
	public class MeteringExtensionAttribute : SoapExtensionAttribute 
	{
		private int priority;

		private string _Category ;

		public MeteringExtensionAttribute()
		{
		}

		public MeteringExtensionAttribute(string Category)
		{
			this._Category = Category;
		}

		public override Type ExtensionType 
		{
			get { return typeof(MeteringExtension); }
		}
		public override int Priority 
		{
			get { return priority; }
			set { priority = value; }
		}

		public string Category 
		{
			get { return _Category; }
			set { this._Category = value; }
		}
	}
}
