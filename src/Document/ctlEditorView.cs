/*
 * User control hosting the segment editor inside a bordered panel, with a toolbar of zoom and
 * add-note buttons. The buttons are built at Load, and only outside design mode, so their fields
 * are null until then. All the buttons share one click handler, which identifies the sender and
 * calls the matching zoom or AddNote method on the editor. The add-note button stays checked until
 * the editor raises AddNoteFinished. AttachToForm and PrepareDelete just forward to the editor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Ko=SegPlan.Resources.Strings;
//-----
//---------------------------------------
namespace SegPlan.Document
{
	/// <summary>
	/// Summary description for ctlEditorView.
	/// </summary>

	public class ctlEditorView : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Panel _panel;
		private SegPlan.SegmentEditor.ctlSegmentEditor _segmentEditor;
		private System.Windows.Forms.ImageList _imageList;
		private System.Windows.Forms.HelpProvider helpProvider1;
		private System.Windows.Forms.ToolStrip _toolBarEx;
		private System.Windows.Forms.ToolStripButton _tbbZoomNormal;
		private System.Windows.Forms.ToolStripButton _tbbZoomAll;
		private System.Windows.Forms.ToolStripButton _tbbZoomPlus;
		private System.Windows.Forms.ToolStripButton _tbbZoomMinus;
		private System.Windows.Forms.ToolStripButton _tbbZoomOptimize;
		private System.Windows.Forms.ToolStripButton _tbbAddNote;
    
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Indexes into clsGlobals.ImagesZoom for the five zoom buttons.
        /// </summary>
        private const int CBID_ZoomLevel = 0;
        private const int CBID_ZoomAll   = 1;
        private const int CBID_ZoomPlus  = 2;
        private const int CBID_ZoomMinus = 3;
        private const int CBID_ZoomOpt   = 4;
        /// <summary>
        /// Index into this control's own _imageList, not ImagesZoom, hence the repeated 0.
        /// </summary>
        private const int CBID_AddNote   = 0;
        
        public ctlEditorView()
        {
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
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlEditorView));
            this._panel = new System.Windows.Forms.Panel();
            this._segmentEditor = new SegPlan.SegmentEditor.ctlSegmentEditor();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this._toolBarEx = new System.Windows.Forms.ToolStrip();
            this._panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // _panel
            // 
            this._panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this._panel.Controls.Add(this._segmentEditor);
            resources.ApplyResources(this._panel, "_panel");
            this._panel.Name = "_panel";
            this.helpProvider1.SetShowHelp(this._panel, ((bool)(resources.GetObject("_panel.ShowHelp"))));
            // 
            // _segmentEditor
            // 
            this._segmentEditor.AllowDrop = true;
            resources.ApplyResources(this._segmentEditor, "_segmentEditor");
            this._segmentEditor.BackColor = System.Drawing.SystemColors.Window;
            this._segmentEditor.Name = "_segmentEditor";
            this.helpProvider1.SetShowHelp(this._segmentEditor, ((bool)(resources.GetObject("_segmentEditor.ShowHelp"))));
            this._segmentEditor.AddNoteFinished += new System.EventHandler(this._segmentEditor_AddNoteFinished);
            // 
            // _imageList
            // 
            this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
            this._imageList.TransparentColor = System.Drawing.Color.Magenta;
            this._imageList.Images.SetKeyName(0, "");
            // 
            // _toolBarEx
            // 
            this._toolBarEx.BackColor = System.Drawing.SystemColors.Control;
            this._toolBarEx.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolBarEx.ImageList = this._imageList;
            resources.ApplyResources(this._toolBarEx, "_toolBarEx");
            this._toolBarEx.Name = "_toolBarEx";
            this.helpProvider1.SetShowHelp(this._toolBarEx, ((bool)(resources.GetObject("_toolBarEx.ShowHelp"))));
            // 
            // ctlEditorView
            // 
            this.Controls.Add(this._panel);
            this.Controls.Add(this._toolBarEx);
            this.Name = "ctlEditorView";
            this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.ctlEditorView_Load);
            this._panel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    
        /// <summary>
        /// Unchecks the add-note button checked in tbbButton_Click. The null test covers a toolbar
        /// that was never built, as in design mode or before Load.
        /// </summary>
        private void _segmentEditor_AddNoteFinished(object sender, EventArgs e)
        {
            if(_tbbAddNote != null)
            {
                _tbbAddNote.Checked = false;
            }
        }

        public void AttachToForm(FrmDocument TheDocument)
        {
            _segmentEditor.AttachToForm(TheDocument);
        }
    
        /// <summary>
        /// Forwards teardown to the hosted editor.
        /// </summary>
        public void PrepareDelete()
        {
            _segmentEditor.PrepareDelete();
        }

        /// <summary>
        /// Exposes the hosted editor; FrmDocument uses it for attaching, adding devices, teardown
        /// and the move check.
        /// </summary>
        public SegPlan.SegmentEditor.ctlSegmentEditor SegmentEditor
        {
            get {return _segmentEditor;}
        }

        /// <summary>
        /// Builds six buttons with AutoToolTip off, so the explicit tooltip text is shown. It adds
        /// them in display order, with a separator before the add-note button. Each call appends a
        /// new set to the toolbar.
        /// </summary>
        private void CreateToolbar()
        {
            _tbbZoomNormal = new ToolStripButton();
            _tbbZoomNormal.Image = clsGlobals.ImagesZoom.Images[CBID_ZoomLevel];
            _tbbZoomNormal.Click += new EventHandler(tbbButton_Click);
            _tbbZoomNormal.AutoToolTip = false;
            _tbbZoomNormal.ToolTipText = Ko.mniZoomNormal_ToolTip;
            //--------------------------
            _tbbZoomAll = new ToolStripButton();
            _tbbZoomAll.Image  = clsGlobals.ImagesZoom.Images[CBID_ZoomAll];
            _tbbZoomAll.Click += new EventHandler(tbbButton_Click);
            _tbbZoomAll.AutoToolTip = false;
            _tbbZoomAll.ToolTipText = Ko.mniZoomAll_ToolTip;
            //--------------------------
            _tbbZoomPlus = new ToolStripButton();
            _tbbZoomPlus.Image  = clsGlobals.ImagesZoom.Images[CBID_ZoomPlus];
            _tbbZoomPlus.Click += new EventHandler(tbbButton_Click);
            _tbbZoomPlus.AutoToolTip = false;
            _tbbZoomPlus.ToolTipText = Ko.mniZoomIn_ToolTip;
            //-------------------------
            _tbbZoomMinus = new ToolStripButton();
            _tbbZoomMinus.Image  = clsGlobals.ImagesZoom.Images[CBID_ZoomMinus];
            _tbbZoomMinus.Click += new EventHandler(tbbButton_Click);
            _tbbZoomMinus.AutoToolTip = false;
            _tbbZoomMinus.ToolTipText = Ko.mniZoomOut_ToolTip;
            //---------------------------
            _tbbZoomOptimize = new ToolStripButton();
            _tbbZoomOptimize.Image  = clsGlobals.ImagesZoom.Images[CBID_ZoomOpt];
            _tbbZoomOptimize.Click += new EventHandler(tbbButton_Click);
            _tbbZoomOptimize.AutoToolTip = false;
            _tbbZoomOptimize.ToolTipText = Ko.mniZoomOpt_ToolTip;
            //-------------------
            _tbbAddNote = new ToolStripButton();
            _tbbAddNote.Image       = _imageList.Images[CBID_AddNote];
            _tbbAddNote.Click      += new EventHandler(tbbButton_Click);
            _tbbAddNote.AutoToolTip = false;
            _tbbAddNote.ToolTipText = Ko.toolAddNote_ToolTip;
            //--------------------------------------------------		
            _toolBarEx.Items.Add(_tbbZoomNormal); 
            _toolBarEx.Items.Add(_tbbZoomAll);
            _toolBarEx.Items.Add(_tbbZoomPlus);
            _toolBarEx.Items.Add(_tbbZoomMinus);
            _toolBarEx.Items.Add(_tbbZoomOptimize);
            _toolBarEx.Items.Add(new ToolStripSeparator());
            _toolBarEx.Items.Add(_tbbAddNote);
        }

        /// <summary>
        /// Buttons are matched by reference, and a sender that is none of them does nothing. The
        /// add-note button is checked before AddNote is called, and only AddNoteFinished unchecks
        /// it.
        /// </summary>
        private void tbbButton_Click(object sender, EventArgs e)
        {
            if(sender.Equals(_tbbZoomNormal))
            {
                _segmentEditor.ZoomNoZoom(); 
            }
            else if(sender.Equals(_tbbZoomAll))
            {
                _segmentEditor.ZoomAll(); 
            }
            else if(sender.Equals(_tbbZoomMinus))
            {
                _segmentEditor.ZoomOut() ; 
            }
            else if(sender.Equals(_tbbZoomPlus))
            {
                _segmentEditor.ZoomIn(); 
            }
            else if(sender.Equals(_tbbZoomOptimize))
            {
                _segmentEditor.ZoomOptimize(); 
            }
            else if(sender.Equals(_tbbAddNote))
            {
                _tbbAddNote.Checked = true;
                _segmentEditor.AddNote();
            }
        }

        /// <summary>
        /// Skipping CreateToolbar in the designer avoids reading clsGlobals.ImagesZoom there and
        /// leaves the button fields null.
        /// </summary>
        private void ctlEditorView_Load(object sender, System.EventArgs e)
        {
            if(!DesignMode)
                CreateToolbar();
        }
        //--------------------------------------------------
    }
}
