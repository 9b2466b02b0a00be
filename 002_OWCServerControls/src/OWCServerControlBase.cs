using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace OWCServerControls
{
	

	/// <summary>
	/// Values start at 1, so an enum field left at zero matches none of the named members and falls
	/// through to the last branch of each classid choice in the derived controls.
	/// </summary>
	public enum OfficeVersionEnum
		{
			Office2003 = 1,
			OfficeXP = 2,
			Office2000 = 3,
		}


	/// <summary>
	/// Renders as an OBJECT element whose PARAM children carry the shared toolbar, filtering and
	/// property-dialog options; derived controls add the classid and their own parameters.
	/// </summary>
	public class OWCServerControlBase : WebControl
	{
		#region Private Member Variables

		/// <summary>
		/// Must stay equal to the DefaultValue on TargetOfficeVersion, or the designer will persist
		/// or omit the property wrongly.
		/// </summary>
		private const OfficeVersionEnum Default_TargetOfficeVersion = OfficeVersionEnum.Office2003;
		private OfficeVersionEnum _TargetOfficeVersion = Default_TargetOfficeVersion;

		private const bool Default_AllowFiltering = true;
		private bool _AllowFiltering = Default_AllowFiltering;

		private const bool Default_AllowPropertyToolbox = true;
		private bool _AllowPropertyToolbox = Default_AllowPropertyToolbox;

		private const bool Default_DisplayToolbar = true;
		private bool _DisplayToolbar = Default_DisplayToolbar;

		#endregion Private Member Variables

		#region Public Properties

		/// <summary>
		/// Gets or sets the Office version to target the browser renderings to.
		/// </summary>
		[
		Bindable(false),
		Category("OWC Properties"),
		DefaultValue(Default_TargetOfficeVersion)
		]
		public OfficeVersionEnum TargetOfficeVersion
		{
			get
			{
				return _TargetOfficeVersion;
			}

			set
			{
				_TargetOfficeVersion = value;
			}
		}

		/// <summary>
		/// Determines whether a field an be added to or removed from the filter area of a PivotTable list, and whether the AutoFilter command on the toolbar is enabled.
		/// </summary>
		[
		Bindable(false),
		Category("OWC Properties"),
		DefaultValue(Default_AllowFiltering),
		Description("Determines whether a field an be added to or removed from the filter area of a PivotTable list, and whether the AutoFilter command on the toolbar is enabled.")
		]
		public bool AllowFiltering
		{
			get
			{
				return this._AllowFiltering;
			}

			set
			{
				this._AllowFiltering = value;
			}
		}

		/// <summary>
		/// Determines whether the user can display the Commands and Options dialog box at run time. Setting the AllowPropertyToolbox property to False disables the Commands and Options button on the toolbar.
		/// </summary>
		[
		Bindable(false),
		Category("OWC Properties"),
		DefaultValue(Default_AllowPropertyToolbox),
		Description("Determines whether the user can display the Commands and Options dialog box at run time. Setting the AllowPropertyToolbox property to False disables the Commands and Options button on the toolbar.")
		]
		public bool AllowPropertyToolbox
		{
			get
			{
				return this._AllowPropertyToolbox;
			}

			set
			{
				this._AllowPropertyToolbox = value;
			}
		}

		/// <summary>
		/// True if the toolbar on the specified spreadsheet, chartspace, or PivotTable list is displayed.
		/// </summary>
		[
		Bindable(false),
		Category("OWC Properties"),
		DefaultValue(Default_DisplayToolbar),
		Description("True if the toolbar on the specified spreadsheet, chartspace, or PivotTable list is displayed.")
		]
		public bool DisplayToolbar
		{
			get
			{
				return this._DisplayToolbar;
			}

			set
			{
				this._DisplayToolbar = value;
			}
		}

		#endregion Public Properties

		#region Overrides
		protected override void Render(HtmlTextWriter output)
		{
			
			base.Render(output);
		}

		/// <summary>
		/// Makes WebControl emit an OBJECT tag, so attributes added in AddAttributesToRender land
		/// on the embedded component.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Object; }
		}

		/// <summary>
		/// The PARAM elements are written before any child controls so they sit first inside the
		/// OBJECT element.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.WriteLine(BuildParamElement("AllowFiltering", this._AllowFiltering));
			writer.WriteLine(BuildParamElement("AllowPropertyToolbox", this._AllowPropertyToolbox));
			writer.WriteLine(BuildParamElement("DisplayToolbar", this._DisplayToolbar));

			base.RenderContents(writer);
		}

		#endregion Overrides

		#region Custom Methods
		/// <summary>
		/// Booleans are written as -1 for true and 0 for false, so DisplayToolbar = true renders
		/// value='-1'.
		/// </summary>
		protected string BuildParamElement(string strParamName, bool blnParamValue)
		{
			string tmpvalue = "";

			if (blnParamValue)
				tmpvalue = "-1";
			else
				tmpvalue = "0";

			return "<PARAM name='" + strParamName + "' value='" + tmpvalue + "'>"; 
		}


		/// <summary>
		/// The name and value are concatenated into the markup without HTML encoding.
		/// </summary>
		protected string BuildParamElement(string strParamName, string strParamValue)
		{
			return "<PARAM name='" + strParamName + "' value='" + strParamValue + "'>"; 
		}

		#endregion Custom Methods

	}

}
