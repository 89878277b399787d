/*
 * Dialog that shows an error report in a read-only text box. Its one button returns
 * DialogResult.Cancel and is also the form's CancelButton, so clicking it or pressing Escape
 * closes the form.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SegPlan.Data
{
	/// <summary>
	/// Summary description for frmParserResult.
	/// </summary>
	public class frmParserResult : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox txtErrorReport;
		private System.Windows.Forms.Button btnOk;
		private readonly System.ComponentModel.Container components = null;

		public frmParserResult()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmParserResult));
			this.txtErrorReport = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtErrorReport
			// 
			this.txtErrorReport.AccessibleDescription = resources.GetString("txtErrorReport.AccessibleDescription");
			this.txtErrorReport.AccessibleName = resources.GetString("txtErrorReport.AccessibleName");
			this.txtErrorReport.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("txtErrorReport.Anchor"));
			this.txtErrorReport.AutoSize = ((bool)(resources.GetObject("txtErrorReport.AutoSize")));
			this.txtErrorReport.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("txtErrorReport.BackgroundImage")));
			this.txtErrorReport.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("txtErrorReport.Dock"));
			this.txtErrorReport.Enabled = ((bool)(resources.GetObject("txtErrorReport.Enabled")));
			this.txtErrorReport.Font = ((System.Drawing.Font)(resources.GetObject("txtErrorReport.Font")));
			this.txtErrorReport.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("txtErrorReport.ImeMode"));
			this.txtErrorReport.Location = ((System.Drawing.Point)(resources.GetObject("txtErrorReport.Location")));
			this.txtErrorReport.MaxLength = ((int)(resources.GetObject("txtErrorReport.MaxLength")));
			this.txtErrorReport.Multiline = ((bool)(resources.GetObject("txtErrorReport.Multiline")));
			this.txtErrorReport.Name = "txtErrorReport";
			this.txtErrorReport.PasswordChar = ((char)(resources.GetObject("txtErrorReport.PasswordChar")));
			this.txtErrorReport.ReadOnly = true;
			this.txtErrorReport.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("txtErrorReport.RightToLeft"));
			this.txtErrorReport.ScrollBars = (System.Windows.Forms.ScrollBars)(resources.GetObject("txtErrorReport.ScrollBars"));
			this.txtErrorReport.Size = ((System.Drawing.Size)(resources.GetObject("txtErrorReport.Size")));
			this.txtErrorReport.TabIndex = ((int)(resources.GetObject("txtErrorReport.TabIndex")));
			this.txtErrorReport.Text = resources.GetString("txtErrorReport.Text");
			this.txtErrorReport.TextAlign = (System.Windows.Forms.HorizontalAlignment)(resources.GetObject("txtErrorReport.TextAlign"));
			this.txtErrorReport.Visible = ((bool)(resources.GetObject("txtErrorReport.Visible")));
			this.txtErrorReport.WordWrap = ((bool)(resources.GetObject("txtErrorReport.WordWrap")));
			// 
			// btnOk
			// 
			this.btnOk.AccessibleDescription = resources.GetString("btnOk.AccessibleDescription");
			this.btnOk.AccessibleName = resources.GetString("btnOk.AccessibleName");
			this.btnOk.Anchor = (System.Windows.Forms.AnchorStyles)(resources.GetObject("btnOk.Anchor"));
			this.btnOk.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnOk.BackgroundImage")));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnOk.Dock = (System.Windows.Forms.DockStyle)(resources.GetObject("btnOk.Dock"));
			this.btnOk.Enabled = ((bool)(resources.GetObject("btnOk.Enabled")));
			this.btnOk.FlatStyle = (System.Windows.Forms.FlatStyle)(resources.GetObject("btnOk.FlatStyle"));
			this.btnOk.Font = ((System.Drawing.Font)(resources.GetObject("btnOk.Font")));
			this.btnOk.Image = ((System.Drawing.Image)(resources.GetObject("btnOk.Image")));
			this.btnOk.ImageAlign = (System.Drawing.ContentAlignment)(resources.GetObject("btnOk.ImageAlign"));
			this.btnOk.ImageIndex = ((int)(resources.GetObject("btnOk.ImageIndex")));
			this.btnOk.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("btnOk.ImeMode"));
			this.btnOk.Location = ((System.Drawing.Point)(resources.GetObject("btnOk.Location")));
			this.btnOk.Name = "btnOk";
			this.btnOk.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("btnOk.RightToLeft"));
			this.btnOk.Size = ((System.Drawing.Size)(resources.GetObject("btnOk.Size")));
			this.btnOk.TabIndex = ((int)(resources.GetObject("btnOk.TabIndex")));
			this.btnOk.Text = resources.GetString("btnOk.Text");
			this.btnOk.TextAlign = (System.Drawing.ContentAlignment)(resources.GetObject("btnOk.TextAlign"));
			this.btnOk.Visible = ((bool)(resources.GetObject("btnOk.Visible")));
			// 
			// frmParserResult
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.btnOk;
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.txtErrorReport);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = (System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode"));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximizeBox = false;
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimizeBox = false;
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "frmParserResult";
			this.RightToLeft = (System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft"));
			this.StartPosition = (System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition"));
			this.Text = resources.GetString("$this.Text");
			this.TopMost = true;
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Write-only: the text goes straight into the box and cannot be read back here.
		/// </summary>
		public string ErrorReport
		{
			set{txtErrorReport.Text = value;}
		}

	}
}
