/*
 * Renders an object element for a pivot table component, picking its classid from
 * TargetOfficeVersion and reusing the base class's PARAM output. A designer replaces failed or
 * empty design-time HTML with error or placeholder HTML. SpreadSheet also uses this designer
 * through its Designer attribute.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.ComponentModel;

namespace OWCServerControls
{

	[
	DefaultProperty("TargetOfficeVersion"),
	Designer(typeof(OWCServerControls.PivotTableDesigner)),
	ToolboxData("<{0}:PivotTable runat=server></{0}:PivotTable>")
	]
	public class PivotTable : OWCServerControlBase
	{
		#region Class Constants
		private const string CLSID_OFFICE_9_PIVOTTABLE  = "clsid:0002E520-0000-0000-C000-000000000046";
		private const string CLSID_OFFICE_10_PIVOTTABLE = "clsid:0002E552-0000-0000-C000-000000000046";
		private const string CLSID_OFFICE_11_PIVOTTABLE = "clsid:0002E55A-0000-0000-C000-000000000046";

		#endregion Class Constants

		#region Overrides
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			// Only Office2003 and OfficeXP are matched explicitly; every other value gets the
			// office 9 class ID.
			if (this.TargetOfficeVersion == OfficeVersionEnum.Office2003)
				writer.AddAttribute("classid", CLSID_OFFICE_11_PIVOTTABLE);
			else if (this.TargetOfficeVersion == OfficeVersionEnum.OfficeXP)
				writer.AddAttribute("classid", CLSID_OFFICE_10_PIVOTTABLE);
			else
				writer.AddAttribute("classid", CLSID_OFFICE_9_PIVOTTABLE);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			base.RenderContents(writer);
		}
		#endregion Overrides
	}

	#region OWC Designer

	public class PivotTableDesigner : ControlDesigner
	{
		public override string GetDesignTimeHtml()
		{
			string s = "";
			// A thrown exception is turned into the error HTML rather than propagating to the
			// designer host.
			try
			{
				s = base.GetDesignTimeHtml();
			}
			catch (Exception e)
			{
				s = base.GetErrorDesignTimeHtml(e);
			}
			finally
			{
				// Runs after both the normal and the error path, so an empty result from either
				// becomes the empty placeholder HTML.
				if (s.Length == 0)
					s = GetEmptyDesignTimeHtml();
			}
			return s;
		}
	}
	#endregion OWC Designer

}
