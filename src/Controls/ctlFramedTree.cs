/*
 * Wraps a borderless TreeView in a user control whose ControlDark background and one-pixel
 * DockPadding can show as a thin frame around the tree. Most tree layout values come from the
 * control's resources, and the Tree property hands the inner TreeView to callers, who fill and
 * handle it directly.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SegPlan.Controls
{
	/// <summary>
	/// Summary description for ctlFramedTree.
	/// </summary>
	public class ctlFramedTree : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Created in InitializeComponent, so it is set once the constructor has run.
		/// </summary>
		private System.Windows.Forms.TreeView _tree;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ctlFramedTree()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ctlFramedTree));
			this._tree = new System.Windows.Forms.TreeView();
			this.SuspendLayout();
			// 
			// _tree
			// 
            this._tree.AccessibleDescription = ((string)(resources.GetObject("_tree.AccessibleDescription")));
            this._tree.AccessibleName = ((string)(resources.GetObject("_tree.AccessibleName")));
            this._tree.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_tree.Anchor")));
            this._tree.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_tree.BackgroundImage")));
            this._tree.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._tree.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_tree.Dock")));
            this._tree.Enabled = ((bool)(resources.GetObject("_tree.Enabled")));
            this._tree.Font = ((System.Drawing.Font)(resources.GetObject("_tree.Font")));
            this._tree.HotTracking = true;
            this._tree.ImageIndex = ((int)(resources.GetObject("_tree.ImageIndex")));
            this._tree.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_tree.ImeMode")));
            this._tree.Indent = ((int)(resources.GetObject("_tree.Indent")));
            this._tree.ItemHeight = ((int)(resources.GetObject("_tree.ItemHeight")));
            this._tree.Location = ((System.Drawing.Point)(resources.GetObject("_tree.Location")));
            this._tree.Name = "_tree";
            this._tree.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_tree.RightToLeft")));
            this._tree.SelectedImageIndex = ((int)(resources.GetObject("_tree.SelectedImageIndex")));
            this._tree.Size = ((System.Drawing.Size)(resources.GetObject("_tree.Size")));
            this._tree.TabIndex = ((int)(resources.GetObject("_tree.TabIndex")));
            this._tree.Text = ((string)(resources.GetObject("_tree.Text")));
            this._tree.Visible = ((bool)(resources.GetObject("_tree.Visible")));
			// 
			// ctlFramedTree
			// 
            this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
            this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Controls.Add(this._tree);
            this.DockPadding.All = 1;
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "ctlFramedTree";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
            // InitializeComponent never assigns components, so the null check keeps this call from
            // throwing.
            if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}


		public System.Windows.Forms.TreeView Tree
		{
			// Returns the live child control itself, so changes callers make appear in this
			// control.
			get { return _tree; }
		}
	}
}
