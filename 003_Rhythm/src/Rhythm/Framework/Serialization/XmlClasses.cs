/*
 * Turns objects into XML with XmlSerializer and returns it as a string, an XmlDocument or a stream
 * rewound to position 0. SerializeableDataClassBase serializes its own runtime type for derived
 * data classes, while XmlSerializerUtil does the same for any object. In each class one form feeds
 * the others: GetXml in the base class and GetXmlStream in the utility.
 */
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace Rhythm.Framework.Serialization
{
	/// <summary>
	/// This base class derive from ISerializeable dataclasses
	/// 	http://msdn2.microsoft.com/en-us/library/aa302326.aspx
	/// </summary>
	public class SerializeableDataClassBase
	{
		
		public SerializeableDataClassBase()
		{
		}

		public string GetXml()
		{
			// Uses GetType rather than the declared type, so derived fields are written and the
			// root element is named after the derived class.
			XmlSerializer xSer = new XmlSerializer(this.GetType());
			MemoryStream stXml = new MemoryStream();
			xSer.Serialize(stXml, this);
			stXml.Flush();
			stXml.Position =0;
			StreamReader reader = new StreamReader(stXml);
			return reader.ReadToEnd();
		}

		public XmlDocument GetXmlDocument()
		{
			XmlDocument doc = new XmlDocument();
			string strXml = this.GetXml();
			doc.LoadXml(strXml);
			return doc;
		}

		public System.IO.Stream GetXmlStream()
		{
			string strXml = this.GetXml();
			System.IO.MemoryStream  memstream = new System.IO.MemoryStream();
			System.IO.StreamWriter st = new System.IO.StreamWriter(memstream);
			st.Write(strXml);
			st.Flush();
			memstream.Position = 0;
			memstream.Flush();
			return memstream;
		}


	}

	public class XmlSerializerUtil
	{
		public XmlSerializerUtil()
		{
		}

		public static System.IO.Stream GetXmlStream(object obj)
		{
			XmlSerializer xSer = new XmlSerializer(obj.GetType());
			MemoryStream stXml = new MemoryStream();
			xSer.Serialize(stXml, obj);
			stXml.Flush();
			// Rewound so callers read from the start; the caller owns the returned stream and
			// closes it.
			stXml.Position =0;
			return stXml;
		}
		
		public static string GetXml(object obj)
		{
			System.IO.Stream stXml = GetXmlStream(obj);
			StreamReader reader = new StreamReader(stXml);
			string strXml = reader.ReadToEnd();
			stXml.Close();
			return strXml;
		}

		public static XmlDocument GetXmlDocument(object obj)
		{
			System.IO.Stream stXml = GetXmlStream(obj);
			XmlDocument doc = new XmlDocument();
			doc.Load(stXml);
			stXml.Close();
			return doc;
		}

	}

}
