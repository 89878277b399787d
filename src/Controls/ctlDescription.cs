/*
 * Shows a bold title line above a multiline description, both read-only and borderless, inside a
 * one-pixel frame made by the control's padding and dark back color. The Title and Description
 * setters both go through SetText, so they may be called from a worker thread; the getters read
 * the text boxes directly. When the control's font changes, the title is given a bold copy of the
 * new font.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SegPlan.Controls
{
	/// <summary>
	/// Summary description for ctlDescription.
	/// </summary>
	public class ctlDescription : System.Windows.Forms.UserControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.Windows.Forms.TextBox _txtTitle;
		private System.Windows.Forms.TextBox _txtDescription;
		private readonly System.ComponentModel.Container components = null;

		public ctlDescription()
		{
			// This call is required by the Windows.Forms Designer.
			this.InitializeComponent();
		}

		protected override void OnFontChanged(EventArgs e)
		{
			// The title has its own Font set, so it does not follow the control's font; after the
			// base handling it gets a bold copy of the new font.
			base.OnFontChanged(e);
			// update sub-font
			this._txtTitle.Font = new Font(this.Font, FontStyle.Bold);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._txtTitle = new System.Windows.Forms.TextBox();
            this._txtDescription = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // _txtTitle
            // 
            this._txtTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._txtTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this._txtTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this._txtTitle.HideSelection = false;
            this._txtTitle.Location = new System.Drawing.Point(1, 1);
            this._txtTitle.Name = "_txtTitle";
            this._txtTitle.ReadOnly = true;
            this._txtTitle.Size = new System.Drawing.Size(148, 13);
            this._txtTitle.TabIndex = 0;
            this._txtTitle.TabStop = false;
            // 
            // _txtDescription
            // 
            this._txtDescription.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this._txtDescription.Dock = System.Windows.Forms.DockStyle.Fill;
            this._txtDescription.HideSelection = false;
            this._txtDescription.Location = new System.Drawing.Point(1, 14);
            this._txtDescription.Multiline = true;
            this._txtDescription.Name = "_txtDescription";
            this._txtDescription.ReadOnly = true;
            this._txtDescription.Size = new System.Drawing.Size(148, 135);
            this._txtDescription.TabIndex = 1;
            this._txtDescription.TabStop = false;
            // 
            // ctlDescription
            // 
            this.BackColor = System.Drawing.SystemColors.ControlDark;
            this.Controls.Add(this._txtDescription);
            this.Controls.Add(this._txtTitle);
            this.Name = "ctlDescription";
            this.Padding = new System.Windows.Forms.Padding(1);
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		#region Properties
		public string Title
		{
			get
			{
				return this._txtTitle.Text;
			}
			set
			{
				ctlDescription.SetText(this._txtTitle, value);
			}
		}

		public string Description
		{
			get
			{
				return this._txtDescription.Text;
			}
			set
			{
				ctlDescription.SetText(this._txtDescription, value);
			}
		}
		#endregion

		#region implementation
		// delegate for call from other thread
		private delegate void SetTextDelegate(Control ctrl, string txt);

		private static void SetText(Control ctrl, string txt)
		{
			// Off the UI thread the call is re-posted to the thread that owns the control; on it,
			// the text is assigned at once.
			if (ctrl.InvokeRequired)
			{
				SetTextDelegate del = new SetTextDelegate(SetText);
				// BeginInvoke queues the call without waiting, so the setter returns before the
				// text changes; the queued call re-enters SetText on the UI thread, where
				// InvokeRequired is false and the text is assigned.
				ctrl.BeginInvoke(del, new object[] { ctrl, txt });
			}
			else
			{
				ctrl.Text = txt;
			}
		}
		#endregion

    }
}
