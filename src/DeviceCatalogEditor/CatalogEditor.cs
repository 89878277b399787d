/*
 * Edits the user catalog of end devices and cables held by the UserCatalogLoader singleton, as a
 * Windows Forms dialog with one tree per tab page. Each tree node is built from a DeviceID element
 * under DeviceTreeRoot and keeps that element in its Tag. Selecting a node clears and refills the
 * property panel with description and data parameters, whose change events write back into the
 * catalog XML. New, Copy and Delete add or remove linked Device, Description, Graphic, Bitmap,
 * ImageList and DeviceID elements, keyed by one fresh GUID. The _bChanged flag tracks unsaved
 * edits: closing asks to save or reload, and saving raises OnSaveCompleted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using system = System;
using Xml = System.Xml;
using SegPlan.Data;
using SegPlan.Document;

namespace SegPlan.DeviceCatalogEditor
{
	/// <summary>
	/// Fabrik f黵 den Catalog Editor.
	/// </summary>
	public sealed class CatalogEditor : Form
	{
		/// <summary>
		/// Delegate um das SaveCompleted Event zu realisieren.
		/// </summary>
		public delegate void delSaveCompleted();
		
		/// <summary>
		/// Event zur Nachricht f黵 erfolgreichen Abschluss einer Speicheraktion.
		/// </summary>
		public event delSaveCompleted OnSaveCompleted;

		#region Attribute

		PictureBox _imgBigImage;
		PictureBox _imgIcon;
		Panel _pnlControlButtons;
		Panel _pnlDeviceList;
		Panel _pnlHeader;
		Panel _pnlMain;
		Panel _pnlTitleDevices;
		Label _lblTitleDevices;
		Panel _pnlParameters;
		Panel _pnlPropertiesBack;
		Panel _pnlDeviceCatalogButtons;
		/// <summary>
		/// Nodes of this tree, like those of the cable tree, carry their catalog DeviceID element
		/// in Tag, and every handler resolves the Device, Description and images from it.
		/// </summary>
		ctlEnchancedTreeView _ctlTreeDevices;
		Panel _pnlAdditional;
		Panel _pnlImages;
		Label _lblSegmentTypeTitle;
		SegPlan.Controls.ctlPropertyView _ctlPropertyView;
		Label _lblHeader;
		Button _btnSetIcon;
		Label _lblIcon;
		Label _lblBitmap;
		Button _btnBitmap;
		Button _btnClose;
		Button _btnSave;
		Button _btnImportCatalog;
		Button _btnExportCatalog;
		Button _btnDeleteCatalog;
		Panel _pnlImagesEditorBack;
		Label _lblImagesEditor;
		Panel _pnlImagesTitle;
		Panel _pnlImagesEditor;
		PictureBox _imgHeader;
		Panel _pnlProperties;
		/// <summary>
		/// Check-box tree of segment types: its top-level nodes carry a fieldBusType element in Tag
		/// and their children a protectionType element, which selectSegmentType and
		/// updateSegmentSelections combine into SegmentType XPath strings.
		/// </summary>
		ctlEnchancedTreeView _ctlTreeSegmentType;
		Panel _pnlSegmentTitleBack;
		Splitter _spltDevices;
		Splitter _spltParameters;
		SegPlan.Controls.ctlPropEditorPanel _ctlPropEditorPanel;
		/// <summary>
		/// Tree of the active tab; Copy, rename, the description handler and UpdateDevices act on
		/// it rather than on the sender of an event.
		/// </summary>
		ctlEnchancedTreeView _currentTreeView;
		HelpProvider _help;
		Panel _pnlCableList;
		ctlEnchancedTreeView _ctlTreeCables;
		Panel panel2;

		TabControl _tabControl;
		TabPage _tpDevices;
		TabPage _tpCables;

		Panel _pnlButtons;
		Button _btnDelete;
		Button _btnCopy;
		Button _btnNew;
		Panel _pnlDevices;
		Label _lblCablesCatalog;

		#endregion
		
		#region Konstruktoren

		#region Konstanten

		/// <summary>
		/// These keys are looked up as descIDKey in the main catalog's Descriptions; the entries
		/// found supply the label and help for the name, manufacturer and help fields shown in the
		/// property panel.
		/// </summary>
		private const string c_strDeviceManufacturer = "strDeviceManufacturer";
		private const string c_strDeviceName = "strDeviceName";
		private const string c_strDeviceDescription = "strDeviceHelp";
		/// <summary>
		/// Gap in pixels between the two right-aligned buttons and between the close button and the
		/// panel edge; see _pnlControlButtons_Resize.
		/// </summary>
		private const int   c_iButtonsPadding = 8;

		#endregion

		#region Felder

		/// <summary>
		/// Set by every edit path and cleared only by a save; CloseWindow asks about saving only
		/// while it is true.
		/// </summary>
		private bool _bChanged = false;
		/// <summary>
		/// Re-entrancy guard: descr_OnParameterChange sets it while it renames, sorts and reselects
		/// a node, so the AfterSelect handler and nested description changes return at once.
		/// </summary>
		private bool _bChangingActive = false;
		/// <summary>
		/// Number of ProtectionGroupTree elements in the main catalog, counted in InitLoadDevices;
		/// the segment tree is enabled only when this exceeds one.
		/// </summary>
		private int _protectionGroupsCount = 0;

		private readonly UserCatalogLoader _userCatalog;

		#endregion

		/// <summary>
		/// Konstruktor
		/// </summary>
		public CatalogEditor()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// A checked or unchecked segment node is turned into a SegmentType entry on the
			// selected catalog item by selectSegmentType.
			_ctlTreeSegmentType.OnChecked += new ctlEnchancedTreeView.delOnChecked(_ctlTreeSegmentType_OnChecked);

			// inits
			_ctlTreeDevices.DeviceTree.LabelEdit = true;
			// Sorted trees place each added node at its alphabetical position, so a node's Index
			// is not its catalog order; UpdateDevices restores the selection by index after every
			// rebuild.
			_ctlTreeDevices.DeviceTree.Sorted = true;
			_ctlTreeDevices.DeviceTree.HideSelection = false;

			_ctlTreeCables.DeviceTree.LabelEdit = true;
			_ctlTreeCables.DeviceTree.Sorted = true;
			_ctlTreeCables.DeviceTree.HideSelection = false;

			// Both trees share these handlers, and the handlers work on _currentTreeView, so the
			// active tab must be tracked before an edit or selection reaches them.
			_ctlTreeDevices.DeviceTree.AfterLabelEdit += new NodeLabelEditEventHandler(eventAfterLabelEditHandler);
			_ctlTreeDevices.DeviceTree.AfterSelect += new TreeViewEventHandler(eventAfterNodeSelectHandler);

			_ctlTreeCables.DeviceTree.AfterLabelEdit += new NodeLabelEditEventHandler(eventAfterLabelEditHandler);
			_ctlTreeCables.DeviceTree.AfterSelect += new TreeViewEventHandler(eventAfterNodeSelectHandler);

			// All parameter display and clearing goes through this panel of the property view.
			_ctlPropEditorPanel = _ctlPropertyView.PropEditorPanel;

			// init splitters position
			_ctlTreeDevices.SplitterPos = System.Math.Min(System.Convert.ToInt32(_ctlTreeDevices.Height * 0.2), 60);
			// Splitter sits at a fifth of the control height, capped at 60 pixels: a height of 273
			// gives Convert.ToInt32(54.6) = 55, while 432 gives 86 and is cut to 60.
			_ctlTreeSegmentType.SplitterPos = System.Math.Min(System.Convert.ToInt32(_ctlTreeSegmentType.Height * 0.2), 60);

			_ctlTreeCables.SplitterPos = System.Math.Min(System.Convert.ToInt32(_ctlTreeDevices.Height * 0.2), 60);

			// init texts
			_btnBitmap.Text = DeviceCatalogEditor_Strings.Main_Buttons_Bitmap;
			_btnSetIcon.Text = DeviceCatalogEditor_Strings.Main_Buttons_Icon;
			_btnNew.Text = DeviceCatalogEditor_Strings.Main_Buttons_NewDevice;
			_btnCopy.Text = DeviceCatalogEditor_Strings.Main_Buttons_CopyDevice;
			_btnDelete.Text = DeviceCatalogEditor_Strings.Main_Buttons_DeleteDevice;
			_btnDeleteCatalog.Text = DeviceCatalogEditor_Strings.Main_Buttons_Clear;
			_btnImportCatalog.Text = DeviceCatalogEditor_Strings.Main_Buttons_Import;
			_btnExportCatalog.Text = DeviceCatalogEditor_Strings.Main_Buttons_Export;
			_btnClose.Text = DeviceCatalogEditor_Strings.Main_Buttons_Close;
			_btnSave.Text = DeviceCatalogEditor_Strings.Main_Buttons_Save;
			Text = DeviceCatalogEditor_Strings.Main_Title_Main;
			_lblHeader.Text = DeviceCatalogEditor_Strings.Main_Title_Header;
			_lblImagesEditor.Text = DeviceCatalogEditor_Strings.Main_Title_Images;
			_lblSegmentTypeTitle.Text = DeviceCatalogEditor_Strings.Main_Title_Segments;
			_lblTitleDevices.Text = DeviceCatalogEditor_Strings.Main_Title_Devices;
			_lblIcon.Text = DeviceCatalogEditor_Strings.Main_Label_Icon;
			_lblBitmap.Text = DeviceCatalogEditor_Strings.Main_Label_Bmp;
			_lblCablesCatalog.Text = DeviceCatalogEditor_Strings.Main_Title_Cables;

			// inits
			_currentTreeView = _ctlTreeDevices;
			// The catalog is only bound here; trees are filled later by InitLoadDevices from
			// OnLoad.
			_userCatalog = UserCatalogLoader.Instance();
		}

		#endregion

		#region Form (GUI) generated code
		/// <summary> 
		/// Erstellt und initialisiert die Steuerelemente des Fensters.
		/// </summary>
		private void InitializeComponent()
		{
			system.ComponentModel.ComponentResourceManager resources = new system.ComponentModel.ComponentResourceManager(typeof(CatalogEditor));
			this._pnlControlButtons = new System.Windows.Forms.Panel();
			this._btnClose = new System.Windows.Forms.Button();
			this._btnSave = new System.Windows.Forms.Button();
			this._tabControl = new System.Windows.Forms.TabControl();
			this._tpDevices = new System.Windows.Forms.TabPage();
			this._pnlDeviceList = new System.Windows.Forms.Panel();
			this._ctlTreeDevices = new ctlEnchancedTreeView();
			this._pnlTitleDevices = new System.Windows.Forms.Panel();
			this._lblTitleDevices = new System.Windows.Forms.Label();
			this._tpCables = new System.Windows.Forms.TabPage();
			this._pnlCableList = new System.Windows.Forms.Panel();
			this._ctlTreeCables = new ctlEnchancedTreeView();
			this.panel2 = new System.Windows.Forms.Panel();
			this._lblCablesCatalog = new System.Windows.Forms.Label();
			this._pnlMain = new System.Windows.Forms.Panel();
			this._pnlParameters = new System.Windows.Forms.Panel();
			this._pnlProperties = new System.Windows.Forms.Panel();
			this._pnlPropertiesBack = new System.Windows.Forms.Panel();
			this._ctlPropertyView = new SegPlan.Controls.ctlPropertyView();
			this._spltParameters = new System.Windows.Forms.Splitter();
			this._pnlAdditional = new System.Windows.Forms.Panel();
			this._ctlTreeSegmentType = new ctlEnchancedTreeView();
			this._pnlSegmentTitleBack = new System.Windows.Forms.Panel();
			this._lblSegmentTypeTitle = new System.Windows.Forms.Label();
			this._pnlImages = new System.Windows.Forms.Panel();
			this._pnlImagesEditorBack = new System.Windows.Forms.Panel();
			this._pnlImagesEditor = new System.Windows.Forms.Panel();
			this._lblIcon = new System.Windows.Forms.Label();
			this._btnSetIcon = new System.Windows.Forms.Button();
			this._imgBigImage = new System.Windows.Forms.PictureBox();
			this._imgIcon = new System.Windows.Forms.PictureBox();
			this._btnBitmap = new System.Windows.Forms.Button();
			this._lblBitmap = new System.Windows.Forms.Label();
			this._pnlImagesTitle = new System.Windows.Forms.Panel();
			this._lblImagesEditor = new System.Windows.Forms.Label();
			this._pnlDeviceCatalogButtons = new System.Windows.Forms.Panel();
			this._btnImportCatalog = new System.Windows.Forms.Button();
			this._btnExportCatalog = new System.Windows.Forms.Button();
			this._btnDeleteCatalog = new System.Windows.Forms.Button();
			this._spltDevices = new System.Windows.Forms.Splitter();
			this._pnlDevices = new System.Windows.Forms.Panel();
			this._pnlButtons = new System.Windows.Forms.Panel();
			this._btnDelete = new System.Windows.Forms.Button();
			this._btnCopy = new System.Windows.Forms.Button();
			this._btnNew = new System.Windows.Forms.Button();
			this._pnlHeader = new System.Windows.Forms.Panel();
			this._imgHeader = new System.Windows.Forms.PictureBox();
			this._lblHeader = new System.Windows.Forms.Label();
			this._help = new System.Windows.Forms.HelpProvider();
			this._pnlControlButtons.SuspendLayout();
			this._tabControl.SuspendLayout();
			this._tpDevices.SuspendLayout();
			this._pnlDeviceList.SuspendLayout();
			this._pnlTitleDevices.SuspendLayout();
			this._tpCables.SuspendLayout();
			this._pnlCableList.SuspendLayout();
			this.panel2.SuspendLayout();
			this._pnlMain.SuspendLayout();
			this._pnlParameters.SuspendLayout();
			this._pnlProperties.SuspendLayout();
			this._pnlPropertiesBack.SuspendLayout();
			this._pnlAdditional.SuspendLayout();
			this._pnlSegmentTitleBack.SuspendLayout();
			this._pnlImages.SuspendLayout();
			this._pnlImagesEditorBack.SuspendLayout();
			this._pnlImagesEditor.SuspendLayout();
			((system.ComponentModel.ISupportInitialize)(this._imgBigImage)).BeginInit();
			((system.ComponentModel.ISupportInitialize)(this._imgIcon)).BeginInit();
			this._pnlImagesTitle.SuspendLayout();
			this._pnlDeviceCatalogButtons.SuspendLayout();
			this._pnlDevices.SuspendLayout();
			this._pnlButtons.SuspendLayout();
			this._pnlHeader.SuspendLayout();
			((system.ComponentModel.ISupportInitialize)(this._imgHeader)).BeginInit();
			this.SuspendLayout();
			// 
			// _pnlControlButtons
			// 
			this._pnlControlButtons.Controls.Add(this._btnClose);
			this._pnlControlButtons.Controls.Add(this._btnSave);
			this._pnlControlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._pnlControlButtons.Location = new System.Drawing.Point(0, 598);
			this._pnlControlButtons.Name = "_pnlControlButtons";
			this._pnlControlButtons.Size = new System.Drawing.Size(784, 48);
			this._pnlControlButtons.TabIndex = 0;
			this._pnlControlButtons.Resize += new System.EventHandler(this._pnlControlButtons_Resize);
			// 
			// _btnClose
			// 
			this._btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._btnClose.Location = new System.Drawing.Point(688, 14);
			this._btnClose.Name = "_btnClose";
			this._btnClose.Size = new System.Drawing.Size(88, 23);
			this._btnClose.TabIndex = 0;
			this._btnClose.Text = "btnClose";
			this._btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// _btnSave
			// 
			this._btnSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._btnSave.Location = new System.Drawing.Point(592, 14);
			this._btnSave.Name = "_btnSave";
			this._btnSave.Size = new System.Drawing.Size(88, 23);
			this._btnSave.TabIndex = 2;
			this._btnSave.Text = "btnSave";
			this._btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// _tabControl
			// 
			this._tabControl.Appearance = System.Windows.Forms.TabAppearance.FlatButtons;
			this._tabControl.Controls.Add(this._tpDevices);
			this._tabControl.Controls.Add(this._tpCables);
			this._tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this._tabControl.Location = new System.Drawing.Point(0, 0);
			this._tabControl.Name = "_tabControl";
			this._tabControl.SelectedIndex = 0;
			this._tabControl.Size = new System.Drawing.Size(248, 485);
			this._tabControl.TabIndex = 3;
			this._tabControl.SelectedIndexChanged += new System.EventHandler(this._tabControl_SelectedIndexChanged);
			// 
			// _tpDevices
			// 
			this._tpDevices.Controls.Add(this._pnlDeviceList);
			this._tpDevices.Location = new System.Drawing.Point(4, 25);
			this._tpDevices.Name = "_tpDevices";
			this._tpDevices.Size = new System.Drawing.Size(240, 456);
			this._tpDevices.TabIndex = 0;
			this._tpDevices.Text = "Devices";
			// 
			// _pnlDeviceList
			// 
			this._pnlDeviceList.Controls.Add(this._ctlTreeDevices);
			this._pnlDeviceList.Controls.Add(this._pnlTitleDevices);
			this._pnlDeviceList.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlDeviceList.Location = new System.Drawing.Point(0, 0);
			this._pnlDeviceList.Name = "_pnlDeviceList";
			this._pnlDeviceList.Size = new System.Drawing.Size(240, 456);
			this._pnlDeviceList.TabIndex = 1;
			// 
			// _ctlTreeDevices
			// 
			this._ctlTreeDevices.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ctlTreeDevices.Location = new System.Drawing.Point(0, 24);
			this._ctlTreeDevices.Name = "_ctlTreeDevices";
			this._ctlTreeDevices.Size = new System.Drawing.Size(240, 432);
			this._ctlTreeDevices.SplitterPos = 100;
			this._ctlTreeDevices.TabIndex = 9;
			// 
			// _pnlTitleDevices
			// 
			this._pnlTitleDevices.BackColor = System.Drawing.SystemColors.ControlDark;
			this._pnlTitleDevices.Controls.Add(this._lblTitleDevices);
			this._pnlTitleDevices.Dock = System.Windows.Forms.DockStyle.Top;
			this._pnlTitleDevices.Location = new System.Drawing.Point(0, 0);
			this._pnlTitleDevices.Name = "_pnlTitleDevices";
			this._pnlTitleDevices.Padding = new System.Windows.Forms.Padding(1);
			this._pnlTitleDevices.Size = new System.Drawing.Size(240, 24);
			this._pnlTitleDevices.TabIndex = 8;
			// 
			// _lblTitleDevices
			// 
			this._lblTitleDevices.BackColor = System.Drawing.SystemColors.Control;
			this._lblTitleDevices.Dock = System.Windows.Forms.DockStyle.Fill;
			this._lblTitleDevices.Location = new System.Drawing.Point(1, 1);
			this._lblTitleDevices.Name = "_lblTitleDevices";
			this._lblTitleDevices.Size = new System.Drawing.Size(238, 22);
			this._lblTitleDevices.TabIndex = 0;
			this._lblTitleDevices.Text = "  lblDevicesCatalog";
			this._lblTitleDevices.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _tpCables
			// 
			this._tpCables.Controls.Add(this._pnlCableList);
			this._tpCables.Location = new System.Drawing.Point(4, 25);
			this._tpCables.Name = "_tpCables";
			this._tpCables.Size = new System.Drawing.Size(240, 456);
			this._tpCables.TabIndex = 1;
			this._tpCables.Text = "Cables";
			// 
			// _pnlCableList
			// 
			this._pnlCableList.Controls.Add(this._ctlTreeCables);
			this._pnlCableList.Controls.Add(this.panel2);
			this._pnlCableList.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlCableList.Location = new System.Drawing.Point(0, 0);
			this._pnlCableList.Name = "_pnlCableList";
			this._pnlCableList.Size = new System.Drawing.Size(240, 456);
			this._pnlCableList.TabIndex = 2;
			// 
			// _ctlTreeCables
			// 
			this._ctlTreeCables.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ctlTreeCables.Location = new System.Drawing.Point(0, 24);
			this._ctlTreeCables.Name = "_ctlTreeCables";
			this._ctlTreeCables.Size = new System.Drawing.Size(240, 432);
			this._ctlTreeCables.SplitterPos = 366;
			this._ctlTreeCables.TabIndex = 9;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.SystemColors.ControlDark;
			this.panel2.Controls.Add(this._lblCablesCatalog);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Padding = new System.Windows.Forms.Padding(1);
			this.panel2.Size = new System.Drawing.Size(240, 24);
			this.panel2.TabIndex = 8;
			// 
			// _lblCablesCatalog
			// 
			this._lblCablesCatalog.BackColor = System.Drawing.SystemColors.Control;
			this._lblCablesCatalog.Dock = System.Windows.Forms.DockStyle.Fill;
			this._lblCablesCatalog.Location = new System.Drawing.Point(1, 1);
			this._lblCablesCatalog.Name = "_lblCablesCatalog";
			this._lblCablesCatalog.Size = new System.Drawing.Size(238, 22);
			this._lblCablesCatalog.TabIndex = 0;
			this._lblCablesCatalog.Text = "  lblCablesCatalog";
			this._lblCablesCatalog.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _pnlMain
			// 
			this._pnlMain.Controls.Add(this._pnlParameters);
			this._pnlMain.Controls.Add(this._spltDevices);
			this._pnlMain.Controls.Add(this._pnlDevices);
			this._pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlMain.Location = new System.Drawing.Point(0, 75);
			this._pnlMain.Name = "_pnlMain";
			this._pnlMain.Size = new System.Drawing.Size(784, 523);
			this._pnlMain.TabIndex = 4;
			// 
			// _pnlParameters
			// 
			this._pnlParameters.Controls.Add(this._pnlProperties);
			this._pnlParameters.Controls.Add(this._spltParameters);
			this._pnlParameters.Controls.Add(this._pnlAdditional);
			this._pnlParameters.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlParameters.Location = new System.Drawing.Point(251, 0);
			this._pnlParameters.Name = "_pnlParameters";
			this._pnlParameters.Size = new System.Drawing.Size(533, 523);
			this._pnlParameters.TabIndex = 3;
			// 
			// _pnlProperties
			// 
			this._pnlProperties.BackColor = System.Drawing.SystemColors.ControlDark;
			this._pnlProperties.Controls.Add(this._pnlPropertiesBack);
			this._pnlProperties.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlProperties.Location = new System.Drawing.Point(253, 0);
			this._pnlProperties.Name = "_pnlProperties";
			this._pnlProperties.Padding = new System.Windows.Forms.Padding(1);
			this._pnlProperties.Size = new System.Drawing.Size(280, 523);
			this._pnlProperties.TabIndex = 4;
			// 
			// _pnlPropertiesBack
			// 
			this._pnlPropertiesBack.BackColor = System.Drawing.SystemColors.Control;
			this._pnlPropertiesBack.Controls.Add(this._ctlPropertyView);
			this._pnlPropertiesBack.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlPropertiesBack.Location = new System.Drawing.Point(1, 1);
			this._pnlPropertiesBack.Name = "_pnlPropertiesBack";
			this._pnlPropertiesBack.Size = new System.Drawing.Size(278, 521);
			this._pnlPropertiesBack.TabIndex = 1;
			// 
			// _ctlPropertyView
			// 
			this._ctlPropertyView.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ctlPropertyView.FloatingWindowBounds = new System.Drawing.Rectangle(0, 0, 300, 300);
			this._ctlPropertyView.Key = "ToolWindow";
			this._ctlPropertyView.Location = new System.Drawing.Point(0, 0);
			this._ctlPropertyView.Name = "_ctlPropertyView";
			this._ctlPropertyView.Size = new System.Drawing.Size(278, 521);
			this._ctlPropertyView.State = Xceed.DockingWindows.ToolWindowState.Docked;
			this._ctlPropertyView.TabIndex = 0;
			this._ctlPropertyView.Title = "";
			this._ctlPropertyView.ToolWindowVisible = true;
			// 
			// _spltParameters
			// 
			this._spltParameters.Location = new System.Drawing.Point(250, 0);
			this._spltParameters.MinSize = 250;
			this._spltParameters.Name = "_spltParameters";
			this._spltParameters.Size = new System.Drawing.Size(3, 523);
			this._spltParameters.TabIndex = 6;
			this._spltParameters.TabStop = false;
			// 
			// _pnlAdditional
			// 
			this._pnlAdditional.BackColor = System.Drawing.SystemColors.Control;
			this._pnlAdditional.Controls.Add(this._ctlTreeSegmentType);
			this._pnlAdditional.Controls.Add(this._pnlSegmentTitleBack);
			this._pnlAdditional.Controls.Add(this._pnlImages);
			this._pnlAdditional.Controls.Add(this._pnlDeviceCatalogButtons);
			this._pnlAdditional.Dock = System.Windows.Forms.DockStyle.Left;
			this._pnlAdditional.Location = new System.Drawing.Point(0, 0);
			this._pnlAdditional.Name = "_pnlAdditional";
			this._pnlAdditional.Size = new System.Drawing.Size(250, 523);
			this._pnlAdditional.TabIndex = 5;
			// 
			// _ctlTreeSegmentType
			// 
			this._ctlTreeSegmentType.BackColor = System.Drawing.SystemColors.ControlDark;
			this._ctlTreeSegmentType.Dock = System.Windows.Forms.DockStyle.Fill;
			this._ctlTreeSegmentType.Enabled = false;
			this._ctlTreeSegmentType.Location = new System.Drawing.Point(0, 24);
			this._ctlTreeSegmentType.Name = "_ctlTreeSegmentType";
			this._ctlTreeSegmentType.Size = new System.Drawing.Size(250, 273);
			this._ctlTreeSegmentType.SplitterPos = 66;
			this._ctlTreeSegmentType.TabIndex = 3;
			// 
			// _pnlSegmentTitleBack
			// 
			this._pnlSegmentTitleBack.Controls.Add(this._lblSegmentTypeTitle);
			this._pnlSegmentTitleBack.Dock = System.Windows.Forms.DockStyle.Top;
			this._pnlSegmentTitleBack.Location = new System.Drawing.Point(0, 0);
			this._pnlSegmentTitleBack.Name = "_pnlSegmentTitleBack";
			this._pnlSegmentTitleBack.Padding = new System.Windows.Forms.Padding(1);
			this._pnlSegmentTitleBack.Size = new System.Drawing.Size(250, 24);
			this._pnlSegmentTitleBack.TabIndex = 4;
			// 
			// _lblSegmentTypeTitle
			// 
			this._lblSegmentTypeTitle.BackColor = System.Drawing.SystemColors.Control;
			this._lblSegmentTypeTitle.Dock = System.Windows.Forms.DockStyle.Fill;
			this._lblSegmentTypeTitle.Location = new System.Drawing.Point(1, 1);
			this._lblSegmentTypeTitle.Name = "_lblSegmentTypeTitle";
			this._lblSegmentTypeTitle.Size = new System.Drawing.Size(248, 22);
			this._lblSegmentTypeTitle.TabIndex = 2;
			this._lblSegmentTypeTitle.Text = "  lblSegmentType";
			this._lblSegmentTypeTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _pnlImages
			// 
			this._pnlImages.BackColor = System.Drawing.SystemColors.ControlDark;
			this._pnlImages.Controls.Add(this._pnlImagesEditorBack);
			this._pnlImages.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._pnlImages.Location = new System.Drawing.Point(0, 297);
			this._pnlImages.Name = "_pnlImages";
			this._pnlImages.Padding = new System.Windows.Forms.Padding(1);
			this._pnlImages.Size = new System.Drawing.Size(250, 184);
			this._pnlImages.TabIndex = 1;
			// 
			// _pnlImagesEditorBack
			// 
			this._pnlImagesEditorBack.BackColor = System.Drawing.SystemColors.ControlDark;
			this._pnlImagesEditorBack.Controls.Add(this._pnlImagesEditor);
			this._pnlImagesEditorBack.Controls.Add(this._pnlImagesTitle);
			this._pnlImagesEditorBack.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlImagesEditorBack.Location = new System.Drawing.Point(1, 1);
			this._pnlImagesEditorBack.Name = "_pnlImagesEditorBack";
			this._pnlImagesEditorBack.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
			this._pnlImagesEditorBack.Size = new System.Drawing.Size(248, 182);
			this._pnlImagesEditorBack.TabIndex = 6;
			// 
			// _pnlImagesEditor
			// 
			this._pnlImagesEditor.BackColor = System.Drawing.SystemColors.Control;
			this._pnlImagesEditor.Controls.Add(this._lblIcon);
			this._pnlImagesEditor.Controls.Add(this._btnSetIcon);
			this._pnlImagesEditor.Controls.Add(this._imgBigImage);
			this._pnlImagesEditor.Controls.Add(this._imgIcon);
			this._pnlImagesEditor.Controls.Add(this._btnBitmap);
			this._pnlImagesEditor.Controls.Add(this._lblBitmap);
			this._pnlImagesEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this._pnlImagesEditor.Location = new System.Drawing.Point(0, 24);
			this._pnlImagesEditor.Name = "_pnlImagesEditor";
			this._pnlImagesEditor.Size = new System.Drawing.Size(248, 157);
			this._pnlImagesEditor.TabIndex = 9;
			// 
			// _lblIcon
			// 
			this._lblIcon.Location = new System.Drawing.Point(16, 20);
			this._lblIcon.Name = "_lblIcon";
			this._lblIcon.Size = new System.Drawing.Size(96, 23);
			this._lblIcon.TabIndex = 3;
			this._lblIcon.Text = "  _lblIcon";
			this._lblIcon.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _btnSetIcon
			// 
			this._btnSetIcon.Enabled = false;
			this._btnSetIcon.Location = new System.Drawing.Point(168, 20);
			this._btnSetIcon.Name = "_btnSetIcon";
			this._btnSetIcon.Size = new System.Drawing.Size(71, 23);
			this._btnSetIcon.TabIndex = 2;
			this._btnSetIcon.Text = "button1";
			this._btnSetIcon.Click += new System.EventHandler(this._btnSetIcon_Click);
			// 
			// _imgBigImage
			// 
			this._imgBigImage.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this._imgBigImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._imgBigImage.Location = new System.Drawing.Point(120, 64);
			this._imgBigImage.Name = "_imgBigImage";
			this._imgBigImage.Size = new System.Drawing.Size(32, 32);
			this._imgBigImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this._imgBigImage.TabIndex = 1;
			this._imgBigImage.TabStop = false;
			// 
			// _imgIcon
			// 
			this._imgIcon.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this._imgIcon.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this._imgIcon.Location = new System.Drawing.Point(120, 16);
			this._imgIcon.Name = "_imgIcon";
			this._imgIcon.Size = new System.Drawing.Size(32, 32);
			this._imgIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this._imgIcon.TabIndex = 0;
			this._imgIcon.TabStop = false;
			// 
			// _btnBitmap
			// 
			this._btnBitmap.Enabled = false;
			this._btnBitmap.Location = new System.Drawing.Point(168, 68);
			this._btnBitmap.Name = "_btnBitmap";
			this._btnBitmap.Size = new System.Drawing.Size(71, 23);
			this._btnBitmap.TabIndex = 5;
			this._btnBitmap.Text = "button1";
			this._btnBitmap.Click += new System.EventHandler(this._btnBitmap_Click);
			// 
			// _lblBitmap
			// 
			this._lblBitmap.Location = new System.Drawing.Point(16, 68);
			this._lblBitmap.Name = "_lblBitmap";
			this._lblBitmap.Size = new System.Drawing.Size(96, 23);
			this._lblBitmap.TabIndex = 4;
			this._lblBitmap.Text = "  _lblBitmap";
			this._lblBitmap.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _pnlImagesTitle
			// 
			this._pnlImagesTitle.Controls.Add(this._lblImagesEditor);
			this._pnlImagesTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this._pnlImagesTitle.Location = new System.Drawing.Point(0, 0);
			this._pnlImagesTitle.Name = "_pnlImagesTitle";
			this._pnlImagesTitle.Padding = new System.Windows.Forms.Padding(0, 0, 0, 2);
			this._pnlImagesTitle.Size = new System.Drawing.Size(248, 24);
			this._pnlImagesTitle.TabIndex = 8;
			// 
			// _lblImagesEditor
			// 
			this._lblImagesEditor.BackColor = System.Drawing.SystemColors.Control;
			this._lblImagesEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this._lblImagesEditor.Location = new System.Drawing.Point(0, 0);
			this._lblImagesEditor.Name = "_lblImagesEditor";
			this._lblImagesEditor.Size = new System.Drawing.Size(248, 22);
			this._lblImagesEditor.TabIndex = 6;
			this._lblImagesEditor.Text = "_lblImagesEditor";
			this._lblImagesEditor.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// _pnlDeviceCatalogButtons
			// 
			this._pnlDeviceCatalogButtons.BackColor = System.Drawing.SystemColors.Control;
			this._pnlDeviceCatalogButtons.Controls.Add(this._btnImportCatalog);
			this._pnlDeviceCatalogButtons.Controls.Add(this._btnExportCatalog);
			this._pnlDeviceCatalogButtons.Controls.Add(this._btnDeleteCatalog);
			this._pnlDeviceCatalogButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._pnlDeviceCatalogButtons.Location = new System.Drawing.Point(0, 481);
			this._pnlDeviceCatalogButtons.Name = "_pnlDeviceCatalogButtons";
			this._pnlDeviceCatalogButtons.Size = new System.Drawing.Size(250, 42);
			this._pnlDeviceCatalogButtons.TabIndex = 5;
			// 
			// _btnImportCatalog
			// 
			this._btnImportCatalog.Location = new System.Drawing.Point(8, 11);
			this._btnImportCatalog.Name = "_btnImportCatalog";
			this._btnImportCatalog.Size = new System.Drawing.Size(72, 23);
			this._btnImportCatalog.TabIndex = 2;
			this._btnImportCatalog.Text = "btnImport";
			this._btnImportCatalog.Click += new System.EventHandler(this.btnImportCatalog_Click);
			// 
			// _btnExportCatalog
			// 
			this._btnExportCatalog.Location = new System.Drawing.Point(88, 11);
			this._btnExportCatalog.Name = "_btnExportCatalog";
			this._btnExportCatalog.Size = new System.Drawing.Size(72, 23);
			this._btnExportCatalog.TabIndex = 1;
			this._btnExportCatalog.Text = "btnExport";
			this._btnExportCatalog.Click += new System.EventHandler(this.btnExportCatalog_Click);
			// 
			// _btnDeleteCatalog
			// 
			this._btnDeleteCatalog.Location = new System.Drawing.Point(168, 11);
			this._btnDeleteCatalog.Name = "_btnDeleteCatalog";
			this._btnDeleteCatalog.Size = new System.Drawing.Size(72, 23);
			this._btnDeleteCatalog.TabIndex = 3;
			this._btnDeleteCatalog.Text = "btnDeleteCatalog";
			this._btnDeleteCatalog.Click += new System.EventHandler(this.btnDeleteCatalog_Click);
			// 
			// _spltDevices
			// 
			this._spltDevices.Location = new System.Drawing.Point(248, 0);
			this._spltDevices.MinSize = 250;
			this._spltDevices.Name = "_spltDevices";
			this._spltDevices.Size = new System.Drawing.Size(3, 523);
			this._spltDevices.TabIndex = 4;
			this._spltDevices.TabStop = false;
			// 
			// _pnlDevices
			// 
			this._pnlDevices.Controls.Add(this._tabControl);
			this._pnlDevices.Controls.Add(this._pnlButtons);
			this._pnlDevices.Dock = System.Windows.Forms.DockStyle.Left;
			this._pnlDevices.Location = new System.Drawing.Point(0, 0);
			this._pnlDevices.Name = "_pnlDevices";
			this._pnlDevices.Size = new System.Drawing.Size(248, 523);
			this._pnlDevices.TabIndex = 4;
			// 
			// _pnlButtons
			// 
			this._pnlButtons.BackColor = System.Drawing.SystemColors.Control;
			this._pnlButtons.Controls.Add(this._btnDelete);
			this._pnlButtons.Controls.Add(this._btnCopy);
			this._pnlButtons.Controls.Add(this._btnNew);
			this._pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this._pnlButtons.Location = new System.Drawing.Point(0, 485);
			this._pnlButtons.Name = "_pnlButtons";
			this._pnlButtons.Size = new System.Drawing.Size(248, 38);
			this._pnlButtons.TabIndex = 3;
			// 
			// _btnDelete
			// 
			this._btnDelete.Location = new System.Drawing.Point(168, 8);
			this._btnDelete.Name = "_btnDelete";
			this._btnDelete.Size = new System.Drawing.Size(72, 23);
			this._btnDelete.TabIndex = 3;
			this._btnDelete.Text = "btnDelete";
			this._btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// _btnCopy
			// 
			this._btnCopy.Location = new System.Drawing.Point(88, 8);
			this._btnCopy.Name = "_btnCopy";
			this._btnCopy.Size = new System.Drawing.Size(72, 23);
			this._btnCopy.TabIndex = 1;
			this._btnCopy.Text = "btnCopy";
			this._btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
			// 
			// _btnNew
			// 
			this._btnNew.Location = new System.Drawing.Point(8, 8);
			this._btnNew.Name = "_btnNew";
			this._btnNew.Size = new System.Drawing.Size(72, 23);
			this._btnNew.TabIndex = 0;
			this._btnNew.Text = "btnNew";
			this._btnNew.Click += new System.EventHandler(this.btnNew_Click);
			// 
			// _pnlHeader
			// 
			this._pnlHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(247)))), ((int)(((byte)(255)))));
			this._pnlHeader.Controls.Add(this._imgHeader);
			this._pnlHeader.Controls.Add(this._lblHeader);
			this._pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this._pnlHeader.Location = new System.Drawing.Point(0, 0);
			this._pnlHeader.Name = "_pnlHeader";
			this._pnlHeader.Size = new System.Drawing.Size(784, 75);
			this._pnlHeader.TabIndex = 3;
			// 
			// _imgHeader
			// 
			this._imgHeader.Image = ((System.Drawing.Image)(resources.GetObject("_imgHeader.Image")));
			this._imgHeader.Location = new System.Drawing.Point(8, 4);
			this._imgHeader.Name = "_imgHeader";
			this._imgHeader.Size = new System.Drawing.Size(124, 67);
			this._imgHeader.TabIndex = 1;
			this._imgHeader.TabStop = false;
			// 
			// _lblHeader
			// 
			this._lblHeader.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this._lblHeader.Location = new System.Drawing.Point(152, 8);
			this._lblHeader.Name = "_lblHeader";
			this._lblHeader.Size = new System.Drawing.Size(512, 56);
			this._lblHeader.TabIndex = 0;
			this._lblHeader.Text = "lblHeader";
			this._lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// CatalogEditor
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(784, 646);
			this.Controls.Add(this._pnlMain);
			this.Controls.Add(this._pnlHeader);
			this.Controls.Add(this._pnlControlButtons);
			this._help.SetHelpKeyword(this, "Device_Catalog_Editor_Intro.htm");
			this._help.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimizeBox = false;
			this.Name = "CatalogEditor";
			this._help.SetShowHelp(this, true);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "CatalogEditor";
			this._pnlControlButtons.ResumeLayout(false);
			this._tabControl.ResumeLayout(false);
			this._tpDevices.ResumeLayout(false);
			this._pnlDeviceList.ResumeLayout(false);
			this._pnlTitleDevices.ResumeLayout(false);
			this._tpCables.ResumeLayout(false);
			this._pnlCableList.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this._pnlMain.ResumeLayout(false);
			this._pnlParameters.ResumeLayout(false);
			this._pnlProperties.ResumeLayout(false);
			this._pnlPropertiesBack.ResumeLayout(false);
			this._pnlAdditional.ResumeLayout(false);
			this._pnlSegmentTitleBack.ResumeLayout(false);
			this._pnlImages.ResumeLayout(false);
			this._pnlImagesEditorBack.ResumeLayout(false);
			this._pnlImagesEditor.ResumeLayout(false);
			((system.ComponentModel.ISupportInitialize)(this._imgBigImage)).EndInit();
			((system.ComponentModel.ISupportInitialize)(this._imgIcon)).EndInit();
			this._pnlImagesTitle.ResumeLayout(false);
			this._pnlDeviceCatalogButtons.ResumeLayout(false);
			this._pnlDevices.ResumeLayout(false);
			this._pnlButtons.ResumeLayout(false);
			this._pnlHeader.ResumeLayout(false);
			((system.ComponentModel.ISupportInitialize)(this._imgHeader)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region Button event Handler

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			// Close runs OnClosing, where CloseWindow may cancel it when unsaved changes exist.
			this.Close();
		}

		private void btnNew_Click(object sender, System.EventArgs e)
		{
			// New works on the active tab; each branch picks a template from the main catalog by
			// its deviceIDKey and copies it into the user catalog.
			if(_tabControl.SelectedTab == _tpDevices)
			{
				Xml.XmlNode templateNode = SegPlan.Data.clsXmlMainCatalog.Instance().Document.SelectSingleNode("*/Devices/Device[@deviceIDKey='GenericEndDevice']");
				// CreateNewEndDevice passes this base name through GetRepeatName, so a second new
				// device receives a distinct name from the first.
				Xml.XmlNode newDevice = CreateNewEndDevice("User field device", templateNode);

				// UpdateDevice adds and selects the tree node, and the selection raises
				// AfterSelect, which fills the property panel.
				if(newDevice != null)
					this.UpdateDevice(newDevice);
				_bChanged = true;
			}

			if(_tabControl.SelectedTab == _tpCables)
			{
				Xml.XmlNode templateNode = SegPlan.Data.clsXmlMainCatalog.Instance().Document.SelectSingleNode("*/Devices/Device[@deviceIDKey='GenericCable']");
				Xml.XmlNode newCable = CreateNewCable("User cable", templateNode);

				if(newCable != null)
					this.UpdateCable(newCable);

				_bChanged = true;
			}
		}

		/// <summary>
		/// The tree node still exists after the XML is removed, so UpdateDevices can read its index
		/// and select the node that takes its place.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			TreeNode deletedNode = null;

			if(_tabControl.SelectedTab == _tpDevices)
			{
				deletedNode = _ctlTreeDevices.DeviceTree.SelectedNode;
				if(deletedNode != null)
					DeleteDevice(deletedNode);
			}

			if(_tabControl.SelectedTab == _tpCables)
			{
				deletedNode = _ctlTreeCables.DeviceTree.SelectedNode;
				if(deletedNode != null)
					DeleteCable(deletedNode);
			}

			// Rebuild after deletion: with three nodes and index 2 deleted, two remain, index 2 is
			// out of range and the last node, index 1, is selected.
			if(deletedNode != null)
			{
				_bChanged = true;
				this.UpdateDevices();
			}
		}

		private void btnCopy_Click(object sender, System.EventArgs e)
		{
			// Copy starts from the selected node's DeviceID and resolves its Device element as the
			// template, so the new item inherits the copied parameters.
			TreeNode selectedNode = _currentTreeView.DeviceTree.SelectedNode;
			if(selectedNode == null)
				return;

			if(_tabControl.SelectedTab == _tpDevices)
			{
				Xml.XmlNode oldDeviceIDNode = selectedNode.Tag as Xml.XmlNode;
				Xml.XmlNode deviceTemplate = SegPlan.Data.clsXmlLoader.GetDeviceByDeviceID(oldDeviceIDNode);
				// The selected node's text is the base name; GetRepeatName turns it into one not
				// yet used in the device tree.
				Xml.XmlNode newDevice = CreateNewEndDevice(selectedNode.Text, deviceTemplate);
				if(newDevice != null)
					this.UpdateDevice(newDevice);
				_bChanged = true;
			}

			if(_tabControl.SelectedTab == _tpCables)
			{
				Xml.XmlNode oldDeviceIDNode = selectedNode.Tag as Xml.XmlNode;
				Xml.XmlNode deviceTemplate = SegPlan.Data.clsXmlLoader.GetDeviceByDeviceID(oldDeviceIDNode);
				Xml.XmlNode newCable = CreateNewCable(selectedNode.Text, deviceTemplate);

				if(newCable != null)
					this.UpdateCable(newCable);

				_bChanged = true;
			}
		}

		private void btnDeleteCatalog_Click(object sender, System.EventArgs e)
		{
			// Clearing the catalog needs a Yes; any other answer than No, which this dialog cannot
			// give, would also proceed.
			DialogResult answer = MessageBox.Show(this, DeviceCatalogEditor_Strings.MsgBox_Clear_Text, DeviceCatalogEditor_Strings.MsgBox_Clear_Title, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			if(answer == DialogResult.No)
				return;
			// The user catalog is reset to an empty one and both trees are rebuilt from it.
			_userCatalog.InitEmptyUserCatalog();
			UpdateDevices();
			_bChanged = true;
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// The button stays disabled and a progress window stays open for the duration of the
			// save.
			_btnSave.Enabled = false;
			frmProgress progress = new frmProgress();
			progress.SetStateText(DeviceCatalogEditor_Strings.Progress_Save);
			progress.Show();
			_userCatalog.SaveUserCatalog();
			// Order matters: the flag is cleared before subscribers are told, so a subscriber sees
			// the editor as unchanged.
			_bChanged = false;
			raiseOnSaveCompleted();
			progress.Close();
			_btnSave.Enabled = true;
		}

		private void btnExportCatalog_Click(object sender, System.EventArgs e)
		{
			ExportDeviceCatalog();
		}

		private void btnImportCatalog_Click(object sender, System.EventArgs e)
		{
			// Only a completed import marks the editor changed; a cancelled dialog or a rejected
			// file leaves the flag alone.
			if(ImportDeviceCatalog())
				_bChanged = true;
		}

		#endregion

		/// <summary>
		/// Event bei Laden des Fensters
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Mono scales the buttons after this panel's Resize placed them, which moves them out
			// of the panel; placed again here.
			_pnlControlButtons_Resize(this, e);
			// Loading runs here rather than in the constructor, so the progress window can show
			// while the form comes up.
			InitLoadDevices();
		}

		/// <summary>
		/// Event bei Schliessen des Fensters
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			// A false result from CloseWindow, given by Cancel in the save prompt, keeps the form
			// open.
			if(CloseWindow())
				base.OnClosing(e);
			else
				e.Cancel = true;
		}

		#region OnResizeObject

		private void _pnlControlButtons_Resize(object sender, System.EventArgs e)
		{
			_btnClose.Visible = true;
			_btnSave.Visible = true;
			_pnlControlButtons.Visible =  true;
			// Right-aligns the buttons: a 784-pixel panel with 88-pixel buttons gives Close at 784
			// - 8 - 88 = 688 and Save at 688 - 8 - 88 = 592, the positions the designer uses.
			_btnClose.Left = _pnlControlButtons.Width - c_iButtonsPadding - _btnClose.Width;
			_btnSave.Left = _btnClose.Left - c_iButtonsPadding - _btnSave.Width;
		}

		#endregion
		
		#region TreeView events

		private void _tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			ctlEnchancedTreeView currentDeviceTreeView = null;
			
			// Image editing and segment types apply to end devices only, so their panes are
			// enabled for the device tab and disabled for the cable tab.
			if(_tabControl.SelectedTab == _tpDevices)
			{
				_pnlImages.Enabled = true;
				_pnlSegmentTitleBack.Enabled = true;
				_ctlTreeSegmentType.Enabled = true;
				currentDeviceTreeView = _ctlTreeDevices;
			}

			if(_tabControl.SelectedTab == _tpCables)
			{				
				_pnlImages.Enabled = false;
				_pnlSegmentTitleBack.Enabled = false;
				_ctlTreeSegmentType.Enabled = false;
				currentDeviceTreeView = _ctlTreeCables;
			}
			
			// Must be set before the handler calls below, which read the current tree.
			_currentTreeView = currentDeviceTreeView;

			if(currentDeviceTreeView != null)
			{
				// Switching tabs keeps the tree's SelectedNode unchanged and raises no
				// AfterSelect, so the handler is called directly to show that node's data.
				if(currentDeviceTreeView.DeviceTree.SelectedNode != null)
					eventAfterNodeSelectHandler(currentDeviceTreeView, new TreeViewEventArgs(currentDeviceTreeView.DeviceTree.SelectedNode));
				else
				{
					// Assigning the first node raises AfterSelect, which fills the panel by
					// itself.
					if(currentDeviceTreeView.DeviceTree.Nodes.Count > 0)
						currentDeviceTreeView.DeviceTree.SelectedNode = currentDeviceTreeView.DeviceTree.Nodes[0];
					else
					{
						// With an empty tree the handler gets a null node and clears the panel,
						// title and image buttons.
						currentDeviceTreeView.DeviceTree.SelectedNode = null;
						eventAfterNodeSelectHandler(currentDeviceTreeView, new TreeViewEventArgs(currentDeviceTreeView.DeviceTree.SelectedNode));
					}
				}
			}
		}

		private void eventAfterLabelEditHandler(Object srcObj, NodeLabelEditEventArgs args)
		{
			TreeNode editedNode = args.Node;
			bool okEdit = true;

			// A null label means the user left the edit without changing the text; nothing is
			// checked or stored.
			if(args.Label == null)
				return;

			// An empty name is refused; the edit is cancelled and the warning below is shown.
			if(args.Label.Length == 0)
			{
				args.CancelEdit = true;
				okEdit = false;
			}

			if(editedNode != null)
			{
				if(okEdit == true)
				{
					// The name must be unique within the tree being edited.
					string validText = _currentTreeView.GetRepeatName(args.Label);
					if(validText != args.Label)
					{
						args.CancelEdit = true;
						okEdit = false;
					}
					else
						RenameDevice(editedNode, args.Label);
				}
			}

			if(okEdit == false)
				MessageBox.Show(DeviceCatalogEditor_Strings.MsgBox_RenameWrong_Text, DeviceCatalogEditor_Strings.MsgBox_RenameWrong_Title,
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
			else
				_bChanged = true;
		}

		private void eventAfterNodeSelectHandler(Object srcObj, TreeViewEventArgs args)
		{
			// Skipped while descr_OnParameterChange reselects the node it renamed, so the panel
			// whose parameter is being edited is not rebuilt.
			if(_bChangingActive == true)
				return;

			TreeNode selectedNode = args.Node;

			// Order: clear old parameters, set button states, then title, new parameters and
			// segment check boxes for the node, which may be null.
			_ctlPropEditorPanel.ClearParameters();
			enableDisableControls(selectedNode);
			ShowPropertyEdtorTitle(selectedNode);
			ShowDeviceParameters(selectedNode);
            // A null starting segment makes updateSegmentSelections walk the whole segment tree.
            updateSegmentSelections(null, selectedNode);
        }

		#endregion

		#region Event Handlers

		private void _ctlTreeSegmentType_OnChecked(TreeNode node, bool bChecked)
		{
			selectSegmentType(node, bChecked);
		}

		#endregion

		#region Implementierung

		/// <summary>
		/// Initialisierungsvorgang der GUI und alle Actions im Catalog Editor.
		/// Laden der DataPanels, Initialisierung der Buttons 
		/// und Initialisierung der Devices in der TreeView.
		/// </summary>
		private void InitLoadDevices()
		{
			// The progress window is closed at the end of the method; it is not modal.
			frmProgress progress = new frmProgress();
			progress.SetStateText(DeviceCatalogEditor_Strings.Progress_Load);
			progress.Show();

			_ctlTreeSegmentType.UserCheckBoxes = true;
			// The top-level nodes of the main catalog's fieldbus selection tree become the roots
			// of the segment-type tree.
			System.Windows.Forms.TreeNode fieldbusRoot = SegPlan.Data.clsXmlMainCatalog.Instance().GetFieldbusSelectionTree();
			foreach (System.Windows.Forms.TreeNode tn in fieldbusRoot.Nodes)
				_ctlTreeSegmentType.DeviceTree.Nodes.Add(tn);

			// Fills both trees; selecting a node here may already raise AfterSelect.
			this.UpdateDevices();

			// Counted after the trees are filled; enableDisableControls uses it to decide whether
			// segment types can be chosen.
			Xml.XmlNodeList pgList = SegPlan.Data.clsXmlMainCatalog.Instance().Document.SelectNodes("*/DeviceTreeRoot/FieldBusTree/ProtectionGroupTree");
			_protectionGroupsCount = pgList.Count;
			
			// Forces one display pass even when the tree is empty and no AfterSelect was raised.
			this.eventAfterNodeSelectHandler(_currentTreeView, new TreeViewEventArgs(_currentTreeView.DeviceTree.SelectedNode));

			progress.Close();
		}

		/// <summary>
		/// Methode, die im letzten Schritt der Schliessen eines Containers aufgerufen wird.
		/// </summary>
		/// <returns>True, falls letzte ?nderungen gesichert wurden, sonst false.</returns>
		private bool CloseWindow()
		{
			// Returns whether the window may close: true with no changes, or after Yes or No;
			// Cancel leaves it false.
			bool bClose = false;
			if(_bChanged)
			{
				DialogResult answer = MessageBox.Show(this, DeviceCatalogEditor_Strings.MsgBox_Save_Text, DeviceCatalogEditor_Strings.MsgBox_Save_Title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				if(answer == DialogResult.Yes)
				{
					// Saves exactly as the Save button does, including the OnSaveCompleted event.
					this.btnSave_Click(null,null);
					bClose = true;
				}
				if(answer == DialogResult.No)
				{
					// Answering No calls LoadUserCatalog, so the in-memory catalog is loaded again
					// instead of keeping the unsaved edits.
					_userCatalog.LoadUserCatalog(false);
					bClose = true;
				}
			}
			else
				bClose = true;

			return bClose;
		}

		/// <summary>
		/// Setzt einen Titel in den Eigenschafts-Editor.
		/// </summary>
		/// <param name="node">Der Knoten um den Titel in den PropertyView zu legen.</param>
		private void ShowPropertyEdtorTitle(TreeNode node)
		{
			if(node != null)
				_ctlPropertyView.Title = node.Text;
			else
				_ctlPropertyView.Title = string.Empty;
		}

		/// <summary>
		/// Zeigt die dem Deviceknoten entsprechenden Parameter in der PropertyView.
		/// </summary>
		/// <param name="node">Der Knoten zu dem die Parameter in der PropertyView dargestellt werden sollen.</param>
		private void ShowDeviceParameters(TreeNode node)
		{
			if(node != null)
			{
				// Tag holds the DeviceID element of DeviceTreeRoot; the Device element with the
				// parameters is resolved from it.
				Xml.XmlNode nodeDeviceTreeID = node.Tag as Xml.XmlNode;
				Xml.XmlNode nodeDeviceID = SegPlan.Data.clsXmlLoader.GetDeviceByDeviceID(nodeDeviceTreeID);

				SegPlan.Data.clsParams param = GetDeviceParams(nodeDeviceID);
				SegPlan.Data.clsParams desc = GetDeviceDescriptionParams(nodeDeviceID);
				// Handlers are attached before the parameters reach the panel, so every edit made
				// there is written back.
				SetOnParameterChangedHandlers(param, desc);

                // Description fields are added first, so name, manufacturer and help appear above
                // the data parameters.
                _ctlPropEditorPanel.AddParameters(desc);
				_ctlPropEditorPanel.AddParameters(param);

				// Icon is the tree image list entry at the node's ImageIndex; the large image
				// comes from the Device's Graphic.
				_imgIcon.Image = _ctlTreeDevices.DeviceTree.ImageList.Images[node.ImageIndex];
				_imgBigImage.Image = GetBitmap(nodeDeviceID);
			}
			else
                _ctlPropEditorPanel.ClearParameters();
		}

		/// <summary>
		/// ?bernimmt Events bei ?nderung eines Parameters.
		/// </summary>
		/// <param name="deviceParameters">Die Device-Parameter.</param>
		/// <param name="deviceDescription">Die Device-Description.</param>
		private void SetOnParameterChangedHandlers(SegPlan.Data.clsParams deviceParameters, SegPlan.Data.clsParams deviceDescription)
		{
			// Parameters event handler
			foreach(SegPlan.Data.clsStdParameter param in deviceParameters)
				param.OnParameterChange += new SegPlan.Data.StdParameterChangeDelegate(param_OnParameterChange);
            
			// Device description params event handler
			foreach(SegPlan.Data.clsStdParameter descPar in deviceDescription)
				descPar.OnParameterChange += new SegPlan.Data.StdParameterChangeDelegate(descr_OnParameterChange);

		}
		
		/// <summary>
		/// Übernimmt die Änderung eines Geräteparameters in den Catalog.
		/// </summary>
		/// <param name="obj">Der geänderte Parameter.</param>
		private void param_OnParameterChange(SegPlan.Data.clsStdParameter obj)
		{
			TreeNode selectedDeviceNode = _currentTreeView.DeviceTree.SelectedNode;
			if(selectedDeviceNode != null)
			{
				Xml.XmlNode nodeDeviceTreeID = selectedDeviceNode.Tag as Xml.XmlNode;
				// UpdateParameter writes the new value into the catalog node of the selected item,
				// then the item is flagged as modified.
				SegPlan.Data.clsXmlLoader.UpdateParameter(obj, nodeDeviceTreeID);
				_userCatalog.SetModifyFlag(nodeDeviceTreeID);
			}
			_bChanged = true;
		}

		/// <summary>
		/// Wird bei Parameter?nderung im Property-Editor im entsprechenden Catalog Knoten aufgerufen.
		/// </summary>
		/// <param name="obj">Das ge?nderte Objekt.</param>
		private void descr_OnParameterChange(SegPlan.Data.clsStdParameter obj)
		{
			// Renaming, sorting and reselecting below can raise further events; the flag makes
			// such nested calls return at once.
			if(_bChangingActive == true)
				return;
			_bChangingActive = true;
			bool okEdit = true;
			TreeNode selectedNode = _currentTreeView.DeviceTree.SelectedNode;
			string newValue = obj.StrValue;

			if(selectedNode != null)
			{
				// Only the "text" parameter is the item's name; it must be non-empty and unique
				// within the current tree, as in label editing.
				if(obj.Name == "text")
				{
					if(newValue.Length == 0)
						okEdit = false;

					if(okEdit == true)
					{
						string validText = _currentTreeView.GetRepeatName(newValue);
						if(validText != newValue)
							okEdit = false;
						else
						{
							// The tree is sorted again because the renamed node may belong at a
							// different position.
							selectedNode.Text=newValue;
							_currentTreeView.DeviceTree.Sort();
						}
					}
					if(okEdit == false)
						MessageBox.Show(DeviceCatalogEditor_Strings.MsgBox_RenameWrong_Text, DeviceCatalogEditor_Strings.MsgBox_RenameWrong_Title,
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}

				Xml.XmlNode currentNode = selectedNode.Tag as Xml.XmlNode;
				// okEdit is passed on with the change, so UpdateDescription learns whether the
				// name was accepted.
				_userCatalog.UpdateDescription(obj, currentNode, okEdit);
				_userCatalog.SetModifyFlag(currentNode);
				// Reselects the node after sorting; AfterSelect is skipped by the guard, so the
				// panel being edited stays in place.
				_currentTreeView.DeviceTree.SelectedNode = selectedNode;
			}

			if(okEdit == true)
				_bChanged = true;
			
			_bChangingActive = false;
		}

		/// <summary>
		/// Erzeugt einen neuen Endger鋞eknoten im BaseCatalog
		/// </summary>
		/// <param name="templateName">Der Name des neuen Devices.</param>
		/// <param name="xmlTemplate">Das Geräte-Template.</param>
		/// <returns>Liefert das neue Deviceknoten, wenn fehlerhaft erzeugt wurde null.</returns>
		private Xml.XmlNode CreateNewEndDevice(string templateName, Xml.XmlNode xmlTemplate)
		{
			// One GUID names every new element; for GUID g the keys are UserDevice_g,
			// Description_g, Graphic_g, Bitmap_g, BigBitmap_g and ImageList_g.
			Guid guid = Guid.NewGuid();
			string strGuid = guid.ToString();	
			string deviceID = "UserDevice_" + strGuid;
			string descriptionID = "Description_" + strGuid;
			string graphicID = "Graphic_" + strGuid;
			string bitmapID = "Bitmap_" + strGuid;
			string bigBitmapID = "BigBitmap_" + strGuid;
			string imgListID = "ImageList_" + strGuid;
			string newDeviceName = _ctlTreeDevices.GetRepeatName(templateName);

			// get the document entry of the BasicCatalog
			Xml.XmlDocument itsDocument = _userCatalog.Document;

			// create a new Device
			Xml.XmlNode newDevice = _userCatalog.ImportNodeToCatalog(xmlTemplate);
			newDevice.Attributes.GetNamedItem("category").Value = "user";
			newDevice.Attributes.GetNamedItem("deviceIDKey").Value = deviceID;
			newDevice.Attributes.GetNamedItem("descriptionIDRef").Value = descriptionID;
			newDevice.Attributes.GetNamedItem("graphicIDRef").Value = graphicID;
			Xml.XmlNodeList oldParameters = newDevice.SelectNodes("DeviceData/EndDeviceData/*");
			// One attribute instance is set on every parameter; each parameter's attribute list
			// holds it, so all of them are written with isConst="true".
			Xml.XmlAttribute isConst = newDevice.OwnerDocument.CreateAttribute("isConst");
			isConst.Value = Xml.XmlConvert.ToString(true);
			
			foreach(Xml.XmlNode currentParam in oldParameters)
				currentParam.Attributes.SetNamedItem(isConst);
			
			// append device to Devices
			Xml.XmlNode deviceNode = itsDocument.SelectSingleNode("*/Devices");
			deviceNode.AppendChild(newDevice);

			// create a new Graphic
			Xml.XmlNode xmlGraphicNode = SegPlan.Data.clsXmlLoader.GetGraphicByDevice(xmlTemplate);
			Xml.XmlNode newGraphic = _userCatalog.ImportNodeToCatalog(xmlGraphicNode);
			newGraphic.Attributes.GetNamedItem("graphicIDKey").Value = graphicID;
			newGraphic.Attributes.GetNamedItem("bmpIDRef").Value = bigBitmapID;

			// append Graphic to Graphics
			Xml.XmlNode graphicsNode = itsDocument.SelectSingleNode("*/Graphics");
			graphicsNode.AppendChild(newGraphic);

			// create a new big Bitmap
			Xml.XmlNode xmlBitmap = SegPlan.Data.clsXmlLoader.GetBitmapNodeByDevice(xmlTemplate);
			Xml.XmlNode newBitmap = _userCatalog.ImportNodeToCatalog(xmlBitmap);
			newBitmap.Attributes.GetNamedItem("bmpIDKey").Value = bigBitmapID;

			// append Bitmap to Bitmaps
			Xml.XmlNode bitmapsNode = itsDocument.SelectSingleNode("*/Bitmaps");
			bitmapsNode.AppendChild(newBitmap);

			// create new list Bitmap
			Xml.XmlNode xmlImgListBitmapTemplate = null;
			Xml.XmlNode xmlTemplateDevice = null;
			
			// The small list bitmap is found through the template's DeviceID in its own document;
			// if none is found, a fixed template bitmap of that document is used.
			Xml.XmlNode xmlNodeAttr = xmlTemplate.Attributes.GetNamedItem("deviceIDKey");
			if(xmlNodeAttr != null)
			{
				string strXPath = string.Format("*/DeviceTreeRoot/DeviceID[@deviceIDRef='{0}']", xmlNodeAttr.Value);
				xmlTemplateDevice = xmlTemplate.OwnerDocument.SelectSingleNode(strXPath);
				if(xmlTemplateDevice != null)
					xmlImgListBitmapTemplate = SegPlan.Data.clsXmlLoader.GetImglistBitmapByDeviceID(xmlTemplateDevice);
				if(xmlImgListBitmapTemplate == null)
					xmlImgListBitmapTemplate = xmlTemplate.OwnerDocument.SelectSingleNode("*/Bitmaps/Bitmap[@bmpIDKey='bmpImgListUserDevTemplate']");
			}

			Xml.XmlNode newImgListBitmap = _userCatalog.ImportNodeToCatalog(xmlImgListBitmapTemplate);
			newImgListBitmap.Attributes.GetNamedItem("bmpIDKey").Value = bitmapID;

			// add Bitmap to Bitmaps
			bitmapsNode.AppendChild(newImgListBitmap);

			// create a new ImageList
			Xml.XmlNode imgListNode = itsDocument.CreateElement("ImageList");

			// set imgListIDKey
			Xml.XmlAttribute imgListIDKeyAttrib = itsDocument.CreateAttribute("imgListIDKey");
			imgListIDKeyAttrib.Value = imgListID;
			imgListNode.Attributes.Append(imgListIDKeyAttrib);

			// set bmpIDRef
			Xml.XmlAttribute bmpIDRefAttrib = itsDocument.CreateAttribute("bmpIDRef");
			bmpIDRefAttrib.Value = bitmapID;
			imgListNode.Attributes.Append(bmpIDRefAttrib);

			// set indexOffset
			Xml.XmlAttribute indexOffsetAttrib = itsDocument.CreateAttribute("indexOffset");
			indexOffsetAttrib.Value = "0";
			imgListNode.Attributes.Append(indexOffsetAttrib);

			// set numberBitmaps
			Xml.XmlAttribute numberBitmapsAttrib = itsDocument.CreateAttribute("numberBitmaps");
			numberBitmapsAttrib.Value = "1";
			imgListNode.Attributes.Append(numberBitmapsAttrib);
			
			// append ImageList to ImageLists
			Xml.XmlNode imgListsNode = itsDocument.SelectSingleNode("*/ImageLists");
			imgListsNode.AppendChild(imgListNode);

			// create a new Description
			Xml.XmlNode newDescription;
			Xml.XmlAttribute descIDKeyAttrib, textAttrib;
			// A template already in the user catalog, as when copying a user device, has its
			// Description cloned, so help and manufacturer carry over; otherwise a Description
			// with a fixed help text is built.
			if((xmlTemplate.OwnerDocument == itsDocument))
			{
				Xml.XmlNode descriptionTemplate = SegPlan.Data.clsXmlLoader.GetDescriptionByDevice(xmlTemplate);
				newDescription = descriptionTemplate.CloneNode(true);
				descIDKeyAttrib = newDescription.Attributes["descIDKey"];
				textAttrib = newDescription.Attributes["text"];
			}
			else
			{
				newDescription = itsDocument.CreateElement("Description");
				descIDKeyAttrib = itsDocument.CreateAttribute("descIDKey");
				textAttrib = itsDocument.CreateAttribute("text");
				Xml.XmlAttribute helpAttrib = itsDocument.CreateAttribute("help");

				helpAttrib.Value = "User created field device with adaptable parameters";
				newDescription.Attributes.Append(descIDKeyAttrib);
				newDescription.Attributes.Append(textAttrib);
				newDescription.Attributes.Append(helpAttrib);
			}
			// Both branches set the key and the unique name.
			descIDKeyAttrib.Value = descriptionID;
			textAttrib.Value = newDeviceName;

			// append Description to Descriptions
			Xml.XmlNode descriptionsNode = itsDocument.SelectSingleNode("*/Descriptions");
			descriptionsNode.AppendChild(newDescription);

			// create a new DeviceID
			Xml.XmlNode newDeviceID;
			Xml.XmlAttribute deviceIDAttrib, imgListIDRefAttrib;
			Xml.XmlNode imgIndexNode;
			// A DeviceID cloned from a user-catalog template keeps its SegmentType entries; a new
			// one gets template GenericEndDevice, image index 0, and a SegmentType for every
			// protection group of the main catalog.
			if((xmlTemplate.OwnerDocument == itsDocument) && (xmlTemplateDevice != null))
			{
				newDeviceID = xmlTemplateDevice.CloneNode(true);
				deviceIDAttrib = newDeviceID.Attributes["deviceIDRef"];
				imgIndexNode = newDeviceID.SelectSingleNode("ImageIndex");
				imgListIDRefAttrib = imgIndexNode.Attributes["imgListIDRef"];
			}
			else
			{
				newDeviceID = itsDocument.CreateElement("DeviceID");
				deviceIDAttrib = itsDocument.CreateAttribute("deviceIDRef");
				Xml.XmlAttribute templateIDRefAttrib = itsDocument.CreateAttribute("templateIDRef");
				templateIDRefAttrib.Value = "GenericEndDevice";
				imgIndexNode = itsDocument.CreateElement("ImageIndex");
				imgListIDRefAttrib = itsDocument.CreateAttribute("imgListIDRef");
				Xml.XmlAttribute imgIdxAttrib = itsDocument.CreateAttribute("imgIdx");
				imgIdxAttrib.Value = "0";

				newDeviceID.Attributes.Append(deviceIDAttrib);
				newDeviceID.Attributes.Append(templateIDRefAttrib);
				imgIndexNode.Attributes.Append(imgListIDRefAttrib);
				imgIndexNode.Attributes.Append(imgIdxAttrib);
				newDeviceID.AppendChild(imgIndexNode);

				Xml.XmlNodeList pgNodeList = SegPlan.Data.clsXmlMainCatalog.Instance().Document.SelectNodes("*/DeviceTreeRoot/*/ProtectionGroupTree");
				foreach (Xml.XmlNode node in pgNodeList)
                {
                    string fieldBusType = node.ParentNode.Attributes.GetNamedItem("fieldBusType").Value;
                    string protectionType = node.Attributes.GetNamedItem("protectionType").Value;

                    // This string must match MakeSegmentTypeXPath character for character, since
                    // GetSegmentSelection compares the text exactly to set the check boxes.
                    string strSecondHalf = string.Format(@"/FieldBusTree[@fieldBusType=""{0}""]/ProtectionGroupTree[@protectionType=""{1}""]/DeviceGroupTree[@deviceGroupType = ""{2}""]",
						fieldBusType, protectionType, "EndDevice");
					string xpath = "//DeviceTreeRoot" + strSecondHalf;
					Xml.XmlNode segTypeDef = itsDocument.CreateElement("SegmentType");
					segTypeDef.InnerText = xpath;
					newDeviceID.AppendChild(segTypeDef);
				}
			}
			deviceIDAttrib.Value = deviceID;
			imgListIDRefAttrib.Value = imgListID;

			// append Device in DeviceTreeRoot
			Xml.XmlNode deviceTreeRootNode = itsDocument.SelectSingleNode("*/DeviceTreeRoot");
			deviceTreeRootNode.AppendChild(newDeviceID);

			// Update changes.
			_userCatalog.RecalculateImgListOffsets();
			_userCatalog.ValidateAgain();

			// The DeviceID element, not the Device, is returned, because tree nodes are built from
			// and tagged with DeviceID elements.
			return newDeviceID;
		}

		/// <summary>
		/// Erzeugt einen neuen Kabelknoten im UserCatalog
		/// </summary>
		/// <param name="templateName">Der Name des neuen Kabels.</param>
		/// <param name="xmlTemplate">Das Kabel-Template.</param>
		/// <returns>Liefert den neuen Kabelknoten.</returns>
		private Xml.XmlNode CreateNewCable(string templateName, Xml.XmlNode xmlTemplate)
		{
			// Cables get only Device, Description and DeviceID elements; they share the graphic
			// and image list named below instead of owning copies.
			Guid guid = Guid.NewGuid();
			string strGuid = guid.ToString();	
			string deviceID = "UserCable_" + strGuid;
			string descriptionID = "Description_" + strGuid;
			string newDeviceName = _ctlTreeCables.GetRepeatName(templateName);

			// get the document entry of the BasicCatalog
			Xml.XmlDocument itsDocument = _userCatalog.Document;

			// create a new Device
			Xml.XmlNode newDevice = _userCatalog.ImportNodeToCatalog(xmlTemplate);
			newDevice.Attributes.GetNamedItem("category").Value = "user";
			newDevice.Attributes.GetNamedItem("deviceIDKey").Value = deviceID;
			newDevice.Attributes.GetNamedItem("descriptionIDRef").Value = descriptionID;
			newDevice.Attributes.GetNamedItem("graphicIDRef").Value = "gDefUserCable";
			Xml.XmlNodeList oldParameters = newDevice.SelectNodes("DeviceData/CableData/*");
			Xml.XmlAttribute isConst = newDevice.OwnerDocument.CreateAttribute("isConst");
			isConst.Value = Xml.XmlConvert.ToString(true);
			
			foreach(Xml.XmlNode currentParam in oldParameters)
				currentParam.Attributes.SetNamedItem(isConst);
			
			// append device to Devices
			Xml.XmlNode deviceNode = itsDocument.SelectSingleNode("*/Devices");
			deviceNode.AppendChild(newDevice);

			// create a new Description
			Xml.XmlNode newDescription;
			// The Description is always built anew, so a copied cable keeps its name base but not
			// the original help text.
			newDescription = itsDocument.CreateElement("Description");
			Xml.XmlAttribute descIDKeyAttrib = itsDocument.CreateAttribute("descIDKey");
			Xml.XmlAttribute textAttrib = itsDocument.CreateAttribute("text");
			Xml.XmlAttribute helpAttrib = itsDocument.CreateAttribute("help");
				
			descIDKeyAttrib.Value = descriptionID;
			textAttrib.Value = newDeviceName;
			helpAttrib.Value = "User created field device with adaptable parameters";
			newDescription.Attributes.Append(descIDKeyAttrib);
			newDescription.Attributes.Append(textAttrib);
			newDescription.Attributes.Append(helpAttrib);

			// append Description to Descriptions
			Xml.XmlNode descriptionsNode = itsDocument.SelectSingleNode("*/Descriptions");
			descriptionsNode.AppendChild(newDescription);

			// create a new DeviceID
			Xml.XmlNode newDeviceID;
			Xml.XmlAttribute deviceIDAttrib, imgListIDRefAttrib;
			Xml.XmlNode imgIndexNode;
			// The DeviceID is always new, so even a copied cable starts with a SegmentType for
			// every protection group, tagged for the Cable group.
			newDeviceID = itsDocument.CreateElement("DeviceID");
			deviceIDAttrib = itsDocument.CreateAttribute("deviceIDRef");
			Xml.XmlAttribute templateIDRefAttrib = itsDocument.CreateAttribute("templateIDRef");
			templateIDRefAttrib.Value = "GenericCable";
			imgIndexNode = itsDocument.CreateElement("ImageIndex");
			imgListIDRefAttrib = itsDocument.CreateAttribute("imgListIDRef");
			Xml.XmlAttribute imgIdxAttrib = itsDocument.CreateAttribute("imgIdx");
			imgListIDRefAttrib.Value = "imgListUserCable";
			imgIdxAttrib.Value = "0";

			newDeviceID.Attributes.Append(deviceIDAttrib);
			newDeviceID.Attributes.Append(templateIDRefAttrib);
			imgIndexNode.Attributes.Append(imgListIDRefAttrib);
			imgIndexNode.Attributes.Append(imgIdxAttrib);
			newDeviceID.AppendChild(imgIndexNode);

			Xml.XmlNodeList pgNodeList = SegPlan.Data.clsXmlMainCatalog.Instance().Document.SelectNodes("*/DeviceTreeRoot/*/ProtectionGroupTree");
			foreach (Xml.XmlNode node in pgNodeList)
			{
				string fieldBusType = node.ParentNode.Attributes.GetNamedItem("fieldBusType").Value;
				string protectionType = node.Attributes.GetNamedItem("protectionType").Value;

				// Same format as MakeSegmentTypeXPath, so the segment check boxes recognise these
				// entries.
				string strSecondHalf = string.Format(@"/FieldBusTree[@fieldBusType=""{0}""]/ProtectionGroupTree[@protectionType=""{1}""]/DeviceGroupTree[@deviceGroupType = ""{2}""]",
					fieldBusType, protectionType, "Cable");
				string xpath = "//DeviceTreeRoot" + strSecondHalf;
				Xml.XmlNode segTypeDef = itsDocument.CreateElement("SegmentType");
				segTypeDef.InnerText = xpath;
				newDeviceID.AppendChild(segTypeDef);
			}
			deviceIDAttrib.Value = deviceID;

			// append Device in DeviceTreeRoot
			Xml.XmlNode deviceTreeRootNode = itsDocument.SelectSingleNode("*/DeviceTreeRoot");
			deviceTreeRootNode.AppendChild(newDeviceID);

			// Update changes.
			_userCatalog.RecalculateImgListOffsets();
			_userCatalog.ValidateAgain();

			return newDeviceID;
		}

		/// <summary>
		/// L鋝cht einen Knoten aus dem Ger鋞ebaum.
		/// </summary>
		/// <param name="node">Der zu l鰏chende Knoten.</param>
		private void DeleteDevice(TreeNode node)
		{
			// All linked elements are looked up before the first removal, since each lookup
			// resolves through attributes of the Device and DeviceID elements.
			Xml.XmlNode deviceTreeID = node.Tag as Xml.XmlNode;
			Xml.XmlNode deviceID = SegPlan.Data.clsXmlLoader.GetDeviceByDeviceID(deviceTreeID);
			Xml.XmlNode deviceDesc = SegPlan.Data.clsXmlLoader.GetDescriptionByDevice(deviceID);
			Xml.XmlNode deviceBitmap = SegPlan.Data.clsXmlLoader.GetBitmapNodeByDevice(deviceID);
			Xml.XmlNode deviceGraphic = SegPlan.Data.clsXmlLoader.GetGraphicByDevice(deviceID);
			Xml.XmlNode imgListNode = SegPlan.Data.clsXmlLoader.GetImglistByDeviceID(deviceTreeID);
			Xml.XmlNode imgListNodeBitmap = SegPlan.Data.clsXmlLoader.GetImglistBitmapByDeviceID(deviceTreeID);

			deviceDesc.ParentNode.RemoveChild(deviceDesc);
			deviceBitmap.ParentNode.RemoveChild(deviceBitmap);
			deviceGraphic.ParentNode.RemoveChild(deviceGraphic);
			imgListNode.ParentNode.RemoveChild(imgListNode);
			imgListNodeBitmap.ParentNode.RemoveChild(imgListNodeBitmap);

			deviceID.ParentNode.RemoveChild(deviceID);
			deviceTreeID.ParentNode.RemoveChild(deviceTreeID);

			// Offsets are recalculated because an ImageList and its bitmap were removed.
			this._userCatalog.RecalculateImgListOffsets();
		}

		private void DeleteCable(TreeNode node)
		{
			// Only the cable's own elements are removed; the shared graphic and image list stay
			// for other cables.
			Xml.XmlNode deviceTreeID = node.Tag as Xml.XmlNode;
			Xml.XmlNode deviceID = SegPlan.Data.clsXmlLoader.GetDeviceByDeviceID(deviceTreeID);
			Xml.XmlNode deviceDesc = SegPlan.Data.clsXmlLoader.GetDescriptionByDevice(deviceID);

			deviceDesc.ParentNode.RemoveChild(deviceDesc);
			deviceID.ParentNode.RemoveChild(deviceID);
			deviceTreeID.ParentNode.RemoveChild(deviceTreeID);
		}

		/// <summary>
		/// Benennt den 黚bergebenen Knoten neu.
		/// </summary>
		/// <param name="node">Der zu 鋘dernde Knoten.</param>
		/// <param name="strText">Der neue Text.</param>
		private void RenameDevice(TreeNode node, string strText)
		{
			if(node != null)
			{
				Xml.XmlNode deviceTreeID = node.Tag as Xml.XmlNode;
				Xml.XmlNode deviceID = SegPlan.Data.clsXmlLoader.GetDeviceByDeviceID(deviceTreeID);;
				Xml.XmlNode deviceDesc = SegPlan.Data.clsXmlLoader.GetDescriptionByDevice(deviceID);
				// The name lives in the Description's text attribute; the panel is rebuilt so its
				// name field shows the new value.
				Xml.XmlNode namedItem = deviceDesc.Attributes.GetNamedItem("text");

				namedItem.Value = strText;
				_userCatalog.SetModifyFlag(deviceTreeID);
				this._ctlPropEditorPanel.ClearParameters();
				this.ShowDeviceParameters(node);
			}
		}

		/// <summary>
		/// Setzt die Enabled-Flags der Controls neu.
		/// </summary>
		/// <param name="node">Der selektierte Ger鋞eknoten.</param>
		private void enableDisableControls(TreeNode node)
		{
			// Segment types are editable only on the device tab and only with more than one
			// protection group; with a single group the tree stays disabled.
			this._ctlTreeSegmentType.Enabled = _tabControl.SelectedTab == _tpDevices;
			this._ctlTreeSegmentType.Enabled = this._ctlTreeSegmentType.Enabled && (_protectionGroupsCount > 1);
			// Image buttons need a selected item to attach the picture to.
			this._btnBitmap.Enabled = (node != null);
			this._btnSetIcon.Enabled = (node != null);
		}

		/// <summary>
		/// Export des derzeitigen Catalogs. Speicherung der Ger鋞esammlung im xml-File.
		/// </summary>
		private void ExportDeviceCatalog()
		{
			string strFileName = SelectSaveData(DeviceCatalogEditor_Strings.Export_Title);
			// An empty name means the save dialog was cancelled; nothing is written.
			if(strFileName.Length > 0)
			{
				try 
				{
					_userCatalog.SaveDocument(new FileInfo(strFileName));
				}
				catch (Exception eException)
				{ 
					// Any failure while writing is reported with the exception message, and the
					// editor stays open.
					MessageBox.Show(DeviceCatalogEditor_Strings.MsgBox_ExportError + eException.Message, DeviceCatalogEditor_Strings.MsgBox_ExportError_title, MessageBoxButtons.OK); 
				}
			}
		}

		/// <summary>
		/// Import einer bereits exportierten Gerätesammlung (Catalog) mit ihren
		/// Devices, Descriptions, Bitmaps, Graphics und ImageLists.
		/// </summary>
		private bool ImportDeviceCatalog()
		{
			bool bImported = false;
			string strFileName = SelectLoadData(DeviceCatalogEditor_Strings.Import_Title);
			if(strFileName.Length > 0)
			{
				Xml.XmlDocument deviceCatalog = new Xml.XmlDocument();
				// With no resolver, external resources referenced by the file are not fetched
				// during Load.
				deviceCatalog.XmlResolver = null;
				// A file that is not well-formed is refused with a message, and nothing is imported.
				try
				{
					deviceCatalog.Load(strFileName);
				
					// The loaded document is merged into the user catalog and both trees are
					// rebuilt; only an XmlException is caught here.
					_userCatalog.DeserializeProjectCatalog(deviceCatalog);
					UpdateDevices();
					bImported = true;
				}
				catch (Xml.XmlException)
				{
					MessageBox.Show(DeviceCatalogEditor_Strings.UserCatalog_Import, DeviceCatalogEditor_Strings.Import_Title, MessageBoxButtons.OK);
				}
			}
			// Brings the editor back to the front after the file dialog.
			Activate();
			return bImported;
		}

		private static string SelectSaveData(string strTitle)
		{
			// Returns an empty string when the dialog is cancelled; callers test the length.
			string sFilename = string.Empty;
			// Configure save file dialog box
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.Title = strTitle;
			dlg.ValidateNames = true;
			dlg.RestoreDirectory = true;
			dlg.DefaultExt = DeviceCatalogEditor_Strings.UserCatalogExtension;
			dlg.Filter = DeviceCatalogEditor_Strings.ExportUserCatalogFilter;

			// Show save file dialog box
			if(dlg.ShowDialog() == DialogResult.OK)
				sFilename = dlg.FileName;
			return sFilename;
		}

		private static string SelectLoadData(string strTitle)
		{
			string sFilename = "";

			// Configure open file dialog box
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Multiselect = false;
			dlg.Title = strTitle;
			dlg.ValidateNames = true;
			dlg.RestoreDirectory = true;
			dlg.DefaultExt = DeviceCatalogEditor_Strings.UserCatalogExtension;
			dlg.Filter = DeviceCatalogEditor_Strings.ImportUserCatalogFilter;
			
			// Show open file dialog box
			if(dlg.ShowDialog() == DialogResult.OK)
				sFilename = dlg.FileName;
			return sFilename;
		}

		#region Images Editor

		/// <summary>
		/// Ausw鋒lung einer gr鋞eren Iconzeichnung f黵 die Darstellung im PropEditor.
		/// </summary>
		private void _btnBitmap_Click(object sender, System.EventArgs e)
		{
			TreeNode selectedNode = _ctlTreeDevices.DeviceTree.SelectedNode;
			if(selectedNode != null)
			{
				// The picture is scaled to the 26x26 size and Base64-encoded; an empty result
				// means cancel or an unreadable file.
				string base64Bitmap = SelectBitmap(DeviceCatalogEditor_Strings.ImageEditor_Title_Icon, enumBitmapSize.size26x26);
				if(base64Bitmap.Length > 0)
				{
					Xml.XmlNode deviceTreeIDNode = selectedNode.Tag as Xml.XmlNode;
					// New keys for bitmap and graphic: the Bitmap is rekeyed and refilled, the
					// Graphic rekeyed to point at it, and the Device pointed at the Graphic, so
					// the chain stays consistent.
					string bitmapID = "BigBitmap_" + System.Guid.NewGuid();
					string graphicsID = "Graphics_" + System.Guid.NewGuid();

					Xml.XmlNode deviceNode = SegPlan.Data.clsXmlLoader.GetDeviceByDeviceID(deviceTreeIDNode);
					Xml.XmlNode bitmapNode = SegPlan.Data.clsXmlLoader.GetBitmapNodeByDevice(deviceNode);
					SetXmlNodeBitmap(bitmapNode, bitmapID, base64Bitmap);
					Xml.XmlNode graphicsNode = SegPlan.Data.clsXmlLoader.GetGraphicByDevice(deviceNode);
					graphicsNode.Attributes.GetNamedItem("graphicIDKey").Value = graphicsID;
					graphicsNode.Attributes.GetNamedItem("bmpIDRef").Value = bitmapID;
					deviceNode.Attributes.GetNamedItem("graphicIDRef").Value = graphicsID;
					_userCatalog.SetModifyFlag(deviceTreeIDNode);
					// The combined image list is rebuilt before the trees are refilled so node
					// image indices match the new lists.
					_ctlTreeDevices.DeviceTree.ImageList = _userCatalog.GetCombinedImageList();
					this.UpdateDevices();
					clsXmlBitmap xmlBitmap = new clsXmlBitmap(bitmapNode);
					_imgBigImage.Image = xmlBitmap.Bmp;
				}
			}			
			// Set after the block, so it also runs when no node is selected or the dialog was
			// cancelled.
			_bChanged = true;
		}

		/// <summary>
		/// Ausw鋒lung einer kleineren Iconzeichnung f黵 die Darstellung im Treeview.
		/// </summary>
		private void _btnSetIcon_Click(object sender, System.EventArgs e)
		{
			TreeNode selectedNode = _ctlTreeDevices.DeviceTree.SelectedNode;
			if(selectedNode != null)
			{
				// Same flow for the 16x16 tree icon, through the chain DeviceID ImageIndex to
				// ImageList to Bitmap.
				string base64Bitmap = SelectBitmap(DeviceCatalogEditor_Strings.ImageEditor_Title_Icon, enumBitmapSize.size16x16);
				if(base64Bitmap.Length > 0)
				{
					Xml.XmlNode deviceTreeID = selectedNode.Tag as Xml.XmlNode;
					string bitmapID = "Bitmap_" + System.Guid.NewGuid();
					string imgListID = "ImageList_" + System.Guid.NewGuid();

					Xml.XmlNode imgListNode = SegPlan.Data.clsXmlLoader.GetImglistByDeviceID(deviceTreeID);
					Xml.XmlNode bitmapNode = SegPlan.Data.clsXmlLoader.GetImglistBitmapByDeviceID(deviceTreeID);
					imgListNode.Attributes.GetNamedItem("imgListIDKey").Value = imgListID;
					imgListNode.Attributes.GetNamedItem("bmpIDRef").Value = bitmapID;
					bitmapNode.Attributes.GetNamedItem("bmpIDKey").Value = bitmapID;
					Xml.XmlNode msBitmap = bitmapNode.SelectSingleNode("MSBitmap");
					msBitmap.Attributes.GetNamedItem("name").Value = bitmapID;
					// The MSBitmap child holds the Base64 text produced by CreateSizedBitmap.
					msBitmap.ChildNodes[0].InnerText = base64Bitmap;
					Xml.XmlNode imgIndex = deviceTreeID.SelectSingleNode("ImageIndex");
					// The new list holds a single picture, so the device's image index is reset to
					// 0.
					imgIndex.Attributes.GetNamedItem("imgIdx").Value = "0";
					imgIndex.Attributes.GetNamedItem("imgListIDRef").Value = imgListID;
					_userCatalog.SetModifyFlag(deviceTreeID);
					_ctlTreeDevices.DeviceTree.ImageList = _userCatalog.GetCombinedImageList();
					this.UpdateDevices();
					clsXmlBitmap xmlBitmap = new clsXmlBitmap(bitmapNode);
					_imgIcon.Image = xmlBitmap.Bmp;
				}
			}
			_bChanged = true;
		}

		private static string SelectBitmap(string strTitle, enumBitmapSize size)
		{
			// Configure open file dialog box
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Multiselect = false;
			dlg.Title = strTitle;
			dlg.ValidateNames = true;
			dlg.RestoreDirectory = true;
			dlg.DefaultExt = DeviceCatalogEditor_Strings.ImageEditorDefExtension;
			dlg.Filter = DeviceCatalogEditor_Strings.ImageEditorBmpFilter;
			
			// Show open file dialog box
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// Returns an empty string when cancelled or when CreateSizedBitmap cannot read the
				// file.
				string sFilename = dlg.FileName;
				return CreateSizedBitmap(sFilename, size);
			}
			return string.Empty;

		}
		#endregion

		#region Segment Type
		private void selectSegmentType(TreeNode node, bool bSelected) 
		{
			// The checked node's Tag carries protectionType and its parent's Tag fieldBusType; a
			// top-level node has no parent and changes nothing.
			Xml.XmlNode nodeSegType = node.Tag as Xml.XmlNode;				
			node = node.Parent;

			// The node selected in the current tab: setting the check boxes for a selected cable
			// raises AfterCheck as well, and writes the cable's own segment types back.
			TreeNode selNode = _currentTreeView.DeviceTree.SelectedNode;

			if(	(node != null) &&(selNode != null) )
			{
				Xml.XmlNode nodeBus = node.Tag as Xml.XmlNode;
				Xml.XmlNode nodeDeviceTreeId = selNode.Tag as Xml.XmlNode;

				// The device group type of the selected item picks EndDevice or Cable in the
				// XPath, so one check box maps to different entries for devices and cables.
				string deviceGroupType = GetDeviceType(nodeDeviceTreeId);
				string xpath = MakeSegmentTypeXPath(nodeSegType, nodeBus, deviceGroupType);
				if(xpath.Length > 0)
				{
					if(bSelected == true)
						SaveSegmentSelection(selNode.Tag as Xml.XmlNode, xpath);
					else
						DeleteSegmentSelection(selNode.Tag as Xml.XmlNode, xpath); 
				}
			}
		}

        
        private void updateSegmentSelections(TreeNode nodeCurrentSegment, TreeNode nodeDevice)
        {
            // Recursive walk: a null start means the tree roots; nodes with children are only
            // descended, and only leaves below a parent get their Checked state set.
            TreeNodeCollection nodes = (nodeCurrentSegment == null) ? _ctlTreeSegmentType.DeviceTree.Nodes : nodeCurrentSegment.Nodes;
            if(nodes.Count > 0)
            {
                foreach(TreeNode node in nodes)
                    updateSegmentSelections(node, nodeDevice);
                // Clearing this keeps a parent node from being checked itself after its children
                // were handled.
                nodeCurrentSegment = null;
            }

            if(	(nodeCurrentSegment != null) && (nodeCurrentSegment.Parent != null)
                && (nodeDevice != null) 
                )
            {
                Xml.XmlNode nodeDeviceTreeId = nodeDevice.Tag as Xml.XmlNode;
                string deviceGroupType = GetDeviceType(nodeDeviceTreeId);
                string segTypeXPath = MakeSegmentTypeXPath(nodeCurrentSegment.Tag as Xml.XmlNode, 
                    nodeCurrentSegment.Parent.Tag as Xml.XmlNode, 
                    deviceGroupType);
                // Setting Checked raises OnChecked, which reaches Save or DeleteSegmentSelection
                // with the state just read; both change nothing then, as Save skips an existing
                // entry and Delete finds none to remove.
                nodeCurrentSegment.Checked = (GetSegmentSelection(nodeDeviceTreeId, segTypeXPath) != null);
            }
        }

		private static string GetDeviceType(Xml.XmlNode nodeDeviceID)
		{
			// Reads templateIDRef, then deviceIDKey, then deviceIDRef; only GenericCable yields
			// Cable, every other value EndDevice, e.g. a DeviceID with templateIDRef GenericCable
			// gives Cable.
			string deviceGroupType = "EndDevice";

			Xml.XmlNode namedItem = nodeDeviceID.Attributes.GetNamedItem("templateIDRef"); // Erstmal pr黤en, ob GenericDevice (Endger鋞e oder GenericCalbe (Kabel)
			string templateName;
			if(namedItem == null)
			{
				namedItem = nodeDeviceID.Attributes.GetNamedItem("deviceIDKey");
				if(namedItem == null)
				{
					namedItem = nodeDeviceID.Attributes.GetNamedItem("deviceIDRef");
					if(namedItem == null)
						templateName = "GenericEndDevice";
					else
						templateName = namedItem.Value;
				}
				else
					templateName = namedItem.Value;
			}
			else
				templateName = namedItem.Value;

			if(templateName == "GenericEndDevice")
				deviceGroupType = "EndDevice";
			else if(templateName == "GenericCable")
				deviceGroupType = "Cable";

			return deviceGroupType;
		}

		#endregion

		#region XmlNodeConverter

		/// <summary>
		/// Gibt die Parameterliste des gew黱schten Ger鋞es zur點k.<BR></BR>
		/// Folgende Parameter kommen vor: <BR></BR>
		/// Endger鋞e: Name, Power-Quelle, Strombedarf, Isolationsklasse<BR></BR>
		/// Kabel:     Name, L鋘ge.
		/// </summary>
		/// <param name="device">Der Ger鋞eknoten.</param>
		/// <returns>Die Parameter des Ger鋞es in einem clsParams-Objekt.</returns>
		private SegPlan.Data.clsParams GetDeviceParams(Xml.XmlNode device)
		{
			// Parameters come from clones of the data children, so panel edits do not touch
			// catalog nodes directly; they return through param_OnParameterChange.
			SegPlan.Data.clsParams deviceParams = new SegPlan.Data.clsParams();
			Xml.XmlNode endDeviceData = _userCatalog.GetEndDeviceData(device);
			foreach(Xml.XmlNode node in endDeviceData.ChildNodes)
			{
				Xml.XmlNode currentNode = node.Clone();
				SegPlan.Data.clsStdParameter param = SegPlan.Data.clsStdParameter.CreateParameterFromNode(currentNode);
				// Child nodes for which CreateParameterFromNode returns null are skipped.
				if (param != null)
				{
					param.setDescription(new SegPlan.Data.clsXmlDescription(currentNode, _userCatalog.Document));
					// Each built parameter has its const flag set false, whatever isConst
					// attribute the catalog copy carries.
					param.setIsConst(false);
					deviceParams.Add(param);
				}
			}
			return deviceParams;
		}

		/// <summary>
		/// Holt die Parameterb睼cher aus dem Catalog, um daraus Parameter zu erstellen,
		/// die dem Ger鋞e zugeordnet werden k猫nnen.
		/// </summary>
		/// <param name="nodeDevice">Der Ger鋞eknoten.</param>
		/// <returns>Die Deskriptionsparameter in einem clsParams-Objekt.</returns>
		private static SegPlan.Data.clsParams GetDeviceDescriptionParams(Xml.XmlNode nodeDevice)
		{
			// The item's own help, text and manufacturer are read from its description and turned
			// into editable fields.
			SegPlan.Data.clsXmlDescription desc = new SegPlan.Data.clsXmlDescription(nodeDevice);
			return MakeDeviceDescription(desc);
		}

		private static SegPlan.Data.clsParams MakeDeviceDescription(SegPlan.Data.clsXmlDescription desc)
		{
			string strDescription = desc.Help;
			string strName = desc.Text;
			string strManufacturer = desc.Manufacturer;

			SegPlan.Data.clsParams descriptionParams = new SegPlan.Data.clsParams();

		    // Each field is added only if the main catalog holds its label Description, so a
		    // missing label leaves out that field; the names text, manufacturer and help are the
		    // ones descr_OnParameterChange receives.
		    string xpath = string.Format(@"*/Descriptions/Description[@descIDKey = ""{0}""]", c_strDeviceName);
            Xml.XmlNode nodeDescription;
 		    nodeDescription = SegPlan.Data.clsXmlMainCatalog.Instance().Document.SelectSingleNode(xpath);
			if (nodeDescription != null)
			{
				SegPlan.Data.clsParamString textParam = new SegPlan.Data.clsParamString();
				textParam.setIsMultiline(false);
				textParam.setIsVisible(true);
                textParam.setName("text");
				textParam.StrValue = strName;
				textParam.setDescription(new SegPlan.Data.clsXmlDescription(nodeDescription));
				descriptionParams.Add(textParam);
			}

			xpath = string.Format(@"*/Descriptions/Description[@descIDKey = ""{0}""]", c_strDeviceManufacturer);
			nodeDescription = SegPlan.Data.clsXmlMainCatalog.Instance().Document.SelectSingleNode(xpath);
			if (nodeDescription != null)
			{
				SegPlan.Data.clsParamString textParam = new SegPlan.Data.clsParamString();
				textParam.setIsMultiline(false);
				textParam.setIsVisible(true);
				textParam.setName("manufacturer");
				textParam.StrValue = strManufacturer;
				textParam.setDescription(new SegPlan.Data.clsXmlDescription(nodeDescription));
				descriptionParams.Add(textParam);
			}

			xpath = string.Format(@"*/Descriptions/Description[@descIDKey = ""{0}""]", c_strDeviceDescription);
			nodeDescription = SegPlan.Data.clsXmlMainCatalog.Instance().Document.SelectSingleNode(xpath);
			if (nodeDescription != null)
			{
				SegPlan.Data.clsParamString textParam = new SegPlan.Data.clsParamString();
				// Help is the only multiline field.
				textParam.setIsMultiline(true);
				textParam.setIsVisible(true);
				textParam.setName("help");
				textParam.StrValue = strDescription;
				textParam.setDescription(new SegPlan.Data.clsXmlDescription(nodeDescription));
				descriptionParams.Add(textParam);
			}
			return descriptionParams;
		}

		/// <summary>
		/// Holt die Bitmap aus dem Catalog.
		/// </summary>
		/// <param name="nodeDevice">Der Ger鋞eknoten im Catalog.</param>
		/// <returns>Das von Catalog bestimmte Bitmap</returns>
		private static Bitmap GetBitmap(Xml.XmlNode nodeDevice)
		{	
			// The large image is found through the Device's Graphic and its bmpIDRef; null when
			// either is missing, which leaves the picture box empty.
			Xml.XmlNode graphics = SegPlan.Data.clsXmlLoader.GetGraphicByDevice(nodeDevice);
			if(graphics != null)
			{
				Xml.XmlNode nodeBmpIDRef = graphics.Attributes.GetNamedItem("bmpIDRef");
				if(nodeBmpIDRef != null)
				{
					SegPlan.Data.clsXmlBitmap xmlBmp = new SegPlan.Data.clsXmlBitmap(nodeBmpIDRef);
					return xmlBmp.Bmp;
				}
			}
			return null;
		}

		#endregion
		
		/// <summary>
		/// Die Bitmaps werden von der Gr鰀e her angepa遝.
		/// </summary>
		/// <param name="strFileName">Die Datei des Bitmaps.</param>
		/// <param name="size">Die neue Gr鰀e.</param>
		/// <returns>Liefert das Bitmap im richtigen Format als Base64-codierten String.</returns>
		private static string CreateSizedBitmap(string strFileName, enumBitmapSize size)
		{
			try
			{
				// Load, resize, write as BMP into memory, rewind, read the bytes and Base64-encode
				// them; any exception yields an empty string, which callers treat like a cancel.
				Bitmap bmpIn = new Bitmap(strFileName, false);
				bmpIn = ResizeBitmap(bmpIn, size);

				System.IO.Stream outStream = new System.IO.MemoryStream();
				bmpIn.Save(outStream, System.Drawing.Imaging.ImageFormat.Bmp);
				byte[] bfile = new byte[outStream.Length];
				// Position is reset to 0 because Save leaves the stream at its end.
				outStream.Position = 0;
				outStream.Read(bfile, 0, bfile.Length);
				string encoded = System.Convert.ToBase64String(bfile);
				outStream.Close();

				return encoded;
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Passt die Gr鰀e eines Bitmaps an.
		/// </summary>
		/// <param name="bmp">Das originale Bitmap.</param>
		/// <param name="sizeType">Die Zielgr鰀e.</param>
		/// <returns>Liefert das von der Gr鰀e her angepa遝te Bitmap.</returns>
		private static Bitmap ResizeBitmap(Bitmap bmp, enumBitmapSize sizeType)
		{
			// The enum value is used as the edge length in pixels; a picture already that size is
			// returned as is.
			int size = (int)sizeType;
			if ((bmp.Height == size) && (bmp.Width == size))
				return bmp;

			Bitmap outBmp = new Bitmap(size,size);
			System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(outBmp);
				// The picture is stretched into a square, so a non-square input loses its aspect
				// ratio.
				gr.DrawImage(bmp, 0, 0, size, size);
			gr.Dispose();
			return outBmp;
		}

		/// <summary>
		/// Aktualisiert den aktuellen GUI nach 鋘derungen im Catalog.
		/// </summary>
		private void UpdateDevice(Xml.XmlNode newDevice)
		{
			// The image list is refreshed first so the new node's image index refers to an
			// existing entry.
			_ctlTreeDevices.DeviceTree.ImageList = _userCatalog.GetCombinedImageList();
			TreeNode tn = _userCatalog.CreateDeviceTreeNode(newDevice);
			
			_ctlTreeDevices.DeviceTree.Nodes.Add(tn); // Append neuen Ger鋞eknoten
			// Selecting the added node raises AfterSelect, which shows its parameters; the sorted
			// tree has placed it alphabetically.
			_ctlTreeDevices.DeviceTree.SelectedNode = tn;
		}

		private void UpdateCable(Xml.XmlNode newCable)
		{
			_ctlTreeCables.DeviceTree.ImageList = _userCatalog.GetCombinedImageList();
			TreeNode tn = _userCatalog.CreateDeviceTreeNode(newCable);
			
			_ctlTreeCables.DeviceTree.Nodes.Add(tn); // Append neuen Ger鋞eknoten
			_ctlTreeCables.DeviceTree.SelectedNode = tn;
		}

		/// <summary>
		/// Aktualisiert den aktuellen GUI nach 鋘derungen im Catalog.
		/// </summary>
		private void UpdateDevices()
		{
			// Remembers the selected position, not the node, because every node is rebuilt; a
			// missing selection falls back to index 0.
			int selectedIndex = 0;
			if(_currentTreeView.DeviceTree.SelectedNode != null)
				selectedIndex = _currentTreeView.DeviceTree.SelectedNode.Index;

			// Update Endgeraete
			_ctlTreeDevices.DeviceTree.BeginUpdate();
			// Clearing the selection before clearing the nodes avoids selection events for nodes
			// being removed.
			_ctlTreeDevices.DeviceTree.SelectedNode = null;
			_ctlTreeDevices.DeviceTree.Nodes.Clear();
			_ctlTreeDevices.DeviceTree.ImageList = _userCatalog.GetCombinedImageList();

			// Update Kabel
			_ctlTreeCables.DeviceTree.BeginUpdate();
			_ctlTreeCables.DeviceTree.SelectedNode = null;
			_ctlTreeCables.DeviceTree.Nodes.Clear();
			_ctlTreeCables.DeviceTree.ImageList = _userCatalog.GetCombinedImageList();

			// Items are sorted into the two trees by the templateIDRef of their DeviceID.
			Xml.XmlNodeList nodes = _userCatalog.Document.SelectNodes("*/DeviceTreeRoot/DeviceID[@templateIDRef='GenericEndDevice']");
			foreach(Xml.XmlNode xmlNodeDevice in nodes)
			{
				TreeNode tn = _userCatalog.CreateDeviceTreeNode(xmlNodeDevice);
				_ctlTreeDevices.DeviceTree.Nodes.Add(tn);
			}

			nodes = _userCatalog.Document.SelectNodes("*/DeviceTreeRoot/DeviceID[@templateIDRef='GenericCable']");
			foreach(Xml.XmlNode xmlNodeCable in nodes)
			{
				TreeNode tn = _userCatalog.CreateDeviceTreeNode(xmlNodeCable);
				_ctlTreeCables.DeviceTree.Nodes.Add(tn);
			}

			// Update Devices
			_ctlTreeDevices.DeviceTree.EndUpdate();
			_ctlTreeCables.DeviceTree.EndUpdate();
			// Restores the old index if it still exists, else selects the last node, else clears
			// the panel through the handler with a null node.
			if(_currentTreeView.DeviceTree.Nodes.Count > selectedIndex)
				_currentTreeView.DeviceTree.SelectedNode = _currentTreeView.DeviceTree.Nodes[selectedIndex];
			else if(_currentTreeView.DeviceTree.Nodes.Count > 0)
				_currentTreeView.DeviceTree.SelectedNode = _currentTreeView.DeviceTree.Nodes[_currentTreeView.DeviceTree.Nodes.Count - 1];
			else
			{
				_currentTreeView.DeviceTree.SelectedNode = null;
				this.eventAfterNodeSelectHandler(_currentTreeView, new TreeViewEventArgs(_currentTreeView.DeviceTree.SelectedNode));
			}
		}

		/// <summary>
		/// Bearbeitung des Bilddatenknoten im Catalog.
		/// </summary>
		private static void SetXmlNodeBitmap(Xml.XmlNode xmlBitmap, string bitmapGuid, string base64Bitmap)
		{
			// The Bitmap's key and its MSBitmap name both get the new key, and the first child's
			// text receives the Base64 picture.
			xmlBitmap.Attributes.GetNamedItem("bmpIDKey").Value = bitmapGuid;
			Xml.XmlNode nodeMsBitmap = xmlBitmap.SelectSingleNode("MSBitmap");
			nodeMsBitmap.Attributes.GetNamedItem("name").Value = bitmapGuid;
			nodeMsBitmap.ChildNodes[0].InnerText = base64Bitmap;
		}

		/// <summary>
		/// Pr黤en, ob der Ger鋞eknoten bereits im Segment ausgew鋒lt wurde.
		/// <I>Achtung: Wohl bei Veraenderung der Methode dann aber auch Veraenderung der Methode DeleteSegmentSelection
		/// nicht vergessen.</I></BR>
		/// </summary>
		/// <param name="nodeDeviceId">Der DeviceId-Knoten.</param>
		/// <param name="strSegment">Das Segment um das Ger鋞 hinzuzuf黦en.</param>
		/// <returns>Liefert ein bereits bestehender SegmentType-Knoten, wenn der Ger鋞eknoten bereits im Segmen existiert,
		/// anderenfalls null</returns>
		private static Xml.XmlNode GetSegmentSelection(Xml.XmlNode nodeDeviceId, string strSegment)
		{
			// Exact text comparison; entries written with any other spelling of the same XPath are
			// not found.
			Xml.XmlNodeList nodeList = nodeDeviceId.SelectNodes("SegmentType");
			foreach(Xml.XmlNode node in nodeList)
			{
				if(node.InnerText == strSegment) 
					return node;
			}
			return null;
		}

		private static string MakeSegmentTypeXPath(Xml.XmlNode nodeSeg, Xml.XmlNode nodeBus, string deviceGroupType)
		{
			Xml.XmlNode nodeFieldBusType = nodeBus.Attributes.GetNamedItem("fieldBusType");
			Xml.XmlNode nodeProtType = nodeSeg.Attributes.GetNamedItem("protectionType");

			// For fieldBusType X, protectionType Y and EndDevice this yields
			// //DeviceTreeRoot/FieldBusTree[@fieldBusType="X"]/ProtectionGroupTree[@protectionType="Y"]/DeviceGroupTree[@deviceGroupType
			// = "EndDevice"].
			string strFormat = @"//DeviceTreeRoot/FieldBusTree[@fieldBusType=""{0}""]/ProtectionGroupTree[@protectionType=""{1}""]/DeviceGroupTree[@deviceGroupType = ""{2}""]";

			return string.Format(strFormat, nodeFieldBusType.Value, nodeProtType.Value, deviceGroupType);
		}

		/// <summary>
		/// Speichert einen bestimmten Segment im Ger鋞estamm.<BR/>
		/// <I>Achtung: Wenn Ver鋘derung an diesem Programmteil, dann auch Ver鋘der in DeleteSegmentSelection nicht
		/// vergessen</I>.
		/// </summary>
		/// <param name="nodeDeviceId">Der DeviceID-Knoten</param>
		/// <param name="strSegXPath">Der in der XML verwendete XPath-Ausdruck zum Segment.</param>
		private static void SaveSegmentSelection(Xml.XmlNode nodeDeviceId, string strSegXPath)
		{
			// Adds an entry only when none with the same text exists, so an item never holds the
			// same segment type twice.
			if(GetSegmentSelection(nodeDeviceId, strSegXPath) == null)
			{
				Xml.XmlDocument xmlDoc = nodeDeviceId.OwnerDocument;
				Xml.XmlNode newNode = xmlDoc.CreateElement("SegmentType");
				newNode.InnerText = strSegXPath;
				nodeDeviceId.AppendChild(newNode);
			}
		}

		/// <summary>
		/// Entfernt eine bestimmte Segmentauswahl aus dem Geräteknoten.
		/// </summary>
		/// <param name="nodeDeviceId">Der DeviceID-Knoten.</param>
		/// <param name="strDeletingSegment">Das zu l鰏chende Segment.</param>
		private static void DeleteSegmentSelection(Xml.XmlNode nodeDeviceId, string strDeletingSegment)
		{
			// Removes the first matching entry; SaveSegmentSelection keeps at most one per text.
			Xml.XmlNode deleteNode = GetSegmentSelection(nodeDeviceId, strDeletingSegment);
			if(deleteNode != null)
				deleteNode.ParentNode.RemoveChild(deleteNode);
		}

		#endregion

		#region OnSaveCompleted
		private void raiseOnSaveCompleted()
		{
			// The null check covers the case where no handler is attached.
			if(OnSaveCompleted != null)
				OnSaveCompleted();
		}
		#endregion
	}
}
