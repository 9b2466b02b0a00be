/*
 * Renders an HTML object element for a chart component. It inherits the object tag, the version
 * property and the three toolbar and filter PARAM children from OWCServerControlBase, and adds
 * only the classid attribute.
 */
using System.Web.UI;
using System.ComponentModel;

namespace OWCServerControls
{
	/// <summary>
	/// Summary description for Chart.
	/// </summary>
	[
	DefaultProperty("TargetOfficeVersion"),
	ToolboxData("<{0}:Chart runat=server></{0}:Chart>")
	]
	public class Chart : OWCServerControlBase
	{
		#region Class Constants
		private const string CLSID_OFFICE_9_CHART       = "clsid:0002E500-0000-0000-C000-000000000046";
		private const string CLSID_OFFICE_10_CHART      = "clsid:0002E556-0000-0000-C000-000000000046";
		private const string CLSID_OFFICE_11_CHART      = "clsid:0002E55D-0000-0000-C000-000000000046";
		#endregion Class Constants

		#region Overrides
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			// The base attributes, such as id and style, are queued first, so classid comes after
			// them on the rendered tag.
			base.AddAttributesToRender(writer);
			// Office2003 and OfficeXP each get their own constant. Office2000, or any other value
			// cast into the enum, falls through to the office 9 class ID.
			if (this.TargetOfficeVersion == OfficeVersionEnum.Office2003)
				writer.AddAttribute("classid", CLSID_OFFICE_11_CHART);
			else if (this.TargetOfficeVersion == OfficeVersionEnum.OfficeXP)
				writer.AddAttribute("classid", CLSID_OFFICE_10_CHART);
			else
				writer.AddAttribute("classid", CLSID_OFFICE_9_CHART);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Adds nothing here; the base writes the PARAM elements.
			base.RenderContents(writer);
		}
		#endregion Overrides
	}
}
