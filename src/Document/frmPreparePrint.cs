/*
 * Shows a small wait dialog until the project's checker is ready, then passes the project name,
 * report RTF and segment editor drawing to the print document and initializes it. When
 * TriggerChecker succeeds at once and no page count is requested, the constructor does this
 * directly. Otherwise it enables the timer and blocks in ShowDialog, and each tick retries
 * TriggerChecker until it succeeds. Both paths drop the held references afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using SegPlan.Printing;

namespace SegPlan.Document
{
	/// <summary>
	/// waits for the checker and prepares the print document.
	/// </summary>
	public class frmPreparePrint : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Timer _timer;
		private System.Windows.Forms.Label _lblWaitForChecker;
		private System.Windows.Forms.PictureBox _icon;
		private System.Windows.Forms.Label _lblCalculatePages;
		private System.ComponentModel.IContainer components;

		clsProjectData		_data;
		clsPrintRtfDoc		_printDoc;
		ctlEditorView		_editor;
		ctlProjectReport	_report;
        readonly bool       _calculatePages;

		public frmPreparePrint(clsProjectData data, clsPrintRtfDoc printDoc, ctlEditorView editor, ctlProjectReport report, bool CalculatePages)
		{
			InitializeComponent();
			_data = data; 
			_printDoc = printDoc;
			_editor = editor;
			_report = report;
            _calculatePages = CalculatePages;
			// With page counting requested, the dialog is always shown, so the calculate-pages
			// label is visible while Initialize measures every page.
			if (_data.TriggerChecker() && !CalculatePages)
			{
				_timer.Enabled = false;
				doInitPrintDoc();
				_data = null;
				_printDoc = null;
				_editor = null;
				_report = null;
			}//if
			else
			{
				_timer.Enabled = true;
				ShowDialog();
			}//es
		}//ctor

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}//if
			}//if
			base.Dispose( disposing );
		}//Dispose

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof(frmPreparePrint) );
			this._lblWaitForChecker = new Label();
			this._icon = new PictureBox();
			this._lblCalculatePages = new Label();
			this._timer = new System.Windows.Forms.Timer( this.components );
			this.SuspendLayout();
			// 
			// _lblWaitForChecker
			// 
			this._lblWaitForChecker.AccessibleDescription = ( (string)( resources.GetObject( "_lblWaitForChecker.AccessibleDescription" ) ) );
			this._lblWaitForChecker.AccessibleName = ( (string)( resources.GetObject( "_lblWaitForChecker.AccessibleName" ) ) );
			this._lblWaitForChecker.Anchor = ( (AnchorStyles)( resources.GetObject( "_lblWaitForChecker.Anchor" ) ) );
			this._lblWaitForChecker.AutoSize = ( (bool)( resources.GetObject( "_lblWaitForChecker.AutoSize" ) ) );
			this._lblWaitForChecker.Dock = ( (DockStyle)( resources.GetObject( "_lblWaitForChecker.Dock" ) ) );
			this._lblWaitForChecker.Enabled = ( (bool)( resources.GetObject( "_lblWaitForChecker.Enabled" ) ) );
			this._lblWaitForChecker.Font = ( (System.Drawing.Font)( resources.GetObject( "_lblWaitForChecker.Font" ) ) );
			this._lblWaitForChecker.Image = ( (Image)( resources.GetObject( "_lblWaitForChecker.Image" ) ) );
			this._lblWaitForChecker.ImageAlign = ( (System.Drawing.ContentAlignment)( resources.GetObject( "_lblWaitForChecker.ImageAlign" ) ) );
			this._lblWaitForChecker.ImageIndex = ( (int)( resources.GetObject( "_lblWaitForChecker.ImageIndex" ) ) );
			this._lblWaitForChecker.ImeMode = ( (ImeMode)( resources.GetObject( "_lblWaitForChecker.ImeMode" ) ) );
			this._lblWaitForChecker.Location = ( (System.Drawing.Point)( resources.GetObject( "_lblWaitForChecker.Location" ) ) );
			this._lblWaitForChecker.Name = "_lblWaitForChecker";
			this._lblWaitForChecker.RightToLeft = ( (RightToLeft)( resources.GetObject( "_lblWaitForChecker.RightToLeft" ) ) );
			this._lblWaitForChecker.Size = ( (System.Drawing.Size)( resources.GetObject( "_lblWaitForChecker.Size" ) ) );
			this._lblWaitForChecker.TabIndex = ( (int)( resources.GetObject( "_lblWaitForChecker.TabIndex" ) ) );
			this._lblWaitForChecker.Text = resources.GetString( "_lblWaitForChecker.Text" );
			this._lblWaitForChecker.TextAlign = ( (ContentAlignment)( resources.GetObject( "_lblWaitForChecker.TextAlign" ) ) );
			this._lblWaitForChecker.Visible = ( (bool)( resources.GetObject( "_lblWaitForChecker.Visible" ) ) );
			// 
			// _icon
			// 
			this._icon.AccessibleDescription = ( (string)( resources.GetObject( "_icon.AccessibleDescription" ) ) );
			this._icon.AccessibleName = ( (string)( resources.GetObject( "_icon.AccessibleName" ) ) );
			this._icon.Anchor = ( (AnchorStyles)( resources.GetObject( "_icon.Anchor" ) ) );
			this._icon.BackgroundImage = ( (Image)( resources.GetObject( "_icon.BackgroundImage" ) ) );
			this._icon.Dock = ( (DockStyle)( resources.GetObject( "_icon.Dock" ) ) );
			this._icon.Enabled = ( (bool)( resources.GetObject( "_icon.Enabled" ) ) );
			this._icon.Font = ( (System.Drawing.Font)( resources.GetObject( "_icon.Font" ) ) );
			this._icon.Image = ( (Image)( resources.GetObject( "_icon.Image" ) ) );
			this._icon.ImeMode = ( (ImeMode)( resources.GetObject( "_icon.ImeMode" ) ) );
			this._icon.Location = ( (System.Drawing.Point)( resources.GetObject( "_icon.Location" ) ) );
			this._icon.Name = "_icon";
			this._icon.RightToLeft = ( (RightToLeft)( resources.GetObject( "_icon.RightToLeft" ) ) );
			this._icon.Size = ( (System.Drawing.Size)( resources.GetObject( "_icon.Size" ) ) );
			this._icon.SizeMode = ( (PictureBoxSizeMode)( resources.GetObject( "_icon.SizeMode" ) ) );
			this._icon.TabIndex = ( (int)( resources.GetObject( "_icon.TabIndex" ) ) );
			this._icon.TabStop = false;
			this._icon.Text = resources.GetString( "_icon.Text" );
			this._icon.Visible = ( (bool)( resources.GetObject( "_icon.Visible" ) ) );
			// 
			// _lblCalculatePages
			// 
			this._lblCalculatePages.AccessibleDescription = ( (string)( resources.GetObject( "_lblCalculatePages.AccessibleDescription" ) ) );
			this._lblCalculatePages.AccessibleName = ( (string)( resources.GetObject( "_lblCalculatePages.AccessibleName" ) ) );
			this._lblCalculatePages.Anchor = ( (AnchorStyles)( resources.GetObject( "_lblCalculatePages.Anchor" ) ) );
			this._lblCalculatePages.AutoSize = ( (bool)( resources.GetObject( "_lblCalculatePages.AutoSize" ) ) );
			this._lblCalculatePages.Dock = ( (DockStyle)( resources.GetObject( "_lblCalculatePages.Dock" ) ) );
			this._lblCalculatePages.Enabled = ( (bool)( resources.GetObject( "_lblCalculatePages.Enabled" ) ) );
			this._lblCalculatePages.Font = ( (System.Drawing.Font)( resources.GetObject( "_lblCalculatePages.Font" ) ) );
			this._lblCalculatePages.Image = ( (Image)( resources.GetObject( "_lblCalculatePages.Image" ) ) );
			this._lblCalculatePages.ImageAlign = ( (System.Drawing.ContentAlignment)( resources.GetObject( "_lblCalculatePages.ImageAlign" ) ) );
			this._lblCalculatePages.ImageIndex = ( (int)( resources.GetObject( "_lblCalculatePages.ImageIndex" ) ) );
			this._lblCalculatePages.ImeMode = ( (ImeMode)( resources.GetObject( "_lblCalculatePages.ImeMode" ) ) );
			this._lblCalculatePages.Location = ( (System.Drawing.Point)( resources.GetObject( "_lblCalculatePages.Location" ) ) );
			this._lblCalculatePages.Name = "_lblCalculatePages";
			this._lblCalculatePages.RightToLeft = ( (RightToLeft)( resources.GetObject( "_lblCalculatePages.RightToLeft" ) ) );
			this._lblCalculatePages.Size = ( (System.Drawing.Size)( resources.GetObject( "_lblCalculatePages.Size" ) ) );
			this._lblCalculatePages.TabIndex = ( (int)( resources.GetObject( "_lblCalculatePages.TabIndex" ) ) );
			this._lblCalculatePages.Text = resources.GetString( "_lblCalculatePages.Text" );
			this._lblCalculatePages.TextAlign = ( (ContentAlignment)( resources.GetObject( "_lblCalculatePages.TextAlign" ) ) );
			this._lblCalculatePages.Visible = ( (bool)( resources.GetObject( "_lblCalculatePages.Visible" ) ) );
			// 
			// _timer
			// 
			this._timer.Interval = 50;
			this._timer.Tick += new System.EventHandler( this._timer_Tick );
			// 
			// frmPreparePrint
			// 
			this.AccessibleDescription = ( (string)( resources.GetObject( "$this.AccessibleDescription" ) ) );
			this.AccessibleName = ( (string)( resources.GetObject( "$this.AccessibleName" ) ) );
			this.AutoScaleBaseSize = ( (System.Drawing.Size)( resources.GetObject( "$this.AutoScaleBaseSize" ) ) );
			this.AutoScroll = ( (bool)( resources.GetObject( "$this.AutoScroll" ) ) );
			this.AutoScrollMargin = ( (System.Drawing.Size)( resources.GetObject( "$this.AutoScrollMargin" ) ) );
			this.AutoScrollMinSize = ( (System.Drawing.Size)( resources.GetObject( "$this.AutoScrollMinSize" ) ) );
			this.BackgroundImage = ( (Image)( resources.GetObject( "$this.BackgroundImage" ) ) );
			this.ClientSize = ( (System.Drawing.Size)( resources.GetObject( "$this.ClientSize" ) ) );
			this.ControlBox = false;
			this.Controls.Add( this._lblCalculatePages );
			this.Controls.Add( this._icon );
			this.Controls.Add( this._lblWaitForChecker );
			this.Enabled = ( (bool)( resources.GetObject( "$this.Enabled" ) ) );
			this.Font = ( (System.Drawing.Font)( resources.GetObject( "$this.Font" ) ) );
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
			this.ImeMode = ( (ImeMode)( resources.GetObject( "$this.ImeMode" ) ) );
			this.Location = ( (System.Drawing.Point)( resources.GetObject( "$this.Location" ) ) );
			this.MaximumSize = ( (System.Drawing.Size)( resources.GetObject( "$this.MaximumSize" ) ) );
			this.MinimumSize = ( (System.Drawing.Size)( resources.GetObject( "$this.MinimumSize" ) ) );
			this.Name = "frmPreparePrint";
			this.RightToLeft = ( (RightToLeft)( resources.GetObject( "$this.RightToLeft" ) ) );
			this.StartPosition = ( (FormStartPosition)( resources.GetObject( "$this.StartPosition" ) ) );
			this.Text = resources.GetString( "$this.Text" );
			this.ResumeLayout( false );
		}//InitializeComponent

        /// <summary>
        /// Initializes the printing.
        /// Project data is set up.
        /// report text set up.
        /// and the segment editor is set up.
        /// </summary>
		private void doInitPrintDoc()
		{
			// Get the actual data for the report into the print document
			_printDoc.DocumentName = _data.ProjectName; 
			_printDoc.RTFContent = _report.RTFReport;
			_printDoc.SegmentEditorContent = _editor.SegmentEditor;
			// Initialize must run after the three assignments, because it measures the RTF text
			// and draws the segment editor content.
			_printDoc.Initialize(_calculatePages);
		}//doInitPrintDoc

        /// <summary>
        /// Tests if the Checker is available.
        /// </summary>
        /// <param name="sender">this parameter is not used</param>
        /// <param name="e">this parameter is not used</param>
		private void _timer_Tick(object sender, System.EventArgs e)
		{
			if (_data.TriggerChecker())
			{
				_lblWaitForChecker.Visible = false;
				_lblCalculatePages.Visible = true;
				// Refresh paints the label swap before doInitPrintDoc occupies the UI thread.
				this.Refresh();

				doInitPrintDoc();

				// The timer stops before the fields are cleared, so no later tick can reach a null
				// _data.
				_timer.Enabled = false;
				_data = null;
				_printDoc = null;
				_editor = null;
				_report = null;
				this.Close();
			}//if
		}//_timer_Tick
	}//class frmPreparePrint
}//namespace SegPlan.Document
