/*
 * Shows a dialog whose check-box tree lists devices that can be imported. The constructor replaces
 * the designer placeholder texts with the localized strings and sets up the tree after
 * InitializeComponent has built the controls. OK and Cancel both just close the form; their
 * DialogResult values tell the caller which was pressed. TreeImportNew exposes the inner TreeView
 * so that the caller can fill it and read the checked nodes.
 */
namespace SegPlan.DeviceCatalogEditor
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public sealed class frmImport : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button _btnOK;
        private System.Windows.Forms.Button _btnCancel;
        private System.Windows.Forms.Panel _pnlButtons;
        private System.Windows.Forms.Panel _pnlMain;
        private System.Windows.Forms.Panel _pnlHeader;
        private System.Windows.Forms.Panel _pnlView;
        private System.Windows.Forms.Panel _pnlNew;
        private System.Windows.Forms.Panel _pnlTitleNew;
        private System.Windows.Forms.Label _lblTitleNew;
        private ctlEnchancedTreeView _ctlTreeImportNew;
        private System.Windows.Forms.Label _lblHeader;
        private System.Windows.Forms.PictureBox _pictureBox;

        public frmImport()
        {
            // Must run first, since every control used below is created here.
            this.InitializeComponent();
            this._lblHeader.Text = SegPlan.DeviceCatalogEditor.DeviceCatalogEditor_Strings.Import_titleHeader;
            this._lblTitleNew.Text = SegPlan.DeviceCatalogEditor.DeviceCatalogEditor_Strings.Import_titleNew;
            this.Text = SegPlan.DeviceCatalogEditor.DeviceCatalogEditor_Strings.Import_titleMain;
            this._btnOK.Text = SegPlan.DeviceCatalogEditor.DeviceCatalogEditor_Strings.Import_btnOK;
            this._btnCancel.Text = SegPlan.DeviceCatalogEditor.DeviceCatalogEditor_Strings.Import_btnCancel;
            this._ctlTreeImportNew.DeviceTree.CheckBoxes = true;
            this._ctlTreeImportNew.DeviceTree.Sorted = true;
            this._ctlTreeImportNew.DeviceTree.ShowLines = false;
            this._ctlTreeImportNew.DeviceTree.ShowRootLines = false;
            // Puts the splitter at 20% of the control height; for the designer height of 326 this
            // is 65.2, which rounds to 65.
            this._ctlTreeImportNew.SplitterPos = System.Convert.ToInt32(this._ctlTreeImportNew.Height * 0.2);
        }

        private void _btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The button's DialogResult is OK, so a caller of ShowDialog gets OK back after this
        /// Close.
        /// </summary>
        private void _btnOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SegPlan.DeviceCatalogEditor.frmImport));
            this._btnOK = new System.Windows.Forms.Button();
            this._btnCancel = new System.Windows.Forms.Button();
            this._pnlButtons = new System.Windows.Forms.Panel();
            this._pnlMain = new System.Windows.Forms.Panel();
            this._pnlView = new System.Windows.Forms.Panel();
            this._pnlNew = new System.Windows.Forms.Panel();
            this._ctlTreeImportNew = new SegPlan.DeviceCatalogEditor.ctlEnchancedTreeView();
            this._pnlTitleNew = new System.Windows.Forms.Panel();
            this._lblTitleNew = new System.Windows.Forms.Label();
            this._pnlHeader = new System.Windows.Forms.Panel();
            this._pictureBox = new System.Windows.Forms.PictureBox();
            this._lblHeader = new System.Windows.Forms.Label();
            this._pnlButtons.SuspendLayout();
            this._pnlMain.SuspendLayout();
            this._pnlView.SuspendLayout();
            this._pnlNew.SuspendLayout();
            this._pnlTitleNew.SuspendLayout();
            this._pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize) this._pictureBox).BeginInit();
            base.SuspendLayout();
            this._btnOK.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
            this._btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this._btnOK.Location = new System.Drawing.Point(273, 0x10);
            this._btnOK.Name = "_btnOK";
            this._btnOK.Size = new System.Drawing.Size(0x48, 0x18);
            this._btnOK.TabIndex = 1;            
            this._btnOK.Text = "btnOK";
            this._btnOK.Click += new System.EventHandler(this._btnOK_Click);
            this._btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
            this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._btnCancel.Location = new System.Drawing.Point(0x161, 0x10);
            this._btnCancel.Name = "_btnCancel";
            this._btnCancel.Size = new System.Drawing.Size(0x48, 0x18);
            this._btnCancel.TabIndex = 2;            
            this._btnCancel.Text = "btnCancel";
            this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
            this._pnlButtons.Controls.Add(this._btnOK);
            this._pnlButtons.Controls.Add(this._btnCancel);
            this._pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this._pnlButtons.Location = new System.Drawing.Point(0, 0x18e);
            this._pnlButtons.Name = "_pnlButtons";
            this._pnlButtons.Size = new System.Drawing.Size(0x1b1, 0x38);
            this._pnlButtons.TabIndex = 6;
            this._pnlMain.Controls.Add(this._pnlView);
            this._pnlMain.Controls.Add(this._pnlHeader);
            this._pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnlMain.Location = new System.Drawing.Point(0, 0);
            this._pnlMain.Name = "_pnlMain";
            this._pnlMain.Size = new System.Drawing.Size(0x1b1, 0x18e);
            this._pnlMain.TabIndex = 2;
            this._pnlView.Controls.Add(this._pnlNew);
            this._pnlView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnlView.Location = new System.Drawing.Point(0, 0x30);
            this._pnlView.Name = "_pnlView";
            this._pnlView.Size = new System.Drawing.Size(0x1b1, 350);
            this._pnlView.TabIndex = 8;
            this._pnlNew.Controls.Add(this._ctlTreeImportNew);
            this._pnlNew.Controls.Add(this._pnlTitleNew);
            this._pnlNew.Dock = System.Windows.Forms.DockStyle.Fill;
            this._pnlNew.Location = new System.Drawing.Point(0, 0);
            this._pnlNew.Name = "_pnlNew";
            this._pnlNew.Size = new System.Drawing.Size(0x1b1, 350);
            this._pnlNew.TabIndex = 8;
            this._ctlTreeImportNew.Dock = System.Windows.Forms.DockStyle.Fill;
            this._ctlTreeImportNew.Location = new System.Drawing.Point(0, 0x18);
            this._ctlTreeImportNew.Name = "_ctlTreeImportNew";
            this._ctlTreeImportNew.Size = new System.Drawing.Size(0x1b1, 0x146);
            this._ctlTreeImportNew.SplitterPos = 0x42;
            this._ctlTreeImportNew.TabIndex = 2;
            this._pnlTitleNew.BackColor = System.Drawing.SystemColors.ControlDark;
            this._pnlTitleNew.Controls.Add(this._lblTitleNew);
            this._pnlTitleNew.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnlTitleNew.Location = new System.Drawing.Point(0, 0);
            this._pnlTitleNew.Name = "_pnlTitleNew";
            this._pnlTitleNew.Padding = new System.Windows.Forms.Padding(1);
            this._pnlTitleNew.Size = new System.Drawing.Size(0x1b1, 0x18);
            this._pnlTitleNew.TabIndex = 1;
            this._lblTitleNew.BackColor = System.Drawing.SystemColors.Control;
            this._lblTitleNew.Dock = System.Windows.Forms.DockStyle.Fill;
            this._lblTitleNew.Location = new System.Drawing.Point(1, 1);
            this._lblTitleNew.Name = "_lblTitleNew";
            this._lblTitleNew.Size = new System.Drawing.Size(0x1af, 0x16);
            this._lblTitleNew.TabIndex = 0;            
            this._lblTitleNew.Text = "  New Devices:";
            this._lblTitleNew.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._pnlHeader.BackColor = System.Drawing.Color.FromArgb(0xea, 0xf7, 0xff);
            this._pnlHeader.Controls.Add(this._pictureBox);
            this._pnlHeader.Controls.Add(this._lblHeader);
            this._pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this._pnlHeader.Location = new System.Drawing.Point(0, 0);
            this._pnlHeader.Name = "_pnlHeader";
            this._pnlHeader.Size = new System.Drawing.Size(0x1b1, 0x30);
            this._pnlHeader.TabIndex = 5;
            this._pictureBox.Image = (System.Drawing.Image) resources.GetObject("_pictureBox.Image");
            this._pictureBox.Location = new System.Drawing.Point(10, 8);
            this._pictureBox.Name = "_pictureBox";
            this._pictureBox.Size = new System.Drawing.Size(0x20, 0x20);
            this._pictureBox.TabIndex = 1;
            this._pictureBox.TabStop = false;
            this._lblHeader.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom;
            this._lblHeader.Font = new System.Drawing.Font("Arial", 10f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this._lblHeader.Location = new System.Drawing.Point(0x40, 8);
            this._lblHeader.Name = "_lblHeader";
            this._lblHeader.Size = new System.Drawing.Size(0x169, 0x20);
            this._lblHeader.TabIndex = 0;            
            this._lblHeader.Text = "The following Devices can be imported:";
            this._lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            base.AcceptButton = this._btnOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            base.ClientSize = new System.Drawing.Size(0x1b1, 0x1c6);
            base.Controls.Add(this._pnlMain);
            base.Controls.Add(this._pnlButtons);            
            base.Icon = (System.Drawing.Icon) resources.GetObject("$this.Icon");
            base.Name = "frmImport";            
            base.ShowInTaskbar = false;
            base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;            
            this.Text = "frmImport";
            this._pnlButtons.ResumeLayout(false);
            this._pnlMain.ResumeLayout(false);
            this._pnlView.ResumeLayout(false);
            this._pnlNew.ResumeLayout(false);
            this._pnlTitleNew.ResumeLayout(false);
            this._pnlHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize) this._pictureBox).EndInit();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Returns the inner TreeView of the enhanced tree control, not the wrapper.
        /// </summary>
        public System.Windows.Forms.TreeView TreeImportNew
        {
            get
            {
                return this._ctlTreeImportNew.DeviceTree;
            }
        }
    }
}
