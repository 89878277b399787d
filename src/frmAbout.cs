using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SegPlan.Resources;

namespace SegPlan
{
    public sealed class frmAbout : Form
    {
        /// <summary>
        /// The only button returns Cancel and is also the form's CancelButton, so clicking it or
        /// pressing Esc closes the dialog when it is shown modally.
        /// </summary>
        private Button _Ok;

        private Panel _pVersion;

        private Label _lblVersion;

        private Label _lblVersNum;

        private Label _lblCopyrightText;

        private Label _lblCopyright;

        private RichTextBox _richTextBoxLicense;

        private Label _lblInternalUse;

        private Panel _pLicense;

        private TableLayoutPanel _pVersionInfo;

        private Panel _pButtons;

        private readonly Container components;

        public frmAbout()
        {
            InitializeComponent();
            // Runs after InitializeComponent so these values override what the resource file set;
            // the version panel is sized to the bitmap.
            var aboutBitmap = clsGlobals.Resources.AboutBitmap;
            _pVersion.BackgroundImage = aboutBitmap;
            _pVersion.Size = aboutBitmap.Size;
            _pVersion.BackColor = clsGlobals.Resources.AboutBackcolor;
            _pVersion.ForeColor = clsGlobals.Resources.AboutForecolor;
            _lblCopyrightText.Text = clsGlobals.GetCopyright();
            _pVersionInfo.BackColor = clsGlobals.Resources.AboutBackcolor;
            _pVersionInfo.ForeColor = clsGlobals.Resources.AboutForecolor;
            Text = Strings.About_Title + " " + clsGlobals.GetProductName();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and takes their size, position and text from the form's resource
        /// file through ApplyResources. Layout is suspended while the controls are added and
        /// resumed at the end.
        /// </summary>
        private void InitializeComponent()
        {
            var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(frmAbout));
            _Ok = new System.Windows.Forms.Button();
            _pVersion = new System.Windows.Forms.Panel();
            _lblInternalUse = new System.Windows.Forms.Label();
            _lblCopyrightText = new System.Windows.Forms.Label();
            _lblVersNum = new System.Windows.Forms.Label();
            _lblVersion = new System.Windows.Forms.Label();
            _lblCopyright = new System.Windows.Forms.Label();
            _richTextBoxLicense = new System.Windows.Forms.RichTextBox();
            _pLicense = new System.Windows.Forms.Panel();
            _pVersionInfo = new System.Windows.Forms.TableLayoutPanel();
            _pButtons = new System.Windows.Forms.Panel();
            _pVersion.SuspendLayout();
            _pLicense.SuspendLayout();
            _pVersionInfo.SuspendLayout();
            _pButtons.SuspendLayout();
            SuspendLayout();
            componentResourceManager.ApplyResources(_Ok, "_Ok");
            _Ok.BackColor = System.Drawing.SystemColors.Control;
            _Ok.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            _Ok.Name = "_Ok";
            _Ok.UseVisualStyleBackColor = false;
            _pVersion.Controls.Add(_lblInternalUse);
            componentResourceManager.ApplyResources(_pVersion, "_pVersion");
            _pVersion.Name = "_pVersion";
            _lblInternalUse.BackColor = System.Drawing.Color.Yellow;
            _lblInternalUse.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            componentResourceManager.ApplyResources(_lblInternalUse, "_lblInternalUse");
            _lblInternalUse.ForeColor = System.Drawing.SystemColors.ControlText;
            _lblInternalUse.Name = "_lblInternalUse";
            componentResourceManager.ApplyResources(_lblCopyrightText, "_lblCopyrightText");
            _lblCopyrightText.BackColor = System.Drawing.Color.Transparent;
            _lblCopyrightText.Name = "_lblCopyrightText";
            componentResourceManager.ApplyResources(_lblVersNum, "_lblVersNum");
            _lblVersNum.BackColor = System.Drawing.Color.Transparent;
            _lblVersNum.Name = "_lblVersNum";
            componentResourceManager.ApplyResources(_lblVersion, "_lblVersion");
            _lblVersion.BackColor = System.Drawing.Color.Transparent;
            _lblVersion.Name = "_lblVersion";
            componentResourceManager.ApplyResources(_lblCopyright, "_lblCopyright");
            _lblCopyright.BackColor = System.Drawing.Color.Transparent;
            _lblCopyright.Name = "_lblCopyright";
            _richTextBoxLicense.BorderStyle = System.Windows.Forms.BorderStyle.None;
            componentResourceManager.ApplyResources(_richTextBoxLicense, "_richTextBoxLicense");
            _richTextBoxLicense.ForeColor = System.Drawing.Color.Black;
            _richTextBoxLicense.Name = "_richTextBoxLicense";
            _richTextBoxLicense.ReadOnly = true;
            _pLicense.Controls.Add(_richTextBoxLicense);
            componentResourceManager.ApplyResources(_pLicense, "_pLicense");
            _pLicense.Name = "_pLicense";
            _pLicense.Paint += new System.Windows.Forms.PaintEventHandler(panel1_Paint);
            componentResourceManager.ApplyResources(_pVersionInfo, "_pVersionInfo");
            _pVersionInfo.Controls.Add(_lblCopyrightText, 1, 1);
            _pVersionInfo.Controls.Add(_lblVersion, 0, 0);
            _pVersionInfo.Controls.Add(_lblCopyright, 0, 1);
            _pVersionInfo.Controls.Add(_lblVersNum, 1, 0);
            _pVersionInfo.Name = "_pVersionInfo";
            componentResourceManager.ApplyResources(_pButtons, "_pButtons");
            _pButtons.Controls.Add(_Ok);
            _pButtons.Name = "_pButtons";
            componentResourceManager.ApplyResources(this, "$this");
            CancelButton = _Ok;
            Controls.Add(_pLicense);
            Controls.Add(_pButtons);
            Controls.Add(_pVersionInfo);
            Controls.Add(_pVersion);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmAbout";
            ShowInTaskbar = false;
            Load += new System.EventHandler(frmAbout_Load);
            _pVersion.ResumeLayout(false);
            _pLicense.ResumeLayout(false);
            _pVersionInfo.ResumeLayout(false);
            _pVersionInfo.PerformLayout();
            _pButtons.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        private void frmAbout_Load(object sender, EventArgs e)
        {
            _lblVersNum.Text = clsGlobals.GetVersion();
            _lblInternalUse.Visible = false;
            try
            {
                // A relative path, so the file is looked up from the current working directory. An
                // IOException such as a missing file shows its message in place of the license;
                // other exceptions are not caught.
                _richTextBoxLicense.LoadFile("License.rtf");
            }
            catch (System.IO.IOException ioException)
            {
                _richTextBoxLicense.Text = ioException.Message;
            }
        }

        private void panel1_Paint(object sender, PaintEventArgs e)
        {
            // Draws flat 2-pixel lines along the top and bottom edges of the license panel.
            ControlPaint.DrawBorder3D(e.Graphics, new Rectangle(0, 0, _pLicense.Width, 2), Border3DStyle.Flat, Border3DSide.Top);
            ControlPaint.DrawBorder3D(e.Graphics, new Rectangle(0, _pLicense.Height - 2, _pLicense.Width, 2), Border3DStyle.Flat, Border3DSide.Bottom);
        }
    }
}
