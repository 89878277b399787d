/*
 * Dialog that lists file names in a multi-select list box and asks which of them to act on. A
 * caller fills it through FileList or AddItem, and on load every entry starts selected. OK stores
 * the selected names back into FileList. No sets FileList to null while still returning
 * DialogResult.OK, and Cancel returns DialogResult.Cancel through the button's DialogResult
 * setting.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SegPlan
{
	public class frmSaveList : Form
	{
        private System.Windows.Forms.Label lblQuestion;
        private System.Windows.Forms.HelpProvider _helpProvider;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.Windows.Forms.ListBox _listBox;
        private System.Windows.Forms.Button _Ok;        
        private System.Windows.Forms.Button _No;        
        private System.Windows.Forms.Button _Cancel;        
        private System.Windows.Forms.Button _Help;
        private System.ComponentModel.IContainer components;

        private string[] _fileList;

        public frmSaveList()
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
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}        

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmSaveList));
            this._listBox = new System.Windows.Forms.ListBox();
            this.lblQuestion = new System.Windows.Forms.Label();
            this._helpProvider = new System.Windows.Forms.HelpProvider();
            this._Ok = new System.Windows.Forms.Button();
            this._No = new System.Windows.Forms.Button();
            this._Cancel = new System.Windows.Forms.Button();
            this._Help = new System.Windows.Forms.Button();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // _listBox
            // 
            this._listBox.AccessibleDescription = resources.GetString("_listBox.AccessibleDescription");
            this._listBox.AccessibleName = resources.GetString("_listBox.AccessibleName");
            this._listBox.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_listBox.Anchor")));
            this._listBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_listBox.BackgroundImage")));
            this._listBox.ColumnWidth = ((int)(resources.GetObject("_listBox.ColumnWidth")));
            this._listBox.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_listBox.Dock")));
            this._listBox.Enabled = ((bool)(resources.GetObject("_listBox.Enabled")));
            this._listBox.Font = ((System.Drawing.Font)(resources.GetObject("_listBox.Font")));
            this._helpProvider.SetHelpKeyword(this._listBox, resources.GetString("_listBox.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._listBox, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_listBox.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._listBox, resources.GetString("_listBox.HelpString"));
            this._listBox.HorizontalExtent = ((int)(resources.GetObject("_listBox.HorizontalExtent")));
            this._listBox.HorizontalScrollbar = ((bool)(resources.GetObject("_listBox.HorizontalScrollbar")));
            this._listBox.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_listBox.ImeMode")));
            this._listBox.IntegralHeight = ((bool)(resources.GetObject("_listBox.IntegralHeight")));
            this._listBox.ItemHeight = ((int)(resources.GetObject("_listBox.ItemHeight")));
            this._listBox.Location = ((System.Drawing.Point)(resources.GetObject("_listBox.Location")));
            this._listBox.Name = "_listBox";
            this._listBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_listBox.RightToLeft")));
            this._listBox.ScrollAlwaysVisible = ((bool)(resources.GetObject("_listBox.ScrollAlwaysVisible")));
            this._listBox.SelectionMode = System.Windows.Forms.SelectionMode.MultiSimple;
            this._helpProvider.SetShowHelp(this._listBox, ((bool)(resources.GetObject("_listBox.ShowHelp"))));
            this._listBox.Size = ((System.Drawing.Size)(resources.GetObject("_listBox.Size")));
            this._listBox.TabIndex = ((int)(resources.GetObject("_listBox.TabIndex")));
            this._toolTip.SetToolTip(this._listBox, resources.GetString("_listBox.ToolTip"));
            this._listBox.Visible = ((bool)(resources.GetObject("_listBox.Visible")));
            // 
            // lblQuestion
            // 
            this.lblQuestion.AccessibleDescription = resources.GetString("lblQuestion.AccessibleDescription");
            this.lblQuestion.AccessibleName = resources.GetString("lblQuestion.AccessibleName");
            this.lblQuestion.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblQuestion.Anchor")));
            this.lblQuestion.AutoSize = ((bool)(resources.GetObject("lblQuestion.AutoSize")));
            this.lblQuestion.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblQuestion.Dock")));
            this.lblQuestion.Enabled = ((bool)(resources.GetObject("lblQuestion.Enabled")));
            this.lblQuestion.Font = ((System.Drawing.Font)(resources.GetObject("lblQuestion.Font")));
            this._helpProvider.SetHelpKeyword(this.lblQuestion, resources.GetString("lblQuestion.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this.lblQuestion, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("lblQuestion.HelpNavigator"))));
            this._helpProvider.SetHelpString(this.lblQuestion, resources.GetString("lblQuestion.HelpString"));
            this.lblQuestion.Image = ((System.Drawing.Image)(resources.GetObject("lblQuestion.Image")));
            this.lblQuestion.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblQuestion.ImageAlign")));
            this.lblQuestion.ImageIndex = ((int)(resources.GetObject("lblQuestion.ImageIndex")));
            this.lblQuestion.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblQuestion.ImeMode")));
            this.lblQuestion.Location = ((System.Drawing.Point)(resources.GetObject("lblQuestion.Location")));
            this.lblQuestion.Name = "lblQuestion";
            this.lblQuestion.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblQuestion.RightToLeft")));
            this._helpProvider.SetShowHelp(this.lblQuestion, ((bool)(resources.GetObject("lblQuestion.ShowHelp"))));
            this.lblQuestion.Size = ((System.Drawing.Size)(resources.GetObject("lblQuestion.Size")));
            this.lblQuestion.TabIndex = ((int)(resources.GetObject("lblQuestion.TabIndex")));
            this.lblQuestion.Text = resources.GetString("lblQuestion.Text");
            this.lblQuestion.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblQuestion.TextAlign")));
            this._toolTip.SetToolTip(this.lblQuestion, resources.GetString("lblQuestion.ToolTip"));
            this.lblQuestion.Visible = ((bool)(resources.GetObject("lblQuestion.Visible")));
            // 
            // _helpProvider
            // 
            this._helpProvider.HelpNamespace = resources.GetString("_helpProvider.HelpNamespace");
            // 
            // _Ok
            // 
            this._Ok.AccessibleDescription = resources.GetString("_Ok.AccessibleDescription");
            this._Ok.AccessibleName = resources.GetString("_Ok.AccessibleName");
            this._Ok.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_Ok.Anchor")));
            this._Ok.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_Ok.BackgroundImage")));
            this._Ok.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_Ok.Dock")));
            this._Ok.Enabled = ((bool)(resources.GetObject("_Ok.Enabled")));
            this._Ok.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_Ok.FlatStyle")));
            this._Ok.Font = ((System.Drawing.Font)(resources.GetObject("_Ok.Font")));
            this._helpProvider.SetHelpKeyword(this._Ok, resources.GetString("_Ok.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._Ok, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_Ok.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._Ok, resources.GetString("_Ok.HelpString"));
            this._Ok.Image = ((System.Drawing.Image)(resources.GetObject("_Ok.Image")));
            this._Ok.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_Ok.ImageAlign")));
            this._Ok.ImageIndex = ((int)(resources.GetObject("_Ok.ImageIndex")));
            this._Ok.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_Ok.ImeMode")));
            this._Ok.Location = ((System.Drawing.Point)(resources.GetObject("_Ok.Location")));
            this._Ok.Name = "_Ok";
            this._Ok.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_Ok.RightToLeft")));
            this._helpProvider.SetShowHelp(this._Ok, ((bool)(resources.GetObject("_Ok.ShowHelp"))));
            this._Ok.Size = ((System.Drawing.Size)(resources.GetObject("_Ok.Size")));
            this._Ok.TabIndex = ((int)(resources.GetObject("_Ok.TabIndex")));
            this._Ok.Text = resources.GetString("_Ok.Text");
            this._Ok.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_Ok.TextAlign")));
            this._toolTip.SetToolTip(this._Ok, resources.GetString("_Ok.ToolTip"));
            this._Ok.Visible = ((bool)(resources.GetObject("_Ok.Visible")));
            this._Ok.Click += new System.EventHandler(this._Ok_Click);
            // 
            // _No
            // 
            this._No.AccessibleDescription = resources.GetString("_No.AccessibleDescription");
            this._No.AccessibleName = resources.GetString("_No.AccessibleName");
            this._No.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_No.Anchor")));
            this._No.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_No.BackgroundImage")));
            this._No.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_No.Dock")));
            this._No.Enabled = ((bool)(resources.GetObject("_No.Enabled")));
            this._No.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_No.FlatStyle")));
            this._No.Font = ((System.Drawing.Font)(resources.GetObject("_No.Font")));
            this._helpProvider.SetHelpKeyword(this._No, resources.GetString("_No.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._No, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_No.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._No, resources.GetString("_No.HelpString"));
            this._No.Image = ((System.Drawing.Image)(resources.GetObject("_No.Image")));
            this._No.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_No.ImageAlign")));
            this._No.ImageIndex = ((int)(resources.GetObject("_No.ImageIndex")));
            this._No.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_No.ImeMode")));
            this._No.Location = ((System.Drawing.Point)(resources.GetObject("_No.Location")));
            this._No.Name = "_No";
            this._No.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_No.RightToLeft")));
            this._helpProvider.SetShowHelp(this._No, ((bool)(resources.GetObject("_No.ShowHelp"))));
            this._No.Size = ((System.Drawing.Size)(resources.GetObject("_No.Size")));
            this._No.TabIndex = ((int)(resources.GetObject("_No.TabIndex")));
            this._No.Text = resources.GetString("_No.Text");
            this._No.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_No.TextAlign")));
            this._toolTip.SetToolTip(this._No, resources.GetString("_No.ToolTip"));
            this._No.Visible = ((bool)(resources.GetObject("_No.Visible")));
            this._No.Click += new System.EventHandler(this._No_Click);
            // 
            // _Cancel
            // 
            this._Cancel.AccessibleDescription = resources.GetString("_Cancel.AccessibleDescription");
            this._Cancel.AccessibleName = resources.GetString("_Cancel.AccessibleName");
            this._Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_Cancel.Anchor")));
            this._Cancel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_Cancel.BackgroundImage")));
            this._Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this._Cancel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_Cancel.Dock")));
            this._Cancel.Enabled = ((bool)(resources.GetObject("_Cancel.Enabled")));
            this._Cancel.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_Cancel.FlatStyle")));
            this._Cancel.Font = ((System.Drawing.Font)(resources.GetObject("_Cancel.Font")));
            this._helpProvider.SetHelpKeyword(this._Cancel, resources.GetString("_Cancel.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._Cancel, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_Cancel.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._Cancel, resources.GetString("_Cancel.HelpString"));
            this._Cancel.Image = ((System.Drawing.Image)(resources.GetObject("_Cancel.Image")));
            this._Cancel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_Cancel.ImageAlign")));
            this._Cancel.ImageIndex = ((int)(resources.GetObject("_Cancel.ImageIndex")));
            this._Cancel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_Cancel.ImeMode")));
            this._Cancel.Location = ((System.Drawing.Point)(resources.GetObject("_Cancel.Location")));
            this._Cancel.Name = "_Cancel";
            this._Cancel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_Cancel.RightToLeft")));
            this._helpProvider.SetShowHelp(this._Cancel, ((bool)(resources.GetObject("_Cancel.ShowHelp"))));
            this._Cancel.Size = ((System.Drawing.Size)(resources.GetObject("_Cancel.Size")));
            this._Cancel.TabIndex = ((int)(resources.GetObject("_Cancel.TabIndex")));
            this._Cancel.Text = resources.GetString("_Cancel.Text");
            this._Cancel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_Cancel.TextAlign")));
            this._toolTip.SetToolTip(this._Cancel, resources.GetString("_Cancel.ToolTip"));
            this._Cancel.Visible = ((bool)(resources.GetObject("_Cancel.Visible")));
            // 
            // _Help
            // 
            this._Help.AccessibleDescription = resources.GetString("_Help.AccessibleDescription");
            this._Help.AccessibleName = resources.GetString("_Help.AccessibleName");
            this._Help.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_Help.Anchor")));
            this._Help.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_Help.BackgroundImage")));
            this._Help.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_Help.Dock")));
            this._Help.Enabled = ((bool)(resources.GetObject("_Help.Enabled")));
            this._Help.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_Help.FlatStyle")));
            this._Help.Font = ((System.Drawing.Font)(resources.GetObject("_Help.Font")));
            this._helpProvider.SetHelpKeyword(this._Help, resources.GetString("_Help.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._Help, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_Help.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._Help, resources.GetString("_Help.HelpString"));
            this._Help.Image = ((System.Drawing.Image)(resources.GetObject("_Help.Image")));
            this._Help.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_Help.ImageAlign")));
            this._Help.ImageIndex = ((int)(resources.GetObject("_Help.ImageIndex")));
            this._Help.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_Help.ImeMode")));
            this._Help.Location = ((System.Drawing.Point)(resources.GetObject("_Help.Location")));
            this._Help.Name = "_Help";
            this._Help.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_Help.RightToLeft")));
            this._helpProvider.SetShowHelp(this._Help, ((bool)(resources.GetObject("_Help.ShowHelp"))));
            this._Help.Size = ((System.Drawing.Size)(resources.GetObject("_Help.Size")));
            this._Help.TabIndex = ((int)(resources.GetObject("_Help.TabIndex")));
            this._Help.Text = resources.GetString("_Help.Text");
            this._Help.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_Help.TextAlign")));
            this._toolTip.SetToolTip(this._Help, resources.GetString("_Help.ToolTip"));
            this._Help.Visible = ((bool)(resources.GetObject("_Help.Visible")));
            this._Help.Click += new System.EventHandler(this._Help_Click);
            // 
            // frmSaveList
            // 
            this.AcceptButton = this._Ok;
            this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
            this.AccessibleName = resources.GetString("$this.AccessibleName");
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.CancelButton = this._Cancel;
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this._Help);
            this.Controls.Add(this._Cancel);
            this.Controls.Add(this._No);
            this.Controls.Add(this._Ok);
            this.Controls.Add(this._listBox);
            this.Controls.Add(this.lblQuestion);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this._helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this._helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximizeBox = false;
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimizeBox = false;
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "frmSaveList";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowInTaskbar = false;
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this._toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.frmSaveList_Load);
            this.ResumeLayout(false);

		}

        /// <summary>
        /// Adds only to the visible list; FileList is not updated, so a name added this way reaches
        /// FileList only if it is selected when OK is pressed.
        /// </summary>
        public void AddItem(string fname)
        {
            _listBox.Items.Add(fname);
        }

        public string[] FileList
        {
            set
            {
                // Setting replaces every entry; null leaves the list empty and FileList null.
                _fileList = value;
                _listBox.Items.Clear();
                if (_fileList != null)
                {
                    for(int i=0; i<_fileList.Length;i++)
                        _listBox.Items.Add(_fileList[i]);
                }
            }
            get
            {
                return(_fileList);
            }
        }

		private void _Ok_Click(object sender, System.EventArgs e)
		{
            DialogResult = DialogResult.OK;
            // With nothing selected, FileList keeps the value it was given rather than becoming an
            // empty array.
            if (_listBox.SelectedItems.Count > 0)
            {
                _fileList = new string[_listBox.SelectedItems.Count];
                for (int i = 0; i < _listBox.SelectedItems.Count; i++)
                {
                    _fileList[i] = (string)_listBox.SelectedItems[i];                    
                }
            }            
            Close();
		}

        private void _No_Click(object sender, System.EventArgs e)
        {
            _fileList = null;
            // No also reports OK, so a null FileList is what tells this choice apart from OK.
            DialogResult = DialogResult.OK;
            Close();
        }
        private void _Help_Click(object sender, System.EventArgs e)
        {
            FrmMain.OpenHelpFile(this, _helpProvider.HelpNamespace);
        }

        private void frmSaveList_Load(object sender, System.EventArgs e)
        {
            // Selecting every entry on load makes OK act on all of them unless the user deselects
            // some.
            for (int i = 0; i < _listBox.Items.Count; i++)
            {
                _listBox.SetSelected(i, true);
            }
        }
	}
}
