/*
 * Draws a segment plan on a scrollable, zoomable WinForms control and lets the user place, drag,
 * select, delete and print its objects: devices, their connectors, notes and a box for the project
 * data. AttachToForm must run first; it stores the document and builds the object list, whose
 * change and connect-search events call back into this control. Mouse, drag and timer handlers
 * turn client points into drawing points through the scroll offset and _scale, then pass them to
 * the object under the mouse. doCalculateBound grows the scroll area and scrolls the view while an
 * object is dragged past an edge. One doPaint routine serves the screen, image export and
 * printing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Printing;
using BelveRex.Menus;
using SegPlan.Data;
using SegPlan.Printing;
using SegPlan.Resources;
using SegPlan.Document;
using Microsoft.VisualBasic.CompilerServices;

namespace SegPlan.SegmentEditor
{
	/// <summary>
	/// Exposes copy and delete commands to the main frame, XML persistence of the object layout,
	/// and drawing callbacks used by the print document.
	/// </summary>
	public sealed class ctlSegmentEditor : System.Windows.Forms.UserControl, SegPlan.Data.ICopyPaste, SegPlan.Data.ISerializable, SegPlan.Printing.IExternalDrawing
	{
		
		/// <summary>
		/// Set when a right-button release opens the popup menu. The next MouseDown only clears it
		/// and returns, so the click that closes the menu never reaches an object. Most menu
		/// handlers clear it as well.
		/// </summary>
		private bool MouseRightClick = false;
		
		private FrmDocument _theDocument = null;
		
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Screen position of the cursor when an auto-scroll direction was first recorded.
		/// Point.Empty means no direction is recorded. doCalculateBound writes it only while it is
		/// empty, so the first edge that is crossed fixes the point until the state is reset.
		/// </summary>
		private System.Drawing.Point _oldMousePos = Point.Empty;
		
		/// <summary>
		/// Bit flags: each diagonal is the sum of one vertical and one horizontal flag, for example
		/// up (1) + left (4) = 5. doCalculateBound combines them with += while _oldMousePos is
		/// still empty.
		/// </summary>
		private enum enumMoveDirection
		{
			
			mdNoMove = 0,
			
			mdMoveUp = 1,
			
			mdMoveDown = 2,
			
			mdMoveLeft = 4,
			
			mdMoveRight = 8,
			
			mdMoveUpLeft = mdMoveUp + mdMoveLeft,
			
			mdMoveUpRight = mdMoveUp + mdMoveRight,
			
			mdMoveDownLeft = mdMoveDown + mdMoveLeft,
			
			mdMoveDownRight = mdMoveDown + mdMoveRight
		}
		
		/// <summary>
		/// Raised by FireAddNoteFinished, and only once add-note mode is off, either cancelled or
		/// completed by placing a note.
		/// </summary>
		public event System.EventHandler AddNoteFinished;
		
		private System.Windows.Forms.HelpProvider _helpProvider;
		
		/// <summary>
		/// Holds every object in paint order. doPaint draws from first to last, and MouseMove
		/// hit-tests from last to first, so the object drawn on top is the one hit. When rebuilt by
		/// AttachToForm, the description box sits at index 0, and notes are inserted at index 1,
		/// just after it.
		/// </summary>
		private clsVisibleObjects _visibleObjects = null;
		
		/// <summary>
		/// Object under the mouse, which receives the mouse events. It can differ from
		/// _selectedObject, the object shown in the property editor; MouseUp makes it the
		/// selection.
		/// </summary>
		private clsVisibleObject _currentVisibleObject = null;
		/// <summary>
		/// Direction in which the view auto-scrolls while a moving object is pushed past a view
		/// edge. Set in doCalculateBound and read by doMouseMove and tmrMoving_Tick.
		/// </summary>
		private ctlSegmentEditor.enumMoveDirection _iMovingDirection = ctlSegmentEditor.enumMoveDirection.mdNoMove;
		
		/// <summary>
		/// Largest bound seen so far, in drawing coordinates. It keeps the scroll extent from
		/// shrinking while objects move; only a call with bCutEmptySpace resets it.
		/// </summary>
		private Rectangle _rectWorkArea = Rectangle.Empty;
		
		/// <summary>
		/// Zoom factor: a view point is the drawing point times _scale plus AutoScrollPosition.
		/// </summary>
		private float _scale = 1;
		
		/// <summary>
		/// Union of all object drawing rectangles, in drawing coordinates. Used for zoom limits,
		/// export image size and print paging.
		/// </summary>
		private Rectangle _drawingBounds = new Rectangle(0, 0, 0, 0);
		
		/// <summary>
		/// Both delegates are created once in the constructor and kept, so doClearVisibleObjects
		/// can unsubscribe the same instances it subscribed.
		/// </summary>
		private readonly EventVisibleObjectChange _evVisibleObjectChange;
		
		private readonly EventConnectSearcheRequest _evConnectSearcheRequest;
		
		/// <summary>
		/// Auto-scroll step per timer tick. tmrMoving_Tick divides it by _scale squared before
		/// moving the object.
		/// </summary>
		private const int c_iAutoscrollStep = 5;
		private clsVODescriptionBox _projectDataObj = null;
		private clsVisibleObject _selectedObject = null;
		
		/// <summary>
		/// Last drawing point passed on by DragOver. It is set to (-1000,-1000) on enter and leave,
		/// so the first DragOver always forwards a move.
		/// </summary>
		private Point _pointLastDragPos = new Point(0, 0);
		
		private const int c_MarginSize = 10;
		
		/// <summary>
		/// Each partial invalidation is widened by this many view pixels on every side, so marks
		/// drawn just outside an object's rectangle are repainted too.
		/// </summary>
		private const int c_InvalidateBounds = 5;
		
		/// <summary>
		/// Last known modifier keys, taken from key events or from the KeyState of drag events.
		/// Passed to the objects with every mouse call.
		/// </summary>
		private Keys _modifiers;
		
		/// <summary>
		/// Running offset for AddDevice. Each call advances it by the new device's size, so devices
		/// added one after another cascade diagonally.
		/// </summary>
		private Point _addNewPosition = new Point(0, 0);
		
		private const int _serializeVers = 0;
		
		/// <summary>
		/// Id of the tree item whose drag created the pending device. A DragEnter with the same id
		/// while a drag is still marked started is ignored.
		/// </summary>
		private string _strDragItemId = "";
		
		/// <summary>
		/// True while a drag is over the control. MouseMove then only keeps the hovered object's
		/// tooltip on and does nothing else.
		/// </summary>
		private bool _bForceToolTip = false;
		private bool _bDragStarted = false;
		
		private System.Windows.Forms.Timer tmrMoving;
		
		/// <summary>
		/// Add-note mode, toggled by the public AddNote. The next MouseDown places a note at the
		/// click point instead of starting a drag.
		/// </summary>
		private bool _bAddNote = false;
		
		public ctlSegmentEditor()
			: base()
		{
			
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			
			// Created once, so the same delegate instances can be removed again in
			// doClearVisibleObjects.
			_evVisibleObjectChange = new EventVisibleObjectChange(onVisibleObjectChange);
			_evConnectSearcheRequest = new EventConnectSearcheRequest(OnConnectSearchRequest);
		}
		
		/// <summary> 
		/// Releases all resources used by this control. 
		/// </summary> 
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if ((this.components != null))
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#region Component Designer generated code
		
		///// <summary> 
		///// Required method for Designer support - do not modify 
		///// the contents of this method with the code editor.
		///// </summary> 
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this._helpProvider = new System.Windows.Forms.HelpProvider();
            this.tmrMoving = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // tmrMoving
            // 
            this.tmrMoving.Interval = 30;
            this.tmrMoving.Tick += new System.EventHandler(this.tmrMoving_Tick);
            // 
            // ctlSegmentEditor
            // 
            this.AllowDrop = true;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.DoubleBuffered = true;
            this._helpProvider.SetHelpKeyword(this, "SE_Intro.htm");
            this._helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
            this._helpProvider.SetHelpString(this, "No help available yet!");
            this.Name = "ctlSegmentEditor";
            this._helpProvider.SetShowHelp(this, true);
            this.Size = new System.Drawing.Size(150, 130);
            this.DoubleClick += new System.EventHandler(this.ctlSegmentEditor_DoubleClick);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ctlSegmentEditor_Paint);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.ctlSegmentEditor_DragOver);
            this.Click += new System.EventHandler(this.ctlSegmentEditor_Click);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ctlSegmentEditor_MouseMove);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ctlSegmentEditor_DragDrop);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ctlSegmentEditor_KeyUp);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ctlSegmentEditor_MouseDown);
            this.Enter += new System.EventHandler(this.ctlSegmentEditor_Enter);
            this.DragLeave += new System.EventHandler(this.ctlSegmentEditor_DragLeave);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ctlSegmentEditor_MouseUp);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ctlSegmentEditor_DragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ctlSegmentEditor_KeyDown);
            this.ResumeLayout(false);

		}
		#endregion
		
		#region public part
		
		/// <summary>
		/// True while the object under the mouse is being moved.
		/// </summary>
		public bool DeviceOnMove
		{
			get
			{
				return (_currentVisibleObject != null && _currentVisibleObject.IsMoving);
			}
		}
		
		/// <summary>
		/// Must be called before any member that uses the document. It rebuilds the object list
		/// from scratch, including a new description box bound to the document's project data.
		/// </summary>
		public void AttachToForm(FrmDocument TheDocument)
		{
			_theDocument = TheDocument;
			doInitializeVisibleObjects(true);
		}
		
		/// <summary>
		/// Unhooks the list events and drops the objects and the document. Afterwards
		/// doCalculateBound and doPaint find no list and do nothing.
		/// </summary>
		public void PrepareDelete()
		{
			doClearVisibleObjects();
			_theDocument = null;
		}
		
		///<summary>Activate object with given key.</summary>
		public void ActivateTag(string tag)
		{
			// Looks the object up by its tag; when the lookup yields null, the selection stays as
			// it was.
			clsVisibleObject obj = _visibleObjects[tag];
			if (obj != null)
			{
				doSelectObject(obj);
			}
		}
		
		///<summary>Zoom in</summary>
		public void ZoomIn()
		{
			// Each step divides the scale by 0.9, about 11 % larger. The test comes before the
			// step: 1.0, 1.111, 1.235, 1.372, then 1.524 is still reached because 1.372 < 1.5.
			if (this._scale < 1.5)
			{
				this._scale /= 0.90f;
				doCalculateBound(true, true, false);
				doInvalidate();
			}
		}
		
		///<summary>Optimize zoom</summary>
		public void ZoomOptimize()
		{
			// Leaves the scale as it is. The third argument shifts every object so the drawing's
			// left-top corner moves to the origin; for example, bounds at (40,25) move everything
			// by (-40,-25). The view is then recomputed and repainted.
			doCalculateBound(true, true, true);
			doInvalidate();
		}
		
		///<summary>No Zoom</summary>
		public void ZoomNoZoom()
		{
			this._scale = 1;
			doCalculateBound(true, true, false);
			doInvalidate();
		}
		
		///<summary>Zoom out</summary>
		public void ZoomOut()
		{
			// Shrinks by 10 % only while the scaled drawing is at least 50 px in both directions.
			// A drawing 60 high: at scale 0.9 it is 54, so one more step to 0.81 is allowed; at
			// 48.6 no further step is made.
			if (!(_drawingBounds.Height * _scale < 50) & !(_drawingBounds.Width * _scale < 50))
			{
				this._scale *= 0.90f;
				doCalculateBound(true, true, false);
				doInvalidate();
			}
		}
		
		///<summary>Zoom all elements into view.</summary>
		public void ZoomAll()
		{
			float xScale, yScale;
			// Fits the drawing plus a 20 px margin into the control. A 400 px wide control and a
			// 780 wide drawing give 400/800 = 0.5; the smaller of the two axis factors wins. An
			// empty bound gives 1.
			xScale = _drawingBounds.Width > 0?(float) (this.Width) / (float) (_drawingBounds.Width + 20):1;
			yScale = _drawingBounds.Height > 0? (float) (this.Height) / (float) (_drawingBounds.Height + 20):1;
			_scale = Math.Min(xScale, yScale);
			this.AutoScrollPosition = new Point(-_drawingBounds.Left, -_drawingBounds.Top);
			// Keeps the previous work area (no cut) and does not auto-scroll to the hovered
			// object.
			doCalculateBound(false, true, false);
			doInvalidate();
		}
		
		///<summary>Add note at next free position.</summary>
		public void AddNote()
		{
			// A second call cancels the mode. FireAddNoteFinished notifies only when the toggle
			// has turned the mode off.
			_bAddNote = !(_bAddNote);
			FireAddNoteFinished();
		}
		
		/// <summary>
		/// The note goes to index 1, so it is drawn above the description box and below every
		/// device, and devices win hit tests over it. It becomes the selection right away.
		/// </summary>
		private void AddNote(Point pos)
		{
			clsVONote note = new clsVONote();
			_visibleObjects.Insert(1, note);
			onVisibleObjectChange(note, true);
			note.Position = pos;
			doSelectObject(note);
		}
		
		/// <summary>
		/// Cancels add-note mode, creates a segment element from the XML node and adds it to the
		/// segment. A device object and a connector object are then built, both attached to the
		/// same element.
		/// </summary>
		public void AddDevice(XmlNode DevNode)
		{
			_bAddNote = false;
			FireAddNoteFinished();
			clsSegElement NewSegElement = _theDocument.ProjectData.CreateSegmentElement(DevNode);
			_theDocument.ProjectData.Segment.Add(NewSegElement);
			clsVODevice newDevice = new clsVODevice();
			clsVOConnector newConnector = new clsVOConnector();
			newDevice.AttachToDevInstance(NewSegElement);
			_visibleObjects.Add(newDevice);
			newConnector.AttachToDevInstance(NewSegElement);
			_visibleObjects.Add(newConnector);
			newDevice.InitializeConnections();
			// CalculateLayout needs a Graphics; a temporary one is created and disposed right
			// after, so the device size is known before placement.
			System.Drawing.Graphics oGraphiscs = this.CreateGraphics();
			newDevice.CalculateLayout(oGraphiscs);
			oGraphiscs.Dispose();
			clsVODevice dev = newDevice;
			// Advances the cascade by the device size, then converts to drawing coordinates.
			// AutoScrollPosition is negative when scrolled, so subtracting it moves the device
			// into view. With scale 1, scroll (-100,0) and an 80x40 device, the first call places
			// it at (180,40).
			_addNewPosition.X += newDevice.DrawingRect.Width;
			_addNewPosition.Y += newDevice.DrawingRect.Height;
			dev.Position = new Point(iRound(_addNewPosition.X - this.AutoScrollPosition.X / _scale), iRound(_addNewPosition.Y - this.AutoScrollPosition.Y / _scale));
			onVisibleObjectChange(newDevice, true);
			Point tp = _addNewPosition;
			tp.X = iRound(tp.X * _scale);
			tp.Y = iRound(tp.Y * _scale);
			// When the scaled cascade point falls outside the control's Bounds, the cascade
			// restarts from the origin, one device size in.
			if (!this.Bounds.Contains(tp))
			{
				_addNewPosition = new Point(0, 0);
				_addNewPosition.X += newDevice.DrawingRect.Width;
				_addNewPosition.Y += newDevice.DrawingRect.Height;
				newDevice.Position = new Point(iRound((_addNewPosition.X - this.AutoScrollPosition.X / _scale)), iRound((_addNewPosition.Y - this.AutoScrollPosition.Y / _scale)));
			}
			doSelectObject(newDevice);
		}
		
		public Bitmap GetBitmap()
		{
			// The image spans from the origin to the drawing's right and bottom, so any space left
			// and above the objects is kept. It is painted at scale 1 with the printing flag set,
			// on a white background.
			Bitmap bmp = new Bitmap(_drawingBounds.Right, _drawingBounds.Bottom, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics gr = Graphics.FromImage(bmp);
			gr.FillRectangle(GUIObjs.StdWhiteBrush, 0, 0, _drawingBounds.Right, _drawingBounds.Bottom);
			doPaint(new Point(0, 0), gr, true);
			gr.Dispose();
			return bmp;
		}
		
		public System.Drawing.Imaging.Metafile GetMetafile()
		{
			// The temporary bitmap only supplies a reference device context for the EmfPlusDual
			// metafile. Disposing the metafile's Graphics ends the recording before the context is
			// released. The caller owns the returned metafile.
			Bitmap bmp = new Bitmap(_drawingBounds.Right, _drawingBounds.Bottom, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics tgr = Graphics.FromImage(bmp);
			IntPtr hDC = tgr.GetHdc();
			System.Drawing.Imaging.Metafile metafile = new System.Drawing.Imaging.Metafile(hDC, System.Drawing.Imaging.EmfType.EmfPlusDual);
			Graphics gr = Graphics.FromImage(metafile);
			doPaint(new Point(0, 0), gr, true);
			gr.Dispose();
			tgr.ReleaseHdc(hDC);
			tgr.Dispose();
			return metafile;
		}
		
		private void CopyToClipboard()
		{
			// Copies the whole drawing, not the selection, as an enhanced metafile; the metafile
			// is disposed once the helper call returns.
			System.Drawing.Imaging.Metafile metafile = GetMetafile();
			ClipboardMetafileHelper.PutEnhMetafileOnClipboard(metafile);
			metafile.Dispose();
		}
		
		public void ActivatePropertyEditor(bool bShow)
		{
			// Shows the selected object, or the project description box when nothing is selected.
			// Parameters are reloaded only when the editor's Tag changes, so repeated calls for
			// the same object leave the editor as it is. bShow opens the property panel; otherwise
			// this control is registered as the copy-paste target.
			clsVisibleObject theObject = _selectedObject == null?(clsVisibleObject)_projectDataObj:(clsVisibleObject) _selectedObject;
			if (clsGlobals.PropertyEditor.Tag != theObject)
			{
				clsGlobals.PropertyEditor.Tag = theObject;
				clsGlobals.PropertyEditor.ClearParameters();
				if (_selectedObject == null)
				{
					clsGlobals.PropertyEditor.AddParameters(_projectDataObj.Parameters);
					clsGlobals.PropertyEditorHeader.Text = _projectDataObj.Name;
				}
				else
				{
					clsGlobals.PropertyEditor.AddParameters(_selectedObject.Parameters);
					clsGlobals.PropertyEditorHeader.Text = _selectedObject.Name;
				}
			}
			if (bShow)
			{
				clsGlobals.MainFrame.ShowPropertyPanel();
			}
			else
			{
				clsGlobals.MainFrame.SetCopyPasteObject(this);
			}
		}
		
		public void DeactivatePropertyEditor()
		{
			clsGlobals.CurrentEditObject = null;
			clsGlobals.PropertyEditor.ClearParameters();
			clsGlobals.PropertyEditorHeader.Text = "";
		}
		
		/// <summary>
		/// The print document calls back through IExternalDrawing for page content. The preview
		/// window opens in landscape and takes the parent form's bounds and window state.
		/// </summary>
		private void DoPrintPreview()
		{
			PrintPreviewDialog PrDi = new PrintPreviewDialog();
			clsPrintGraphDoc pd = new clsPrintGraphDoc();
			pd.ExternalDrawing = this;
			PrDi.Document = pd;
			PrDi.Document.DefaultPageSettings.Landscape = true;
			Form theForm = PrDi;
			theForm.ShowInTaskbar = false;
			theForm.WindowState = this.ParentForm.WindowState;
			theForm.StartPosition = FormStartPosition.Manual;
			theForm.Bounds = this.ParentForm.Bounds;
			theForm.ShowDialog();
		}
		
		private void DoPrint()
		{
			// Mono's print dialog opens without a printer too, and printing then throws.
			if (PrinterSettings.InstalledPrinters.Count == 0)
			{
				MessageBox.Show(Strings.DeviceEditor_MsgBox_NoPrinterInstalled, clsGlobals.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return ;
			}
			// Page ranges are turned off, and printing starts only when the dialog returns OK.
			PrintDialog PrDi = new PrintDialog();
			clsPrintGraphDoc pd = new clsPrintGraphDoc();
			pd.ExternalDrawing = this;
			PrDi.Document = pd;
			PrDi.AllowSomePages = false;
			PrDi.Document.DefaultPageSettings.Landscape = true;
			if (PrDi.ShowDialog() != System.Windows.Forms.DialogResult.OK)
				return ;
			PrDi.Document.Print();
		}

		#endregion
		#region Interface List

		#region IEditor
		/// <summary>
		/// Copy always exports the whole drawing, so it never depends on a selection.
		/// </summary>
		bool SegPlan.Data.ICopyPaste.CanCopy()
		{
			return true;
		}
		
		/// <summary>
		/// Cut, paste and delete are allowed only with a selection, and then only if the selected
		/// object allows them.
		/// </summary>
		bool SegPlan.Data.ICopyPaste.CanCut()
		{
			if (_selectedObject == null)
				return false;
			return _selectedObject.CanCut();
		}
		
		bool SegPlan.Data.ICopyPaste.CanPaste()
		{
			if (_selectedObject == null)
				return false;
			return _selectedObject.CanPaste();
		}
		
		bool SegPlan.Data.ICopyPaste.CanDelete()
		{
			if (_selectedObject == null)
				return false;
			return _selectedObject.CanDelete();
		}
		
		void SegPlan.Data.ICopyPaste.Copy()
		{
			CopyToClipboard();
		}
		
		void SegPlan.Data.ICopyPaste.Cut()
		{
		}
		
		void SegPlan.Data.ICopyPaste.Paste()
		{
		}
		
		/// <summary>
		/// Uses the same path as the Delete key and the popup menu entry.
		/// </summary>
		void SegPlan.Data.ICopyPaste.Delete()
		{
			doDeleteSelectedElement();
		}
		#endregion
		#endregion
		#region ctlEditor events
		/// <summary>
		/// Ends a drag by letting the selected object handle a mouse-up at the drop point. The
		/// selection is then set to null and back, because doSelectObject ignores a repeat of the
		/// same object; the detour changes the property editor's Tag twice, so the dropped object's
		/// parameters are reloaded.
		/// </summary>
		private void ctlSegmentEditor_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			_bDragStarted = false;
			_strDragItemId = "";
			_modifiers =(Keys) (((e.KeyState & 4) == 4?(int) Keys.Control:0) | ((e.KeyState & 8) == 8?(int) Keys.Shift:0) | ((e.KeyState & 32) == 32?(int) Keys.Alt:0));
			if (_selectedObject == null)
				return ;
			
			Point ePoint = ViewPoint2Draw(this.PointToClient(new Point(e.X, e.Y)));
			_selectedObject.MouseUp(ePoint, _modifiers);
			clsVisibleObject tmp = _selectedObject;
			doSelectObject(null);
			doSelectObject(tmp);
			_bForceToolTip = false;
		}
		/// <summary>
		/// Accepts only drags of a clsDragCmd carrying the tree drag command, and only while this
		/// control's document is the one being edited. A leaf tree node creates a device right away
		/// at the origin. ForceStartDrag puts it in moving state, so the following DragOver events
		/// move it with the mouse. If another tree item's device is still pending, it is first
		/// dropped at its current top-left corner.
		/// </summary>
		private void ctlSegmentEditor_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			_bForceToolTip = true;
			_bAddNote = false;
			FireAddNoteFinished();
			FrmDocument TheDocument = clsGlobals.CurrentEditDocument;
			_pointLastDragPos = new Point(- 1000, - 1000);
			_modifiers =(Keys) (((e.KeyState & 4) == 4?(int) Keys.Control:0) | ((e.KeyState & 8) == 8?(int) Keys.Shift:0) | ((e.KeyState & 32) == 32?(int) Keys.Alt:0));
			if (TheDocument == null)
				return ;
			if ((object) TheDocument != (object) _theDocument)
				return ;
			clsDragCmd dropData = (clsDragCmd) (e.Data.GetData(typeof(clsDragCmd)));
			if (dropData == null)
				return ;
			if (dropData.Command != clsGlobals.GetTreeDragIdentifier())
				return ;
			
			//Check if already over something
			if ((_bDragStarted && dropData.Id == _strDragItemId))
			{
				return ;
			}
			if (_bDragStarted)
			{
				Point ePoint = new Point();
                System.Drawing.Graphics oGraphics = this.CreateGraphics();
                _currentVisibleObject.CalculateLayout(oGraphics);
                oGraphics.Dispose();
				ePoint.X = _currentVisibleObject.DrawingRect.Left;
				ePoint.Y = _currentVisibleObject.DrawingRect.Top;
				_currentVisibleObject.MouseUp(ePoint, _modifiers);
			}
			_strDragItemId = dropData.Id;
			_bDragStarted = true;
			TreeNode theTreeNode = clsGlobals.TreeViewManager.Tree.SelectedNode;
			if (theTreeNode == null)
				return ;
			// Only leaf nodes create devices; the node's Tag holds the XML node for the new
			// segment element.
			if (theTreeNode.Nodes.Count != 0)
				return ;
			clsSegElement NewSegElement = _theDocument.ProjectData.CreateSegmentElement((XmlNode) theTreeNode.Tag);
			_theDocument.ProjectData.Segment.Add(NewSegElement);
			
			// The drop effect is set only on this path; every earlier return leaves it unchanged.
			e.Effect = DragDropEffects.Copy;
			doSelectObject(null);
			clsVODevice newDevice = new clsVODevice();
			clsVOConnector newConnector = new clsVOConnector();
			Point ddPoint = ViewPoint2Draw(this.PointToClient(new Point(e.X, e.Y)));
			Point tp = new Point(0, 0);
			newDevice.AttachToDevInstance(NewSegElement);
			_visibleObjects.Add(newDevice);
			newConnector.AttachToDevInstance(NewSegElement);
			_visibleObjects.Add(newConnector);
			newDevice.InitializeConnections();
			newDevice.Position = tp;
			onVisibleObjectChange(newDevice, true);
			newDevice.ForceStartDrag();
			doSelectObject(newDevice);
			_currentVisibleObject = newDevice;
		}
		/// <summary>
		/// _bDragStarted is still true here, which lets doDeleteSelectedElement remove the device
		/// even if the device itself reports that it cannot be deleted.
		/// </summary>
		private void ctlSegmentEditor_DragLeave(object sender, System.EventArgs e)
		{
			_bForceToolTip = false;
			// Only a drag from the device tree has created a device; a foreign drag leaves the
			// selection alone.
			if (_selectedObject == null || !_bDragStarted)
				return ;
			doDeleteSelectedElement();
			_selectedObject = null;
			_pointLastDragPos = new Point(- 1000, - 1000);
			_bDragStarted = false;
		}
		/// <summary>
		/// The move is forwarded only when the drawing point has changed since the last DragOver,
		/// so repeated events at the same spot do not move the object again.
		/// </summary>
		private void ctlSegmentEditor_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			_modifiers =(Keys) (((e.KeyState & 4) == 4?(int) Keys.Control:0) | ((e.KeyState & 8) == 8?(int) Keys.Shift:0) | ((e.KeyState & 32) == 32?(int) Keys.Alt:0));
			if (_selectedObject == null)
				return ;
			Point ddPoint = ViewPoint2Draw(this.PointToClient(new Point(e.X, e.Y)));
			if (_pointLastDragPos != ddPoint)
			{
				_selectedObject.MouseMove(ddPoint, _modifiers);
			}
			_pointLastDragPos = ddPoint;
		}
		/// <summary>
		/// Registers the control as the copy-paste target, but only once a document is attached.
		/// </summary>
		private void ctlSegmentEditor_Enter(object sender, System.EventArgs e)
		{
			if (_theDocument != null)
				clsGlobals.MainFrame.SetCopyPasteObject(this);
		}
		
		private static void setTooltipText(clsVisibleObject oVO, bool bForce)
		{
			if (oVO != null)
				oVO.IsVisibleToolTip = bForce;
		}
		
		/// <summary>
		/// Repaints the old area before the layout is recalculated and the new area after it, both
		/// with the tooltip area. Bounds are recalculated only when the rectangle changed.
		/// bDataChange also raises a visible-aspect change on the project data. Objects that are
		/// not visible are laid out but not repainted.
		/// </summary>
		private void onVisibleObjectChange(clsVisibleObject vo, bool bDataChange)
		{
			Rectangle oldRect = new Rectangle(0, 0, 0, 0);
			if (vo.Visible)
			{
				//Invalidate old
				doInvalidate(oldRect = vo.DrawingRect);
				doInvalidate(vo.ToolTipRect);
			}
			Graphics tmp = this.CreateGraphics();
			vo.CalculateLayout(tmp);
			tmp.Dispose();
			if (vo.Visible && oldRect != vo.DrawingRect)
			{
				//Invalidate new
				doInvalidate(vo.DrawingRect);
				doInvalidate(vo.ToolTipRect);
				//Recalculate DrawingRect
				doCalculateBound(true, false, false);
			}
			if (bDataChange)
				_theDocument.ProjectData.FireChangedEvents(enumPDEventType.idVisibleAspect);
		}
		
		private void OnConnectSearchRequest(clsVisibleObject vo)
		{
			doSearchNewConnection(vo);
			setTooltipText(vo, true);
		}
		
		private void ctlSegmentEditor_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				// AutoScrollPosition is zero or negative, and doPaint divides it by the scale into
				// drawing units.
				Point offset = this.AutoScrollPosition;
				doPaint(offset, e);
			}
			catch (Exception)
			{
			}
		}
		
		/// <summary>
		/// During a drag or in add-note mode it only updates the tooltip or cursor. Otherwise a
		/// moving object recalculates bounds for auto-scroll. A device may refuse the move, and
		/// then it gets no MouseMove. The hovered object keeps the mouse while the point still hits
		/// it; if not, it loses hover and its tooltip. Without a moving object, the list is
		/// searched for a new hovered object.
		/// </summary>
		private void ctlSegmentEditor_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			clsVisibleObject theOld = _currentVisibleObject;
			bool toSearch = true;
			Point ePoint = ViewPoint2Draw(e.X, e.Y);
			if (_bForceToolTip)
			{
				setTooltipText(_currentVisibleObject, true);
				return ;
			}
			if (_bAddNote)
			{
				this.Cursor = Cursors.Cross;
				return ;
			}
			
			bool mouseOut = true;
			//Dragging
			if (_currentVisibleObject != null)
			{
				if (_currentVisibleObject.IsMoving)
				{
					if (_currentVisibleObject.VOType == enumVisibleObjectType.votDevice)
						mouseOut = _currentVisibleObject.MouseMoveOutAllowed(ePoint, _modifiers);
					doCalculateBound(true, false, false);
				}
				if (_currentVisibleObject.HitTest(ePoint, _currentVisibleObject))
				{
					toSearch = ! _currentVisibleObject.IsMoving;
					// If a tree drag is still marked as started while the hovered object moves, it
					// is finished here by dropping the object at its current top-left corner.
					if (_bDragStarted && ! toSearch)
					{
						_bDragStarted = false;
						_strDragItemId = "";
						Point dropPoint = new Point();
						dropPoint.X = _currentVisibleObject.DrawingRect.Left;
						dropPoint.Y = _currentVisibleObject.DrawingRect.Top;
						_currentVisibleObject.MouseUp(dropPoint, _modifiers);
					}
				}
				else
				{
					setTooltipText(_currentVisibleObject, false);
					doInvalidate(_currentVisibleObject.ToolTipRect);
					_currentVisibleObject = null;
				}
			}
			if (toSearch)
			{
				// Searched from last to first, so the object drawn on top is found first.
				for (int i = _visibleObjects.Count - 1; i >= 0; i--)
				{
					if (_visibleObjects[i].HitTest(ePoint, _currentVisibleObject))
					{
						if ((object) _currentVisibleObject == (object) _visibleObjects[i])
							break;
						_currentVisibleObject = _visibleObjects[i];
						setTooltipText(_currentVisibleObject, true);
						doInvalidate(_currentVisibleObject.ToolTipRect);
						break;
					}
				}
			}
			if (_currentVisibleObject != null)
			{
				// mouseOut is false only when a moving device rejected this point in
				// MouseMoveOutAllowed.
				if (mouseOut)
				{
					_currentVisibleObject.MouseMove(ePoint, _modifiers);
				}
				this.Cursor = _currentVisibleObject.Cursor;
			}
			else
			{
				if (theOld != null)
					this.Cursor = Cursors.Arrow;
			}
			if (_currentVisibleObject != null)
			{
				// While moving, doMouseMove may keep or end the cursor clip; in every other case
				// the clip and the recorded direction are cleared.
				if (_currentVisibleObject.IsMoving)
				{
					doMouseMove();
				}
				else
				{
					Cursor.Clip = System.Drawing.Rectangle.Empty;
					_oldMousePos = System.Drawing.Point.Empty;
					_iMovingDirection = ctlSegmentEditor.enumMoveDirection.mdNoMove;
				}
			}
			else
			{
				Cursor.Clip = System.Drawing.Rectangle.Empty;
				_oldMousePos = System.Drawing.Point.Empty;
				_iMovingDirection = ctlSegmentEditor.enumMoveDirection.mdNoMove;
			}
			// The previously hovered object loses its tooltip whenever the hovered object changes.
			if ((object) theOld != (object) _currentVisibleObject)
			{
				setTooltipText(theOld, false);
			}
		}
		/// <summary>
		/// For the four straight directions, Cursor.Clip pins the cursor to a 2x1 or 1x2 screen
		/// rectangle at the recorded point. One of its two pixels lies one step back against the
		/// scroll direction. Moving into that pixel, for example X below the recorded X while
		/// scrolling right, releases the clip and stops auto-scrolling. Diagonal directions set no
		/// clip, but the same backward checks still end them.
		/// </summary>
		private void doMouseMove()
		{
			//If needed, invalidate bounds!!!
			doCalculateBound(true, false, false);
			if (! _oldMousePos.IsEmpty)
			{
				switch (_iMovingDirection)
				{
					case ctlSegmentEditor.enumMoveDirection.mdMoveRight:
						Cursor.Clip = new Rectangle(new Point(_oldMousePos.X - 1, _oldMousePos.Y), new Size(2, 1));
						break;
					case ctlSegmentEditor.enumMoveDirection.mdMoveLeft:
						Cursor.Clip = new Rectangle(new Point(_oldMousePos.X, _oldMousePos.Y), new Size(2, 1));
						break;
					case ctlSegmentEditor.enumMoveDirection.mdMoveDown:
						Cursor.Clip = new Rectangle(new Point(_oldMousePos.X, _oldMousePos.Y - 1), new Size(1, 2));
						break;
					case ctlSegmentEditor.enumMoveDirection.mdMoveUp:
						Cursor.Clip = new Rectangle(new Point(_oldMousePos.X, _oldMousePos.Y), new Size(1, 2));
						break;
				}
				if (_iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveRight || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveUpRight || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveDownRight)
				{
					if (_oldMousePos.X > Cursor.Position.X)
					{
						Cursor.Clip = System.Drawing.Rectangle.Empty;
						_oldMousePos = System.Drawing.Point.Empty;
						_iMovingDirection = ctlSegmentEditor.enumMoveDirection.mdNoMove;
					}
				}
				if (_iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveLeft || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveDownLeft || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveUpLeft)
				{
					if (_oldMousePos.X < Cursor.Position.X)
					{
						Cursor.Clip = System.Drawing.Rectangle.Empty;
						_oldMousePos = System.Drawing.Point.Empty;
						_iMovingDirection = ctlSegmentEditor.enumMoveDirection.mdNoMove;
					}
				}
				if (_iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveDown || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveDownRight || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveDownLeft)
				{
					if (_oldMousePos.Y > Cursor.Position.Y)
					{
						Cursor.Clip = System.Drawing.Rectangle.Empty;
						_oldMousePos = System.Drawing.Point.Empty;
						_iMovingDirection = ctlSegmentEditor.enumMoveDirection.mdNoMove;
					}
				}
				if (_iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveUp || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveUpLeft || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveUpRight)
				{
					if (_oldMousePos.Y < Cursor.Position.Y)
					{
						Cursor.Clip = System.Drawing.Rectangle.Empty;
						_oldMousePos = System.Drawing.Point.Empty;
						_iMovingDirection = ctlSegmentEditor.enumMoveDirection.mdNoMove;
					}
				}
			}
		}
		/// <summary>
		/// The first press after a popup is swallowed. In add-note mode a press places a note and
		/// ends the mode. Otherwise the mouse is captured, so MouseUp arrives even outside the
		/// control, and the auto-scroll timer starts if an object is hovered.
		/// </summary>
		private void ctlSegmentEditor_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (this.MouseRightClick)
			{
				this.MouseRightClick = false;
				return ;
			}
			
			Point ePoint = ViewPoint2Draw(e.X, e.Y);
			if (_bAddNote)
			{
				_bAddNote = false;
				AddNote(ePoint);
				FireAddNoteFinished();
			}
			else
			{
				this.Capture = true;
				this.Focus();
				if (_currentVisibleObject != null)
				{
					_currentVisibleObject.MouseDown(ePoint, e.Button);
					tmrMoving.Enabled = true;
				}
			}
		}
		/// <summary>
		/// Releases the capture and stops the timer. A right-button release sends no MouseUp to the
		/// object, but still selects the hovered object before the popup opens at the click point.
		/// </summary>
		private void ctlSegmentEditor_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.Capture = false;
			Point ePoint = ViewPoint2Draw(e.X, e.Y);
			tmrMoving.Enabled = false;
			if (e.Button != System.Windows.Forms.MouseButtons.Right)
			{
				if (_currentVisibleObject != null)
				{
					_currentVisibleObject.MouseUp(ePoint, _modifiers);
				}
			}
			doSelectObject(_currentVisibleObject);
			if (e.Button == System.Windows.Forms.MouseButtons.Right)
			{
				doShowPopup(new Point(e.X, e.Y));
				this.MouseRightClick = true;
			}
		}
		/// <summary>
		/// Same as a left-button MouseUp, for a point in client coordinates. doCalculateBound calls
		/// it when the mouse has left the control.
		/// </summary>
		private void doMouseUp(Point e)
		{
			this.Capture = false;
			Point ePoint = ViewPoint2Draw(e.X, e.Y);
			tmrMoving.Enabled = false;
			if (_currentVisibleObject != null)
			{
				_currentVisibleObject.MouseUp(ePoint, _modifiers);
			}
			doSelectObject(_currentVisibleObject);
		}
		private void ctlSegmentEditor_Click(object sender, System.EventArgs e)
		{
			this.Focus();
		}
		private void ctlSegmentEditor_DoubleClick(object sender, System.EventArgs e)
		{
			clsGlobals.MainFrame.ShowPropertyPanel();
		}
		/// <summary>
		/// Delete or Backspace with no modifier deletes the selection. With Ctrl: minus zooms out,
		/// plus zooms in, 0 resets to scale 1, Shift+0 zooms to fit, and C copies the whole
		/// drawing. The ControlKey test ignores the Ctrl key itself.
		/// </summary>
		private void ctlSegmentEditor_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			_modifiers = e.Modifiers;
			if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
			{
				if (e.Modifiers == System.Windows.Forms.Keys.None)
				{
					doDeleteSelectedElement();
				}
			}
			if (e.Control && e.KeyCode != Keys.ControlKey)
			{
				if (e.KeyCode == Keys.Subtract || e.KeyCode == Keys.OemMinus)
				{
					this.ZoomOut();
				}
				if (e.KeyCode == Keys.D0)
				{
					if (e.Shift)
					{
						ZoomAll();
					}
					else
					{
						ZoomNoZoom();
					}
				}
				if (e.KeyCode == Keys.Add || e.KeyCode == Keys.Oemplus)
				{
					this.ZoomIn();
				}
				if (e.KeyCode == Keys.C)
				{
					CopyToClipboard();
				}
			}
		}
		private void ctlSegmentEditor_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			_modifiers = e.Modifiers;
		}
		
		private void mcEdit_Click(object sender, System.EventArgs e)
		{
			this.MouseRightClick = false;
			clsGlobals.MainFrame.ShowPropertyPanel();
		}
		private static void mcViewErrorLog_Click(object sender, System.EventArgs e)
		{
			clsGlobals.MainFrame.ShowErrorPanel();
		}
		
		private void mcDelete_Click(object sender, System.EventArgs e)
		{
			this.MouseRightClick = false;
			doDeleteSelectedElement();
		}
		private void mcPrintPreview_Click(object sender, System.EventArgs e)
		{
			this.MouseRightClick = false;
			DoPrintPreview();
		}
		private void mcPrint_Click(object sender, System.EventArgs e)
		{
			this.MouseRightClick = false;
			DoPrint();
		}
		private void mcHelp_Click(object sender, System.EventArgs e)
		{
			this.MouseRightClick = false;
			FrmMain.OpenHelpFile(this, this._helpProvider.HelpNamespace);
		}
		private void mcDatasheet_Click(object sender, System.EventArgs e)
		{
			MouseRightClick = false;
			try
			{
				// Uses the device under the mouse; the popup offers this entry only when that
				// device has a datasheet link.
				string link = (_currentVisibleObject as clsVODevice).RootElement.Device.DatasheetLink;
				clsGlobals.OpenDatasheet(link);
			}
			catch (Exception)
			{
			}
		}
		#endregion
		
		#region Initialisation
		
		/// <summary>
		/// With bDeleteOld, builds an empty list and puts a new description box at index 0. Without
		/// it, as after loading, the existing list is kept. Each device then sets up its
		/// connections, each object computes its layout, and the bounds are recalculated.
		/// </summary>
		private void doInitializeVisibleObjects(bool bDeleteOld)
		{
			if (bDeleteOld)
			{
				doClearVisibleObjects();
				_visibleObjects = new clsVisibleObjects();
				_visibleObjects.OnObjectChange += _evVisibleObjectChange;
				_visibleObjects.OnConnectSearchRequest += _evConnectSearcheRequest;
			}
			
			if (_projectDataObj == null)
			{
				_projectDataObj = new clsVODescriptionBox();
				_projectDataObj.AttachProjectData(_theDocument.ProjectData);
				_visibleObjects.Add(_projectDataObj);
			}
			System.Drawing.Graphics oGraphics = this.CreateGraphics();
			foreach (clsVisibleObject vo in _visibleObjects)
			{
				clsVODevice voDev;
				voDev = vo as clsVODevice;
				if (voDev != null)
				{
					voDev.InitializeConnections();
				}
				vo.CalculateLayout(oGraphics);
			}
			oGraphics.Dispose();
			doCalculateBound(false, false, false);
		}
		
		/// <summary>
		/// Unsubscribes before clearing, so the discarded list no longer calls into this control.
		/// </summary>
		private void doClearVisibleObjects()
		{
			if (_visibleObjects != null)
			{
				_visibleObjects.OnObjectChange -= _evVisibleObjectChange;
				_visibleObjects.OnConnectSearchRequest -= _evConnectSearcheRequest;
				_visibleObjects.Clear();
				_visibleObjects = null;
			}
			_projectDataObj = null;
		}
		#endregion
		#region Sense!
		
		/// <summary>
		/// Recomputes the drawing bounds, the scroll extent and the scroll position.
		/// bSelectedObjectVisible auto-scrolls to keep a moving hovered object in view.
		/// bCutEmptySpace lets the extent shrink and keeps the view centre. bCutLeftTopEmptySpace
		/// first shifts the whole drawing to the origin.
		/// </summary>
		private void doCalculateBound(bool bSelectedObjectVisible, bool bCutEmptySpace, bool bCutLeftTopEmptySpace)
		{
			bool first = true;
			Rectangle rcBound = new Rectangle(0, 0, 0, 0);
			int width = this.ClientRectangle.Width;
			int height = this.ClientRectangle.Height;
			
			if (_visibleObjects == null)
			{
				return ;
			}
			
			if (bCutLeftTopEmptySpace)
				doCutLeftTopSpace(- _drawingBounds.Left, - _drawingBounds.Top);
			
			Rectangle tmpRcWorkArea = _rectWorkArea;
			// The first object's rectangle is taken even if it is empty; empty rectangles after it
			// are skipped.
			foreach (clsVisibleObject vo in _visibleObjects)
			{
				if (first)
				{
					rcBound = vo.DrawingRect;
					first = false;
				}
				else
				{
					if (!vo.DrawingRect.IsEmpty)
					{
						rcBound = Rectangle.Union(rcBound, vo.DrawingRect);
					}
				}
			}
			_drawingBounds = rcBound;
			// Without cutting, the bound is joined with the previous work area, so the scroll
			// extent does not shrink during a move.
			if (! bCutEmptySpace)
			{
				rcBound = Rectangle.Union(tmpRcWorkArea, rcBound);
			}
			else
			{
				_rectWorkArea = Rectangle.Empty;
			}
			if (rcBound.Right > _rectWorkArea.Right || rcBound.Bottom > _rectWorkArea.Bottom)
			{
				_rectWorkArea = rcBound;
			}
			if (bSelectedObjectVisible && _currentVisibleObject != null)
			{
				// In client coordinates, like the mouse point it is tested with.
				Rectangle rcControl = new Rectangle(Point.Empty, this.Size);
				// While the hovered object moves and the mouse is inside the control, this
				// measures in view pixels how far the object sticks out past each edge. For
				// example, a top at -12 gives a correction of -12. The first crossing records the
				// cursor position and a direction flag. A sub-segment region at 2 or less on the
				// top or left cancels that correction but still records the direction.
				if (_currentVisibleObject.IsMoving && rcControl.Contains(this.PointToClient(Control.MousePosition)))
				{
					Rectangle rcSub = _currentVisibleObject.GetSubSegmentRegion();
					
					Rectangle rcVisible = _currentVisibleObject.DrawingRect;
					
					//Correct Scroll Vector
					Size szCorrect = new Size(0, 0);
					rcVisible = new Rectangle(DrawPoint2View(rcVisible.Location), DrawSize2View(rcVisible.Size));
					if (rcVisible.Top < 0)
					{
						szCorrect.Height = rcVisible.Top;
						if (_oldMousePos.IsEmpty)
						{
							_oldMousePos = Cursor.Position;
							_iMovingDirection += (int) ctlSegmentEditor.enumMoveDirection.mdMoveUp;
						}
					}
					if (rcVisible.Left < 0)
					{
						szCorrect.Width = rcVisible.Left;
						if (_oldMousePos.IsEmpty)
						{
							_oldMousePos = Cursor.Position;
							_iMovingDirection += (int) ctlSegmentEditor.enumMoveDirection.mdMoveLeft;
						}
					}
					if (! rcSub.IsEmpty)
					{
						if (rcSub.Top <= 2)
						{
							szCorrect.Height = 0;
							if (_oldMousePos.IsEmpty)
							{
								_oldMousePos = Cursor.Position;
								_iMovingDirection += (int) ctlSegmentEditor.enumMoveDirection.mdMoveUp;
							}
						}
						if (rcSub.Left <= 2)
						{
							szCorrect.Width = 0;
							if (_oldMousePos.IsEmpty)
							{
								_oldMousePos = Cursor.Position;
								_iMovingDirection += (int) ctlSegmentEditor.enumMoveDirection.mdMoveLeft;
							}
						}
					}
					if (rcVisible.Bottom > height)
					{
						szCorrect.Height = rcVisible.Bottom - height;
						if (_oldMousePos.IsEmpty)
						{
							_oldMousePos = Cursor.Position;
							_iMovingDirection += (int) ctlSegmentEditor.enumMoveDirection.mdMoveDown;
						}
					}
					if (rcVisible.Right > width)
					{
						szCorrect.Width = rcVisible.Right - width;
						if (_oldMousePos.IsEmpty)
						{
							_oldMousePos = Cursor.Position;
							_iMovingDirection += (int) ctlSegmentEditor.enumMoveDirection.mdMoveRight;
						}
					}
					// The getter returns a negative offset, while the setter takes a positive one,
					// hence the negation. Scrolled 300 down (getter -300) with a bottom 15 past
					// the edge, the new position is 315.
					Point tmp0 = this.AutoScrollPosition;
					tmp0.X = - tmp0.X + szCorrect.Width;
					tmp0.Y = - tmp0.Y + szCorrect.Height;
					this.AutoScrollPosition = tmp0;
				}
				else
				{
					_oldMousePos = Point.Empty;
					Cursor.Clip = System.Drawing.Rectangle.Empty;
					_iMovingDirection = ctlSegmentEditor.enumMoveDirection.mdNoMove;
					// A hovered object that is not moving, with the mouse outside the control,
					// ends the interaction as a mouse-up at that point.
					if (! rcControl.Contains(this.PointToClient(Control.MousePosition)))
					{
						doMouseUp(this.PointToClient(Control.MousePosition));
					}
				}
			}
			else
			{
				_oldMousePos = Point.Empty;
				Cursor.Clip = System.Drawing.Rectangle.Empty;
				_iMovingDirection = ctlSegmentEditor.enumMoveDirection.mdNoMove;
			}
			// The extent spans from the origin to the bound's bottom-right corner at the current
			// scale, so space left and above the objects stays scrollable.
			Point newScrollPosition = new Point(0, 0);
			Size nSize = new Size(0, 0);
			nSize.Width = iRound(rcBound.Right * _scale);
			nSize.Height = iRound(rcBound.Bottom * _scale);
			Point tmp1 = this.AutoScrollPosition;
			float xScroll = - (float) tmp1.X;
			Point tmp2 = this.AutoScrollPosition;
			float yScroll = - (float) tmp2.Y;
			float xCorrect, yCorrect;
			if (bCutEmptySpace)
			{
				xCorrect = width / 2f;
				yCorrect = height / 2f;
			}
			else
			{
				xCorrect = 0;
				yCorrect = 0;
			}
			// Keeps the same relative scroll position when the scroll extent changes. For example,
			// with an old extent of 1000, a scroll of 200 and no correction, a new extent of 2000
			// gives 400. When cutting empty space, the view centre is kept instead: with a
			// 400-wide client, (200+200)/1000*2000-200 = 600. Before the first extent is set there
			// is no position to keep, and the relative position is 0.
			xScroll = this.AutoScrollMinSize.Width == 0 ? 0 : (xScroll + xCorrect) / this.AutoScrollMinSize.Width;
			yScroll = this.AutoScrollMinSize.Height == 0 ? 0 : (yScroll + yCorrect) / this.AutoScrollMinSize.Height;
			newScrollPosition.X = iRound(nSize.Width * xScroll - xCorrect);
			newScrollPosition.Y = iRound(nSize.Height * yScroll - yCorrect);
			// When cutting empty space, the view never starts left of or above the bound's scaled
			// left or top edge.
			if (bCutEmptySpace)
			{
				if (newScrollPosition.X < rcBound.Left * _scale)
					newScrollPosition.X = iRound(rcBound.Left * _scale);
				if (newScrollPosition.Y < rcBound.Top * _scale)
					newScrollPosition.Y = iRound(rcBound.Top * _scale);
			}
			// Assigned only on change, so no scroll update or relayout is triggered for equal
			// values.
			if (this.AutoScrollMinSize.Width != nSize.Width || this.AutoScrollMinSize.Height != nSize.Height)
			{
				this.AutoScrollMinSize = nSize;
			}
			if (this.AutoScrollPosition.X != newScrollPosition.X || this.AutoScrollPosition.Y != newScrollPosition.Y)
			{
				this.AutoScrollPosition = newScrollPosition;
			}
		}
		
		///<summary>Verschieben den kompletten Schaltplanes in die linke obere Ecke</summary>
		private void doCutLeftTopSpace(int x_offset, int y_offset)
		{
			foreach (clsVisibleObject vo in _visibleObjects)
			{
				if (vo.VOType == enumVisibleObjectType.votDevice)
					vo.IsManualMove = false;
			}
			foreach (clsVisibleObject vo in _visibleObjects)
			{
				if (vo.VOType == enumVisibleObjectType.votDevice)
					vo.Move(x_offset, y_offset);
			}
			foreach (clsVisibleObject vo in _visibleObjects)
			{
				if (vo.VOType != enumVisibleObjectType.votDevice)
					vo.Move(x_offset, y_offset);
			}
		}
		#endregion
		#region some Math
		/// <summary>
		/// Math.Round uses banker's rounding: 2.5 becomes 2, 3.5 becomes 4.
		/// </summary>
		private static int iRound(float f)
		{
			return (int) (Math.Round(f));
		}
		#endregion
		#region Coord Calculation
		private Point ViewPoint2Draw(Point Pt)
		{
			return ViewPoint2Draw(Pt.X, Pt.Y);
		}
		/// <summary>
		/// Undoes scroll and zoom: with scale 2 and scroll (-100,-50), view (60,30) gives drawing
		/// ((60+100)/2, (30+50)/2) = (80,40). DrawPoint2View reverses it: 2*80-100 = 60.
		/// </summary>
		private Point ViewPoint2Draw(int X, int Y)
		{
			return new Point(iRound((X - this.AutoScrollPosition.X) / _scale), iRound((Y - this.AutoScrollPosition.Y) / _scale));
		}
		
		private Point DrawPoint2View(Point pt)
		{
			return DrawPoint2View(pt.X, pt.Y);
		}
		private Point DrawPoint2View(int X, int Y)
		{
			return new Point(iRound(_scale * X) + this.AutoScrollPosition.X, iRound(_scale * Y) + this.AutoScrollPosition.Y);
		}
		private Size DrawSize2View(Size Sz)
		{
			return DrawSize2View(Sz.Width, Sz.Height);
		}
		/// <summary>
		/// Sizes are only scaled; the scroll offset does not apply to them.
		/// </summary>
		private Size DrawSize2View(int width, int height)
		{
			return new Size(iRound(_scale * width), iRound(_scale * height));
		}
		#endregion
		#region Graphics
		///<summary>Schaltplan neu zeichnen</summary>
		private void doInvalidate()
		{
			this.Invalidate();
		}
		///<summary>Teil des Schaltplanes neu zeichnen</summary>
		private void doInvalidate(Rectangle rect)
		{
			rect.Location = DrawPoint2View(rect.Location);
			rect.Size = DrawSize2View(rect.Size);
			rect.Inflate(c_InvalidateBounds, c_InvalidateBounds);
			this.Invalidate(rect);
		}
		
		/// <summary>
		/// Selecting the object already selected does nothing, not even a property editor refresh.
		/// Otherwise the old object is unmarked, the new one marked, and the editor updated.
		/// </summary>
		private void doSelectObject(clsVisibleObject Obj)
		{
			if ((object) _selectedObject == (object) Obj)
				return ;
			if (_selectedObject != null)
			{
				_selectedObject.IsSelected = false;
				_selectedObject = null;
			}
			_selectedObject = Obj;
			if (_selectedObject != null)
			{
				_selectedObject.IsSelected = true;
			}
			ActivatePropertyEditor(false);
		}
		
		///<summary>Das aktuell angezeigt Element löschen</summary>
		private void doDeleteSelectedElement()
		{
			if (_selectedObject == null)
				return ;
			if (!_selectedObject.CanDelete() && !_bDragStarted)
				return ;
			clsVisibleObject old_visibleObject = _selectedObject;
			doSelectObject(null);
			if ((object) _currentVisibleObject == (object) old_visibleObject)
				_currentVisibleObject = null;
			switch (old_visibleObject.VOType)
			{
				case enumVisibleObjectType.votNote :
					_visibleObjects.Remove(old_visibleObject);
					doCalculateBound(false, false, false);
					doInvalidate();
					break;
				case enumVisibleObjectType.votDevice :
					_theDocument.ProjectData.Segment.Remove(old_visibleObject.Key);
					_visibleObjects.Remove(SegPlan.Document.clsSegElement.MakeCableTag(old_visibleObject.Key));
					_visibleObjects.Remove(old_visibleObject);
					doCalculateBound(false, false, false);
					doInvalidate();
					break;
			}
		}
		
		///<summary>Das gesamte Schaltbild zeichnen</summary>
		private void doPaint(Point offset, PaintEventArgs e)
		{
            // The Graphics is scaled, so the offset is divided by the scale into drawing units: a
            // scroll of -200 at scale 2 becomes -100.
            e.Graphics.ScaleTransform(_scale, _scale);
			offset = new Point(iRound(offset.X / _scale), iRound(offset.Y / _scale));
			doPaint(offset, e.Graphics, false);
		}
		///<summary>Das gesamte Schaltbild zeichnen</summary>
		private void doPaint(Point offset, System.Drawing.Graphics gr, bool printing)
		{
			if (_visibleObjects != null)
			{
				clsVisibleObject toolTipVO = null;
				foreach (clsVisibleObject vo in _visibleObjects)
				{
					if (vo.Visible)
					{
						if (!vo.DrawingRect.IsEmpty)
						{
							vo.Paint(offset, gr, printing);
							if (vo.IsVisibleToolTip)
								toolTipVO = vo;
						}
					}
				}
				if (toolTipVO != null)
				{
					toolTipVO.DrawTooltip(offset, gr);
				}
			}
		}
		#endregion
		#region IO
		/// <summary>
		/// Built fresh for each right click. Edit needs a selection, and Delete needs one that
		/// allows deletion. A datasheet entry appears only for a hovered device with a non-empty
		/// link. The client point is converted to screen coordinates for TrackPopup.
		/// </summary>
		private void doShowPopup(Point pos)
		{
			PopupMenu mn = new PopupMenu();
			MenuCommand tmenu;
			
			pos = this.PointToScreen(pos);
			tmenu = new MenuCommand(Strings.cmiEditor_EditElement_text, clsGlobals.ImagesPanel, (int) (clsGlobals.enumImagePanel.impPanelProperties), new System.EventHandler(mcEdit_Click));
			tmenu.Enabled = !(_selectedObject == null);
			mn.MenuCommands.Add(tmenu);
			tmenu = new MenuCommand(Strings.cmiEditor_ViewErrorLog_text, clsGlobals.ImagesPanel, (int) (clsGlobals.enumImagePanel.impErrorPanel), new System.EventHandler(mcViewErrorLog_Click));
			mn.MenuCommands.Add(tmenu);
			mn.MenuCommands.Add(new MenuCommand("-"));
			tmenu = new MenuCommand(Strings.cmiEditor_DeleteElement_text, clsGlobals.ImagesEdit, (int) (clsGlobals.enumImageEdit.impDelete), new System.EventHandler(mcDelete_Click));
			tmenu.Enabled = _selectedObject != null?_selectedObject.CanDelete():false;
			mn.MenuCommands.Add(tmenu);
			mn.MenuCommands.Add(new MenuCommand("-"));
			//Print Preview
			tmenu = new MenuCommand(Strings.cmiEditor_PrintPreview_text, clsGlobals.ImagesFile, (int) (clsGlobals.enumImageFile.impFilePrintPreview), new System.EventHandler(mcPrintPreview_Click));
			tmenu.Enabled = true;
			mn.MenuCommands.Add(tmenu);
			tmenu = new MenuCommand(Strings.cmiEditor_Print_text, clsGlobals.ImagesFile, (int) (clsGlobals.enumImageFile.impFilePrint), new System.EventHandler(mcPrint_Click));
			tmenu.Enabled = true;
			mn.MenuCommands.Add(tmenu);
			if (this._currentVisibleObject is clsVODevice)
			{
				clsVODevice tmpVODev = this._currentVisibleObject as clsVODevice;
				if (tmpVODev.RootElement.Device.DatasheetLink.Length > 0)
				{
					mn.MenuCommands.Add(new MenuCommand("-"));
					tmenu = new MenuCommand(Strings.cmiEditor_DatasheetLink_text, clsGlobals.ImagesHelp, (int) (clsGlobals.enumImageHelp.impHelpDatasheetLink), new System.EventHandler(mcDatasheet_Click));
					mn.MenuCommands.Add(tmenu);
				}
			}
			mn.MenuCommands.Add(new MenuCommand("-"));
			//Help
			tmenu = new MenuCommand(Strings.cmiEditor_Help_text, clsGlobals.ImagesHelp, (int) (clsGlobals.enumImageHelp.impHelpIndex), new System.EventHandler(mcHelp_Click));
			mn.MenuCommands.Add(tmenu);
			mn.TrackPopup(pos);
		}
		
		#region ISerializable Members
		
		/// <summary>
		/// Writing stores Ver and each object as O0, O1, ... in list order. Reading expects the
		/// list and description box built by AttachToForm. Notes go to index 1 each, so their order
		/// is reversed: saved A then B gives [box, B, A, ...]. Devices and connectors are attached
		/// to segment elements by key. Connector data is read in a second pass, after the layout
		/// step has set up every device's connections.
		/// </summary>
		public bool XMLSerialize(bool bWrite, System.Xml.XmlDocument xDoc, System.Xml.XmlElement XElement)
		{
			int vers = _serializeVers;
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref vers);
			XmlElement vosNode = clsSerialize.GetElement(xDoc, XElement, "VisibleObjects");
			if (bWrite)
			{
				int i = 0;
				foreach (clsVisibleObject vo in _visibleObjects)
				{
					clsSerialize.SerializeElement(true, xDoc, vosNode, "O" + (i++), vo);
				}
			}
			else
			{
				enumVisibleObjectType votype;
				foreach (XmlNode child in vosNode)
				{
					votype = clsVisibleObject.ReadXmlObjectType(child);
					switch (votype)
					{
						case enumVisibleObjectType.votDescriptionBox :
							_projectDataObj.XMLSerialize(false, xDoc, (XmlElement) child);
							break;
						case enumVisibleObjectType.votNote :
							clsVONote vo = new clsVONote();
							vo.XMLSerialize(false, xDoc, (XmlElement) child);
							_visibleObjects.Insert(1, vo);
							break;
						case enumVisibleObjectType.votCable :
							clsVOConnector acon = new clsVOConnector();
							acon.AttachToDevInstance(_theDocument.ProjectData.Segment[clsSegElement.StripSystemTag(clsVODevice.ReadXmlObjectKey(child))]);
							_visibleObjects.Add(acon);
							break;
						case enumVisibleObjectType.votDevice :
							clsVODevice adev = new clsVODevice();
							string tag = clsVODevice.ReadXmlObjectKey(child);
							adev.AttachToDevInstance(_theDocument.ProjectData.Segment[tag]);
							adev.XMLSerialize(false, xDoc, (XmlElement) child);
							_visibleObjects.Add(adev);
							break;
					}
				}
				doInitializeVisibleObjects(false);
				foreach (XmlNode child in vosNode)
				{
					enumVisibleObjectType tmp = clsVisibleObject.ReadXmlObjectType(child);
					if (tmp == enumVisibleObjectType.votCable)
					{
						clsVOConnector acon = _visibleObjects[clsVODevice.ReadXmlObjectKey(child)] as SegmentEditor.clsVOConnector;
						if (acon != null)
							acon.XMLSerialize(false, xDoc, (XmlElement) child);
					}
				}
			}
			return true;
		}
		#endregion
		
		private void doSearchNewConnection(clsVisibleObject vo)
		{
			clsConnectionSearch search = new clsConnectionSearch(_visibleObjects, vo, _theDocument.ProjectData);
			search.PerformChanges();
		}
		
		#endregion
		#region IExternalDrawing members
		
		/// <summary>
		/// The offset is the page's position in the drawing, so the drawing point is the area
		/// corner minus it. Fitting only ever shrinks: a 1000x700 area and a 2000x1000 drawing give
		/// min(0.5, 0.7) = 0.5 and return 1000x500. The origin then moves by the drawing's left and
		/// top, so its corner meets the area's. The saved Graphics state keeps the transform from
		/// leaking out.
		/// </summary>
		System.Drawing.Rectangle IExternalDrawing.DrawForPrint(System.Drawing.Graphics gr, System.Drawing.Point offset, System.Drawing.Rectangle printableArea, bool bFitRegion)
		{
			Point drawPoint = offset;
			Rectangle retVal = printableArea;
			drawPoint.X = - (drawPoint.X - printableArea.X);
			drawPoint.Y = - (drawPoint.Y - printableArea.Y);
			System.Drawing.Drawing2D.GraphicsState preDrawState = gr.Save();
			if (bFitRegion)
			{
				float xScale, yScale;
				if (printableArea.Width < _drawingBounds.Width || printableArea.Height < _drawingBounds.Height)
				{
					xScale = _drawingBounds.Right > 0?(float) (printableArea.Width) / (float) (_drawingBounds.Width):1;
					yScale = _drawingBounds.Bottom > 0?(float) (printableArea.Height) / (float) (_drawingBounds.Height):1;
				}
				else
				{
					xScale = 1;
					yScale = 1;
				}
				float scale = Math.Min(xScale, yScale);
				gr.ScaleTransform(scale, scale);
				xScale = drawPoint.X / scale - _drawingBounds.Left;
				yScale = drawPoint.Y / scale - _drawingBounds.Top;
				retVal.Width = Convert.ToInt32(_drawingBounds.Width * scale);
				retVal.Height = Convert.ToInt32(_drawingBounds.Height * scale);
				drawPoint.X = Convert.ToInt32(xScale);
				drawPoint.Y = Convert.ToInt32(yScale);
			}
			doPaint(drawPoint, gr, true);
			gr.Restore(preDrawState);
			return retVal;
		}

		/// <summary>
		/// More pages remain only while the offset lies left of the drawing's right edge and above
		/// its bottom edge. With X 0 and width 800, an offset X of 800 ends paging.
		/// </summary>
		bool IExternalDrawing.NoMoreItems(System.Drawing.Graphics gr, System.Drawing.Point offset)
		{
			bool X, Y;
			X = false;
			Y = false;
			if (offset.X < _drawingBounds.X + _drawingBounds.Width)
				X = true;
			if (offset.Y < _drawingBounds.Y + _drawingBounds.Height)
				Y = true;
			if (X)
				if (Y)
					return false;
			return true;
		}
		
		System.Drawing.Rectangle IExternalDrawing.GetDrawArea()
		{
			return this._drawingBounds;
		}
		#endregion
		
		/// <summary>
		/// Runs every 30 ms while the mouse is down. With a direction recorded, it scrolls through
		/// doCalculateBound and steps the hovered object by 5/(scale²) drawing units, truncated: 20
		/// at scale 0.5, 1 at scale 2. Left and up steps happen only when the object passes
		/// MouseMoveOutOffscreenTest.
		/// </summary>
		private void tmrMoving_Tick(object sender, System.EventArgs e)
		{
			if (_currentVisibleObject != null)
			{
				if (_iMovingDirection != ctlSegmentEditor.enumMoveDirection.mdNoMove)
				{
					doCalculateBound(true, false, false);
					Point tPoint = ViewPoint2Draw(this.PointToClient(Control.MousePosition));
					if (_iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveRight || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveDownRight || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveUpRight)
					{
						_currentVisibleObject.MoveRight(tPoint, (int) (c_iAutoscrollStep / (_scale * _scale)), _modifiers);
					}
					if (_iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveLeft || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveDownLeft || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveUpLeft)
					{
						if (_currentVisibleObject.MouseMoveOutOffscreenTest(new Point(- c_iAutoscrollStep, 0), _modifiers))
							_currentVisibleObject.MoveLeft(tPoint, (int) (c_iAutoscrollStep / (_scale * _scale)), _modifiers);
					}
					if (_iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveUp || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveUpLeft || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveUpRight)
					{
						if (_currentVisibleObject.MouseMoveOutOffscreenTest(new Point(0, - c_iAutoscrollStep), _modifiers))
							_currentVisibleObject.MoveUp(tPoint, (int) (c_iAutoscrollStep / (_scale * _scale)), _modifiers);
					}
					if (_iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveDown || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveDownLeft || _iMovingDirection == ctlSegmentEditor.enumMoveDirection.mdMoveDownRight)
					{
						_currentVisibleObject.MoveDown(tPoint, (int) (c_iAutoscrollStep / (_scale * _scale)), _modifiers);
					}
				}
			}
		}
		
		/// <summary>
		/// No event is raised while add-note mode is still on, so listeners hear only when the mode
		/// ends.
		/// </summary>
		private void FireAddNoteFinished()
		{
			if (this.AddNoteFinished != null)
			{
				if (!_bAddNote)
				{
					this.AddNoteFinished(this, System.EventArgs.Empty);
				}
			}
		}
	}
}
