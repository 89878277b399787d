/*
 * Edits one boolean parameter with a single check box inside a property-editor row. The
 * constructors run InternalCreate and then SetParameter, which binds only a clsParamBool and
 * otherwise leaves the control unbound. doUpdateFromParameter copies text, enabled state and value
 * into the box, and CheckedChanged writes user changes back unless the parameter is constant.
 * Focus and mouse entry raise selected events, and losing focus ends user entry.
 */
using System;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SegPlan.Data;

namespace SegPlan.Controls {
	public sealed class ctlCheckBoxParam : clsPropertyEditorElement {
		const int	c_LabelYOffset	= 3;
		Rectangle _rectClient;
		Rectangle _rectChkBox;
		int _labelLeft;
		clsParamBool _parameter;		

		private System.Windows.Forms.CheckBox _checkBox;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.Container components = null;

		public ctlCheckBoxParam() {
			InternalCreate();
		}

		public ctlCheckBoxParam(clsStdParameter nParam) {
			InternalCreate();

			SetParameter(nParam);
		}

		void InternalCreate() {
			InitializeComponent();

			// -1 means no label position yet; CalculateBounds then uses 0.
			_labelLeft = -1;

			_checkBox.LostFocus += new System.EventHandler(elementLostFocus);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing)
				if (components != null)
					components.Dispose();

			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ctlCheckBoxParam));
			this._checkBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// _checkBox
			// 
			this._checkBox.AccessibleDescription = ((string)(resources.GetObject("_checkBox.AccessibleDescription")));
			this._checkBox.AccessibleName = ((string)(resources.GetObject("_checkBox.AccessibleName")));
			this._checkBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_checkBox.Anchor")));
			this._checkBox.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("_checkBox.Appearance")));
			this._checkBox.BackColor = System.Drawing.SystemColors.Control;
			this._checkBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_checkBox.BackgroundImage")));
			this._checkBox.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_checkBox.CheckAlign")));
			this._checkBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_checkBox.Dock")));
			this._checkBox.Enabled = ((bool)(resources.GetObject("_checkBox.Enabled")));
			this._checkBox.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_checkBox.FlatStyle")));
			this._checkBox.Font = ((System.Drawing.Font)(resources.GetObject("_checkBox.Font")));
			this._checkBox.Image = ((System.Drawing.Image)(resources.GetObject("_checkBox.Image")));
			this._checkBox.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_checkBox.ImageAlign")));
			this._checkBox.ImageIndex = ((int)(resources.GetObject("_checkBox.ImageIndex")));
			this._checkBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_checkBox.ImeMode")));
			this._checkBox.Location = ((System.Drawing.Point)(resources.GetObject("_checkBox.Location")));
			this._checkBox.Name = "_checkBox";
			this._checkBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_checkBox.RightToLeft")));
			this._checkBox.Size = ((System.Drawing.Size)(resources.GetObject("_checkBox.Size")));
			this._checkBox.TabIndex = ((int)(resources.GetObject("_checkBox.TabIndex")));
			this._checkBox.Text = resources.GetString("_checkBox.Text");
			this._checkBox.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_checkBox.TextAlign")));
			this._checkBox.Visible = ((bool)(resources.GetObject("_checkBox.Visible")));
			this._checkBox.GotFocus += new System.EventHandler(this._checkBox_Enter);
			this._checkBox.MouseEnter += new System.EventHandler(this._checkBox_MouseEnter);
			this._checkBox.CheckedChanged += new System.EventHandler(this._checkBox_CheckedChanged);
			// 
			// ctlCheckBoxParam
			// 
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("$this.Anchor")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this._checkBox});
			this.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("$this.Dock")));
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "ctlCheckBoxParam";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.TabIndex = ((int)(resources.GetObject("$this.TabIndex")));
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.SizeChanged += new System.EventHandler(this.ctlCheckBoxParam_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Example: width 200, label position unset, check box height 20. The box goes to X 3, Y 3
		/// and width 194, and the control height becomes 20 + 3 + 3 = 26.
		/// </summary>
		void	CalculateBounds(int nWidth, int nHeight) {
			_rectClient				= new Rectangle(0, 0, nWidth, nHeight);
			_rectChkBox				= _checkBox.Bounds;
			_rectChkBox.Y			= c_LabelYOffset;
			_rectChkBox.X			= (_labelLeft < 0 ? 0 : _labelLeft)	+ c_LabelYOffset;
			_rectChkBox.Width		= nWidth							- (2 * c_LabelYOffset);
			_rectClient.Height		= _rectChkBox.Bottom					+ c_LabelYOffset;
		}

		public override clsStdParameter GetParameter() {
			return _parameter;
		}

		void SetParameter(clsStdParameter nParam) {
			_parameter = nParam as clsParamBool;

			if (_parameter != null) {
				doUpdateFromParameter();
			}
		}	

		#region Override ctlPropertyEditor

		public override int	MinLabelWidth { get { return 0; } }
		public override int	MinEditWidth { get { return 0; } }
		public override int	MinUnitWidth { get { return 0; } }

		public override void SetLabelLeft(int nLeft) {
			_labelLeft = nLeft;
		}
		public override void SetEditLeft(int nLeft) { }
		public override void SetUnitLeft(int nLeft) { }

		public override void StopUserEntry() {
			fireSelectedEvents(false);
		}

		/// <summary>
		/// Unbinds the parameter so later check box changes no longer write to it.
		/// </summary>
		public override void PrepareDelete() { 
			_parameter = null;
		}
		#endregion

		private void ctlCheckBoxParam_SizeChanged(object sender, System.EventArgs e) {
			Rectangle rect = this.ClientRectangle;
			CalculateBounds(rect.Width, rect.Height);

			// Setting Height raises SizeChanged again; on that second pass the heights match and
			// the check box bounds are applied.
			if (rect.Height != _rectClient.Height)
				this.Height = _rectClient.Height;
			else 
				_checkBox.SetBounds(_rectChkBox.X, _rectChkBox.Y, _rectChkBox.Width, _rectChkBox.Height);
		}

		private void _checkBox_MouseEnter(object sender, System.EventArgs e)
		{
			fireSelectedEvents(true);
		}

		private void _checkBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Also runs when doUpdateFromParameter sets Checked, which writes the same value back
			// to the parameter.
			if (_parameter != null && !_parameter.IsConst) {
				_parameter.Value = _checkBox.Checked;
			}
		}

		private void _checkBox_Enter(object sender, System.EventArgs e)
		{
			fireSelectedEvents(true);
		}

		private void elementLostFocus(object sender, System.EventArgs e)
		{
			StopUserEntry();
		}

		#region Interface clsPropertyEditorElement
		/// <summary>
		/// Dereferences _parameter, which is null after PrepareDelete or when a non-bool parameter
		/// was given.
		/// </summary>
		public override void doUpdateFromParameter() {
			_checkBox.Text		= _parameter.Description.Text;
			_checkBox.Enabled	= !_parameter.IsConst;
			_checkBox.Checked	= _parameter.Value;
		}

		#endregion
	}
}
