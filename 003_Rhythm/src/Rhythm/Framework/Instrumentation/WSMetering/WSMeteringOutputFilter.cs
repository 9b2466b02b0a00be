using System;
using System.IO;
using Microsoft.Web.Services2;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Rhythm.Framework.Instrumentation.WSMetering
{
	public sealed class WSMeteringOutputFilter : SoapOutputFilter
	{
		public WSMeteringOutputFilter()
		{
		}
        
		/// <summary>
		/// Logs the whole outgoing envelope as it stands at this point in the output pipeline. The
		/// envelope is not changed.
		/// </summary>
		public override void ProcessMessage(SoapEnvelope envelope)
		{
		
			//Check to make sure we have a valid envelope
			if (envelope == null)
				throw new ArgumentNullException("No envelope!");
            
			//Create a memory stream
			MemoryStream stXml = new MemoryStream();

			//Save the XML document to the stream
			envelope.Save(stXml);
			stXml.Flush();
			// Save leaves the position at the end. Without rewinding, ReadToEnd returns an empty
			// string.
			stXml.Position =0;
			StreamReader reader = new StreamReader(stXml);
            
			Rhythm.Framework.Instrumentation.LogEntries.WSMeteringLogEntry wme = 
				new Rhythm.Framework.Instrumentation.LogEntries.WSMeteringLogEntry();
			wme.SOAPMessage = reader.ReadToEnd();
			Logger.Write(wme);
		}

	}
}
