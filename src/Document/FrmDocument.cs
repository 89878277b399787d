/*
 * Document window for one project, owning its project data, an editor view and a report view on
 * two tabs, and a print document. The constructor creates the project data, then builds the
 * controls, subscribes to data changes so the title bar stays current, and wires the views to this
 * form. While this form is the globally current document, a 250 ms timer asks the project data to
 * run its checker, pausing while a device is being moved. Closing the form tears down the editor,
 * the data and the print document once.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

using SegPlan.Resources;
using SegPlan.SegmentEditor;
using SegPlan.Printing;

namespace SegPlan.Document
{
	/// <summary>
	/// Summary description for FrmDocument.
	/// </summary>
	public sealed class FrmDocument : System.Windows.Forms.Form
	{
        private System.Windows.Forms.HelpProvider _helpProvider;
        private System.Windows.Forms.ToolTip _toolTip;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Set by the first Closed event so the teardown in frmDocument_Closed runs at most once;
        /// Destroyed exposes it.
        /// </summary>
        private bool               _bDestroyed = false;
        private readonly clsProjectData _projectData;
        private System.Windows.Forms.Timer _timerCheck;
        private Xceed.SmartUI.Controls.TabStrip.SmartTabStrip _tabStrip;
        private Xceed.SmartUI.Controls.TabStrip.Tab        _tabEditor;
        private Xceed.SmartUI.Controls.TabStrip.Tab        _tabReport;
        private System.Windows.Forms.Panel                 _panelEditor;
        private System.Windows.Forms.Panel                 _panelReport;
        private ctlProjectReport                           _reportView;
        private ctlEditorView                              _editorView;

        private clsPrintRtfDoc                             _printDoc;

        /// <summary>
        /// Image indexes into clsGlobals.ImagesDocView for the two tabs.
        /// </summary>
        private const int BID_EditorView = 0;
        private const int BID_ReportView = 2;

        public FrmDocument(string projectName)
        {
            Xceed.SmartUI.Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";		

            _projectData = new clsProjectData();
            _projectData.ProjectName = projectName;
            InternalConstruct();
        }
    
        /// <summary>
        /// InitializeComponent must run first, because InitializeViews uses the editor view and tab
        /// strip it creates.
        /// </summary>
        private void InternalConstruct()
        {
            InitializeComponent();
            
            _projectData.OnProjectDataChange +=new ProjectDataDelegate(OnProjectDataChanged);
            _projectData.AttachToForm(this);

            _printDoc = new clsPrintRtfDoc();
            InitializeViews();	
        }
    
        #region Windows Form Designer generated code

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmDocument));
            this._helpProvider = new System.Windows.Forms.HelpProvider();
            this._panelReport = new System.Windows.Forms.Panel();
            this._reportView = new SegPlan.Document.ctlProjectReport();
            this._toolTip = new System.Windows.Forms.ToolTip(this.components);
            this._timerCheck = new System.Windows.Forms.Timer(this.components);
            this._tabStrip = new Xceed.SmartUI.Controls.TabStrip.SmartTabStrip(this.components);
            this._tabEditor = new Xceed.SmartUI.Controls.TabStrip.Tab("_tabEditor");
            this._tabReport = new Xceed.SmartUI.Controls.TabStrip.Tab("_tabReport");
            this._panelEditor = new System.Windows.Forms.Panel();
            this._editorView = new SegPlan.Document.ctlEditorView();
            this._panelReport.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._tabStrip)).BeginInit();
            this._panelEditor.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panelReport
            // 
            this._panelReport.Controls.Add(this._reportView);
            resources.ApplyResources(this._panelReport, "_panelReport");
            this._panelReport.Name = "_panelReport";
            this._helpProvider.SetShowHelp(this._panelReport, ((bool)(resources.GetObject("_panelReport.ShowHelp"))));
            // 
            // _reportView
            // 
            resources.ApplyResources(this._reportView, "_reportView");
            this._reportView.Dock = System.Windows.Forms.DockStyle.Fill;
            this._reportView.Name = "_reportView";
            this._reportView.RTFReport = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1031{\\fonttbl{\\f0\\fnil\\fcharset0 Micros" +
                "oft Sans Serif;}}\r\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
            // 
            // _timerCheck
            // 
            this._timerCheck.Enabled = true;
            this._timerCheck.Interval = 250;
            this._timerCheck.Tick += new System.EventHandler(this.timerCheck_Tick);
            // 
            // _tabStrip
            // 
            resources.ApplyResources(this._tabStrip, "_tabStrip");
            this._tabStrip.Items.AddRange(new Xceed.SmartUI.SmartItem[] {
            this._tabEditor,
            this._tabReport});
            this._tabStrip.Name = "_tabStrip";
            this._tabStrip.SelectedItemChanged += new System.EventHandler(this.tabStrip_SelectedItemChanged);
            // 
            // _tabEditor
            // 
            this._tabEditor.Name = "tab1";
            resources.ApplyResources(this._tabEditor, "_tabEditor");
            // 
            // _tabReport
            // 
            this._tabReport.Name = "tab2";
            resources.ApplyResources(this._tabReport, "_tabReport");
            // 
            // _panelEditor
            // 
            this._panelEditor.Controls.Add(this._editorView);
            resources.ApplyResources(this._panelEditor, "_panelEditor");
            this._panelEditor.Name = "_panelEditor";
            // 
            // _editorView
            // 
            this._editorView.AllowDrop = true;
            resources.ApplyResources(this._editorView, "_editorView");
            this._editorView.Name = "_editorView";
            // 
            // FrmDocument
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this._panelEditor);
            this.Controls.Add(this._tabStrip);
            this.Controls.Add(this._panelReport);
            this._helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this._helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
            this.KeyPreview = true;
            this.Name = "FrmDocument";
            this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this._toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
            this.Closed += new System.EventHandler(this.frmDocument_Closed);
            this._panelReport.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._tabStrip)).EndInit();
            this._panelEditor.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    
        private void InitializeViews()
        {
            _editorView.SegmentEditor.AttachToForm(this);
            _tabStrip.ItemsImageList = clsGlobals.ImagesDocView;   
    
            _tabEditor.Text  = Strings.pageEditorView_text;
            _tabEditor.ImageIndex = BID_EditorView;
            _tabReport.Text  = Strings.pageReportView_text;
            _tabReport.ImageIndex = BID_ReportView;
        }

		public ctlEditorView EditorView
		{
            get{return _editorView;} 
		}    
		public ctlProjectReport ReportView
		{
            get{return _reportView;} 
		}
        public bool Destroyed
        {
            get{return _bDestroyed;} 
        }
        
        /// <summary>
        /// Hides Form.Show rather than overriding it, so the title is refreshed only when Show is
        /// called through a FrmDocument reference.
        /// </summary>
        public new void Show()
        {
            DoUpdateTitle();
            base.Show();
        }
    
        /// <summary>
        /// Making this the current document is what lets timerCheck_Tick run the checker for it.
        /// </summary>
        public void ActivateDocument()
        {
            clsGlobals.CurrentEditDocument = this;
            _projectData.ActivateViews();
        }

        public void AddNewDevice(XmlNode devNode)
        {
            _editorView.SegmentEditor.AddDevice(devNode);
        }

        /// <summary>
        /// Returns null when no printer is installed. Otherwise it builds a frmPreparePrint from
        /// the data, the views and _printDoc, keeps no reference to it, and returns the same
        /// _printDoc on every call.
        /// </summary>
        public System.Drawing.Printing.PrintDocument GetPrintDocument(bool calculatePages)
        {
            if(System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count > 0)
            {
                new frmPreparePrint(_projectData, _printDoc, _editorView, _reportView, calculatePages);
                return _printDoc;
            }
            else
            {
                return null;
            }
        }

        public clsProjectData ProjectData
        {
            get{return _projectData;}
        }

        private void OnProjectDataChanged(clsProjectData theData, enumPDEventType idEType)
        {
            DoUpdateTitle();
        }

        /// <summary>
        /// The global reference is cleared only if it still points here, so closing a background
        /// document leaves another current document in place.
        /// </summary>
        private void frmDocument_Closed(object sender, System.EventArgs e)
        {
            if(object.Equals(clsGlobals.CurrentEditDocument, this))
            {
                clsGlobals.CurrentEditDocument = null;
            }
            if(!_bDestroyed)
            {
                _editorView.SegmentEditor.PrepareDelete();
                _projectData.PrepareDelete();
                _printDoc.PrepareDelete();            
                _bDestroyed = true;
            }
        }

        /// <summary>
        /// Fires every 250 ms but acts only for the current document, and not while a device is on
        /// the move in the editor.
        /// </summary>
        private void timerCheck_Tick(object sender, System.EventArgs e)
        {
            if(object.Equals(clsGlobals.CurrentEditDocument, this)
                && !(_editorView.SegmentEditor.DeviceOnMove))
            {
                _projectData.TriggerChecker();
            }
        }

        /// <summary>
        /// Both panels stay in Controls and the chosen one is raised in the z-order. Any selection
        /// other than the editor tab shows the report.
        /// </summary>
        private void tabStrip_SelectedItemChanged(object sender, System.EventArgs e)
        {
            if (_tabStrip.SelectedItem == _tabEditor)
            {
                _panelEditor.BringToFront();
                return;
            }
            _panelReport.BringToFront();
        }

        /// <summary>
        /// An unsaved project named Plan gets the title Plan*, and a clean one shows just Plan.
        /// </summary>
        private void DoUpdateTitle()
        {
            bool bDirty = _projectData.IsDirty;
            string strFileName = _projectData.ProjectName ;

            Text = bDirty ? strFileName + "*" : strFileName ;
        }
    }
}
