using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

namespace SegPlan.Document
{
	/// <summary>
	/// Summary description for frmProgress.
	/// </summary>
	public class frmProgress : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar pbProgress;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel     _pnlHeader;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label     _lblState;
    private Thread _thread;
		private System.Windows.Forms.Timer tmrActivator;
    private AutoResetEvent _sync;

		public frmProgress()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmProgress));
      this.pbProgress = new System.Windows.Forms.ProgressBar();
      this._pnlHeader = new System.Windows.Forms.Panel();
      this.pictureBox1 = new System.Windows.Forms.PictureBox();
      this._lblState = new System.Windows.Forms.Label();
      this.tmrActivator = new System.Windows.Forms.Timer(this.components);
      this._pnlHeader.SuspendLayout();
      this.SuspendLayout();
      // 
      // pbProgress
      // 
      this.pbProgress.Location = new System.Drawing.Point(5, 56);
      this.pbProgress.Name = "pbProgress";
      this.pbProgress.Size = new System.Drawing.Size(520, 10);
      this.pbProgress.TabIndex = 0;
      this.pbProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
      this.pbProgress.MarqueeAnimationSpeed = 50;
      // 
      // _pnlHeader
      // 
      this._pnlHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(247)))), ((int)(((byte)(255)))));
      this._pnlHeader.Controls.Add(this.pictureBox1);
      this._pnlHeader.Controls.Add(this._lblState);
      this._pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
      this._pnlHeader.Location = new System.Drawing.Point(0, 0);
      this._pnlHeader.Name = "_pnlHeader";
      this._pnlHeader.Size = new System.Drawing.Size(530, 48);
      this._pnlHeader.TabIndex = 6;
      // 
      // pictureBox1
      // 
      this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
      this.pictureBox1.Location = new System.Drawing.Point(10, 8);
      this.pictureBox1.Name = "pictureBox1";
      this.pictureBox1.Size = new System.Drawing.Size(32, 32);
      this.pictureBox1.TabIndex = 1;
      this.pictureBox1.TabStop = false;
      // 
      // _lblState
      // 
      this._lblState.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this._lblState.Location = new System.Drawing.Point(72, 8);
      this._lblState.Name = "_lblState";
      this._lblState.Size = new System.Drawing.Size(536, 32);
      this._lblState.TabIndex = 0;
      this._lblState.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // tmrActivator
      // 
      this.tmrActivator.Tick += new System.EventHandler(this.tmrActivator_Tick);
      // 
      // frmProgress
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(530, 71);
      this.ControlBox = false;
      this.Controls.Add(this._pnlHeader);
      this.Controls.Add(this.pbProgress);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmProgress";
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.TopMost = true;
      this._pnlHeader.ResumeLayout(false);
      this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Shows the window without blocking the calling thread, which keeps working.
		/// </summary>
		public new void Show()
		{
			_sync   = new AutoResetEvent(false);
			// Mono: a dialog on a thread of its own (ShowDialog in doShow) disables the program's
			// forms from there and draws beside the UI thread, which fails saves and crashes the
			// process; the window is shown on the calling thread instead.
			base.Show();
			Refresh();
    }

    /// <summary>
    /// Closes and disposes the window.
    /// </summary>
    public new void Close()
    {
			Dispose();
    }

    public void SetStateText(string newText) 
		{
			if (InvokeRequired)
			{
				Invoke(new MethodInvoker(delegate { SetStateText(newText); }));
				return;
			}
			_lblState.Text= newText;
			_lblState.Invalidate();
		}

    private void doShow()
    {
			ShowDialog();
    }

    protected override void OnLoad(System.EventArgs e)
    {
      base.OnLoad(e);
			
			// The timer starts on load, so its ticks run on the dialog's thread.
			tmrActivator.Start();
    }

		private void tmrActivator_Tick(object sender, EventArgs e)
    {
			// Waits 10 ms at most. The AutoResetEvent resets after one successful wait.
			if (_sync.WaitOne(10, false))
      {
        base.Close();
      }
    }
	}
}
