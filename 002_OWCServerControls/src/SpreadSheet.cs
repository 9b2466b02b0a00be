/*
 * Renders an object element for a spreadsheet component. The classid comes from
 * TargetOfficeVersion, and the content adds an EnableResize PARAM ahead of the three PARAM
 * elements the base writes. Design-time rendering borrows PivotTableDesigner.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.Design;
using System.ComponentModel;

namespace OWCServerControls
{
	[
	DefaultProperty("TargetOfficeVersion"),
	Designer(typeof(OWCServerControls.PivotTableDesigner)),
	ToolboxData("<{0}:SpreadSheet runat=server></{0}:SpreadSheet>")
	]

	public class SpreadSheet : OWCServerControlBase
	{
		#region Class Constants
		/// <summary>
		/// Used both to initialize the field and in the DefaultValue attribute, so the designer
		/// treats false as the unchanged state.
		/// </summary>
		private const bool Default_EnableResize = false;
		private const string CLSID_OFFICE_9_SPREADSHEET  = "clsid:0002E510-0000-0000-C000-000000000046";
		private const string CLSID_OFFICE_10_SPREADSHEET = "clsid:0002E551-0000-0000-C000-000000000046";
		private const string CLSID_OFFICE_11_SPREADSHEET = "clsid:0002E559-0000-0000-C000-000000000046";
		#endregion Class Constants

		#region Private Member Variables
		private bool _EnableResize = Default_EnableResize;
		#endregion Private Member Variables

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating the resizeable status of the Spreadsheet control.
		/// </summary>
		[
		Category("OWC Properties"),
		Bindable(false),
		DefaultValue(Default_EnableResize),
		Description("")
		]
		public bool EnableResize
		{
			get
			{
				return this._EnableResize;
			}
			set
			{
				this._EnableResize = value;
			}
		}

		#endregion Public Properties

		#region Overrides
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			// Any version other than Office2003 or OfficeXP falls back to the office 9 class ID.
			if (this.TargetOfficeVersion == OfficeVersionEnum.Office2003)
				writer.AddAttribute("classid", CLSID_OFFICE_11_SPREADSHEET);
			else if (this.TargetOfficeVersion == OfficeVersionEnum.OfficeXP)
				writer.AddAttribute("classid", CLSID_OFFICE_10_SPREADSHEET);
			else
				writer.AddAttribute("classid", CLSID_OFFICE_9_SPREADSHEET);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// BuildParamElement writes true as -1 and false as 0, so by default this emits a PARAM
			// named EnableResize with value 0. Because the base call comes next, this PARAM
			// precedes AllowFiltering, AllowPropertyToolbox and DisplayToolbar.
			writer.WriteLine(BuildParamElement("EnableResize", this._EnableResize));
			base.RenderContents(writer);
		}
 
		#endregion Overrides
	}
}
