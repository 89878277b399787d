/*
 * Hosts the main MDI window: on load it shows a splash, loads bitmap strips, builds menus,
 * toolbars and the docked tree, property and error panels, loads the device catalog, then restores
 * window, toolbar, recent-file and unit settings from the registry. Every menu item and toolbar
 * button carries a numeric command id in its Tag. Clicks go through doOnSelect, and enabling goes
 * through doCheckEnabled, which also rebuilds the recent-file and window submenus. Document forms
 * are MDI children whose closing passes through a save prompt, and the current cut/copy/paste
 * target is held in _copyPasteObj. On exit, settings are built as an XML tree in memory and
 * mirrored into registry keys, which are read back into XML at the next start.
 */
#region

using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using BelveRex.Win32;
using Microsoft.Win32;
using SegPlan.Controls;
using SegPlan.Data;
using SegPlan.DeviceCatalogEditor;
using SegPlan.Document;
using SegPlan.Resources;
using SegPlan.SegmentEditor;
using SegPlan.Settings;
using Xceed.DockingWindows;
using XcoBitmapStrip=BelveRex.Common.ResourceHelper;

#endregion

namespace SegPlan
{
	/// <summary>
	/// Description of frmMain.
	/// </summary>
	public sealed class FrmMain : Form
	{
		#region Class methods

		#region Constructor

		/// <summary>
		/// Creates a new instance of the frmMain window.
		/// </summary>
		public FrmMain ()
		{
			// The docking library's license key is assigned first, before InitializeDockPannels
			// creates the DockLayoutManager during Load.
			Xceed.DockingWindows.Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";

			// Uses the system menu font for the form; a change of Font raises OnFontChanged, which
			// also rebuilds the shared static fonts.
			Font = SystemInformation.MenuFont;
			InitializeComponent ();

			// Every recent-document slot is filled with an empty string rather than left null,
			// because doAddRecentDoc, doAddRecentMenu and the serializer read Length or write each
			// slot directly; an empty string marks a free slot.
			_recentDocs = new string[c_recentDocsNum];
			for (int i = 0; i < c_recentDocsNum; i++)
			{
				_recentDocs[i] = "";
			}
			// SetGuiFonts ignores its argument and builds the static fonts from the system menu
			// font family, so StdFont and the other font properties are set once a main window has
			// been constructed.
			SetGuiFonts (Font);
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Only the designer container is disposed here; it owns the two ImageLists that were
		/// created with this.components.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose ();
			}
			base.Dispose (disposing);
		}

		#endregion

		#region form initialization

