// Stand-in for SharePoint's web part base (Microsoft.SharePoint.WebPartPages). SharePoint is a host
// program and is not rebuilt: a WebPart here is a plain ASP.NET control placed on a page.
using System;

namespace Microsoft.SharePoint.WebPartPages
{
	public class WebPart : System.Web.UI.Control
	{
	}

	public enum Storage
	{
		None
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class WebPartStorageAttribute : Attribute
	{
		public WebPartStorageAttribute( Storage storage )
		{
		}
	}
}
