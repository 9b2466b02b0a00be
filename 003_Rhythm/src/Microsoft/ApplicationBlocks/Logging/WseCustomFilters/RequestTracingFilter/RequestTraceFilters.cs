using System;
using System.IO;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using Microsoft.EnterpriseInstrumentation.RequestTracing;
using Microsoft.Web.Services2;

namespace Microsoft.ApplicationBlocks.Logging.WseCustomFilters.RequestTracingFilter
{
	/// <summary>
	/// Reads the request trace context from the SOAP header and places it in the call context.
	/// </summary>
	public sealed class InputFilter : SoapInputFilter
	{
		public InputFilter()
		{
		}

		#region Overrides
		/// <summary>
		/// Takes the first RequestContext child that deserializes, under RequestTraceHeader
		/// elements in the EIF namespace. A child that fails to decode is skipped and the next one
		/// is tried, in this header and then in later headers.
		/// </summary>
		public override void ProcessMessage( SoapEnvelope envelope )
		{
			bool matchFound = false;

			//Check to make sure we have a valid envelope
			if (envelope == null)
				throw new ArgumentNullException("No envelope!");

			//Get all the nodes in the soap header that 
			//have the name RequestTraceHeader and the EIF namespace.
			XmlNodeList headerElements = envelope.GetElementsByTagName(FilterConstants.RequestTraceHeader, FilterConstants.EifNamespace);

			//If there are any results
			if ( null != headerElements )
			{
				foreach( XmlElement requestTraceHeaderElement in headerElements )
				{
					//if we have found the requestTraceHeader, don't bother reading the rest. There should only be one
					if (matchFound)
					{
						break;
					}

					// Headers with no child nodes are skipped.
					if( requestTraceHeaderElement.LocalName == FilterConstants.RequestTraceHeader && requestTraceHeaderElement.HasChildNodes )
					{
						XmlNodeList messageElements = requestTraceHeaderElement.ChildNodes;

						foreach( XmlElement messageElement in messageElements )
						{
							if( messageElement.LocalName == FilterConstants.RequestContext )
							{
								RequestContext requestContext = DeserializeRequestContext( messageElement.InnerText );

								if ( null == requestContext )
									continue;

								// Set the RequestContext into the CallContext.  This instance will be available on this
								// thread only (where the web service is being invoked).
								CallContext.SetData( FilterConstants.CallContextSlotName, requestContext );

								// matchFound stops the outer loop at the next header. The break
								// below only leaves this header's children.
								matchFound = true;
								break;
							}
						}
					}
				}
			}
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Returns null for null input or when decoding fails with one of the four caught exception
		/// types, which are published to EIF. Any other exception type reaches the caller.
		/// </summary>
		private RequestContext DeserializeRequestContext( string base64Context )
		{
			if (null==base64Context) 
				return null;

			RequestContext requestContext=null;
			bool completed=false;
			try
			{
				Byte [] contextBytes = Convert.FromBase64String(base64Context);
	
				using( MemoryStream memoryStream = new MemoryStream() )
				{
					memoryStream.Write( contextBytes, 0, contextBytes.Length );
					memoryStream.Position = 0;

					BinaryFormatter formatter = new BinaryFormatter();
					// Every type record in the stream passes through this binder, not only the
					// root object. A name other than RequestContext's full name throws
					// SerializationException, which is caught below, so the method returns null.
					formatter.Binder = new RequestContextBinder();
					requestContext = formatter.Deserialize(memoryStream) as RequestContext;
					
					memoryStream.Close();
				}

				completed = true;
			}
			catch(ArgumentNullException argNullException)
			{
				// Publish the exception to EIF so that it can be logged.
				ExceptionPublisher.PublishException(argNullException);
			}
			catch(FormatException formatException)
			{
				ExceptionPublisher.PublishException(formatException);
			}
			catch(SerializationException serializationException)
			{
				ExceptionPublisher.PublishException(serializationException);
			}
			catch(System.Security.SecurityException secEx)
			{
				// Publish the exception to EIF so that it can be logged.
				ExceptionPublisher.PublishException(secEx);
			}
			finally
			{
				// completed is set only after the whole block succeeds, so any caught failure
				// returns null even if requestContext was already assigned.
				if (!completed)
					requestContext=null;
			}
			
			return requestContext;
		}

		/// <summary>
		/// Lets the formatter build a RequestContext and no other type.
		/// </summary>
		private sealed class RequestContextBinder : SerializationBinder
		{
			public override Type BindToType( string assemblyName, string typeName )
			{
				if ( typeName != typeof(RequestContext).FullName )
					throw new SerializationException( "A request trace header may only hold a RequestContext, not " + typeName );

				// The sender's assemblyName is ignored. The type always resolves to RequestContext
				// as loaded here.
				return typeof(RequestContext);
			}
		}
		#endregion
	}

	/// <summary>
	/// Writes the request trace context from the call context into the SOAP header.
	/// </summary>
	public sealed class OutputFilter : SoapOutputFilter
	{
		public OutputFilter()
		{
		}

		#region Overrides
		/// <summary>
		/// A header is added only when the call context holds a RequestContext that serializes to a
		/// non-empty string. Otherwise the envelope leaves unchanged.
		/// </summary>
		public override void ProcessMessage( SoapEnvelope envelope )
		{
			//Check to make sure we have a valid envelope
			if (envelope == null)
				throw new ArgumentNullException("No envelope!");
		
			RequestContext requestContext = CallContext.GetData(FilterConstants.CallContextSlotName) as RequestContext;

			if ( null == requestContext )
				return;

			String soapContext = SerializeRequestContext(requestContext);

			if(null == soapContext)
				return;

			if (0 == soapContext.Length)
				return;

			XmlElement RequestTraceHeader = envelope.CreateElement( FilterConstants.RequestTraceHeader, FilterConstants.EifNamespace );
		
			// Base64 text contains only letters, digits, '+', '/' and '=', so it can be placed in
			// InnerXml without escaping.
			RequestTraceHeader.InnerXml = FilterConstants.RequestContextElementStart + soapContext + FilterConstants.RequestContextElementEnd;

			envelope.CreateHeader().AppendChild( RequestTraceHeader );
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Returns an empty string for a null context or a caught failure, and the caller then
		/// writes no header. Other exception types propagate.
		/// </summary>
		private string SerializeRequestContext( RequestContext context )
		{
			if (null==context)
				return string.Empty;

			String contextSerialized = string.Empty;
			bool completed=false;
			try
			{
				using( MemoryStream memoryStream = new MemoryStream() )
				{
					BinaryFormatter formatter = new BinaryFormatter();
					formatter.Serialize( memoryStream, context );

					byte [] contextBytes = memoryStream.ToArray();
					contextSerialized = Convert.ToBase64String(contextBytes);

					memoryStream.Close();
				}
				completed = true;
			}
			catch(ArgumentNullException argNullException)
			{
				// Publish the exception to EIF so that it can be logged.
				ExceptionPublisher.PublishException(argNullException);
			}
			catch(FormatException formatException)
			{
				ExceptionPublisher.PublishException(formatException);
			}
			catch(SerializationException serializationException)
			{
				ExceptionPublisher.PublishException(serializationException);
			}
			catch(System.Security.SecurityException secEx)
			{
				// Publish the exception to EIF so that it can be logged.
				ExceptionPublisher.PublishException(secEx);
			}
			finally
			{
				if (!completed)
					contextSerialized=String.Empty;
			}
			
			return contextSerialized;
		}
		#endregion
	}
}