		/// <summary>
		/// Designer-style setup: creates the status bar with three panels, the file and print
		/// dialogs, the two image lists read from the form resources and the tool strip panel
		/// holding the main menu, then wires Load, Shown and MdiChildActivate. Menus, toolbars and
		/// docking panels are not built here but in the Load handler.
		/// </summary>
		private void InitializeComponent ()
		{
			components = new Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
			this._statusBar = new System.Windows.Forms.StatusBar();
			this._statusBarPanelDescr = new System.Windows.Forms.StatusBarPanel();
			this._statusBarPanelDetail = new System.Windows.Forms.StatusBarPanel();
			this._checkerStatus = new System.Windows.Forms.StatusBarPanel();
			this._helpProvider = new System.Windows.Forms.HelpProvider();
			this._saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this._openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this._printDialog = new System.Windows.Forms.PrintDialog();
			this.imgDeviceCatalgEditor = new System.Windows.Forms.ImageList(this.components);
			this.imgSettings = new System.Windows.Forms.ImageList(this.components);
			this._exportFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.toolStripPanel = new System.Windows.Forms.ToolStripPanel();
			this._topMenu = new System.Windows.Forms.MenuStrip();
			((System.ComponentModel.ISupportInitialize)(this._statusBarPanelDescr)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._statusBarPanelDetail)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this._checkerStatus)).BeginInit();
			this.toolStripPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// _statusBar
			// 
			resources.ApplyResources(this._statusBar, "_statusBar");
			this._statusBar.Name = "_statusBar";
			// Panel order is description, detail, checker; _checkerStatus is switched to owner
			// draw in frmMain_Load and painted by _statusBar_DrawItem.
			this._statusBar.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
																						  this._statusBarPanelDescr,
																						  this._statusBarPanelDetail,
																						  this._checkerStatus});
			this._helpProvider.SetShowHelp(this._statusBar, ((bool)(resources.GetObject("_statusBar.ShowHelp"))));
			this._statusBar.ShowPanels = true;
			this._statusBar.DrawItem += new StatusBarDrawItemEventHandler(this._statusBar_DrawItem);
			// 
			// _statusBarPanelDescr
			// 
			resources.ApplyResources(this._statusBarPanelDescr, "_statusBarPanelDescr");
			// 
			// _statusBarPanelDetail
			// 
			this._statusBarPanelDetail.AutoSize = System.Windows.Forms.StatusBarPanelAutoSize.Spring;
			resources.ApplyResources(this._statusBarPanelDetail, "_statusBarPanelDetail");
			// 
			// _checkerStatus
			// 
			resources.ApplyResources(this._checkerStatus, "_checkerStatus");
			// 
			// _helpProvider
			// 
			resources.ApplyResources(this._helpProvider, "_helpProvider");
			// 
			// _saveFileDialog
			// 
			this._saveFileDialog.DefaultExt = "PFP";
			// NewDocument is only an initial name; doFileSaveAs overwrites FileName before every
			// use of this dialog.
			this._saveFileDialog.FileName = "NewDocument";
			this._saveFileDialog.RestoreDirectory = true;
			// 
			// _openFileDialog
			// 
			this._openFileDialog.DefaultExt = "PFP";
			// Several files can be chosen at once; doFileOpen loads each returned name in turn.
			this._openFileDialog.Multiselect = true;
			this._openFileDialog.RestoreDirectory = true;
			this._openFileDialog.ShowHelp = true;
			// 
			// imgDeviceCatalgEditor
			// 
			this.imgDeviceCatalgEditor.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgDeviceCatalgEditor.ImageStream")));
			this.imgDeviceCatalgEditor.TransparentColor = System.Drawing.Color.Transparent;
			this.imgDeviceCatalgEditor.Images.SetKeyName(0, "");
			// 
			// imgSettings
			// 
			this.imgSettings.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgSettings.ImageStream")));
			this.imgSettings.TransparentColor = System.Drawing.Color.Transparent;
			this.imgSettings.Images.SetKeyName(0, "");
			// 
			// _exportFileDialog
			// 
			this._exportFileDialog.FileName = "NewDocument";
			// Filter, default extension and file name of this dialog are set again by each export
			// method before it is shown.
			resources.ApplyResources(this._exportFileDialog, "_exportFileDialog");
			this._exportFileDialog.RestoreDirectory = true;
			// 
			// toolStripPanel
			// 
			this.toolStripPanel.Controls.Add(this._topMenu);
			resources.ApplyResources(this.toolStripPanel, "toolStripPanel");
			this.toolStripPanel.Name = "toolStripPanel";
			this.toolStripPanel.Orientation = System.Windows.Forms.Orientation.Horizontal;
			this.toolStripPanel.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
			// 
			// _topMenu
			// 
			resources.ApplyResources(this._topMenu, "_topMenu");
			this._topMenu.Name = "_topMenu";
			// 
			// FrmMain
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.toolStripPanel);
			this.Controls.Add(this._statusBar);
			this._helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this._helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
			// Document windows become MDI children of this form; KeyPreview lets the form receive
			// keystrokes before the focused child control.
			this.IsMdiContainer = true;
			this.KeyPreview = true;
			this.MainMenuStrip = this._topMenu;
			this.Name = "FrmMain";
			this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			// Load builds the interface and loads the catalog; Shown runs later and decides which
			// document to open, so the start dialog appears only once the main window is visible.
			this.Load += new System.EventHandler(frmMain_Load);
			this.Shown += new System.EventHandler(this.frmMain_Shown);
			this.MdiChildActivate += new System.EventHandler(this.onMdiChildActivate);
			((System.ComponentModel.ISupportInitialize)(this._statusBarPanelDescr)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._statusBarPanelDetail)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this._checkerStatus)).EndInit();
			this.toolStripPanel.ResumeLayout(false);
			this.toolStripPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		#region private helper functions

		/// <summary>
		/// Loads each embedded bitmap strip into the shared clsGlobals image lists used by menus,
		/// toolbars, panels and the status bar. The image indices used elsewhere, such as File
		/// images 0 to 11, refer to positions in these strips, so this must run before
		/// InitializeToolBars and InitializeMenus.
		/// </summary>
		private void LoadResources ()
		{
			// Load bitmaps
			clsGlobals.ImagesDocView = XcoBitmapStrip.LoadBitmapStrip (GetType (),
														 "SegPlan.Resources.DocViewsBmp.bmp",
														 new Size (16, 16),
														 new Point (0, 0));

			clsGlobals.ImagesFile = XcoBitmapStrip.LoadBitmapStrip (GetType (),
														"SegPlan.Resources.FileMenuBmp.bmp",
														new Size (16, 16),
														new Point (0, 0));

			clsGlobals.ImagesEdit = XcoBitmapStrip.LoadBitmapStrip (GetType (),
														"SegPlan.Resources.EditMenuBmp.bmp",
														new Size (16, 16),
														new Point (0, 0));

			clsGlobals.ImagesWindow = XcoBitmapStrip.LoadBitmapStrip (GetType (),
														"SegPlan.Resources.WindowMenuBmp.bmp",
														new Size (16, 16),
														new Point (0, 0));

			clsGlobals.ImagesZoom = XcoBitmapStrip.LoadBitmapStrip (GetType (),
														"SegPlan.Resources.ZoomMenuBmp.bmp",
														new Size (16, 16),
														new Point (0, 0));

			clsGlobals.ImagesHelp = XcoBitmapStrip.LoadBitmapStrip (GetType (),
														"SegPlan.Resources.HelpMenuBmp.bmp",
														new Size (16, 16),
														new Point (0, 0));

			clsGlobals.ImagesPanel = XcoBitmapStrip.LoadBitmapStrip (GetType (),
														"SegPlan.Resources.PanelBmp.bmp",
														new Size (16, 16),
														new Point (0, 0));

			// Checker icons are 18x18 unlike the 16x16 strips; ShowCheckState indexes this list,
			// reserving 0 and 1 for single states and 2 onward for progress frames.
			clsGlobals.ImagesCheckerIcons = XcoBitmapStrip.LoadBitmapStrip (GetType (),
														"SegPlan.Resources.CheckerIcons.bmp",
														new Size (18, 18),
														new Point (0, 0));

			clsGlobals.BmpTerminator = XcoBitmapStrip.LoadBitmap (GetType (),
														"SegPlan.Resources.Terminator.bmp");

			clsGlobals.BmpResizeButton = XcoBitmapStrip.LoadBitmap (GetType (),
														"SegPlan.Resources.Resize.bmp");

			// _titleApp must be set before doSetTitle, which prefixes the active document's
			// project name with it.
			_titleApp = clsGlobals.GetProductName ();
			Icon = clsGlobals.Resources.AppIcon;

			doSetTitle ();

			// Load FileDialog Filters
			_openFileDialog.Filter = clsGlobals.Resources.ProjectFileLoadFilter;
			_saveFileDialog.Filter = clsGlobals.Resources.ProjectFileSaveFilter;
		}

		/// <summary>
		/// Loads the main device catalog, imports the user catalog, then builds graphic info, icon
		/// list and tree nodes and hands the tree to the tree panel. Returns false after showing
		/// the parser report if either load step sets HasErrors, skipping all later steps. _splash
		/// is null when called from CatalogEditorOnSaveCompleted, so status text is only sent while
		/// the splash exists. _treeView must already exist, which InitializeDockPannels ensures
		/// during Load.
		/// </summary>
		private bool LoadCfgData()
		{
			if (_splash != null)
			{
				_splash.SetStateText(Resources.Strings.SplashScreen_State_InitializeDeviceCatalog);
			}
			clsXmlMainCatalog xmlMainCatalog = clsXmlMainCatalog.Instance();
			xmlMainCatalog.LoadMainCatalog();
			if (xmlMainCatalog.HasErrors)
			{
				xmlMainCatalog.ShowParserError();
				return false;
			}
			if (_splash != null)
			{
				_splash.SetStateText(Resources.Strings.SplashScreen_State_InitializeUserCatalog);
			}
			xmlMainCatalog.ImportUserCatalog();
			if (xmlMainCatalog.HasErrors)
			{
				xmlMainCatalog.ShowParserError();
				return false;
			}
			if (_splash != null)
			{
				_splash.SetStateText(Resources.Strings.SplashScreen_State_GenerateTrees);
			}
			xmlMainCatalog.GenerateGraphicInfoCollection();
			xmlMainCatalog.GenerateTreeImageList();
			xmlMainCatalog.GenerateTreeNode();
			// Error descriptions are taken again on each successful load, so a catalog saved from
			// the editor replaces the previous ones.
			clsGlobals.ErrorDescs = xmlMainCatalog.GetErrorDescs();

			_treeView.InitializeTreeViews (xmlMainCatalog.DeviceTreeNode,
												  xmlMainCatalog.DeviceTreeIconList);
			return true;
		}

	    /// <summary>
	    /// Parses a resource string holding the name of a Shortcut enum member, case-sensitively; a
	    /// name that matches no member makes Enum.Parse throw. Callers cast the result to Keys,
	    /// which works because Shortcut values are defined as Keys combinations.
	    /// </summary>
	    private static Shortcut ReadShortCut(string resourceName)
	    {
            return (Shortcut) Enum.Parse(typeof(Shortcut), resourceName);
	    }

		/// <summary>
		/// Builds the six top-level menus. Each command item gets a long id in Tag that
		/// onMenuSelect unboxes, and items without an icon pass null. The Recent and Window-select
		/// items are kept in fields because their submenus are rebuilt while their parent drops
		/// down. File, Edit, View, Zoom and Window refresh their items on DropDownOpening; Help
		/// does not, so its items keep their default enabled state.
		/// </summary>
		private void InitializeMenus ()
		{
			// Initialise menus

			ToolStripMenuItem topFile = new ToolStripMenuItem (Strings.mniFile_text);
			ToolStripMenuItem topEdit = new ToolStripMenuItem (Strings.mniEdit_text);
			ToolStripMenuItem topView = new ToolStripMenuItem (Strings.mniView_text);
			ToolStripMenuItem topZoom = new ToolStripMenuItem (Strings.mniZoom_text);
			ToolStripMenuItem topWindow = new ToolStripMenuItem (Strings.mniWindow_text);
			ToolStripMenuItem topHelp = new ToolStripMenuItem (Strings.mniHelp_text);
			_topMenu.Items.AddRange (new ToolStripMenuItem[] { topFile, topEdit, topView, topZoom, topWindow, topHelp });

			ToolStripMenuItem mnuFileNew = new ToolStripMenuItem (Strings.mniFileNew_text,
																clsGlobals.ImagesFile.Images[0],
																onMenuSelect,
																(Keys) ReadShortCut (
																			  Strings.mniFileNew_Shortcut));
			// Assigning the long constant boxes a long, which matches the (long) unboxing in
			// onMenuSelect and onMenuUpdate; a boxed int here would make those casts throw.
			mnuFileNew.Tag = c_idFileNew;
			ToolStripMenuItem mnuFileOpen = new ToolStripMenuItem (Strings.mniFileOpen_text,
																 clsGlobals.ImagesFile.Images[1],
																 onMenuSelect,
																 (Keys) ReadShortCut (
																			   Strings.mniFileOpen_Shortcut));
			mnuFileOpen.Tag = c_idFileOpen;
			ToolStripMenuItem mnuFileClose =
				new ToolStripMenuItem (Strings.mniFileClose_text,
										clsGlobals.ImagesFile.Images[2], onMenuSelect,
										(Keys) ReadShortCut (Strings.mniFileClose_Shortcut));
			mnuFileClose.Tag = c_idFileClose;
			ToolStripSeparator mnuFileSepar1 = new ToolStripSeparator ();
			ToolStripMenuItem mnuFileSave =
				new ToolStripMenuItem (Strings.mniFileSave_text,
										clsGlobals.ImagesFile.Images[3],
										onMenuSelect,
										(Keys) ReadShortCut (Strings.mniFileSave_Shortcut));
			mnuFileSave.Tag = c_idFileSave;
			ToolStripMenuItem mnuFileSaveAs = new ToolStripMenuItem (Strings.mniFileSaveAs_text,
																   clsGlobals.ImagesFile.Images[
																	   	4],
																   onMenuSelect,
																   (Keys) ReadShortCut (
																				 Strings.
																					mniFileSaveAs_Shortcut));
			mnuFileSaveAs.Tag = c_idFileSaveAs;
			ToolStripMenuItem mnuFileSaveAll =
				new ToolStripMenuItem (Strings.mniFileSaveAll_text,
										clsGlobals.ImagesFile.Images[
											5], onMenuSelect,
										(Keys) ReadShortCut (Strings.mniFileSaveAll_Shortcut));
			mnuFileSaveAll.Tag = c_idFileSaveAll;
			ToolStripSeparator mnuFileSepar2 = new ToolStripSeparator ();
			ToolStripMenuItem mnuExport = new ToolStripMenuItem (Strings.mniFileExport_text,
																null,
																onMenuSelect,
																(Keys) ReadShortCut (
																			  Strings.
																			  	mniFileExport_Shortcut));
			mnuExport.Tag = c_idFileExport;

			ToolStripSeparator mnuFileSepar3 = new ToolStripSeparator ();
			ToolStripMenuItem mnuFilePageSetup =
				new ToolStripMenuItem (Strings.mniFilePageSetup_text,
										clsGlobals.ImagesFile.Images[
											6], onMenuSelect,
										(Keys) ReadShortCut (Strings.mniFilePageSetup_Shortcut));
			mnuFilePageSetup.Tag = c_idFilePageSetup;
			ToolStripMenuItem mnuFilePrintPreview =
				new ToolStripMenuItem (Strings.mniFilePrintPreview_text,
										clsGlobals.ImagesFile.Images[
											7], onMenuSelect,
										(Keys) ReadShortCut (
													  Strings.mniFilePrintPreview_Shortcut));
			mnuFilePrintPreview.Tag = c_idFilePrintPreview;
			ToolStripMenuItem mnuFilePrint = new ToolStripMenuItem (Strings.mniFilePrint_text,
																  clsGlobals.ImagesFile.Images[
																	  	8],
																  onMenuSelect,
																  (Keys) ReadShortCut (
																				Strings.
																					mniFilePrint_Shortcut));
			mnuFilePrint.Tag = c_idFilePrint;

			ToolStripSeparator mnuFileSepar4 = new ToolStripSeparator ();
			// The submenu of this item is filled by doAddRecentMenu each time the File menu opens,
			// through doCheckEnabled; the item is disabled when no recent file is stored.
			ToolStripMenuItem mnuFileMRUList = new ToolStripMenuItem (Strings.mniFileRecent_text,
																   null,
																   onMenuSelect,
																   (Keys) ReadShortCut (
																				 Strings.
																					mniFileRecent_Shortcut));
			mnuFileMRUList.Tag = c_idFileRecent;

			ToolStripSeparator mnuFileSepar5 = new ToolStripSeparator ();
			ToolStripMenuItem mnuFileExit = new ToolStripMenuItem (Strings.mniFileExit_text,
																 clsGlobals.ImagesFile.Images[
																	 	9],
																 onMenuSelect,
																 (Keys) ReadShortCut (
																			   Strings.
																			   	mniFileExit_Shortcut));
			mnuFileExit.Tag = c_idFileExit;

			ToolStripMenuItem mnuFileExportEditor =
				new ToolStripMenuItem (Strings.mniFileExportEditor_text,
										clsGlobals.ImagesFile.Images[
											10], onMenuSelect,
										(Keys) ReadShortCut (
													  Strings.mniFileExportEditor_Shortcut));
			mnuFileExportEditor.Tag = c_idFileExportEditor;

			ToolStripMenuItem mnuFileExportReport =
				new ToolStripMenuItem (Strings.mniFileExportReport_text,
										clsGlobals.ImagesFile.Images[
											11], onMenuSelect,
										(Keys) ReadShortCut (
													  Strings.mniFileExportReport_Shortcut));
			mnuFileExportReport.Tag = c_idFileExportReport;

			_recentMenu = mnuFileMRUList;

			topFile.DropDownItems.AddRange (new ToolStripItem[]
											  {
												  mnuFileNew, mnuFileOpen, mnuFileClose,
												  mnuFileSepar1,
												  mnuFileSave, mnuFileSaveAs, mnuFileSaveAll,
												  mnuFileSepar2,
												  mnuExport,
												  mnuFileSepar3,
												  mnuFilePageSetup, mnuFilePrintPreview,
												  mnuFilePrint,
												  mnuFileSepar4,
												  mnuFileMRUList, mnuFileSepar5,
												  mnuFileExit
											  });
			// Before the File menu shows, every item's enabled and checked state is recomputed;
			// this is also what rebuilds the recent-file list.
			topFile.DropDownOpening += MenuDropDownOpening;

			// The Export item only opens its two sub-items; its own id reaches doOnSelect without
			// a matching case.
			mnuExport.DropDownItems.AddRange (new ToolStripItem[] { mnuFileExportEditor, mnuFileExportReport });
			
			ToolStripMenuItem mnuEditDelete = new ToolStripMenuItem (Strings.mniEditDelete_text,
																   clsGlobals.ImagesEdit.Images[
																	   	3],
																   onMenuSelect,
																   (Keys) ReadShortCut (
																				 Strings.
																					mniEditDelete_Shortcut));
			mnuEditDelete.Tag = c_idEditDelete;
			ToolStripMenuItem mnuEditCopyImage =
				new ToolStripMenuItem (Strings.mniEditCopyImage_text,
										clsGlobals.ImagesEdit.Images[
											4], onMenuSelect,
										(Keys) ReadShortCut (
													  Strings.mniEditCopyImage_Shortcut));
			mnuEditCopyImage.Tag = c_idEditCopyImage;

			topEdit.DropDownItems.AddRange (new ToolStripItem[] { mnuEditDelete, mnuEditCopyImage });

			topEdit.DropDownOpening += MenuDropDownOpening;
			// _editMenu lets SetCopyPasteObject refresh the Edit items as soon as the copy/paste
			// target changes, without waiting for the menu to open.
			_editMenu = topEdit;

			ToolStripMenuItem mnuViewTree = new ToolStripMenuItem (Strings.mniViewTree_text,
																 clsGlobals.ImagesPanel.Images[
																	 	0],
																 onMenuSelect,
																 (Keys) ReadShortCut (
																			   Strings.
																			   	mniViewTree_Shortcut));
			mnuViewTree.Tag = c_idViewTree;
			ToolStripMenuItem mnuViewProperties =
				new ToolStripMenuItem (Strings.mniViewProperties_text,
										clsGlobals.ImagesPanel.Images[
											1], onMenuSelect,
										(Keys) ReadShortCut (
													  Strings.mniViewProperties_Shortcut));
			mnuViewProperties.Tag = c_idViewProperties;
			ToolStripMenuItem mnuViewErrorLog =
				new ToolStripMenuItem (Strings.mniViewErrorLog_text,
										clsGlobals.ImagesPanel.Images[2],
										onMenuSelect,
										(Keys) ReadShortCut (
													  Strings.mniViewErrorLog_Shortcut));
			mnuViewErrorLog.Tag = c_idViewErrorLog;
			ToolStripSeparator mnuViewSepar2 = new ToolStripSeparator ();
			ToolStripMenuItem mnuViewTBFile = new ToolStripMenuItem (Strings.mniViewTBFile_text,
																   null,
																   onMenuSelect,
																   (Keys) ReadShortCut (
																				 Strings.
																					mniViewTBFile_Shortcut));
			mnuViewTBFile.Tag = c_idViewTBFile;
			ToolStripMenuItem mnuViewTBEdit = new ToolStripMenuItem (Strings.mniViewTBEdit_text,
																   null,
																   onMenuSelect,
																   (Keys) ReadShortCut (
																				 Strings.
																					mniViewTBEdit_Shortcut));
			mnuViewTBEdit.Tag = c_idViewTBEdit;
			ToolStripMenuItem mnuViewTBView = new ToolStripMenuItem (Strings.mniViewTBView_text,
																   null,
																   onMenuSelect,
																   (Keys) ReadShortCut (
																				 Strings.
																					mniViewTBView_Shortcut));
			mnuViewTBView.Tag = c_idViewTBView;
			ToolStripMenuItem mnuViewTBWindow =
				new ToolStripMenuItem (Strings.mniViewTBWindow_text,
										null, onMenuSelect,
										(Keys) ReadShortCut (Strings.mniViewTBWindow_Shortcut));
			mnuViewTBWindow.Tag = c_idViewTBWindow;
			ToolStripMenuItem mnuViewTBHelp = new ToolStripMenuItem (Strings.mniViewTBHelp_text,
																   null,
																   onMenuSelect,
																   (Keys) ReadShortCut (
																				 Strings.
																					mniViewTBHelp_Shortcut));
			mnuViewTBHelp.Tag = c_idViewTBHelp;
			ToolStripSeparator mnuViewSepar3 = new ToolStripSeparator ();
			// The icon comes from the form's own image list rather than clsGlobals; the same image
			// is appended to ImagesPanel in InitializeToolBars for the toolbar button.
			ToolStripMenuItem mnuViewDeviceCatalogEditor =
				new ToolStripMenuItem (Strings.mniViewDeviceCatalogEditor_text,
										imgDeviceCatalgEditor.Images[
											0],
										onMenuSelect,
										(Keys) ReadShortCut (
													  Strings.
													  	mniViewDeviceCatalogEditor_Shortcut));
			mnuViewDeviceCatalogEditor.Tag = c_idViewDeviceCatalogEditor;
			ToolStripMenuItem mnuViewSettings =
				new ToolStripMenuItem (Strings.mniViewSettings_text, imgSettings.Images[0],
										onMenuSelect,
										(Keys) ReadShortCut (
													  Strings.mniViewSettings_Shortcut));
			mnuViewSettings.Tag = c_idViewSettings;

			topView.DropDownItems.AddRange (new ToolStripItem[]
											  {
												  mnuViewTree, mnuViewProperties,
												  mnuViewErrorLog,
												  mnuViewSepar2,
												  mnuViewTBFile, mnuViewTBEdit, mnuViewTBView,
												  mnuViewTBWindow,
												  mnuViewTBHelp,
												  mnuViewSepar3,
												  mnuViewDeviceCatalogEditor,
												  mnuViewSettings
											  });
			topView.DropDownOpening += MenuDropDownOpening;

			// Zoom shortcuts are fixed key combinations instead of resource strings, except Zoom
			// Optimize, which is read like the other items.
			ToolStripMenuItem mnuZoomNormal =
				new ToolStripMenuItem (Strings.mniZoomNormal_text,
										clsGlobals.ImagesZoom.Images[0],
										onMenuSelect,
										Keys.Control | Keys.NumPad0);
			mnuZoomNormal.Tag = c_idZoomNormal;
			ToolStripMenuItem mnuZoomIn = new ToolStripMenuItem (Strings.mniZoomIn_text,
															   clsGlobals.ImagesZoom.Images[
																   	2],
															   onMenuSelect,
															   Keys.Control | Keys.Add);
			mnuZoomIn.Tag = c_idZoomIn;
			ToolStripMenuItem mnuZoomOut = new ToolStripMenuItem (Strings.mniZoomOut_text,
																clsGlobals.ImagesZoom.Images[
																	3], onMenuSelect,
																Keys.Control | Keys.Subtract);
			mnuZoomOut.Tag = c_idZoomOut;
			// Zoom images are not in menu order: 0 normal, 1 all, 2 in, 3 out, 4 optimize.
			ToolStripMenuItem mnuZoomAll = new ToolStripMenuItem (Strings.mniZoomAll_text,
																clsGlobals.ImagesZoom.Images[
																	1],
																onMenuSelect,
																Keys.Control | Keys.Shift |
																Keys.D0);
			mnuZoomAll.Tag = c_idZoomAll;
			ToolStripMenuItem mnuZoomOpt = new ToolStripMenuItem (Strings.mniZoomOpt_text,
																clsGlobals.ImagesZoom.Images[
																	4], onMenuSelect,
																(Keys) ReadShortCut (
																			  Strings.
																			  	mniZoomOpt_ShortCut));
			mnuZoomOpt.Tag = c_idZoomOpt;

			topZoom.DropDownItems.AddRange (new ToolStripItem[]
											  {
												  mnuZoomNormal, mnuZoomIn, mnuZoomOut, mnuZoomAll,
												  mnuZoomOpt
											  });
			topZoom.DropDownOpening += MenuDropDownOpening;

			ToolStripMenuItem mnuWindowCascade =
				new ToolStripMenuItem (Strings.mniWindowCascade_text,
										clsGlobals.ImagesWindow.Images[
											0], onMenuSelect,
										(Keys) ReadShortCut (
													  Strings.mniWindowCascade_Shortcut));
			mnuWindowCascade.Tag = c_idWindowCascade;
			ToolStripMenuItem mnuWindowTileH = new ToolStripMenuItem (Strings.mniWindowTileH_text,
																	clsGlobals.ImagesWindow.Images[
																		1],
																	onMenuSelect,
																	(Keys) ReadShortCut (
																				  Strings.
																				  	mniWindowTileH_Shortcut));
			mnuWindowTileH.Tag = c_idWindowTileH;
			ToolStripMenuItem mnuWindowTileV = new ToolStripMenuItem (Strings.mniWindowTileV_text,
																	clsGlobals.ImagesWindow.Images[
																		2],
																	onMenuSelect,
																	(Keys) ReadShortCut (
																				  Strings.
																				  	mniWindowTileV_Shortcut));
			mnuWindowTileV.Tag = c_idWindowTileV;
			ToolStripMenuItem mnuWindowSelect = new ToolStripMenuItem (Strings.mniWindowSelect_text,
																	 clsGlobals.ImagesWindow.Images[
																	 		3],
																	 onMenuSelect,
																	 (Keys) ReadShortCut (
																				   Strings.
																				   	mniWindowSelect_Shortcut));
			mnuWindowSelect.Tag = c_idWindowSelect;

			// The Window-select submenu is rebuilt by doAddWindowsMenu whenever the Window menu
			// opens, and the item is disabled while no MDI child exists.
			_availableWindows = mnuWindowSelect;
			
			topWindow.DropDownItems.AddRange (new ToolStripItem[]
											   {
												   mnuWindowCascade, mnuWindowTileH,
												   mnuWindowTileV,
												   mnuWindowSelect
											   });
			topWindow.DropDownOpening += MenuDropDownOpening;

			ToolStripMenuItem mnuHelpHelpTopics =
				new ToolStripMenuItem (Strings.mniHelpHelpTopics_text,
										clsGlobals.ImagesHelp.Images[
											0], onMenuSelect,
										(Keys) ReadShortCut (
													  Strings.mniHelpHelpTopics_Shortcut));
			mnuHelpHelpTopics.Tag = c_idHelpHelpTopics;
			ToolStripSeparator mnuHelpSepar1 = new ToolStripSeparator ();
			// About uses image 2 of the help strip, the same index the help toolbar uses for its
			// About button.
			ToolStripMenuItem mnuHelpAbout = new ToolStripMenuItem (Strings.mniHelpAbout_text,
																  clsGlobals.ImagesHelp.Images[
																	  	2],
																  onMenuSelect,
																  (Keys) ReadShortCut (
																				Strings.
																					mniHelpAbout_Shortcut));
			mnuHelpAbout.Tag = c_idHelpAbout;

			topHelp.DropDownItems.AddRange (new ToolStripItem[] { mnuHelpHelpTopics, mnuHelpSepar1, mnuHelpAbout });

			_topMenu.Dock = DockStyle.Top;
		}

		/// <summary>
		/// Shared DropDownOpening handler: recomputes each item of the opening top menu through
		/// onMenuUpdate; separators are skipped because they are not ToolStripMenuItem.
		/// </summary>
		private void MenuDropDownOpening(object sender, EventArgs e)
		{
			ToolStripMenuItem topMenu = sender as ToolStripMenuItem;
			if (topMenu == null) return;

			foreach (ToolStripItem toolStrip in topMenu.DropDownItems)
			{
				if (toolStrip is ToolStripMenuItem)
				{
					onMenuUpdate(toolStrip as ToolStripMenuItem);
				}
			}
		}

		/// <summary>
		/// Builds the five toolbars. Buttons carry the same long ids as the menu items, so
		/// onToolbarButtonClicked and doUpdateToolBar share the menu's dispatch and enabling logic,
		/// while separators have no Tag. Names are set from the c_*TB constants because the saved
		/// toolbar layout is matched by name. The toolbars are only collected in _toolbars here;
		/// they are placed into toolStripPanel by the settings restore.
		/// </summary>
		private void InitializeToolBars ()
		{
			{
				_fileToolBar = new ToolStrip ();
				_fileToolBar.ImageList = clsGlobals.ImagesFile;
				ToolStripButton tbiFileNew = new ToolStripButton(string.Empty, _fileToolBar.ImageList.Images[0],
					onToolbarButtonClicked);
				tbiFileNew.Tag = c_idFileNew;
				tbiFileNew.ToolTipText = Resources.Strings.mniFileNew_ToolTip;
				ToolStripButton tbiFileOpen = new ToolStripButton(string.Empty, _fileToolBar.ImageList.Images[1],
					onToolbarButtonClicked);
				tbiFileOpen.Tag = c_idFileOpen;
				tbiFileOpen.ToolTipText = Resources.Strings.mniFileOpen_ToolTip;
				ToolStripButton tbiFileClose = new ToolStripButton(string.Empty, _fileToolBar.ImageList.Images[2],
					onToolbarButtonClicked);
				tbiFileClose.Tag = c_idFileClose;
				tbiFileClose.ToolTipText = Resources.Strings.mniFileClose_ToolTip;
				ToolStripButton tbiFileSave = new ToolStripButton(string.Empty, _fileToolBar.ImageList.Images[3],
					onToolbarButtonClicked);
				tbiFileSave.Tag = c_idFileSave;
				tbiFileSave.ToolTipText = Resources.Strings.mniFileSave_ToolTip;
				ToolStripButton tbiFileSaveAs = new ToolStripButton(string.Empty,  _fileToolBar.ImageList.Images[4],
					onToolbarButtonClicked);
				tbiFileSaveAs.Tag = c_idFileSaveAs;
				tbiFileSaveAs.ToolTipText = Resources.Strings.mniFileSaveAs_ToolTip;
				ToolStripButton tbiFileSaveAll = new ToolStripButton(string.Empty, _fileToolBar.ImageList.Images[5],
					onToolbarButtonClicked);
				tbiFileSaveAll.Tag = c_idFileSaveAll;
				tbiFileSaveAll.ToolTipText = Resources.Strings.mniFileSaveAll_ToolTip;
				// The file toolbar has no page-setup button, so image 6 is skipped and preview and
				// print use 7 and 8 as in the menu.
				ToolStripButton tbiFilePrintPreview =
					new ToolStripButton(string.Empty, _fileToolBar.ImageList.Images[7], 
					onToolbarButtonClicked);
				tbiFilePrintPreview.Tag = c_idFilePrintPreview;
				tbiFilePrintPreview.ToolTipText = Resources.Strings.mniFilePrintPreview_ToolTip;
				ToolStripButton tbiFilePrint = new ToolStripButton(string.Empty, _fileToolBar.ImageList.Images[8], 
					onToolbarButtonClicked);
				tbiFilePrint.Tag = c_idFilePrint;
				tbiFilePrint.ToolTipText = Resources.Strings.mniFilePrint_ToolTip;

				_fileToolBar.Items.Add (tbiFileNew);
				_fileToolBar.Items.Add (tbiFileOpen);
				_fileToolBar.Items.Add (tbiFileClose);
				_fileToolBar.Items.Add (new ToolStripSeparator());
				_fileToolBar.Items.Add (tbiFileSave);
				_fileToolBar.Items.Add (tbiFileSaveAs);
				_fileToolBar.Items.Add (tbiFileSaveAll);
				_fileToolBar.Items.Add (new ToolStripSeparator());
				_fileToolBar.Items.Add (tbiFilePrintPreview);
				_fileToolBar.Items.Add (tbiFilePrint);

			}

			{
				_editToolBar = new ToolStrip ();
				_editToolBar.ImageList = clsGlobals.ImagesEdit;
				ToolStripButton tbiEditDelete = new ToolStripButton(string.Empty, _editToolBar.ImageList.Images[3],
					onToolbarButtonClicked);
				tbiEditDelete.Tag = c_idEditDelete;
				tbiEditDelete.ToolTipText = Resources.Strings.mniEditDelete_ToolTip;
				ToolStripButton tbiEditCopyImage =
					new ToolStripButton(string.Empty, _editToolBar.ImageList.Images[4], 
					onToolbarButtonClicked);
				tbiEditCopyImage.Tag = c_idEditCopyImage;
				tbiEditCopyImage.ToolTipText = Resources.Strings.mniEditCopyImage_ToolTip;

				_editToolBar.Items.Add (tbiEditDelete);
				_editToolBar.Items.Add (tbiEditCopyImage);
			}

			{
				_viewToolBar = new ToolStrip ();
				_viewToolBar.ImageList = clsGlobals.ImagesPanel;
				// Appends the catalog editor image to the shared clsGlobals.ImagesPanel list,
				// which keeps that extra entry; the button below takes the last index, which is
				// this image as long as nothing is appended between.
				_viewToolBar.ImageList.Images.Add (imgDeviceCatalgEditor.Images[0]);
				ToolStripButton tbiViewTree = new ToolStripButton(string.Empty, _viewToolBar.ImageList.Images[0],
					onToolbarButtonClicked);
				tbiViewTree.Tag = c_idViewTree;
				tbiViewTree.ToolTipText = Resources.Strings.mniViewTree_ToolTip;
				ToolStripButton tbiViewProperties =
					new ToolStripButton(string.Empty, _viewToolBar.ImageList.Images[1], 
					onToolbarButtonClicked);
				tbiViewProperties.Tag = c_idViewProperties;
				tbiViewProperties.ToolTipText = Resources.Strings.mniViewProperties_ToolTip;
				ToolStripButton tbiViewErrorLog = new ToolStripButton(string.Empty, _viewToolBar.ImageList.Images[2],
					onToolbarButtonClicked);
				tbiViewErrorLog.Tag = c_idViewErrorLog;
				tbiViewErrorLog.ToolTipText = Resources.Strings.mniViewErrorLog_ToolTip;
				ToolStripButton tbiViewDeviceCatalogEditor = new ToolStripButton(string.Empty,
						_viewToolBar.ImageList.Images[_viewToolBar.ImageList.Images.Count - 1],
						onToolbarButtonClicked);
				tbiViewDeviceCatalogEditor.Tag = c_idViewDeviceCatalogEditor;
				tbiViewDeviceCatalogEditor.ToolTipText = Resources.Strings.mniViewDeviceCatalogEditor_ToolTip;

				_viewToolBar.Items.Add (tbiViewTree);
				_viewToolBar.Items.Add (tbiViewProperties);
				_viewToolBar.Items.Add (tbiViewErrorLog);
				_viewToolBar.Items.Add (tbiViewDeviceCatalogEditor);
			}

			{
				_windowToolBar = new ToolStrip ();
				_windowToolBar.ImageList = clsGlobals.ImagesWindow;
				ToolStripButton tbiWindowCascade =
					new ToolStripButton(string.Empty, _windowToolBar.ImageList.Images[0],
					onToolbarButtonClicked);
				tbiWindowCascade.Tag = c_idWindowCascade;
				tbiWindowCascade.ToolTipText = Resources.Strings.mniWindowCascade_ToolTip;
				ToolStripButton tbiWindowTileH =
					new ToolStripButton(string.Empty, _windowToolBar.ImageList.Images[1], 
					onToolbarButtonClicked);
				tbiWindowTileH.Tag = c_idWindowTileH;
				tbiWindowTileH.ToolTipText = Resources.Strings.mniWindowTileH_ToolTip;
				ToolStripButton tbiWindowTileV =
					new ToolStripButton(string.Empty, _windowToolBar.ImageList.Images[2],
					onToolbarButtonClicked);
				tbiWindowTileV.Tag = c_idWindowTileV;
				tbiWindowTileV.ToolTipText = Resources.Strings.mniWindowTileV_ToolTip;

				_windowToolBar.Items.Add (tbiWindowCascade);
				_windowToolBar.Items.Add (tbiWindowTileH);
				_windowToolBar.Items.Add (tbiWindowTileV);
			}

			{
				_helpToolBar = new ToolStrip ();
				_helpToolBar.ImageList = clsGlobals.ImagesHelp;
				ToolStripButton tbiHelpHelpTopics =
					new ToolStripButton(string.Empty, _helpToolBar.ImageList.Images[0], 
					onToolbarButtonClicked);
				tbiHelpHelpTopics.Tag = c_idHelpHelpTopics;
				tbiHelpHelpTopics.ToolTipText = Resources.Strings.mniHelpHelpTopics_ToolTip;
				ToolStripButton tbiHelpAbout = new ToolStripButton(string.Empty, _helpToolBar.ImageList.Images[2],
					onToolbarButtonClicked);
				tbiHelpAbout.Tag = c_idHelpAbout;
				tbiHelpAbout.ToolTipText = Resources.Strings.mniHelpAbout_ToolTip;

				_helpToolBar.Items.Add (tbiHelpHelpTopics);
				_helpToolBar.Items.Add (new ToolStripSeparator());
				_helpToolBar.Items.Add (tbiHelpAbout);
			}

			_fileToolBar.Name = c_FileTB;
			_editToolBar.Name = c_EditTB;
			_viewToolBar.Name = c_ViewTB;
			_windowToolBar.Name = c_WindowTB;
			_helpToolBar.Name = c_HelpTB;

			_toolbars = new ToolStrip[] { _fileToolBar, _editToolBar, _viewToolBar, _windowToolBar, _helpToolBar };

			// Sets the initial enabled state of every button; with no document open only New,
			// Open, the three panel buttons, the catalog editor button and both help buttons are
			// enabled.
			doUpdateAllToolBars ();
		}

		/// <summary>
		/// Creates the docking manager and the tree, property and error-log tool windows, docked
		/// left, right and bottom, with layout suspended while they are added. The tree manager is
		/// also published as clsGlobals.TreeViewManager. These positions hold until
		/// doDeserializeWindowSettings loads a saved docking layout.
		/// </summary>
		private void InitializeDockPannels ()
		{
			_dockManager = new DockLayoutManager (this, null);
			_dockManager.Style = RenderStyle.VisualStudio2005;

			_dockManager.CaptionAppearance.InactiveBackColor = SystemColors.ControlDark;
			_dockManager.AllowAutoHide = true;
			_dockManager.SuspendLayout ();

			_treeView = new ctlTreeViewManager ();
			_dockManager.ToolWindows.Add (_treeView);
			clsGlobals.TreeViewManager = _treeView;
			_treeView.State = ToolWindowState.DockableBottom;
			_treeView.Text = Resources.Strings.panTreeView_text;
			_treeView.Image = clsGlobals.ImagesPanel.Images[0];
			_treeView.DockTo (DockTargetHost.DockHost, DockPosition.Left);

			_propertyView = new ctlPropertyView ();
			_dockManager.ToolWindows.Add (_propertyView);
			_propertyView.Text = Resources.Strings.panPropertyView_text;
			_propertyView.Image = clsGlobals.ImagesPanel.Images[1];
			_propertyView.DockTo (DockTargetHost.DockHost, DockPosition.Right);

			_errorLog = new ctlErrorLog ();
			_dockManager.ToolWindows.Add (_errorLog);
			_errorLog.Text = Resources.Strings.panErrorLog_text;
			_errorLog.Image = clsGlobals.ImagesPanel.Images[2];
			_errorLog.DockTo (DockTargetHost.DockHost, DockPosition.Bottom);

			_dockManager.ResumeLayout ();
		}

		#endregion

		#region events

		/// <summary>
		/// Keeps the static fonts in step with font changes, although SetGuiFonts rebuilds them
		/// from the system menu font rather than the new Font.
		/// </summary>
		protected override void OnFontChanged (EventArgs e)
		{
			base.OnFontChanged (e);
			SetGuiFonts (Font);
		}

		/// <summary>
		/// Startup sequence, where order matters: image strips before the menus and toolbars that
		/// index them, docking panels before the catalog fills the tree panel, and toolbars and
		/// panels before settings are restored, so saved toolbar positions and the docking layout
		/// have targets. SetMeasuresSystem runs after the saved Measures and TemperatureUnit values
		/// are known.
		/// </summary>
		private void frmMain_Load (object sender, EventArgs e)
		{
			_splash = new frmSplash();
			_splash.Show();

			string exeFolder = Application.ExecutablePath;
			// Keeps everything up to and including the last separator, so the current directory
			// becomes the executable's folder and relative paths used later resolve from there.
			exeFolder = exeFolder.Substring (0, exeFolder.LastIndexOf (Path.DirectorySeparatorChar) + 1);
			Directory.SetCurrentDirectory (exeFolder);

			SuspendLayout ();

			// Owner draw makes the status bar raise DrawItem for this panel, where the checker
			// icon is painted.
			_checkerStatus.Style = StatusBarPanelStyle.OwnerDraw;

			LoadResources ();
			_splash.SetStateText(Resources.Strings.SplashScreen_State_InitializeView);
			InitializeToolBars ();
			InitializeMenus ();
			InitializeDockPannels ();
			if (!LoadCfgData ())
			{
				// Without a catalog the program cannot work: the splash is closed and the program
				// ends once the parser report has been shown.
				_splash.Close (this);
				Application.Exit ();
				return;
			}

			// MainFrame is set only after the catalog has loaded. If loading fails, the program
			// ends before this point.
			clsGlobals.MainFrame = this;

			// Read settings from registry
			doReadApplicationSettings ();
			doDeserializeSettings ();
			SetMeasuresSystem ();

			if ("" != "")
			{
				DateTime endDate =
					DateTime.Parse ("",
									new CultureInfo ("de-DE",
													 true));
				if (endDate < DateTime.Today)
				{
					MessageBox.Show (
						Strings.DeviceEditor_MsgBox_Expired,
						clsGlobals.GetProductName (), MessageBoxButtons.OK,
						MessageBoxIcon.Error);
					_splash.Close (this);
					doExit ();
					return;
				}
			}

			// Close Splash screen
			_splash.Close (this);
			// Clearing _splash means a later LoadCfgData, run after a catalog editor save, sends
			// no status text to the closed splash.
			_splash = null;

			// BringToFront and Activate put the main window ahead of other windows once the splash
			// has closed.
			BringToFront ();
			Activate ();

			ResumeLayout (true);
			Refresh ();
		}

		/// <summary>
		/// Runs after the form is first shown and passes the process arguments, so a file named on
		/// the command line opens instead of the start dialog.
		/// </summary>
		private void frmMain_Shown(object sender, EventArgs e)
		{
			string[] arrCommandLine = Environment.GetCommandLineArgs();
			CreateDocument(arrCommandLine);
		}

		/// <summary>
		/// Loads every existing file named in args and shows frmStart only when none was loaded.
		/// The start dialog is given the recent-document array, and its result chooses a new
		/// document, a selected file, or the Open dialog when no file name is returned. Cancelling
		/// it leaves the main window without a document.
		/// </summary>
		public void CreateDocument(string[] args)
		{
			// Decide if wee need to load an existing document or if we need to create a new one
			bool bShowStartDialog = !doEvaluateCommandLine(args);
			if (bShowStartDialog)
			{
				frmStart dlg = new frmStart();
				dlg.RecentDocs = _recentDocs;
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					if (dlg.CreateNewDoc)
					{
						doNewDoc();
					}
					else if (dlg.SelectedDoc.Length > 0)
					{
						doLoadDoc(dlg.SelectedDoc);
					}
					else
					{
						doFileOpen();
					}
				}
			}
		}

		/// <summary>
		/// Defines method to process windows messages
		/// </summary>
		/// <param name="m"></param>
		protected override void DefWndProc (ref Message m)
		{
			// Exit
			if (m.Msg == 0x0112) // WM_SYSCOMMAND
			{
				// When doExit returns false because a save prompt was cancelled, returning here
				// skips base processing, so the close command is dropped and the window stays
				// open; otherwise the message goes on to default handling.
				if ((int) m.WParam == 0xf060) // SC_CLOSE
				{
					if (!doExit ())
					{
						return;
					}
				}
			}
			else if (m.Msg == 0x4a) // WM_COPYDATA
			{
				// Marshal copies the COPYDATASTRUCT that the sender passed in LParam; its data
				// pointer is only valid while this message is being handled.
				COPYDATASTRUCT cds =
					(COPYDATASTRUCT) Marshal.PtrToStructure (m.LParam, typeof (COPYDATASTRUCT));
				// Only a message whose dwData is 1 is treated as a path to load, read as cbData
				// bytes of ANSI text from lpData; the window is activated for any WM_COPYDATA
				// message.
				if (cds.dwData == 1)
				{
					string strValue = Marshal.PtrToStringAnsi (cds.lpData, cds.cbData);
					doLoadDoc (strValue);
				}
				Activate ();
			}

			base.DefWndProc (ref m);
		}

		/// <summary>
		/// When a document child becomes active, it activates its document, its icon is copied to
		/// the first menu item, and the title is refreshed; the title is also refreshed when the
		/// active child is not a document.
		/// </summary>
		private void onMdiChildActivate(object sender, EventArgs e)
		{
			FrmDocument projView = ActiveMdiChild as FrmDocument;
			if (projView != null)
			{
				projView.ActivateDocument();

				// update icon in menubar
				if ((MainMenuStrip != null) && (MainMenuStrip.Items.Count > 0) && (MainMenuStrip.Items[0].Image != null))
				{
					// Only a first item that already carries an image is replaced, so the
					// text-only File entry built in InitializeMenus keeps no icon.
					MainMenuStrip.Items[0].Image = projView.Icon.ToBitmap();
				}
			}

			doNotifyChangedChild();
		}

		/// <summary>
		/// FormClosing handler for each document. The checker icon is cleared first, then
		/// doFileClose may prompt to save; a cancelled prompt or failed save sets Cancel so the
		/// window stays open, and otherwise the copy/paste target is dropped.
		/// </summary>
		private void onMdiChildClosing(object obj, CancelEventArgs eArgs)
		{
			FrmDocument projView = obj as FrmDocument;
			ShowCheckState(enumCheckStateIcon.NoIcon);
			if (!doFileClose(projView))
			{
				eArgs.Cancel = true;
			}
			else
			{
				_copyPasteObj = null;
			}
		}

		/// <summary>
		/// Shared click handler for all command menu items, including the generated recent and
		/// window entries; Tag must be a boxed long or the unboxing throws.
		/// </summary>
		private void onMenuSelect(object sender, EventArgs e)
		{
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			if (menuItem != null)
			{
				doOnSelect((long)menuItem.Tag);
			}
		}

		/// <summary>
		/// Recomputes one item: the enabled state from doCheckEnabled, which for Recent and
		/// Window-select also rebuilds the submenu, and the check mark for the toolbar toggles.
		/// </summary>
		private void onMenuUpdate (ToolStripMenuItem mc)
		{
			mc.Enabled = doCheckEnabled ((long) mc.Tag);
			doSetCheckState (mc);
		}

		/// <summary>
		/// Toolbar buttons route to the same doOnSelect as menu items, so a command behaves the
		/// same from either.
		/// </summary>
		private void onToolbarButtonClicked(object sender, EventArgs e)
		{
			if (sender is ToolStripItem)
			{
				ToolStripItem tbi = (ToolStripItem)sender;
				doOnSelect((long)tbi.Tag);
			}
		}

		/// <summary>
		/// After any document window has closed, toolbar enabling is recomputed.
		/// </summary>
		private void onDocumentClosed (object sender, EventArgs e)
		{
			doUpdateAllToolBars ();
		}

		/// <summary>
		/// Used to display the checker status icons.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="sbdevent"></param>
		private void _statusBar_DrawItem (object sender, StatusBarDrawItemEventArgs sbdevent)
		{
			// -1 means no icon, so nothing is drawn; otherwise the icon at _currentCheckStateIcon
			// is drawn at its natural size at the panel's top-left. The field starts at 0, so the
			// first checker icon shows until ShowCheckState is called.
			if ((sbdevent.Panel == _checkerStatus) && (_currentCheckStateIcon >= 0))
			{
				Image img = clsGlobals.ImagesCheckerIcons.Images[_currentCheckStateIcon];
				sbdevent.Graphics.DrawImage (img, sbdevent.Graphics.VisibleClipBounds.X,
												 sbdevent.Graphics.VisibleClipBounds.Y,
												 img.Width, img.Height);
			}
		}

		#endregion

		#region public functions

		/// <summary>
		/// The argument is not used: all four fonts use the system menu font family, 7 pt regular
		/// and bold, and 10 pt for the large and note fonts. Each call replaces the static fields,
		/// so a Font read earlier and the current property value can be different objects.
		/// </summary>
		private static void SetGuiFonts (Font font)
		{
			_stdFont = new Font (SystemInformation.MenuFont.FontFamily, 7f, FontStyle.Regular);
			_boldFont = new Font (SystemInformation.MenuFont.FontFamily, 7f, FontStyle.Bold);
			_largeFont = new Font (SystemInformation.MenuFont.FontFamily, 10f, FontStyle.Regular);
			_noteFont = new Font (SystemInformation.MenuFont.FontFamily, 10f, FontStyle.Regular);
		}

		/// <summary>
		/// Returns the one and only StdFont
		/// </summary>
		public static Font StdFont => _stdFont;

		/// <summary>
		/// Returns the one and only BoldFont
		/// </summary>
		public static Font BoldFont => _boldFont;

		/// <summary>
		/// Returns the one and only LargeFont
		/// </summary>
		public static Font LargeFont => _largeFont;

		/// <summary>
		/// Returns the one and only NoteFont
		/// </summary>
		public static Font NoteFont => _noteFont;

		/// <summary>
		/// Opens the given help namespace, or the manual file named in the resources when it is
		/// null or empty. Any exception from Help.ShowHelp is reported in a message box with its
		/// message appended and is not rethrown.
		/// </summary>
		public static void OpenHelpFile (Control parent,
										 string helpNamespace)
		{
			try
			{
				if (string.IsNullOrEmpty(helpNamespace))
				{
					helpNamespace = clsGlobals.Resources.ManualFilename;
				}

				Help.ShowHelp(parent, helpNamespace);
			}
			catch (Exception ex)
			{
				MessageBox.Show(
					Strings.DeviceEditor_MsgBox_ErrorOpeningHelpFile + ex.Message,
					clsGlobals.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion

		#region current status

		private void ShowTreePanel ()
		{
			// Makes the tree panel visible and gives it focus; ShowErrorPanel and
			// ShowPropertyPanel do the same for their panels and are public so other code can
			// bring them forward.
			_treeView.Show();
			_treeView.Focus ();
		}

		public void ShowErrorPanel ()
		{
			_errorLog.Show();
			_errorLog.Focus ();
		}

		public void ShowPropertyPanel ()
		{
			_propertyView.Show();
			_propertyView.Focus ();
		}

		/// <summary>
		/// Shows the catalog editor modally; its OnSaveCompleted reloads the catalog through
		/// LoadCfgData while the dialog is open. _catalogEditor refers to the editor only while the
		/// dialog shows, and exceptions from creating or showing it are caught and not reported.
		/// </summary>
		private void ShowDeviceCatalogEditor ()
		{
			try
			{
				_catalogEditor = new CatalogEditor
									 {
										 ShowInTaskbar = false
									 };
				_catalogEditor.OnSaveCompleted += CatalogEditorOnSaveCompleted;
				_catalogEditor.ShowDialog(this);
				_catalogEditor = null;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Sets the object that Edit commands act on, where null clears it, and at once refreshes
		/// the Edit menu items and all toolbars, so the delete and copy-image buttons follow the
		/// new target's CanDelete and CanCopy.
		/// </summary>
		public void SetCopyPasteObject (ICopyPaste newObject)
		{
			_copyPasteObj = newObject;

			foreach (ToolStripItem toolStrip in _editMenu.DropDownItems)
			{
				if (toolStrip is ToolStripMenuItem)
				{
					onMenuUpdate(toolStrip as ToolStripMenuItem);
				}
			}

			doUpdateAllToolBars();
		}
		
		/// <summary>
		/// Set the icon that represents the document validation state.
		/// </summary>
		/// <param name="ci"></param>
		public void ShowCheckState (enumCheckStateIcon ci)
		{
			// Maps the requested state to an index into ImagesCheckerIcons. CheckProg cycles
			// through indices 2 to Count-1: each call advances by one and wraps to 2 after the
			// last, and a call coming from -1, 0 or 1 starts at 2. With 6 icons, successive calls
			// give 2, 3, 4, 5, 2.
			switch (ci)
			{
				case enumCheckStateIcon.NoIcon:
					_currentCheckStateIcon = -1;
					break;
				case enumCheckStateIcon.CheckOk:
					_currentCheckStateIcon = 0;
					break;
				case enumCheckStateIcon.CheckError:
					_currentCheckStateIcon = 1;
					break;
				case enumCheckStateIcon.CheckProg:
					if ((_currentCheckStateIcon >= 2) &&
						(_currentCheckStateIcon < (clsGlobals.ImagesCheckerIcons.Images.Count - 1)))
					{
						_currentCheckStateIcon++;
					}
					else
					{
						_currentCheckStateIcon = 2;
					}
					break;
			}

			// Just used to update status bar item
			_checkerStatus.Text = _currentCheckStateIcon.ToString();
		}

		/// <summary>
		/// Runs the settings dialog. On OK the new settings are saved to the registry at once and
		/// the unit conversion table is rebuilt, then every document is marked as changed and its
		/// property editor deactivated, and the checker is rerun on the current edit document.
		/// </summary>
		private void ShowSettings ()
		{
			frmSettings set = new frmSettings();
			if (set.ShowDialog(this) == DialogResult.OK)
			{
				doSerializeSettings ();
				SetMeasuresSystem ();
				clsGlobals.PropertyEditor.Tag = null;
				foreach (FrmDocument doc in MdiChildren)
				{
					doc.ProjectData.Segment.Shadow.Changed = true;
					doc.EditorView.SegmentEditor.ActivatePropertyEditor (false);
				}

				if ((clsGlobals.CurrentEditDocument != null) &&
					(clsGlobals.CurrentEditDocument.ProjectData != null))
				{
					clsGlobals.CurrentEditDocument.ProjectData.TriggerChecker ();
				}
			}
		}

		#endregion

		#region private functions

		/// <summary>
		/// Loads every argument after index 0, which GetCommandLineArgs fills with the program
		/// path, that names an existing file; other arguments are ignored. Returns true if at least
		/// one file was passed to doLoadDoc, even if that load then failed.
		/// </summary>
		private bool doEvaluateCommandLine(string[] args)
		{
			bool bLoadedDoc = false;

			for (int i = 1; i < args.GetLength(0); i++)
			{
				if (File.Exists(args[i]))
				{
					doLoadDoc(args[i]);
					bLoadedDoc = true;
				}
			}
			return bLoadedDoc;
		}

		/// <summary>
		/// The title is the product name alone, or product name, a dash and the project name when
		/// the active child is a document.
		/// </summary>
		private void doSetTitle()
		{
			FrmDocument projView = ActiveMdiChild as FrmDocument;
			string title;
			if (projView != null)
			{
				title = _titleApp + " - " + projView.ProjectData.ProjectName;
			}
			else
			{
				title = _titleApp;
			}
			Text = title;
		}

		private void doNotifyChangedChild()
		{
			doSetTitle();
		}

		/// <summary>
		/// Allows Edit commands unless the target is a control whose parent form is neither a
		/// document window nor the main window, judged by the suffix of the form's type name. A
		/// null target, or one without a parent form, passes.
		/// </summary>
		private bool checkFloatDockingState()
		{
			bool bEnabled = true;
			ContainerControl containerControl =(ContainerControl) _copyPasteObj;
			if ((containerControl != null) && (containerControl.ParentForm != null))
			{
				string parentTypeName = containerControl.ParentForm.GetType().ToString ();

				if (!parentTypeName.EndsWith("Document.FrmDocument") && !parentTypeName.EndsWith("FrmMain"))
				{
					bEnabled = false;
				}
			}

			return bEnabled;
		}

		/// <summary>
		/// True when the target's type name ends in SegmentEditor.ctlSegmentEditor; cut, copy and
		/// paste are disabled for that control, while copy-image and delete stay available.
		/// </summary>
		private bool checkEditorControl()
		{
			if (_copyPasteObj != null)
			{
				string typeName = _copyPasteObj.GetType ().ToString ();
				return typeName.EndsWith ("SegmentEditor.ctlSegmentEditor");
			}

			return false;
		}

		/// <summary>
		/// True when every MDI child is flagged Destroyed, and also when there are none; the
		/// catalog editor command is only enabled then.
		/// </summary>
		private bool CheckOpenedProjects()
		{
			foreach (FrmDocument doc in MdiChildren)
			{
				if (doc.Destroyed == false)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Enable or disable menu and toolbar items
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		private bool doCheckEnabled (long ID)
		{
			// Document commands need an active child that is not Destroyed. Recent and
			// Window-select also rebuild their submenus here as a side effect and report whether
			// anything was added. Ids with no case return false.
			switch (ID)
			{
				case c_idFileNew:
				case c_idFileOpen:
				case c_idFileExit:
					return true;

				case c_idFileClose:
				case c_idFileSave:
				case c_idFileSaveAs:
				case c_idFileSaveAll:
				case c_idFilePageSetup:
				case c_idFilePrintPreview:
				case c_idFilePrint:
				case c_idFileExport:
				case c_idFileExportEditor:
				case c_idFileExportReport:
				case c_idWindowCascade:
				case c_idWindowTileH:
				case c_idWindowTileV:
				case c_idZoomNormal:
				case c_idZoomAll:
				case c_idZoomIn:
				case c_idZoomOut:
				case c_idZoomOpt:
					if (ActiveMdiChild != null)
					{
						return !(ActiveMdiChild as FrmDocument).Destroyed;
					}
					return false;

				case c_idFileRecent:
					return doAddRecentMenu ();

				case c_idEditCut:
					if (checkFloatDockingState () && !checkEditorControl() && (_copyPasteObj != null))
					{
						return _copyPasteObj.CanCut ();
					}
					return false;

				case c_idEditCopy:
					if (checkFloatDockingState () && !checkEditorControl() && (_copyPasteObj != null))
					{
						return _copyPasteObj.CanCopy ();
					}
					return false;

				case c_idEditCopyImage:
					if (checkFloatDockingState () && (_copyPasteObj != null))
					{
						return _copyPasteObj.CanCopy ();
					}
					return false;

				case c_idEditPaste:
					if (checkFloatDockingState () && !checkEditorControl() && (_copyPasteObj != null))
					{
						return _copyPasteObj.CanPaste ();
					}
					return false;

				case c_idEditDelete:
					if (checkFloatDockingState () && (_copyPasteObj != null))
					{
						return _copyPasteObj.CanDelete ();
					}
					return false;

				case c_idViewTree:
				case c_idViewProperties:
				case c_idViewErrorLog:
				case c_idViewTBFile:
				case c_idViewTBEdit:
				case c_idViewTBView:
				case c_idViewTBWindow:
				case c_idViewTBHelp:
					return true;

				case c_idViewOptions:
					return false;

				case c_idViewDeviceCatalogEditor:
					return CheckOpenedProjects();

				case c_idViewSettings:
					return true;

				case c_idWindowSelect:
					return doAddWindowsMenu ();

				case c_idHelpHelpTopics:
				case c_idHelpAbout:
					return true;

				default:
					return false;
			}
		}

		/// <summary>
		/// Invoked if the user select menu or toolbar item
		/// </summary>
		/// <param name="ID"></param>
		private void doOnSelect (long ID)
		{
			long tag;
			// Generated list items use ids above the fixed commands: 2100 plus a recent slot, or
			// 2000 plus an MDI child index; the recent test must come first because 2100 also
			// passes the window test. Tag 2103 loads _recentDocs[3] and Tag 2002 activates
			// MdiChildren[2]. The recent branch then reaches the switch, which has no case at or
			// above 2100; the window branch returns, ignoring an index no longer in range.
			if (ID >= c_idRecentList)
			{
				tag = ID - c_idRecentList;
				doLoadDoc (_recentDocs[tag]);
			}
			else if (ID >= c_idWindowsList)
			{
				tag = ID - c_idWindowsList;
				if ((tag >= 0) && (tag < MdiChildren.Length))
				{
					MdiChildren[tag].Activate ();
				}
				return;
			}

			switch (ID)
			{
				case c_idFileNew:
					doNewDoc ();
					break;
				case c_idFileOpen:
					doFileOpen ();
					break;
				case c_idFileClose:
					doFileClose ();
					break;
				case c_idFileSave:
					doFileSave ();
					break;
				case c_idFileSaveAs:
					doFileSaveAs ();
					break;
				case c_idFileSaveAll:
					doFileSaveAll ();
					break;
				case c_idFileExportReport:
					doFileExportReport ();
					break;
				case c_idFileExportEditor:
					doFileExportEditor ();
					break;
				case c_idFilePageSetup:
					doPageSetup ();
					break;
				case c_idFilePrintPreview:
					doPrintPreview ();
					break;
				case c_idFilePrint:
					doPrint ();
					break;
				case c_idFileExit:
					doExit ();
					break;
				case c_idEditCut:
					doEditCut ();
					break;
				case c_idEditCopy:
					doEditCopy ();
					break;
				// Copy-image makes the same Copy call on the target as Copy.
				case c_idEditCopyImage:
					doEditCopy ();
					break;
				case c_idEditPaste:
					doEditPaste ();
					break;
				case c_idEditDelete:
					doEditDelete ();
					break;
				case c_idViewTree:
					ShowTreePanel ();
					break;
				case c_idViewProperties:
					ShowPropertyPanel ();
					break;
				case c_idViewErrorLog:
					ShowErrorPanel ();
					break;
				case c_idViewTBFile:
					doManageToolBar (_fileToolBar);
					break;
				case c_idViewTBEdit:
					doManageToolBar (_editToolBar);
					break;
				case c_idViewTBView:
					doManageToolBar (_viewToolBar);
					break;
				case c_idViewTBWindow:
					doManageToolBar (_windowToolBar);
					break;
				case c_idViewTBHelp:
					doManageToolBar (_helpToolBar);
					break;
				case c_idViewDeviceCatalogEditor:
					ShowDeviceCatalogEditor ();
					break;
				case c_idViewSettings:
					ShowSettings ();
					break;
				case c_idWindowCascade:
					LayoutMdi (MdiLayout.Cascade);
					break;
				case c_idWindowTileH:
					LayoutMdi (MdiLayout.TileHorizontal);
					break;
				case c_idWindowTileV:
					LayoutMdi (MdiLayout.TileVertical);
					break;
				case c_idZoomNormal:
					doZoomNormal ();
					break;
				case c_idZoomIn:
					doZoomIn ();
					break;
				case c_idZoomOut:
					doZoomOut ();
					break;
				case c_idZoomAll:
					doZoomAll ();
					break;
				case c_idZoomOpt:
					doZoomOptimize ();
					break;
				case c_idHelpHelpTopics:
					doHelpTopics ();
					break;
				case c_idHelpAbout:
					doAbout();
					break;
			}
		}

		#region File Menu

		/// <summary>
		/// Creates an unsaved document named Untitled plus a running counter plus the document
		/// extension; the counter grows on every call, also when InitNew fails and the form is
		/// closed unshown. If the active child was maximized it is restored first and the new
		/// window is maximized after Show; with no active child restoreChildWindow returns true, so
		/// the first document opens maximized.
		/// </summary>
		private void doNewDoc()
		{
			_newDocCount++;
			string docName = "Untitled" + _newDocCount + clsGlobals.Resources.DocumentExtension;
			FrmDocument projView = new FrmDocument(docName);
			
			// Initialize the project data
			if (!projView.ProjectData.InitNew ())
			{
				projView.Close ();
				return;
			}

			// Switch back to the normal state if another maximized window is open.
			bool wasMaximized = restoreChildWindow ();

			// Make it an MDI child...
			projView.MdiParent = this;
			projView.Show ();

			// Size it to fit the screen...
			if (wasMaximized)
			{
				projView.WindowState = FormWindowState.Maximized;
			}

			// Both handlers are attached to every document: FormClosing runs the save prompt and
			// FormClosed refreshes the toolbars.
			projView.FormClosed += onDocumentClosed;
			projView.FormClosing += onMdiChildClosing;
			doUpdateAllToolBars ();
		}

		/// <summary>
		/// Returns whether a new window should open maximized: true with no active child, otherwise
		/// whether the active child was maximized, in which case that child is set to Normal.
		/// </summary>
		private bool restoreChildWindow ()
		{
			if (ActiveMdiChild == null)
			{
				return true;
			}

			bool wasMaximized = (ActiveMdiChild.WindowState == FormWindowState.Maximized);
			if (wasMaximized)
			{
				ActiveMdiChild.WindowState = FormWindowState.Normal;
			}

			return wasMaximized;
		}

		/// <summary>
		/// Opens a file, or activates its window if a document with the same path is already open.
		/// A new document is always shown maximized. If OpenDocument fails, the form is closed and
		/// the file does not enter the recent list; when loaded or already open, it moves to the
		/// front of that list.
		/// </summary>
		private void doLoadDoc(string fname)
		{
			// Check if the given file is already open
			bool bOpened = false;
			// Upper-casing both paths makes the already-open test case-insensitive; the same file
			// written as a different path, such as relative against absolute, still counts as a
			// different file.
			string strFilename = fname.ToUpper();
			FrmDocument psView;
			foreach(FrmDocument docView in MdiChildren)
			{
				psView = docView;
				string scFilename = psView.ProjectData.ProjectFile.ToUpper();
			
				if (strFilename == scFilename)
				{
					// File does already exist, activate it
					psView.Activate();
					bOpened = true;
					break;
				}
			}

			if (!bOpened)
			{
				psView = new FrmDocument("");

				// Load the data on disk
				if (!psView.ProjectData.OpenDocument(fname))
				{
					psView.Close();
					return;
				}

				psView.MdiParent = this;
				psView.Show();
				psView.WindowState = FormWindowState.Maximized;
				psView.FormClosed += onDocumentClosed;
				psView.FormClosing += onMdiChildClosing;
			}
			doAddRecentDoc(fname);
			doUpdateAllToolBars();
		}

		private void doFileOpen()
		{
			if (_openFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				if (_openFileDialog.FileNames.Length > 0)
				{
					for (int i = 0; i < _openFileDialog.FileNames.Length; i++)
					{
						doLoadDoc(_openFileDialog.FileNames[i]);
					}
				}
			}
		}

		/// <summary>
		/// Closes the active document window; the save prompt runs in onMdiChildClosing, which can
		/// keep the window open.
		/// </summary>
		private void doFileClose()
		{
			FrmDocument docView = ActiveMdiChild as FrmDocument;
			if (docView != null)
			{
				docView.Close();
			}

			doUpdateAllToolBars();
		}

		/// <summary>
		/// Used when a document is closing. It checks if the actual file must
		/// be saved first.
		/// </summary>
		/// <param name="docView"></param>
		/// <returns></returns>
		private bool doFileClose(FrmDocument docView)
		{
			// Returns true when the window may close. A clean document, or any document while
			// doFileCloseAll has set _bDontCheckSave, closes without asking. For a dirty one, OK
			// with a null FileList closes without saving, OK with a list saves and closes only if
			// the save succeeds, and any other dialog result keeps the window open.
			if (docView.ProjectData.IsDirty && (!_bDontCheckSave))
			{
				frmSaveList fslForm = new frmSaveList();
				fslForm.AddItem(docView.ProjectData.ProjectName);

				if (fslForm.ShowDialog(this) == DialogResult.OK)
				{
					if (fslForm.FileList == null)
					{
						return true;
					}

					if (doFileSave(docView))
					{
						return true;
					}
				}
				//Cancel exit
				return false;
			}
			_copyPasteObj = null;
			return true;
		}

		/// <summary>
		/// Asks once about all dirty documents, saves the chosen ones and then closes every child.
		/// Returns false, leaving all windows open, when the dialog is cancelled or a chosen save
		/// fails; documents saved before the failure stay saved.
		/// </summary>
		private bool doFileCloseAll ()
		{
			_copyPasteObj = null;
			bool bDirty = false;

			frmSaveList fslForm = new frmSaveList ();

			for (int iChild = 0; iChild < MdiChildren.Length; iChild++)
			{
				FrmDocument docView = MdiChildren[iChild] as FrmDocument;
				if ((docView != null) && docView.ProjectData.IsDirty)
				{
					// Each list entry is prefixed with its 1-based child position and a closing
					// bracket so the selection can be mapped back to MdiChildren below.
					fslForm.AddItem((iChild + 1) + ") " + docView.ProjectData.ProjectName);
					bDirty = true;
				}
			}

			if (bDirty)
			{
				if (fslForm.ShowDialog() == DialogResult.OK)
				{
					string[] saFileList = fslForm.FileList;
					if (saFileList != null)
					{
						for (int i = 0; i < saFileList.Length; i++)
						{
							string strIndex = saFileList[i];
							// Recovers the child index from the label: 3) Plan gives 3, then index
							// 2. This needs MdiChildren to keep the same order between building
							// the list and saving.
							int iPosBracket = strIndex.IndexOf(')');
							strIndex = strIndex.Substring(0, iPosBracket);
							int iIndex = Convert.ToInt32(strIndex) - 1;

							FrmDocument docView = MdiChildren[iIndex] as FrmDocument;
							if (!doFileSave(docView))
							{
								return false;
							}
						}
					}
				}
				else
				{
					return false; // Cancel exit
				}
			}

			// While the flag is set, onMdiChildClosing lets each window close without a second
			// prompt. Closing the first child removes it from MdiChildren, so the loop ends when
			// no child is left.
			_bDontCheckSave = true;
			while (MdiChildren.Length > 0)
			{
				MdiChildren[0].Close ();
			}
			_bDontCheckSave = false;

			return true;
		}

		private bool doFileSave()
		{
			FrmDocument docView = ActiveMdiChild as FrmDocument;
			return (docView != null) && doFileSave(docView);
		}

		private bool doFileSave(FrmDocument docView)
		{
			// A document without a file path goes through Save As; otherwise it is saved in place
			// and the result returned.
			string filePath = docView.ProjectData.ProjectFile;
			if (filePath.Length == 0)
			{
				// New file
				return doFileSaveAs(docView); // Call ShowSaveDialog
			}
			return docView.ProjectData.SaveDocument(filePath);
		}

		private void doFileSaveAs()
		{
			FrmDocument docView = ActiveMdiChild as FrmDocument;
			if (docView != null)
			{
				doFileSaveAs(docView);
			}
		}

		private bool doFileSaveAs(FrmDocument docView)
		{
			// The dialog starts with the current path, or with the project name for a document
			// never saved.
			_saveFileDialog.FileName = docView.ProjectData.ProjectFile;

			if (_saveFileDialog.FileName.Length == 0)
			{
				_saveFileDialog.FileName = docView.ProjectData.ProjectName;
			}

			// Cancelling returns false, which doFileSave and its callers treat as an aborted save.
			if (_saveFileDialog.ShowDialog(this) == DialogResult.OK)
			{
				bool result = docView.ProjectData.SaveDocument(_saveFileDialog.FileName);
				doAddRecentDoc(_saveFileDialog.FileName);
				return result;
			}

			return false;
		}

		/// <summary>
		/// Saves children in order and stops at the first that fails or whose Save As is cancelled,
		/// so later documents are not saved.
		/// </summary>
		private void doFileSaveAll()
		{
			for (int iChild = 0; iChild < MdiChildren.Length; iChild++)
			{
				FrmDocument docView = MdiChildren[iChild] as FrmDocument;
				if (!doFileSave(docView))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Exports the active document as a report through clsProjectData.SaveDocumentAsRTF,
		/// proposing the project name without extension; exceptions from the dialog or the export
		/// are caught and not reported.
		/// </summary>
		private void doFileExportReport()
		{
			FrmDocument docView = ActiveMdiChild as FrmDocument;
			if (docView == null)
				return;

			try
			{
				_exportFileDialog.FileName = GetProjectName();
				_exportFileDialog.Filter = Strings.ExportFilterReport;
				_exportFileDialog.DefaultExt = Strings.ExportReportRTF;
				_exportFileDialog.FilterIndex = 1;
				if (_exportFileDialog.ShowDialog (this) == DialogResult.OK)
				{
					clsProjectData.SaveDocumentAsRTF (_exportFileDialog.FileName, docView);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Exports the active editor picture in the format chosen by the typed extension. The
		/// extension is upper-cased and compared with resource strings, so those strings match only
		/// when upper case and in the form Path.GetExtension returns. Bitmap and JPEG use
		/// GetBitmap, WMF uses GetMetafile, and any other extension shows a warning and saves
		/// nothing.
		/// </summary>
		private void doFileExportEditor()
		{
			FrmDocument docView = ActiveMdiChild as FrmDocument;
			if (docView == null)
				return;

			try
			{
				_exportFileDialog.FileName = GetProjectName();
				_exportFileDialog.Filter = Strings.ExportFilterEditor;
				_exportFileDialog.DefaultExt = Strings.ExportEditorBitmap;
				_exportFileDialog.FilterIndex = 1;
				if (_exportFileDialog.ShowDialog (this) == DialogResult.OK)
				{
					string fileExtensionUpper = Path.GetExtension(_exportFileDialog.FileName).ToUpper();
					Image image = null;
					if (fileExtensionUpper == Strings.ExportEditorBitmap)
					{
						image = docView.EditorView.SegmentEditor.GetBitmap();
						image.Save(_exportFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Bmp);
					}
					else if (fileExtensionUpper == Strings.ExportEditorJPEG)
					{
						image = docView.EditorView.SegmentEditor.GetBitmap ();
						image.Save (_exportFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Jpeg);
					}
					else if (fileExtensionUpper == Strings.ExportEditorWMF)
					{
						image = docView.EditorView.SegmentEditor.GetMetafile ();
						image.Save (_exportFileDialog.FileName, System.Drawing.Imaging.ImageFormat.Wmf);
					}
					else
					{
						string message = Strings.DeviceEditor_MsgBox_InvalidFileExtension;
						message = string.Format (message, _exportFileDialog.FileName);
						MessageBox.Show (message, clsGlobals.GetProductName (),
										 MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}

                    // The image is disposed after saving; it stays null when the extension matched
                    // none of the formats.
                    image?.Dispose();
                }
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Proposed export name: the file path, or the project name when unsaved, with a trailing
		/// document extension removed whatever its letter case, by cutting the last
		/// DocumentExtension.Length characters. Returns an empty string when no document is active.
		/// </summary>
		private string GetProjectName()
		{
			FrmDocument docView = ActiveMdiChild as FrmDocument;
			if (docView == null)
				return string.Empty;

			string projectName = docView.ProjectData.ProjectFile;
			if (projectName == string.Empty)
			{
				projectName = docView.ProjectData.ProjectName;
			}

			if(projectName.ToUpper().EndsWith(clsGlobals.Resources.DocumentExtension.ToUpper()))
			{
				return projectName.Remove(projectName.Length - clsGlobals.Resources.DocumentExtension.Length,
					clsGlobals.Resources.DocumentExtension.Length);
			}
			
			return projectName;
		}

		/// <summary>
		/// Exits the App
		/// </summary>
		private bool doExit()
		{
			// Closing documents
			if (doFileCloseAll())
			{
				// Settings are saved only once every document has closed; when a prompt is
				// cancelled the method returns false and DefWndProc drops the close command.
				doSerializeSettings();
				Application.Exit();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Shows the preview with the main window's state and bounds. A null print document is
		/// reported as no printer installed. Errors from the preview dialog are caught without a
		/// message, and the document's PrintController is restored afterwards.
		/// </summary>
		private void doPrintPreview()
		{
			FrmDocument docChild = ActiveMdiChild as FrmDocument;
			if (docChild == null)
				return;

			PrintPreviewDialog dlg = new PrintPreviewDialog();
			dlg.Document = docChild.GetPrintDocument(true);
			
			if (dlg.Document != null)
			{
				dlg.WindowState = this.WindowState;
				dlg.StartPosition = FormStartPosition.Manual;
				dlg.Bounds = this.Bounds;

				// Mono's preview leaves its preview controller on the document, which would keep
				// a later File > Print from reaching the printer.
				PrintController printController = dlg.Document.PrintController;
				try
				{
					dlg.ShowDialog(this);
				}
				catch (Exception)
				{
				}
				dlg.Document.PrintController = printController;
			}
			else
			{
				MessageBox.Show(Strings.DeviceEditor_MsgBox_NoPrinterInstalled,
					clsGlobals.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}

		}

		/// <summary>
		/// Page setup works on the document obtained with false, whereas preview and print pass
		/// true, and is shown through PageSetupDialogHelper rather than ShowDialog.
		/// </summary>
		private void doPageSetup()
		{
			FrmDocument docChild = ActiveMdiChild as FrmDocument;
			if (docChild == null)
				return;

			//set up the page setup dialog to initialize the default setting
			PageSetupDialog dlg = new PageSetupDialog();
			
			//Hook up dialog to the document we're printing
			dlg.Document = docChild.GetPrintDocument(false);

			if (dlg.Document != null)
			{
				PageSetupDialogHelper.ShowDialog(dlg, this);
			}
			else
			{
				MessageBox.Show (Strings.DeviceEditor_MsgBox_NoPrinterInstalled,
								 clsGlobals.GetProductName (), MessageBoxButtons.OK,
								 MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Prints the active document after the print dialog. Copies of the printer and page
		/// settings are taken first and put back after printing or a print error, so dialog choices
		/// such as a page range do not stay on the document.
		/// </summary>
		private void doPrint()
		{
			FrmDocument frmDoc = ActiveMdiChild as FrmDocument;
			if (frmDoc == null)
				return;

			PrintDocument doc = frmDoc.GetPrintDocument(true);
			if (doc != null)
			{
				// Save PrinterSetting and PageSettings
				_printDialog.Document = doc;
				PrinterSettings printerSettings = (PrinterSettings) doc.PrinterSettings.Clone();
				PageSettings pageSettings = (PageSettings) doc.DefaultPageSettings.Clone();
				_printDialog.AllowSomePages = true;

				try
				{
					if (_printDialog.ShowDialog() != DialogResult.OK)
						return;

					_printDialog.Document.Print();
				}
				catch (Exception excpPrint)
				{
					MessageBox.Show(excpPrint.Message, clsGlobals.GetProductName(),
						MessageBoxButtons.OK, MessageBoxIcon.Information);
				}

				//
				// Reset together old printer settings
				//
				doc.DefaultPageSettings = pageSettings;
				doc.PrinterSettings = printerSettings;
			}
			else
			{
				MessageBox.Show(Strings.DeviceEditor_MsgBox_NoPrinterInstalled,
					clsGlobals.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		#endregion

		#region Edit Menu
		/// <summary>
		/// Edit commands forward to the current target and do nothing while none is set.
		/// </summary>
		private void doEditCut()
		{
			if (_copyPasteObj != null)
			{
				_copyPasteObj.Cut();
			}
		}

		private void doEditCopy()
		{
			if (_copyPasteObj != null)
			{
				_copyPasteObj.Copy();
			}
		}

		private void doEditPaste()
		{
			if (_copyPasteObj != null)
			{
				_copyPasteObj.Paste();
			}
		}

		private void doEditDelete()
		{
			if (_copyPasteObj != null)
			{
				_copyPasteObj.Delete();
			}
		}
		#endregion

		#region Window Menu

		/// <summary>
		/// Toggles visibility; doSetCheckState reads Visible to show the matching check mark in the
		/// View menu.
		/// </summary>
		private static void doManageToolBar (ToolStrip tb)
		{
			tb.Visible = !tb.Visible;
		}

		/// <summary>
		/// Rebuilds the Window-select submenu with one item per MDI child, labelled with an access
		/// key from 0 upward and the window title, and tagged 2000 plus the child index so
		/// doOnSelect can activate it. Returns false with an empty submenu when no child exists.
		/// Ids stay below the recent range at 2100 only while fewer than 100 children are open.
		/// </summary>
		private bool doAddWindowsMenu ()
		{
			_availableWindows.DropDownItems.Clear ();

			if (MdiChildren.Length <= 0)
			{
				return false;
			}

			// i is long, so i plus c_idWindowsList is boxed as a long, as onMenuSelect needs.
			for (long i = 0; i < MdiChildren.Length; i++)
			{
				Form tmp = MdiChildren[i];

				ToolStripMenuItem mnuItem = new ToolStripMenuItem(
					"&" + i + " " + tmp.Text,
					null,
					onMenuSelect,
					null);
				mnuItem.Tag = i + c_idWindowsList;
				mnuItem.Enabled = true;
				_availableWindows.DropDownItems.Add(mnuItem);
			}

			return true;
		}

		/// <summary>
		/// Moves strDoc to the front of the recent list, shifting entries down until the first free
		/// slot or the earlier copy of strDoc. With A, B, C and a free slot, adding C gives C, A,
		/// B; adding a new path to a full list drops the last entry. The match here is
		/// case-sensitive, unlike the open-file test in doLoadDoc.
		/// </summary>
		private void doAddRecentDoc (string strDoc)
		{
			string strTemp = strDoc;
			for (int i = 0; i <= _recentDocs.GetUpperBound (0); i++)
			{
				string strTemp2 = _recentDocs[i];
				_recentDocs[i] = strTemp;
				strTemp = strTemp2;
				if (strTemp.Length == 0)
				{
					break;
				}

				if (strTemp == strDoc)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Rebuilds the Recent submenu from the non-empty slots, with access keys numbered from 1
		/// by slot and tags of 2100 plus the slot index. Returns whether any item was added, which
		/// doCheckEnabled uses to enable the Recent entry.
		/// </summary>
		private bool doAddRecentMenu ()
		{
			_recentMenu.DropDownItems.Clear ();

			for (int i = _recentDocs.GetLowerBound (0); i <= _recentDocs.GetUpperBound (0); i++)
			{
				if (_recentDocs[i].Length > 0)
				{
					string strTemp = _recentDocs[i];
					// Shortens long paths around the last separator so the menu text stays near
					// c_RecentMenuLength. For an 80-char path with its last '\' at index 50: iLen
					// = 60-3-80+50 = 27, giving 27 chars + "..." + 30 chars = 60.
					if (strTemp.Length > c_RecentMenuLength)
					{
						int iLen, iPos;

						iPos = strTemp.LastIndexOf (Path.DirectorySeparatorChar);
						iLen = c_RecentMenuLength - 3 - strTemp.Length + iPos;
						// The prefix never drops below c_RecentMenuEndLength characters, so a very
						// long file name still keeps the first five characters of the path and the
						// label can exceed 60.
						iLen = Math.Max (iLen, c_RecentMenuEndLength);
						strTemp = strTemp.Substring (0, iLen) + "..." + strTemp.Substring (iPos);
					}

					ToolStripMenuItem mnuItem = new ToolStripMenuItem ("&" + (i + 1) + " " + strTemp, null, onMenuSelect, null);
					// int plus the long constant gives a long, so the boxed Tag unboxes correctly
					// in onMenuSelect.
					mnuItem.Tag = i + c_idRecentList;
					_recentMenu.DropDownItems.Add (mnuItem);
				}
			}

			return _recentMenu.DropDownItems.Count > 0;
		}

		#endregion

		#region Toolbars

		/// <summary>
		/// Refreshes the enabled state of every button on the five toolbars after document, close
		/// and copy/paste target changes; _toolbars must have been built by InitializeToolBars
		/// first.
		/// </summary>
		private void doUpdateAllToolBars ()
		{
			foreach (ToolStrip tbm in _toolbars)
			{
				doUpdateToolBar (tbm);
			}
		}

		private void doUpdateToolBar (ToolStrip ToolBar)
		{
			foreach (ToolStripItem tbi in ToolBar.Items)
			{
				// Only items with a Tag are evaluated; separators keep their state.
				if (tbi.Tag != null)
				{
					tbi.Enabled = doCheckEnabled ((long) tbi.Tag);
				}
			}
		}
		#endregion

		#region Zoom Menu
		/// <summary>
		/// Zoom commands act on the active document's segment editor and do nothing when no
		/// document or editor is active.
		/// </summary>
		private void doZoomNormal()
		{
			ctlSegmentEditor editor = getActiveSegmentEditor();
			if (editor != null)
			{
				editor.ZoomNoZoom();
			}
		}

		private void doZoomAll()
		{
			ctlSegmentEditor editor = getActiveSegmentEditor();
			if (editor != null)
			{
				editor.ZoomAll();
			}
		}

		private void doZoomIn ()
		{
			ctlSegmentEditor editor = getActiveSegmentEditor();
			if (editor != null)
			{
				editor.ZoomIn ();
			}
		}

		private void doZoomOut ()
		{
			ctlSegmentEditor editor = getActiveSegmentEditor();
			if (editor != null)
			{
				editor.ZoomOut ();
			}
		}

		private void doZoomOptimize()
		{
			ctlSegmentEditor editor = getActiveSegmentEditor();
			if (editor != null)
			{
				editor.ZoomOptimize();
			}
		}
		#endregion

		#region Help Menu

		/// <summary>
		/// Uses the help provider's namespace from the form resources; OpenHelpFile falls back to
		/// the manual file when it is empty.
		/// </summary>
		private void doHelpTopics ()
		{
			OpenHelpFile(this, _helpProvider.HelpNamespace);
		}

		private void doAbout()
		{
			frmAbout dlg = new frmAbout();
			dlg.ShowDialog(this);
		}
		#endregion

		private ctlSegmentEditor getActiveSegmentEditor()
		{
			// Returns null when the active child is not a document or its EditorView is null.
			FrmDocument docView = ActiveMdiChild as FrmDocument;
			if (docView == null)
				return null;

            return docView.EditorView?.SegmentEditor;
		}

		private void doSetCheckState (ToolStripMenuItem mc)
		{
			// Sets the check mark of the five toolbar toggles by their offset from c_idViewTBFile,
			// which needs ids 304 to 308 to be consecutive in toolbar order. Other items keep
			// their Checked state.
			long ID = (long) mc.Tag;

			if ((ID <= c_idViewTBHelp) && (ID >= c_idViewTBFile))
			{
				switch ((int) (ID - c_idViewTBFile))
				{
					case 0:
						mc.Checked = _fileToolBar.Visible;
						break;
					case 1:
						mc.Checked = _editToolBar.Visible;
						break;
					case 2:
						mc.Checked = _viewToolBar.Visible;
						break;
					case 3:
						mc.Checked = _windowToolBar.Visible;
						break;
					case 4:
						mc.Checked = _helpToolBar.Visible;
						break;
				}
			}
		}

		/// <summary>
		/// Mirrors one XML element into a registry key: each attribute becomes a string value, and
		/// each child element a subkey named by its position plus its name, such as 0WindowSettings
		/// or 3RecentDocument, whose default value holds the element name. The prefix keeps
		/// repeated element names apart and lets the reader restore their order by sorting subkey
		/// names.
		/// </summary>
		private static void doWriteSettingsToRegistry (RegistryKey regKey, XmlNode xmlN)
		{
			int i = 0;

			foreach (XmlNode xmlNA in xmlN.Attributes)
			{
				regKey.SetValue (xmlNA.Name, xmlNA.Value);
			}

			foreach (XmlNode xmlNC in xmlN.ChildNodes)
			{
				RegistryKey regKeyC = regKey.CreateSubKey (i + xmlNC.Name);
                // A subkey that cannot be created is skipped with its whole subtree, and i is not
                // advanced, so the next child takes that number.
                if (regKeyC == null) continue;
                regKeyC.SetValue("", xmlNC.Name);
				doWriteSettingsToRegistry (regKeyC, xmlNC);
				i++;
			}
		}

		/// <summary>
		/// Replaces the stored configuration: the XML is parsed from the start of the stream, the
		/// old Configuration subtree is deleted so sections no longer written disappear, and a key
		/// named after the root element is created and filled recursively.
		/// </summary>
		private static void doWriteSettingsToRegistry (MemoryStream dataStream)
		{
			XmlDocument configuration = new XmlDocument();
			dataStream.Seek (0, SeekOrigin.Begin);
			configuration.Load (dataStream);

			RegistryKey regKey = Registry.CurrentUser.OpenSubKey (clsGlobals.Resources.RegistrySettingsKey + @"\Configuration");
			if (regKey != null)
			{
				Registry.CurrentUser.DeleteSubKeyTree (clsGlobals.Resources.RegistrySettingsKey + @"\Configuration");
			}

		    RegistryKey settingsKey = Registry.CurrentUser.CreateSubKey (clsGlobals.Resources.RegistrySettingsKey);
		    regKey = settingsKey.CreateSubKey (configuration.DocumentElement.Name);
            if (regKey != null)
            {
                regKey.SetValue("", configuration.DocumentElement.Name);

                doWriteSettingsToRegistry(regKey, configuration.DocumentElement);
            }
		}

		private static void doReadSettingsFromRegistry (RegistryKey regKey, XmlTextWriter xmlOut)
		{
			// Rebuilds one XML element from a key: the default value gives the element name, and a
			// key whose name value is empty is skipped with its subtree. Named values become
			// attributes and subkeys become child elements; sorting puts the subkeys
			// 0RecentDocument to 7RecentDocument back in slot order.
			string strName = regKey.GetValue ("").ToString ();

			if (strName.Length == 0)
			{
				return;
			}

			xmlOut.WriteStartElement (strName);

			foreach (string strAttr in regKey.GetValueNames ())
			{
				if (strAttr.Length > 0)
				{
					xmlOut.WriteAttributeString (strAttr, regKey.GetValue (strAttr).ToString ());
				}
			}

			// Windows lists subkeys sorted by name, which keeps the index-prefixed recent files in
			// order; Mono's registry lists them unsorted, so they are sorted here.
			string[] subKeys = regKey.GetSubKeyNames ();
			Array.Sort (subKeys);
			foreach (string subKeyName in subKeys)
			{
				doReadSettingsFromRegistry (regKey.OpenSubKey (subKeyName), xmlOut);
			}

			xmlOut.WriteEndElement ();
		}

		private static MemoryStream doReadSettingsFromRegistry ()
		{
			// Reads the stored configuration back as an in-memory UTF-16 XML document positioned
			// at its start, or returns null when the settings key or its Configuration subkey does
			// not exist, as on a first start.
			RegistryKey regKey = Registry.CurrentUser.OpenSubKey (clsGlobals.Resources.RegistrySettingsKey);
            regKey = regKey?.OpenSubKey(c_CFGRoot);
            if (regKey == null)
			{
				return null;
			}

		    MemoryStream configuration = new MemoryStream ();
			XmlTextWriter xmlOut = new XmlTextWriter (configuration, Encoding.Unicode)
									   {
										   Formatting = Formatting.Indented
									   };
			xmlOut.WriteStartDocument ();

			doReadSettingsFromRegistry (regKey, xmlOut);

			xmlOut.WriteEndDocument ();
			xmlOut.Flush ();

			configuration.Seek (0, SeekOrigin.Begin);
			return configuration;
		}

		private void doSerializeSettings ()
		{
			// Builds the whole configuration as XML in memory: a Configuration root with
			// FormatVersion 1 and the window, recent-document, toolbar and program-settings
			// sections in that order, which also fixes the index prefixes of their registry
			// subkeys.
			MemoryStream configuration = new MemoryStream ();
			XmlTextWriter xmlOut = new XmlTextWriter (configuration, Encoding.Unicode)
									   {
										   Formatting = Formatting.Indented
									   };
			xmlOut.WriteStartDocument ();
			xmlOut.WriteStartElement (c_CFGRoot);
			xmlOut.WriteAttributeString (c_CFGFormatVersion, "1");

			doSerializeWindowSettings (xmlOut);
			doSerializeRecentDocuments (xmlOut);
			doSerializeToolbarSettings (xmlOut);
			doSerializeProgramSettings (xmlOut);

			xmlOut.WriteEndElement ();
			xmlOut.WriteEndDocument ();
			xmlOut.Flush ();

			// The writer has been flushed, so the stream holds the complete document;
			// doWriteSettingsToRegistry rewinds it before parsing.
			doWriteSettingsToRegistry (configuration);

			xmlOut.Close ();
		}

		/// <summary>
		/// Stores the window state as its integer value, the bounds, and the docking manager's
		/// saved layout as Base64 text so it fits in a string attribute.
		/// </summary>
		private void doSerializeWindowSettings (XmlTextWriter xmlOut)
		{
			MemoryStream docking = new MemoryStream ();
			_dockManager.SaveLayout (docking);

			xmlOut.WriteStartElement (c_CFGWindowSettings);
			xmlOut.WriteAttributeString (c_CFGFormatVersion, "1");
			xmlOut.WriteAttributeString (c_CFGWindowState, ((int) WindowState).ToString ());
			xmlOut.WriteAttributeString (c_CFGLeft, Left.ToString ());
			xmlOut.WriteAttributeString (c_CFGTop, Top.ToString ());
			xmlOut.WriteAttributeString (c_CFGWidth, Width.ToString ());
			xmlOut.WriteAttributeString (c_CFGHeight, Height.ToString ());
			xmlOut.WriteAttributeString (c_CFGDockingConfig, Convert.ToBase64String (docking.ToArray ()));
			xmlOut.WriteEndElement ();
			docking.Flush ();
			docking.Close ();
		}

		private void doSerializeRecentDocuments (XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement (c_CFGRecentDocuments);
			xmlOut.WriteAttributeString (c_CFGFormatVersion, "1");
			// All eight slots are written, empty ones included, with NOE recording the slot count;
			// the reader drops empty names and files that no longer exist.
			xmlOut.WriteAttributeString (c_CFGNOE, c_recentDocsNum.ToString ());

			for (int i = 0; i < c_recentDocsNum; i++)
			{
				xmlOut.WriteStartElement (c_CFGRecentDocument);
				xmlOut.WriteAttributeString (c_CFGName, _recentDocs[i]);
				xmlOut.WriteEndElement ();
			}

			xmlOut.WriteEndElement ();
		}

		/// <summary>
		/// Records the panel size and each toolbar's Left and Top under an element named after the
		/// toolbar, which doDeserializeToolbarSettings matches against the toolbar names.
		/// </summary>
		private void doSerializeToolbarSettings (XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement (c_CFGToolBars);
			xmlOut.WriteAttributeString (c_CFGHeight, toolStripPanel.Height.ToString ());
			xmlOut.WriteAttributeString (c_CFGWidth, toolStripPanel.Width.ToString ());

			foreach (ToolStrip ToolBar in _toolbars)
			{
				xmlOut.WriteStartElement (ToolBar.Name);
				xmlOut.WriteAttributeString (c_CFGLeft, ToolBar.Left.ToString ());
				xmlOut.WriteAttributeString (c_CFGTop, ToolBar.Top.ToString ());
				xmlOut.WriteEndElement ();
			}

			xmlOut.WriteEndElement ();
		}

		/// <summary>
		/// Enum values are written by name and parsed back case-insensitively.
		/// </summary>
		private static void doSerializeProgramSettings (XmlTextWriter xmlOut)
		{
			xmlOut.WriteStartElement (c_AppSettings);
			xmlOut.WriteAttributeString (c_Measures, clsGlobals.Measures.ToString ());
            xmlOut.WriteAttributeString(c_TemperatureUnit, clsGlobals.TemperatureUnit.ToString());
			xmlOut.WriteEndElement ();
		}

		/// <summary>
		/// Restores settings from the registry. The XPath literals must match the element names
		/// written from the serializer constants. On any exception the stream is closed and the
		/// method returns at once, skipping the remaining sections and the toolbar loop below.
		/// </summary>
		private void doDeserializeSettings ()
		{
			MemoryStream configuration = doReadSettingsFromRegistry ();
			if (configuration != null)
			{
				try
				{
					XmlTextReader txtIn = new XmlTextReader (configuration);
					XmlDocument xmlDoc = new XmlDocument ();
					xmlDoc.Load (txtIn);

					XmlNode xmlN = xmlDoc.SelectSingleNode ("Configuration/WindowSettings");
					if (xmlN != null)
						doDeserializeWindowSettings (xmlN);

					xmlN = xmlDoc.SelectSingleNode ("Configuration/RecentDocuments");
					if (xmlN != null)
						doDeserializeRecentDocuments (xmlN);

					xmlN = xmlDoc.SelectSingleNode ("Configuration/Toolbars");
					if (xmlN != null)
						doDeserializeToolbarSettings (xmlN);

					xmlN = xmlDoc.SelectSingleNode ("Configuration/Settings");
					if (xmlN != null)
						doDeserializeProgramSettings (xmlN);
				}
				catch
				{
					configuration.Flush ();
					configuration.Close ();
					return;
				}
				configuration.Flush ();
				configuration.Close ();
			}

			// Every toolbar not already placed from saved positions, such as when none were stored
			// or two shared the same Left, is joined to row index 2 of the panel, walking
			// _toolbars from last to first.
			for (int i = _toolbars.Length; i > 0; i--)
			{
				ToolStrip ToolBar = _toolbars[i - 1];
				if (!toolStripPanel.Contains(ToolBar))
				{
					this.toolStripPanel.Join (ToolBar, 2);
				}
			}
		}

		/// <summary>
		/// Applies the saved window state, and the saved bounds only when all four values are
		/// positive and the state is Normal, so a window saved at Left 0 or while maximized keeps
		/// its default bounds. Missing attributes or unparsable numbers throw and end the restore
		/// in doDeserializeSettings.
		/// </summary>
		private void doDeserializeWindowSettings (XmlNode xmlIn)
		{
			WindowState = (FormWindowState) Convert.ToInt32 (xmlIn.Attributes[c_CFGWindowState].Value);

			int iLeft = Convert.ToInt32 (xmlIn.Attributes[c_CFGLeft].Value);
			int iTop = Convert.ToInt32 (xmlIn.Attributes[c_CFGTop].Value);
			int iWidth = Convert.ToInt32 (xmlIn.Attributes[c_CFGWidth].Value);
			int iHeight = Convert.ToInt32 (xmlIn.Attributes[c_CFGHeight].Value);

			if ((iLeft > 0) && (iTop > 0) && (iWidth > 0) && (iHeight > 0) && (WindowState == FormWindowState.Normal))
			{
				SetBounds (iLeft, iTop, iWidth, iHeight);
				StartPosition = FormStartPosition.Manual;
			}

			// Restores the docking layout saved as Base64; the tool windows from
			// InitializeDockPannels must already exist.
			byte[] docking = Convert.FromBase64String (xmlIn.Attributes[c_CFGDockingConfig].Value);

			MemoryStream buffDocking = new MemoryStream (docking);
			_dockManager.LoadLayout (buffDocking);
			buffDocking.Flush ();
			buffDocking.Close ();
		}

		/// <summary>
		/// Clears all slots and refills them in stored order with only the paths that still exist
		/// as files, packed to the front: A, a missing file and C become A, C and free slots.
		/// Stored empty names fail File.Exists and are dropped too.
		/// </summary>
		private void doDeserializeRecentDocuments (XmlNode xmlIn)
		{
			int iIndex = 0;

			for (int i = 0; i < _recentDocs.Length; i++)
			{
				_recentDocs[i] = string.Empty;
			}
			XmlNodeList xmlList = xmlIn.SelectNodes (c_CFGRecentDocument);
			foreach (XmlNode xmlN in xmlList)
			{
				string strDoc = xmlN.Attributes[c_CFGName].Value;

				if (File.Exists (strDoc))
				{
					_recentDocs[iIndex++] = strDoc;
				}
			}
		}

		/// <summary>
		/// Restores the panel size, then joins toolbars to the panel in order of saved Left. The
		/// SortedList is keyed by Left, so of two toolbars saved with the same Left only the later
		/// element is kept and the other is left to the fallback loop in doDeserializeSettings.
		/// Toolbars with a negative Left or Top are not joined here.
		/// </summary>
		private void doDeserializeToolbarSettings (XmlNode xmlIn)
		{
			string strTemp = xmlIn.Attributes[c_CFGHeight].Value;
			if (strTemp != null)
			{
				toolStripPanel.Height = Int32.Parse (strTemp);
			}

			strTemp = xmlIn.Attributes[c_CFGWidth].Value;
			if (strTemp != null)
			{
				toolStripPanel.Width = Int32.Parse (strTemp);
			}
            
			SortedList list = new SortedList ();
			foreach (XmlNode xmlN in xmlIn.ChildNodes)
			{
				int iLeft = Convert.ToInt32 (xmlN.Attributes[c_CFGLeft].Value);
				list[iLeft] = xmlN;
			}

			foreach (XmlNode xmlN in list.Values)
			{
				foreach (ToolStrip ToolBar in _toolbars)
				{
					if (ToolBar.Name == xmlN.Name)
					{
						int iLeft = Convert.ToInt32 (xmlN.Attributes[c_CFGLeft].Value);
						int iTop = Convert.ToInt32 (xmlN.Attributes[c_CFGTop].Value);

						if ((iLeft > -1) && (iTop > -1))
						{
							toolStripPanel.Join (ToolBar, iLeft, iTop);
						}
					}
				}
			}

			toolStripPanel.ResumeLayout ();
		}

		/// <summary>
		/// Parses Measures and TemperatureUnit case-insensitively; a missing attribute leaves the
		/// current value, and a value that names no enum member falls back to Metric or Celsius.
		/// </summary>
		private static void doDeserializeProgramSettings (XmlNode xmlIn)
		{
			if ((xmlIn != null) && (xmlIn.Attributes[c_Measures] != null))
			{
				string strValue = xmlIn.Attributes[c_Measures].Value;

				try
				{
					clsGlobals.Measures = (clsGlobals.enumMeasures) Enum.Parse (typeof (clsGlobals.enumMeasures), strValue, true);
				}
				catch (Exception)
				{
					clsGlobals.Measures = clsGlobals.enumMeasures.Metric;
				}
			}

			if ((xmlIn != null) && (xmlIn.Attributes[c_TemperatureUnit] != null))
			{
				string strValue = xmlIn.Attributes[c_TemperatureUnit].Value;

				try
				{
                    clsGlobals.TemperatureUnit = (clsGlobals.enumTemperatureUnits)Enum.Parse(typeof(clsGlobals.enumTemperatureUnits), strValue, true);
                }
				catch (Exception)
				{
                    clsGlobals.TemperatureUnit = clsGlobals.enumTemperatureUnits.Celsius;
                }
			}
		}

		/// <summary>
		/// Reads VerboseMode from a Settings subkey directly under the settings key, apart from the
		/// Configuration tree; a nonzero number enables it, an unconvertible value disables it, and
		/// a missing key or value leaves it unchanged.
		/// </summary>
		private static void doReadApplicationSettings ()
		{
			RegistryKey regKey = Registry.CurrentUser.OpenSubKey (clsGlobals.Resources.RegistrySettingsKey);
		    regKey = regKey?.OpenSubKey(c_AppSettings);
		    if (regKey == null)
			{
				return;
			}

		    object value = regKey.GetValue (c_VerboseMode);
			if (value != null)
			{
			    try
			    {
			        clsGlobals.VerboseMode = (Convert.ToInt32(value) != 0);
			    }
			    catch
			    {
			        clsGlobals.VerboseMode = false;
			    }
			}
		}

		/// <summary>
		/// Rebuilds the unit conversion table from scratch: m maps to ft when Measures is English,
		/// or System while the Windows iMeasure value is 1, and °C maps to F for Fahrenheit. A
		/// missing iMeasure converts from null to 0 and counts as metric; a read error is reported
		/// and also treated as metric.
		/// </summary>
		private static void SetMeasuresSystem ()
		{
			clsGlobals.DictConversionUnit.Clear ();

			int imperial = 0;
			try
			{
			    RegistryKey regSection = Registry.CurrentUser.OpenSubKey(c_ControlPanelInternational);
			    if (regSection != null)
			    {
			        imperial = Convert.ToInt32(regSection.GetValue(c_CPIntMeasures));
			    }
			}
			catch
			{
				MessageBox.Show(Strings.MessageBox_Error_SetMeasuresSystem, 
					clsGlobals.GetProductName(),MessageBoxButtons.OK, MessageBoxIcon.Error); 
			}

			if ((clsGlobals.Measures == clsGlobals.enumMeasures.English) ||
				((clsGlobals.Measures == clsGlobals.enumMeasures.System) && (imperial == 1))
				)
			{
				clsGlobals.DictConversionUnit["m"] = "ft";
			}

			if (clsGlobals.TemperatureUnit == clsGlobals.enumTemperatureUnits.Fahrenheit)
			{
				clsGlobals.DictConversionUnit["°C"] = "F";
			}
		}

		#endregion

		/// <summary>
		/// After the catalog editor saves, the catalog is reloaded and the tree panel rebuilt;
		/// _splash is null by then, so no splash text is sent.
		/// </summary>
		private void CatalogEditorOnSaveCompleted ()
		{
			LoadCfgData();
		}

		#endregion

		#region Constants

		// Menu IDs
		private const long c_idFile_ = 101;
		private const long c_idFile_End = 110;
		/// <summary>
		/// Command ids stored in menu and toolbar Tags; they must stay long, since handlers unbox
		/// Tag as long, and below 2000, where the generated window-list ids begin.
		/// </summary>
		private const long c_idFileNew = 101;
		private const long c_idFileOpen = 102;
		private const long c_idFileClose = 103;
		private const long c_idFileSave = 104;
		private const long c_idFileSaveAs = 105;
		private const long c_idFileSaveAll = 106;
		private const long c_idFilePageSetup = 107;
		private const long c_idFilePrintPreview = 108;
		private const long c_idFilePrint = 109;
		private const long c_idFileExit = 110;
		private const long c_idFileExport = 111;
		private const long c_idFileExportEditor = 112;
		private const long c_idFileExportReport = 113;
		private const long c_idFileRecent = 114;

		private const long c_idEdit_ = 201;
		private const long c_idEditCut = 201;
		private const long c_idEditCopy = 202;
		private const long c_idEditPaste = 203;
		private const long c_idEditDelete = 204;
		private const long c_idEditCopyImage = 205;

		private const int c_BIdViewTree = 0;
		private const int c_BIdViewProperties = 1;
		private const int c_BIdViewErrorLog = 2;

		private const long c_idView_ = 301;
		private const long c_idView_End = 303;
		private const long c_idViewTree = 301;
		private const long c_idViewProperties = 302;
		private const long c_idViewErrorLog = 303;
		/// <summary>
		/// Ids 304 to 308 must stay consecutive and in toolbar order for the offset switch in
		/// doSetCheckState.
		/// </summary>
		private const long c_idViewTBFile = 304;
		private const long c_idViewTBEdit = 305;
		private const long c_idViewTBView = 306;
		private const long c_idViewTBWindow = 307;
		private const long c_idViewTBHelp = 308;
		private const long c_idViewOptions = 309;
		private const long c_idViewDeviceCatalogEditor = 310;
		private const long c_idViewSettings = 311;

		private const long c_idZoom_ = 501;
		private const long c_idZoomNormal = 501;
		private const long c_idZoomIn = 503;
		private const long c_idZoomOut = 504;
		private const long c_idZoomOpt = 505;
		private const long c_idZoomAll = 502;

		private const int c_BIdWindowCascade = 0;
		private const int c_BIdWindowTileH = 1;
		private const int c_BIdWindowTileV = 2;
		private const int c_BIdWindowSelect = 3;

		private const long c_idWindow_ = 401;
		private const long c_idWindowCascade = 401;
		private const long c_idWindowTileH = 402;
		private const long c_idWindowTileV = 403;
		private const long c_idWindowSelect = 404;

		private const int c_BIdHelpHelpTopics = 0;
		private const int c_BIdHelpAbout = 2;

		private const long c_idHelp_ = 1001;
		private const long c_idHelpHelpTopics = 1001;
		private const long c_idHelpAbout = 1003;

		// Toolbar IDs
		private const string c_FileTB = "FileTB";
		/// <summary>
		/// These names become the toolbars' Name values and the element names in the saved toolbar
		/// section, so renaming one loses its saved position.
		/// </summary>
		private const string c_EditTB = "EditTB";
		private const string c_ViewTB = "ViewTB";
		private const string c_WindowTB = "WindowTB";
		private const string c_HelpTB = "HelpTB";

		// Panel IDs
		private const int c_BIdTreeView = 0;
		private const int c_BIdPropteryView = 1;
		private const int c_BIdErrorLogError = 2;

		// Registry entries
		private const string c_AppSettings = "Settings";
		/// <summary>
		/// Value and key names used in the registry; c_AppSettings also names the program-settings
		/// element inside Configuration.
		/// </summary>
		private const string c_TemperatureUnit = "TemperatureUnit";
		private const string c_Measures = "Measures";
		private const string c_VerboseMode = "VerboseMode";

		// Configuration entries
		private const string c_CFGRoot = "Configuration";
		/// <summary>
		/// Element and attribute names of the configuration XML, which also become registry value
		/// and subkey names, so after renaming one the value stored under the old name is no longer
		/// found.
		/// </summary>
		private const string c_CFGDockingConfig = "DockingConfig";
		private const string c_CFGFormatVersion = "FormatVersion";
		private const string c_CFGName = "Name";
		private const string c_CFGWindowSettings = "WindowSettings";
		private const string c_CFGWindowState = "WindowState";
		private const string c_CFGLeft = "Left";
		private const string c_CFGTop = "Top";
		private const string c_CFGWidth = "Width";
		private const string c_CFGHeight = "Height";
		private const string c_CFGRecentDocuments = "RecentDocuments";
		private const string c_CFGNOE = "NOE";
		private const string c_CFGRecentDocument = "RecentDocument";
		private const string c_CFGToolBars = "Toolbars";

		// Control panel
		private const string c_ControlPanelInternational = @"Control Panel\International";
		/// <summary>
		/// Windows keeps the measurement system under Control Panel\International as iMeasure, 0
		/// for metric and 1 for US units.
		/// </summary>
		private const string c_CPIntMeasures = "iMeasure";

		// Recent documents menu
		private const int c_RecentMenuLength = 60;
		/// <summary>
		/// c_RecentMenuLength is the target label length for shortened recent paths;
		/// c_RecentMenuEndLength is the least number of leading characters kept.
		/// </summary>
		private const int c_RecentMenuEndLength = 5;

		#endregion

		#region ComponentDesigner generated code
		private System.Windows.Forms.HelpProvider _helpProvider;
		private System.Windows.Forms.StatusBar _statusBar;
		private System.Windows.Forms.StatusBarPanel _statusBarPanelDescr;
		private System.Windows.Forms.StatusBarPanel _statusBarPanelDetail;
		private System.Windows.Forms.StatusBarPanel _checkerStatus;
		private System.Windows.Forms.SaveFileDialog _saveFileDialog;
		private System.Windows.Forms.OpenFileDialog _openFileDialog;
		#endregion

		#region private/protected data

		/// <summary>
		/// Shared fonts rebuilt by SetGuiFonts; being static, all windows read the same instances.
		/// </summary>
		private static Font _noteFont;
		private static Font _stdFont;
		private static Font _largeFont;
		private static Font _boldFont;

		private const int c_InstanceLoad = 1;
		/// <summary>
		/// Number of recent-document slots, used by the constructor, the serializer and the
		/// deserializer loops.
		/// </summary>
		private const int c_recentDocsNum = 8;

	    private ToolStrip _fileToolBar;
		private ToolStrip _editToolBar;
		private ToolStrip _viewToolBar;
		private ToolStrip _windowToolBar;
		private ToolStrip _helpToolBar;
		/// <summary>
		/// All five toolbars, in the order used for enabling, serializing and the fallback
		/// placement loop.
		/// </summary>
		private ToolStrip[] _toolbars;

		private	DockLayoutManager _dockManager;
		private	ctlTreeViewManager _treeView;
		private ctlPropertyView _propertyView;
		private ctlErrorLog _errorLog;
		/// <summary>
		/// Refers to the catalog editor only while the modal dialog in ShowDeviceCatalogEditor is
		/// open.
		/// </summary>
		private CatalogEditor _catalogEditor;
		/// <summary>
		/// Recent paths, most recent first, with empty strings marking free slots at the end; also
		/// passed to frmStart.
		/// </summary>
		private readonly string[] _recentDocs;
		/// <summary>
		/// Non-null only during frmMain_Load; LoadCfgData checks it before sending status text.
		/// </summary>
		private frmSplash _splash;

		private string _titleApp;

		/// <summary>
		/// Kept from InitializeMenus for the refreshes in SetCopyPasteObject, doAddRecentMenu and
		/// doAddWindowsMenu.
		/// </summary>
		private ToolStripMenuItem _editMenu;
		private ToolStripMenuItem _recentMenu;
		private ToolStripMenuItem _availableWindows;

		private IContainer components;

		/// <summary>
		/// Base ids of the generated window-list and recent-list items; doOnSelect tests the recent
		/// base first because it lies above the window base.
		/// </summary>
		private const long c_idWindowsList = 2000;
		private const long c_idRecentList = 2100;

		/// <summary>
		/// Counter for untitled document names; it is never reset, so names keep rising during a
		/// session.
		/// </summary>
		private long _newDocCount;
		/// <summary>
		/// Current Edit target set by SetCopyPasteObject and cleared when documents close; while
		/// null the Edit commands are disabled.
		/// </summary>
		private ICopyPaste _copyPasteObj;
		/// <summary>
		/// Set only while doFileCloseAll closes the windows, suppressing the per-window save
		/// prompt.
		/// </summary>
		private bool _bDontCheckSave;

		/// <summary>
		/// Index into ImagesCheckerIcons for the status bar, -1 for no icon; see ShowCheckState.
		/// </summary>
		private int _currentCheckStateIcon;
		private PrintDialog _printDialog;
		private ImageList imgDeviceCatalgEditor;
		private ImageList imgSettings;
		private SaveFileDialog _exportFileDialog;
		private ToolStripPanel toolStripPanel;
		private MenuStrip _topMenu;

	    #endregion
	}
}
