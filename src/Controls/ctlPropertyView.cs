/*
 * A dockable tool window that stacks a read-only identifier box, a description area, a splitter
 * and the property editor panel. When the editor panel reports a selected parameter, the window
 * copies that parameter's description text and help into the description area. If nothing usable
 * is selected, it clears both fields instead. The first view to be constructed publishes its panel
 * and identifier box through clsGlobals, so other code can reach them without holding this window.
 * Splitter moves are stored as a distance measured up from the bottom of the client area.
 */
#region using directives

using global::System.IO;
using System.Data;
using System.Drawing;
using global::System.Collections;
using global::System.Windows.Forms;
using global::System.Xml;

using Xceed.DockingWindows;

using SegPlan.Data;

#endregion


namespace SegPlan.Controls
{
	/// <summary>
	/// ctlPropertyView embeds the ctlPropEditorPanel and provides the basic decoration
	/// Title / Description / Splitter for device busbar & segment parameter display.
	/// Supplies the areas being used by PropertyView.<br></br>
	/// <br></br>
	/// Purpose:<br></br>
	/// Allows for editing parameter values for the selected object such as busbar, device, segment.<br></br>
	/// <br></br>
	/// Project task:<br></br>
	/// DesignMate<br></br>
	/// </summary>
	public class ctlPropertyView : ToolWindow
	{
		private const int WIDTH_Splitter = 3;

		private System.Windows.Forms.HelpProvider _helpProvider;
		private System.Windows.Forms.ToolTip _toolTip;

		private System.Windows.Forms.RichTextBox _rtbIdentifier;
		private ctlDescription _ctlDescription;
		private System.Windows.Forms.Splitter _splitter;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The panel which manages and switches all selected items' pproperties.
		/// </summary>
		private ctlPropEditorPanel _ctrlPropEditor;

		/// <summary>
		/// Distance in pixels from the bottom of the client area to the top of the splitter. It
		/// starts at 66 and is recomputed after each splitter move.
		/// </summary>
		private int _splitterPos = 66;

		#region C'tors + D'tors

		/// <summary>
		/// Constructor.<br></br>
		/// </summary>
		public ctlPropertyView() : base("ToolWindow")
		{
			Licenser.LicenseKey = "<XCEED-LICENSE-KEY>";
			InitializeComponent();

			// Cross-Reference-Pointer
			if (clsGlobals.PropertyEditor == null)
			{
				// Only the first view registers itself here. Later instances leave the global
				// references pointing at the first view's controls.
				clsGlobals.PropertyEditor = this._ctrlPropEditor;
			}
			if (clsGlobals.PropertyEditorHeader == null)
			{
				clsGlobals.PropertyEditorHeader = this._rtbIdentifier;
			}
		}

		/// <summary>
		/// Standard destructor.<br></br>
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region public methods

