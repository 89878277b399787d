/*
 * Shows a start dialog where the user chooses between a new document and one from a
 * recent-documents list. The caller sets RecentDocs before the form loads, and the load handler
 * adds the recent documents after the item the designer puts in the list. The two radio handlers
 * keep the buttons opposite, and the list is enabled only for opening. OK or a double-click stores
 * the choice in CreateNewDoc and SelectedDoc, which the caller reads after the dialog closes.
 */
namespace SegPlan
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Start dialog offering a new document or one of the recently used documents.
	/// </summary>
	public sealed class frmStart : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button _Help;
		private System.Windows.Forms.Button _Cancel;
		private System.Windows.Forms.Button _Ok;
		private System.Windows.Forms.GroupBox _grpNew;
		private System.Windows.Forms.GroupBox _grpOpen;
		private System.Windows.Forms.PictureBox _picOpenFile;
		private System.Windows.Forms.PictureBox _picNew;
		private System.Windows.Forms.RadioButton _rbNewFile;
		private System.Windows.Forms.RadioButton _rbOpenExisting;
		private System.Windows.Forms.ListBox _listBox;
		private System.Windows.Forms.ToolTip _toolTip;
		private System.Windows.Forms.HelpProvider _helpProvider;
		private System.Windows.Forms.ImageList	_imageList;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Only the load and OK handlers read this, so it must be set before the form loads.
		/// </summary>
		private string [] _recentDocs;
		private GroupBox groupBox1;
		private bool _newFile;
		private Label _lblDescription;
		private PictureBox _picInfo;
		private string _selectedDoc = "";

		public frmStart()
		{
			InitializeComponent();

			// Replaces the designer's image with the first image in the image list.
			_picNew.Image = _imageList.Images[0];

			_lblDescription.Text = Resources.Strings.StartScreen_Description;

			// assigning product name to form text
			this.Text = clsGlobals.GetProductName();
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
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmStart));
            this._Help = new System.Windows.Forms.Button();
            this._Cancel = new System.Windows.Forms.Button();
            this._Ok = new System.Windows.Forms.Button();
            this._grpNew = new System.Windows.Forms.GroupBox();
            this._rbNewFile = new System.Windows.Forms.RadioButton();
            this._picNew = new System.Windows.Forms.PictureBox();
            this._grpOpen = new System.Windows.Forms.GroupBox();
            this._listBox = new System.Windows.Forms.ListBox();
            this._rbOpenExisting = new System.Windows.Forms.RadioButton();
            this._picOpenFile = new System.Windows.Forms.PictureBox();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this._picInfo = new System.Windows.Forms.PictureBox();
            this._lblDescription = new System.Windows.Forms.Label();
            this._helpProvider = new System.Windows.Forms.HelpProvider();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this._grpNew.SuspendLayout();
            this._grpOpen.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // _Help
            // 
            this._Help.AccessibleDescription = resources.GetString("_Help.AccessibleDescription");
            this._Help.AccessibleName = resources.GetString("_Help.AccessibleName");
            this._Help.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_Help.Anchor")));
            this._Help.BackColor = System.Drawing.SystemColors.Control;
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
            // _Cancel
            // 
            this._Cancel.AccessibleDescription = resources.GetString("_Cancel.AccessibleDescription");
            this._Cancel.AccessibleName = resources.GetString("_Cancel.AccessibleName");
            this._Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_Cancel.Anchor")));
            this._Cancel.BackColor = System.Drawing.SystemColors.Control;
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
            // _Ok
            // 
            this._Ok.AccessibleDescription = resources.GetString("_Ok.AccessibleDescription");
            this._Ok.AccessibleName = resources.GetString("_Ok.AccessibleName");
            this._Ok.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_Ok.Anchor")));
            this._Ok.BackColor = System.Drawing.SystemColors.Control;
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
            // _grpNew
            // 
            this._grpNew.AccessibleDescription = resources.GetString("_grpNew.AccessibleDescription");
            this._grpNew.AccessibleName = resources.GetString("_grpNew.AccessibleName");
            this._grpNew.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_grpNew.Anchor")));
            this._grpNew.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_grpNew.BackgroundImage")));
            this._grpNew.Controls.Add(this._rbNewFile);
            this._grpNew.Controls.Add(this._picNew);
            this._grpNew.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_grpNew.Dock")));
            this._grpNew.Enabled = ((bool)(resources.GetObject("_grpNew.Enabled")));
            this._grpNew.Font = ((System.Drawing.Font)(resources.GetObject("_grpNew.Font")));
            this._helpProvider.SetHelpKeyword(this._grpNew, resources.GetString("_grpNew.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._grpNew, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_grpNew.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._grpNew, resources.GetString("_grpNew.HelpString"));
            this._grpNew.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_grpNew.ImeMode")));
            this._grpNew.Location = ((System.Drawing.Point)(resources.GetObject("_grpNew.Location")));
            this._grpNew.Name = "_grpNew";
            this._grpNew.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_grpNew.RightToLeft")));
            this._helpProvider.SetShowHelp(this._grpNew, ((bool)(resources.GetObject("_grpNew.ShowHelp"))));
            this._grpNew.Size = ((System.Drawing.Size)(resources.GetObject("_grpNew.Size")));
            this._grpNew.TabIndex = ((int)(resources.GetObject("_grpNew.TabIndex")));
            this._grpNew.TabStop = false;
            this._grpNew.Text = resources.GetString("_grpNew.Text");
            this._toolTip.SetToolTip(this._grpNew, resources.GetString("_grpNew.ToolTip"));
            this._grpNew.Visible = ((bool)(resources.GetObject("_grpNew.Visible")));
            // 
            // _rbNewFile
            // 
            this._rbNewFile.AccessibleDescription = resources.GetString("_rbNewFile.AccessibleDescription");
            this._rbNewFile.AccessibleName = resources.GetString("_rbNewFile.AccessibleName");
            this._rbNewFile.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_rbNewFile.Anchor")));
            this._rbNewFile.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("_rbNewFile.Appearance")));
            this._rbNewFile.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_rbNewFile.BackgroundImage")));
            this._rbNewFile.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_rbNewFile.CheckAlign")));
            this._rbNewFile.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_rbNewFile.Dock")));
            this._rbNewFile.Enabled = ((bool)(resources.GetObject("_rbNewFile.Enabled")));
            this._rbNewFile.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_rbNewFile.FlatStyle")));
            this._rbNewFile.Font = ((System.Drawing.Font)(resources.GetObject("_rbNewFile.Font")));
            this._helpProvider.SetHelpKeyword(this._rbNewFile, resources.GetString("_rbNewFile.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._rbNewFile, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_rbNewFile.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._rbNewFile, resources.GetString("_rbNewFile.HelpString"));
            this._rbNewFile.Image = ((System.Drawing.Image)(resources.GetObject("_rbNewFile.Image")));
            this._rbNewFile.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_rbNewFile.ImageAlign")));
            this._rbNewFile.ImageIndex = ((int)(resources.GetObject("_rbNewFile.ImageIndex")));
            this._rbNewFile.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_rbNewFile.ImeMode")));
            this._rbNewFile.Location = ((System.Drawing.Point)(resources.GetObject("_rbNewFile.Location")));
            this._rbNewFile.Name = "_rbNewFile";
            this._rbNewFile.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_rbNewFile.RightToLeft")));
            this._helpProvider.SetShowHelp(this._rbNewFile, ((bool)(resources.GetObject("_rbNewFile.ShowHelp"))));
            this._rbNewFile.Size = ((System.Drawing.Size)(resources.GetObject("_rbNewFile.Size")));
            this._rbNewFile.TabIndex = ((int)(resources.GetObject("_rbNewFile.TabIndex")));
            this._rbNewFile.Text = resources.GetString("_rbNewFile.Text");
            this._rbNewFile.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_rbNewFile.TextAlign")));
            this._toolTip.SetToolTip(this._rbNewFile, resources.GetString("_rbNewFile.ToolTip"));
            this._rbNewFile.Visible = ((bool)(resources.GetObject("_rbNewFile.Visible")));
            this._rbNewFile.CheckedChanged += new System.EventHandler(this._rbNewFile_CheckedChanged);
            // 
            // _picNew
            // 
            this._picNew.AccessibleDescription = resources.GetString("_picNew.AccessibleDescription");
            this._picNew.AccessibleName = resources.GetString("_picNew.AccessibleName");
            this._picNew.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_picNew.Anchor")));
            this._picNew.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_picNew.BackgroundImage")));
            this._picNew.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_picNew.Dock")));
            this._picNew.Enabled = ((bool)(resources.GetObject("_picNew.Enabled")));
            this._picNew.Font = ((System.Drawing.Font)(resources.GetObject("_picNew.Font")));
            this._helpProvider.SetHelpKeyword(this._picNew, resources.GetString("_picNew.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._picNew, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_picNew.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._picNew, resources.GetString("_picNew.HelpString"));
            this._picNew.Image = ((System.Drawing.Image)(resources.GetObject("_picNew.Image")));
            this._picNew.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_picNew.ImeMode")));
            this._picNew.Location = ((System.Drawing.Point)(resources.GetObject("_picNew.Location")));
            this._picNew.Name = "_picNew";
            this._picNew.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_picNew.RightToLeft")));
            this._helpProvider.SetShowHelp(this._picNew, ((bool)(resources.GetObject("_picNew.ShowHelp"))));
            this._picNew.Size = ((System.Drawing.Size)(resources.GetObject("_picNew.Size")));
            this._picNew.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("_picNew.SizeMode")));
            this._picNew.TabIndex = ((int)(resources.GetObject("_picNew.TabIndex")));
            this._picNew.TabStop = false;
            this._picNew.Text = resources.GetString("_picNew.Text");
            this._toolTip.SetToolTip(this._picNew, resources.GetString("_picNew.ToolTip"));
            this._picNew.Visible = ((bool)(resources.GetObject("_picNew.Visible")));
            // 
            // _grpOpen
            // 
            this._grpOpen.AccessibleDescription = resources.GetString("_grpOpen.AccessibleDescription");
            this._grpOpen.AccessibleName = resources.GetString("_grpOpen.AccessibleName");
            this._grpOpen.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_grpOpen.Anchor")));
            this._grpOpen.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_grpOpen.BackgroundImage")));
            this._grpOpen.Controls.Add(this._listBox);
            this._grpOpen.Controls.Add(this._rbOpenExisting);
            this._grpOpen.Controls.Add(this._picOpenFile);
            this._grpOpen.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_grpOpen.Dock")));
            this._grpOpen.Enabled = ((bool)(resources.GetObject("_grpOpen.Enabled")));
            this._grpOpen.Font = ((System.Drawing.Font)(resources.GetObject("_grpOpen.Font")));
            this._helpProvider.SetHelpKeyword(this._grpOpen, resources.GetString("_grpOpen.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._grpOpen, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_grpOpen.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._grpOpen, resources.GetString("_grpOpen.HelpString"));
            this._grpOpen.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_grpOpen.ImeMode")));
            this._grpOpen.Location = ((System.Drawing.Point)(resources.GetObject("_grpOpen.Location")));
            this._grpOpen.Name = "_grpOpen";
            this._grpOpen.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_grpOpen.RightToLeft")));
            this._helpProvider.SetShowHelp(this._grpOpen, ((bool)(resources.GetObject("_grpOpen.ShowHelp"))));
            this._grpOpen.Size = ((System.Drawing.Size)(resources.GetObject("_grpOpen.Size")));
            this._grpOpen.TabIndex = ((int)(resources.GetObject("_grpOpen.TabIndex")));
            this._grpOpen.TabStop = false;
            this._grpOpen.Text = resources.GetString("_grpOpen.Text");
            this._toolTip.SetToolTip(this._grpOpen, resources.GetString("_grpOpen.ToolTip"));
            this._grpOpen.Visible = ((bool)(resources.GetObject("_grpOpen.Visible")));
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
            this._listBox.Items.AddRange(new object[] {
            resources.GetString("_listBox.Items")});
            this._listBox.Location = ((System.Drawing.Point)(resources.GetObject("_listBox.Location")));
            this._listBox.Name = "_listBox";
            this._listBox.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_listBox.RightToLeft")));
            this._listBox.ScrollAlwaysVisible = ((bool)(resources.GetObject("_listBox.ScrollAlwaysVisible")));
            this._helpProvider.SetShowHelp(this._listBox, ((bool)(resources.GetObject("_listBox.ShowHelp"))));
            this._listBox.Size = ((System.Drawing.Size)(resources.GetObject("_listBox.Size")));
            this._listBox.TabIndex = ((int)(resources.GetObject("_listBox.TabIndex")));
            this._toolTip.SetToolTip(this._listBox, resources.GetString("_listBox.ToolTip"));
            this._listBox.Visible = ((bool)(resources.GetObject("_listBox.Visible")));
            this._listBox.DoubleClick += new System.EventHandler(this._listBox_DoubleClick);
            // 
            // _rbOpenExisting
            // 
            this._rbOpenExisting.AccessibleDescription = resources.GetString("_rbOpenExisting.AccessibleDescription");
            this._rbOpenExisting.AccessibleName = resources.GetString("_rbOpenExisting.AccessibleName");
            this._rbOpenExisting.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_rbOpenExisting.Anchor")));
            this._rbOpenExisting.Appearance = ((System.Windows.Forms.Appearance)(resources.GetObject("_rbOpenExisting.Appearance")));
            this._rbOpenExisting.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_rbOpenExisting.BackgroundImage")));
            this._rbOpenExisting.CheckAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_rbOpenExisting.CheckAlign")));
            this._rbOpenExisting.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_rbOpenExisting.Dock")));
            this._rbOpenExisting.Enabled = ((bool)(resources.GetObject("_rbOpenExisting.Enabled")));
            this._rbOpenExisting.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("_rbOpenExisting.FlatStyle")));
            this._rbOpenExisting.Font = ((System.Drawing.Font)(resources.GetObject("_rbOpenExisting.Font")));
            this._helpProvider.SetHelpKeyword(this._rbOpenExisting, resources.GetString("_rbOpenExisting.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._rbOpenExisting, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_rbOpenExisting.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._rbOpenExisting, resources.GetString("_rbOpenExisting.HelpString"));
            this._rbOpenExisting.Image = ((System.Drawing.Image)(resources.GetObject("_rbOpenExisting.Image")));
            this._rbOpenExisting.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_rbOpenExisting.ImageAlign")));
            this._rbOpenExisting.ImageIndex = ((int)(resources.GetObject("_rbOpenExisting.ImageIndex")));
            this._rbOpenExisting.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_rbOpenExisting.ImeMode")));
            this._rbOpenExisting.Location = ((System.Drawing.Point)(resources.GetObject("_rbOpenExisting.Location")));
            this._rbOpenExisting.Name = "_rbOpenExisting";
            this._rbOpenExisting.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_rbOpenExisting.RightToLeft")));
            this._helpProvider.SetShowHelp(this._rbOpenExisting, ((bool)(resources.GetObject("_rbOpenExisting.ShowHelp"))));
            this._rbOpenExisting.Size = ((System.Drawing.Size)(resources.GetObject("_rbOpenExisting.Size")));
            this._rbOpenExisting.TabIndex = ((int)(resources.GetObject("_rbOpenExisting.TabIndex")));
            this._rbOpenExisting.Text = resources.GetString("_rbOpenExisting.Text");
            this._rbOpenExisting.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_rbOpenExisting.TextAlign")));
            this._toolTip.SetToolTip(this._rbOpenExisting, resources.GetString("_rbOpenExisting.ToolTip"));
            this._rbOpenExisting.Visible = ((bool)(resources.GetObject("_rbOpenExisting.Visible")));
            this._rbOpenExisting.CheckedChanged += new System.EventHandler(this._rbOpenExisting_CheckedChanged);
            // 
            // _picOpenFile
            // 
            this._picOpenFile.AccessibleDescription = resources.GetString("_picOpenFile.AccessibleDescription");
            this._picOpenFile.AccessibleName = resources.GetString("_picOpenFile.AccessibleName");
            this._picOpenFile.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_picOpenFile.Anchor")));
            this._picOpenFile.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_picOpenFile.BackgroundImage")));
            this._picOpenFile.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_picOpenFile.Dock")));
            this._picOpenFile.Enabled = ((bool)(resources.GetObject("_picOpenFile.Enabled")));
            this._picOpenFile.Font = ((System.Drawing.Font)(resources.GetObject("_picOpenFile.Font")));
            this._helpProvider.SetHelpKeyword(this._picOpenFile, resources.GetString("_picOpenFile.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._picOpenFile, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_picOpenFile.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._picOpenFile, resources.GetString("_picOpenFile.HelpString"));
            this._picOpenFile.Image = ((System.Drawing.Image)(resources.GetObject("_picOpenFile.Image")));
            this._picOpenFile.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_picOpenFile.ImeMode")));
            this._picOpenFile.Location = ((System.Drawing.Point)(resources.GetObject("_picOpenFile.Location")));
            this._picOpenFile.Name = "_picOpenFile";
            this._picOpenFile.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_picOpenFile.RightToLeft")));
            this._helpProvider.SetShowHelp(this._picOpenFile, ((bool)(resources.GetObject("_picOpenFile.ShowHelp"))));
            this._picOpenFile.Size = ((System.Drawing.Size)(resources.GetObject("_picOpenFile.Size")));
            this._picOpenFile.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("_picOpenFile.SizeMode")));
            this._picOpenFile.TabIndex = ((int)(resources.GetObject("_picOpenFile.TabIndex")));
            this._picOpenFile.TabStop = false;
            this._picOpenFile.Text = resources.GetString("_picOpenFile.Text");
            this._toolTip.SetToolTip(this._picOpenFile, resources.GetString("_picOpenFile.ToolTip"));
            this._picOpenFile.Visible = ((bool)(resources.GetObject("_picOpenFile.Visible")));
            // 
            // groupBox1
            // 
            this.groupBox1.AccessibleDescription = resources.GetString("groupBox1.AccessibleDescription");
            this.groupBox1.AccessibleName = resources.GetString("groupBox1.AccessibleName");
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("groupBox1.Anchor")));
            this.groupBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("groupBox1.BackgroundImage")));
            this.groupBox1.Controls.Add(this._picInfo);
            this.groupBox1.Controls.Add(this._lblDescription);
            this.groupBox1.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("groupBox1.Dock")));
            this.groupBox1.Enabled = ((bool)(resources.GetObject("groupBox1.Enabled")));
            this.groupBox1.Font = ((System.Drawing.Font)(resources.GetObject("groupBox1.Font")));
            this._helpProvider.SetHelpKeyword(this.groupBox1, resources.GetString("groupBox1.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this.groupBox1, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("groupBox1.HelpNavigator"))));
            this._helpProvider.SetHelpString(this.groupBox1, resources.GetString("groupBox1.HelpString"));
            this.groupBox1.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("groupBox1.ImeMode")));
            this.groupBox1.Location = ((System.Drawing.Point)(resources.GetObject("groupBox1.Location")));
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("groupBox1.RightToLeft")));
            this._helpProvider.SetShowHelp(this.groupBox1, ((bool)(resources.GetObject("groupBox1.ShowHelp"))));
            this.groupBox1.Size = ((System.Drawing.Size)(resources.GetObject("groupBox1.Size")));
            this.groupBox1.TabIndex = ((int)(resources.GetObject("groupBox1.TabIndex")));
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = resources.GetString("groupBox1.Text");
            this._toolTip.SetToolTip(this.groupBox1, resources.GetString("groupBox1.ToolTip"));
            this.groupBox1.Visible = ((bool)(resources.GetObject("groupBox1.Visible")));
            // 
            // _picInfo
            // 
            this._picInfo.AccessibleDescription = resources.GetString("_picInfo.AccessibleDescription");
            this._picInfo.AccessibleName = resources.GetString("_picInfo.AccessibleName");
            this._picInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_picInfo.Anchor")));
            this._picInfo.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_picInfo.BackgroundImage")));
            this._picInfo.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_picInfo.Dock")));
            this._picInfo.Enabled = ((bool)(resources.GetObject("_picInfo.Enabled")));
            this._picInfo.Font = ((System.Drawing.Font)(resources.GetObject("_picInfo.Font")));
            this._helpProvider.SetHelpKeyword(this._picInfo, resources.GetString("_picInfo.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._picInfo, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_picInfo.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._picInfo, resources.GetString("_picInfo.HelpString"));
            this._picInfo.Image = ((System.Drawing.Image)(resources.GetObject("_picInfo.Image")));
            this._picInfo.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_picInfo.ImeMode")));
            this._picInfo.Location = ((System.Drawing.Point)(resources.GetObject("_picInfo.Location")));
            this._picInfo.Name = "_picInfo";
            this._picInfo.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_picInfo.RightToLeft")));
            this._helpProvider.SetShowHelp(this._picInfo, ((bool)(resources.GetObject("_picInfo.ShowHelp"))));
            this._picInfo.Size = ((System.Drawing.Size)(resources.GetObject("_picInfo.Size")));
            this._picInfo.SizeMode = ((System.Windows.Forms.PictureBoxSizeMode)(resources.GetObject("_picInfo.SizeMode")));
            this._picInfo.TabIndex = ((int)(resources.GetObject("_picInfo.TabIndex")));
            this._picInfo.TabStop = false;
            this._picInfo.Text = resources.GetString("_picInfo.Text");
            this._toolTip.SetToolTip(this._picInfo, resources.GetString("_picInfo.ToolTip"));
            this._picInfo.Visible = ((bool)(resources.GetObject("_picInfo.Visible")));
            // 
            // _lblDescription
            // 
            this._lblDescription.AccessibleDescription = resources.GetString("_lblDescription.AccessibleDescription");
            this._lblDescription.AccessibleName = resources.GetString("_lblDescription.AccessibleName");
            this._lblDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_lblDescription.Anchor")));
            this._lblDescription.AutoSize = ((bool)(resources.GetObject("_lblDescription.AutoSize")));
            this._lblDescription.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_lblDescription.Dock")));
            this._lblDescription.Enabled = ((bool)(resources.GetObject("_lblDescription.Enabled")));
            this._lblDescription.Font = ((System.Drawing.Font)(resources.GetObject("_lblDescription.Font")));
            this._helpProvider.SetHelpKeyword(this._lblDescription, resources.GetString("_lblDescription.HelpKeyword"));
            this._helpProvider.SetHelpNavigator(this._lblDescription, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_lblDescription.HelpNavigator"))));
            this._helpProvider.SetHelpString(this._lblDescription, resources.GetString("_lblDescription.HelpString"));
            this._lblDescription.Image = ((System.Drawing.Image)(resources.GetObject("_lblDescription.Image")));
            this._lblDescription.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_lblDescription.ImageAlign")));
            this._lblDescription.ImageIndex = ((int)(resources.GetObject("_lblDescription.ImageIndex")));
            this._lblDescription.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_lblDescription.ImeMode")));
            this._lblDescription.Location = ((System.Drawing.Point)(resources.GetObject("_lblDescription.Location")));
            this._lblDescription.Name = "_lblDescription";
            this._lblDescription.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_lblDescription.RightToLeft")));
            this._helpProvider.SetShowHelp(this._lblDescription, ((bool)(resources.GetObject("_lblDescription.ShowHelp"))));
            this._lblDescription.Size = ((System.Drawing.Size)(resources.GetObject("_lblDescription.Size")));
            this._lblDescription.TabIndex = ((int)(resources.GetObject("_lblDescription.TabIndex")));
            this._lblDescription.Text = resources.GetString("_lblDescription.Text");
            this._lblDescription.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("_lblDescription.TextAlign")));
            this._toolTip.SetToolTip(this._lblDescription, resources.GetString("_lblDescription.ToolTip"));
            this._lblDescription.Visible = ((bool)(resources.GetObject("_lblDescription.Visible")));
            // 
            // _helpProvider
            // 
            this._helpProvider.HelpNamespace = resources.GetString("_helpProvider.HelpNamespace");
            // 
            // _imageList
            // 
            this._imageList.ImageSize = ((System.Drawing.Size)(resources.GetObject("_imageList.ImageSize")));
            this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
            this._imageList.TransparentColor = System.Drawing.Color.Magenta;
            // 
            // frmStart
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
            this.ControlBox = false;
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this._grpOpen);
            this.Controls.Add(this._grpNew);
            this.Controls.Add(this._Help);
            this.Controls.Add(this._Cancel);
            this.Controls.Add(this._Ok);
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
            this.Name = "frmStart";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.ShowInTaskbar = false;
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this._toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Load += new System.EventHandler(this.frmStart_Load);
            this._grpNew.ResumeLayout(false);
            this._grpOpen.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		public string [] RecentDocs
		{
			set { _recentDocs = value; }
		}

		public bool CreateNewDoc
		{
			get { return _newFile; }
		}

		public string SelectedDoc
		{
			get { return _selectedDoc; }
		}

		#region event handlers
		private void frmStart_Load(object sender, System.EventArgs e)
		{
			if (_recentDocs != null && _recentDocs.Length > 0)
			{
				foreach (string recentFile in _recentDocs)
				{
					if (recentFile.Length > 0)
					{
						string s = recentFile;
						// shorten the display string if it's too long
						if (recentFile.Length + 3 > 50)
						{
							// The tail starts at the last directory separator.
							int i = recentFile.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
							// Keeps the tail from the last separator and sizes the prefix so the
							// result is 50 characters. For example, a 60-character path with its
							// separator at 40 keeps a 20-character tail and a 27-character prefix.
							// The floor of 5 lets long tails exceed 50.
							int remaining = 50 - 3 - (recentFile.Length - i);
							remaining = System.Math.Max(remaining, 5);
							s = recentFile.Substring(0, remaining) + "..." + recentFile.Substring(i);
						}
						_listBox.Items.Add(s);
					}
				}

				// More than one item means at least one recent document was added after the
				// designer's item.
				if (_listBox.Items.Count > 1)
				{
					_listBox.SelectedIndex = 0;
					_rbOpenExisting.Checked = true;
				}
				else
				{
					_rbNewFile.Checked = true;
				}
			}
			else
			{
				_rbNewFile.Checked = true;
			}

			ManageControlStates();
		}

		private void _Ok_Click(object sender, System.EventArgs e)
		{
			_newFile = _rbNewFile.Checked;

			if (!_newFile)
			{
				// Index 0 (the designer's item) and no selection (-1) both give an empty path;
				// index n reads _recentDocs[n - 1].
				_selectedDoc = (_listBox.SelectedIndex <= 0) ? string.Empty : _recentDocs[_listBox.SelectedIndex - 1];
			}
			
			DialogResult = DialogResult.OK;
			Close();
		}

		private void _rbOpenExisting_CheckedChanged(object sender, System.EventArgs e)
		{
			// Setting the other button fires its handler, which writes back the value already set,
			// so the two buttons settle after one round.
			_rbNewFile.Checked = ! _rbOpenExisting.Checked;
			ManageControlStates();
		}

		private void _rbNewFile_CheckedChanged(object sender, System.EventArgs e)
		{
			_rbOpenExisting.Checked = ! _rbNewFile.Checked;
			ManageControlStates();
		}

		private void _Help_Click(object sender, System.EventArgs e)
		{
			FrmMain.OpenHelpFile(this, _helpProvider.HelpNamespace);
		}

		private void _listBox_DoubleClick(object sender, System.EventArgs e)
		{
			_Ok_Click(sender, e);
		}
		#endregion event handlers

		private void ManageControlStates()
		{
			_listBox.Enabled = _rbOpenExisting.Checked;
		}
	}
}
