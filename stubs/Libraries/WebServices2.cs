// Stand-in for WSE 2.0 (Microsoft.Web.Services2), which no registry serves: the SOAP envelope and
// the filter bases that the project's filters derive from. The pipeline that runs the filters is
// not rebuilt; a caller runs them on an envelope itself.
using System.Xml;

namespace Microsoft.Web.Services2
{
	public class SoapEnvelope : XmlDocument
	{
		/// <summary>
		/// Returns the envelope's Header element, adding it before the Body where there is none.
		/// </summary>
		public XmlElement CreateHeader()
		{
			XmlElement envelope = this.DocumentElement;
			XmlElement header = envelope[ "Header", envelope.NamespaceURI ];
			if( header == null )
				header = (XmlElement)envelope.InsertBefore( CreateElement( envelope.Prefix, "Header", envelope.NamespaceURI ), envelope[ "Body", envelope.NamespaceURI ] );
			return header;
		}
	}

	public abstract class SoapInputFilter
	{
		public abstract void ProcessMessage( SoapEnvelope envelope );
	}

	public abstract class SoapOutputFilter
	{
		public abstract void ProcessMessage( SoapEnvelope envelope );
	}
}