		/// <summary>
		/// Initialize the form components.<br></br>
		/// </summary>
		private void InitializeComponent() 
		{
			this.components = new global::System.ComponentModel.Container();
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(ctlPropertyView));
			this._helpProvider = new global::System.Windows.Forms.HelpProvider();
			this._rtbIdentifier = new global::System.Windows.Forms.RichTextBox();
			this._splitter = new global::System.Windows.Forms.Splitter();
			this._ctlDescription = new SegPlan.Controls.ctlDescription();
			this._ctrlPropEditor = new SegPlan.Controls.ctlPropEditorPanel();
			this._toolTip = new global::System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// _helpProvider
			// 
			resources.ApplyResources(this._helpProvider, "_helpProvider");
			// 
			// _rtbIdentifier
			// 
			resources.ApplyResources(this._rtbIdentifier, "_rtbIdentifier");
			this._rtbIdentifier.BackColor = global::System.Drawing.SystemColors.Control;
			this._rtbIdentifier.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
			this._rtbIdentifier.Cursor = global::System.Windows.Forms.Cursors.Default;
			this._helpProvider.SetHelpKeyword(this._rtbIdentifier, resources.GetString("_rtbIdentifier.HelpKeyword"));
			this._helpProvider.SetHelpString(this._rtbIdentifier, resources.GetString("_rtbIdentifier.HelpString"));
			this._rtbIdentifier.Name = "_rtbIdentifier";
			this._rtbIdentifier.ReadOnly = true;
			this._helpProvider.SetShowHelp(this._rtbIdentifier, ((bool)(resources.GetObject("_rtbIdentifier.ShowHelp"))));
			this._rtbIdentifier.TabStop = false;
			this._toolTip.SetToolTip(this._rtbIdentifier, resources.GetString("_rtbIdentifier.ToolTip"));
			// 
			// _splitter
			// 
			this._splitter.BackColor = global::System.Drawing.SystemColors.Control;
			resources.ApplyResources(this._splitter, "_splitter");
			this._helpProvider.SetHelpKeyword(this._splitter, resources.GetString("_splitter.HelpKeyword"));
			this._helpProvider.SetHelpString(this._splitter, resources.GetString("_splitter.HelpString"));
			this._splitter.Name = "_splitter";
			this._helpProvider.SetShowHelp(this._splitter, ((bool)(resources.GetObject("_splitter.ShowHelp"))));
			this._splitter.TabStop = false;
			this._toolTip.SetToolTip(this._splitter, resources.GetString("_splitter.ToolTip"));
			this._splitter.SplitterMoved += new global::System.Windows.Forms.SplitterEventHandler(this._splitter_SplitterMoved);
			// 
			// _ctlDescription
			// 
			this._ctlDescription.BackColor = global::System.Drawing.SystemColors.ControlDark;
			this._ctlDescription.Description = "";
			resources.ApplyResources(this._ctlDescription, "_ctlDescription");
			this._helpProvider.SetHelpKeyword(this._ctlDescription, resources.GetString("_ctlDescription.HelpKeyword"));
			this._helpProvider.SetHelpString(this._ctlDescription, resources.GetString("_ctlDescription.HelpString"));
			this._ctlDescription.Name = "_ctlDescription";
			this._helpProvider.SetShowHelp(this._ctlDescription, ((bool)(resources.GetObject("_ctlDescription.ShowHelp"))));
			this._ctlDescription.Title = "";
			this._toolTip.SetToolTip(this._ctlDescription, resources.GetString("_ctlDescription.ToolTip"));
			// 
			// _ctrlPropEditor
			// 
			this._ctrlPropEditor.BackColor = global::System.Drawing.SystemColors.ControlDark;
			resources.ApplyResources(this._ctrlPropEditor, "_ctrlPropEditor");
			this._helpProvider.SetHelpKeyword(this._ctrlPropEditor, resources.GetString("_ctrlPropEditor.HelpKeyword"));
			this._helpProvider.SetHelpString(this._ctrlPropEditor, resources.GetString("_ctrlPropEditor.HelpString"));
			this._ctrlPropEditor.Name = "_ctrlPropEditor";
			this._helpProvider.SetShowHelp(this._ctrlPropEditor, ((bool)(resources.GetObject("_ctrlPropEditor.ShowHelp"))));
			this._toolTip.SetToolTip(this._ctrlPropEditor, resources.GetString("_ctrlPropEditor.ToolTip"));
			this._ctrlPropEditor.OnParamSelected += new PEPannelSelectionChangeDeletgate(this._ctrlPropEditor_OnParamSelected);
			// 
			// ctlPropertyView
			// 
			this.Controls.Add(this._ctrlPropEditor);
			this.Controls.Add(this._splitter);
			this.Controls.Add(this._ctlDescription);
			this.Controls.Add(this._rtbIdentifier);
			this._helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this._helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
			this.Name = "ctlPropertyView";
			this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			resources.ApplyResources(this, "$this");
			this._toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion public methods

		#region eventhandlers

		private void _splitter_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			// A zero height is skipped so that the position is not taken from an empty client
			// area. For example, a client height of 400 with the splitter top at 334 stores 66.
			if (this.Height > 0)
			{
				Rectangle rect = this.ClientRectangle;
				this._splitterPos = rect.Height - this._splitter.Top;
			}
		}


		/// <summary>
		/// Raised by the editor panel's OnParamSelected event. A null argument means that no
		/// element is selected.
		/// </summary>
		private void _ctrlPropEditor_OnParamSelected(clsPropertyEditorElement obj)
		{
			if (obj == null)
			{	// nothing selected
				this._ctlDescription.Title = "";
				this._ctlDescription.Description = "";
				return;
			}

			clsStdParameter param = obj.GetParameter();

			// A parameter without a description object clears both fields, so text from the
			// previous selection is not left on screen.
			if (param == null || param.Description == null)
			{	// no Title and description available
				this._ctlDescription.Title = "";
				this._ctlDescription.Description = "";
				return;	
			}

			this._ctlDescription.Title = param.Description.Text;
			this._ctlDescription.Description = param.Description.Help;
		}

		#endregion

		#region public properties

		/// <summary>
		/// Provides access to the embedded property editor panel.<br></br>
		/// </summary>
		public ctlPropEditorPanel PropEditorPanel
		{
			get {return this._ctrlPropEditor;}
		}

		/// <summary>
		/// Provides the possibilty to get and set the visible title e.g. the name of the
		/// selected object.<br></br>
		/// </summary>
		public string Title
		{
			set {this._rtbIdentifier.Text = value;}
			get {return this._rtbIdentifier.Text;}
		}
		#endregion
	}
}
