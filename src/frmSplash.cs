using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using SegPlan.Controls;

namespace SegPlan {
  public sealed class frmSplash : FullTransparentForm {
    private delegate void CloseDelegate(Form MainFrm);
    private delegate void VoidFuncDelegate();

    private System.Windows.Forms.Label _lblLimited;
    private System.Windows.Forms.Label _lblLimitationDate;
    private System.Windows.Forms.Label _lblInternalUse;
    private System.Windows.Forms.Label _lblLimitedInfo;

    private readonly string _versionText;
    private readonly string _copyrightText;

    private string _stateText;

    public frmSplash() {
      //
      // Required for Windows Form Designer support
      //
      InitializeComponent();

      // The limitation labels appear only for a non-empty date string, which is parsed as a
      // German-culture date and shown in the current culture's short date format.
      if (clsGlobals.C_StrLimitationDate.Length > 0) {
        _lblLimited.Visible = true;
        _lblLimitedInfo.Visible = true;
        _lblLimitationDate.Visible = true;
        DateTime limitationDate = DateTime.Parse(clsGlobals.C_StrLimitationDate, new CultureInfo("de-DE", true));
        _lblLimitationDate.Text = limitationDate.ToString("d");
      }
      _lblInternalUse.Visible = false;

      _versionText = "Version " + clsGlobals.GetVersion();
      _copyrightText = clsGlobals.GetCopyright();
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSplash));
      this._lblLimitationDate = new System.Windows.Forms.Label();
      this._lblLimited = new System.Windows.Forms.Label();
      this._lblLimitedInfo = new System.Windows.Forms.Label();
      this._lblInternalUse = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // _lblLimitationDate
      // 
      resources.ApplyResources(this._lblLimitationDate, "_lblLimitationDate");
      this._lblLimitationDate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
      this._lblLimitationDate.Name = "_lblLimitationDate";
      // 
      // _lblLimited
      // 
      this._lblLimited.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
      resources.ApplyResources(this._lblLimited, "_lblLimited");
      this._lblLimited.Name = "_lblLimited";
      // 
      // _lblLimitedInfo
      // 
      resources.ApplyResources(this._lblLimitedInfo, "_lblLimitedInfo");
      this._lblLimitedInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
      this._lblLimitedInfo.Name = "_lblLimitedInfo";
      // 
      // _lblInternalUse
      // 
      resources.ApplyResources(this._lblInternalUse, "_lblInternalUse");
      this._lblInternalUse.BackColor = System.Drawing.Color.Yellow;
      this._lblInternalUse.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this._lblInternalUse.ForeColor = System.Drawing.SystemColors.ControlText;
      this._lblInternalUse.Name = "_lblInternalUse";
      // 
      // frmSplash
      // 
      resources.ApplyResources(this, "$this");
      this.ControlBox = false;
      this.Controls.Add(this._lblInternalUse);
      this.Controls.Add(this._lblLimitationDate);
      this.Controls.Add(this._lblLimitedInfo);
      this.Controls.Add(this._lblLimited);
      this.DoubleBuffered = true;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "frmSplash";
      this.ShowInTaskbar = false;
      this.ResumeLayout(false);

    }
    #endregion

    protected override void OnLoad(EventArgs e) {
      if (!DesignMode) {
        Size = clsGlobals.Resources.SplashBitmap.Size;
      }
    }


    private Bitmap AddTextToBitmap() {
      // Each call starts from a fresh copy of the splash bitmap, so no earlier state text stays
      // behind.
      Bitmap result = new Bitmap(clsGlobals.Resources.SplashBitmap);
      Graphics gr = Graphics.FromImage(result);
      DrawText(gr, _versionText, clsGlobals.Resources.SplashVersionFont, clsGlobals.Resources.SplashVersionPosition, clsGlobals.Resources.SplashVersionColor, clsGlobals.Resources.SplashVersionRightAlligned);
      DrawText(gr, _copyrightText, clsGlobals.Resources.SplashCopyFont, clsGlobals.Resources.SplashCopyPosition, clsGlobals.Resources.SplashCopyColor, clsGlobals.Resources.SplashCopyRightAlligned);
      DrawText(gr, _stateText, clsGlobals.Resources.SplashStateFont, clsGlobals.Resources.SplashStatePosition, clsGlobals.Resources.SplashStateColor, clsGlobals.Resources.SplashStateRightAlligned);
      gr.Dispose();
      return result;
    }

    /// <summary>
    /// From another thread the call is queued with BeginInvoke and returns before the form is
    /// shown.
    /// </summary>
    public new void Show() {
      if (InvokeRequired) {
        VoidFuncDelegate del = Show;
        BeginInvoke(del);
      } else {
        base.Show();
        BringToFront();
      }
    }

    /// <summary>
    /// A cross-thread call is queued and returns at once; MainFrm becomes the owner just before the
    /// form closes.
    /// </summary>
    public void Close(Form MainFrm) {
      if (InvokeRequired) {
        CloseDelegate del = Close;
        BeginInvoke(del, MainFrm);
      } else {
        Owner = MainFrm;
        base.Close();
      }
    }

    public void SetStateText(string newText) {
      _stateText = newText;
      // SetBitmap replaces the layered window's content and rejects any bitmap that is not
      // 32bppArgb.
      SetBitmap(AddTextToBitmap());
      Refresh();
    }

    private static void DrawText(Graphics gr, string text, Font font, Point pos, Color color, bool rightAlligned) {
      // Right alignment moves the start left by the measured width so the text ends at pos: X 300
      // with width 120 draws from X 180.
      if (rightAlligned) {
        pos.Offset((int)-gr.MeasureString(text, font).Width, 0);
      }
      gr.DrawString(text, font, new SolidBrush(color), pos);
    }
  }

}
