/*
 * Hosts a vertical stack of property editor rows, one per visible parameter, laid out in aligned
 * label, edit and unit columns, with a scroll bar when they overflow. AddParameters creates and
 * wires each row, ClearParameters unwires and disposes them, and both suspend layout around their
 * work. Panel resizes, row resizes and scroll bar movements all lead into doBlockedResize, which
 * lets only one layout run at a time. Parameter changes reach the rows through a static handler,
 * and a row's selection is passed on through OnParamSelected and scrolls that row into view.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using SegPlan.Data ; 

namespace SegPlan.Controls {
	/// <summary>
	/// Zusammenfassung für ctlPropEditorPanel.
	/// </summary>
	public sealed class ctlPropEditorPanel : System.Windows.Forms.UserControl
		{
		#region member variables
		const int c_border = 1;
		/// <summary>
		/// Set while doBlockedResize runs, so size changes caused by the layout itself do not start
		/// another layout.
		/// </summary>
		volatile bool _inResize;
		/// <summary>
		/// Counts nested doResize calls; hiding the scroll bar starts another pass only while the
		/// depth is at most one.
		/// </summary>
		int _resizeRecursionDepth;
	
	
		readonly ArrayList _propertyEditorControls = new ArrayList();
		readonly ArrayList _params = new ArrayList();
		/// <summary>
		/// Created once and kept, so ClearParameters can unsubscribe the same instances it
		/// subscribed.
		/// </summary>
		readonly PEEditorElementSelectedDelegate _evElementSelect;
		readonly MouseEventHandler _evMouseWheel;
		readonly EventHandler _evPropSizeChange;
		private System.Windows.Forms.VScrollBar _scrollBar;
		#endregion

		#region class construction and destruction

		public ctlPropEditorPanel()
			{
			InitializeComponent();

			// Hooking up the Events.
			_evElementSelect = new PEEditorElementSelectedDelegate(OnParameterSelected);
			_evMouseWheel = new MouseEventHandler( OnMouseWheel );
			_evPropSizeChange = new EventHandler( PropertySizeChanged);

			this.MouseWheel+= new MouseEventHandler( OnMouseWheel );
			}

		/// <summary> 
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
			{
			if( disposing )
				{
				if( components != null )
					components.Dispose();
				}
			base.Dispose( disposing );
			}
		#endregion

		#region Designer generated code
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
			{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ctlPropEditorPanel));
			this._scrollBar = new System.Windows.Forms.VScrollBar();
			this.SuspendLayout();
			// 
			// _scrollBar
			// 
			this._scrollBar.AccessibleDescription = ((string)(resources.GetObject("_scrollBar.AccessibleDescription")));
			this._scrollBar.AccessibleName = ((string)(resources.GetObject("_scrollBar.AccessibleName")));
			this._scrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_scrollBar.Anchor")));
			this._scrollBar.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_scrollBar.BackgroundImage")));
			this._scrollBar.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_scrollBar.Dock")));
			this._scrollBar.Enabled = ((bool)(resources.GetObject("_scrollBar.Enabled")));
			this._scrollBar.Font = ((System.Drawing.Font)(resources.GetObject("_scrollBar.Font")));
			this._scrollBar.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_scrollBar.ImeMode")));
			this._scrollBar.Location = ((System.Drawing.Point)(resources.GetObject("_scrollBar.Location")));
			this._scrollBar.Name = "_scrollBar";
			this._scrollBar.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_scrollBar.RightToLeft")));
			this._scrollBar.Size = ((System.Drawing.Size)(resources.GetObject("_scrollBar.Size")));
			this._scrollBar.TabIndex = ((int)(resources.GetObject("_scrollBar.TabIndex")));
			this._scrollBar.TabStop = true;
			this._scrollBar.Visible = ((bool)(resources.GetObject("_scrollBar.Visible")));
			this._scrollBar.ValueChanged += new System.EventHandler(this.ctlPropEditorPanel_SizeChanged);
			// 
			// ctlPropEditorPanel
			// 
			this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
			this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
			this.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("$this.Anchor")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																									this._scrollBar});
			this.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("$this.Dock")));
			this.DockPadding.All = 1;
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "ctlPropEditorPanel";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this.TabIndex = ((int)(resources.GetObject("$this.TabIndex")));
			this.Visible = ((bool)(resources.GetObject("$this.Visible")));
			this.SizeChanged += new System.EventHandler(this.ctlPropEditorPanel_SizeChanged);
			this.ResumeLayout(false);
		}
		#endregion

		#region public override methods

		public void ClearParameters()
			{

			this.SuspendLayout();
			
			// Ends any edit in progress before that row is disposed.
			if( this.ActiveControl is clsPropertyEditorElement )
				((clsPropertyEditorElement) this.ActiveControl).StopUserEntry();

			// Alle Kontrolelemente entfernen.
			while ( _propertyEditorControls.Count > 0  )
				{
				clsPropertyEditorElement editor = _propertyEditorControls[0] as clsPropertyEditorElement;
				if( editor != null)
					{
					editor.OnSelected -=  _evElementSelect;
					editor.MouseWheel -=  _evMouseWheel;
					editor.SizeChanged -= _evPropSizeChange;

					// Link remove
					editor.GetParameter().OnParameterChange -= new StdParameterChangeDelegate(par_OnParameterChange);
					editor.GetParameter().AssignedControls.Remove(editor);
					editor.PrepareDelete();

					// Remove and free Editor.
					editor.Dispose();
					this.Controls.Remove(editor);
					}
				_propertyEditorControls.RemoveAt(0);
				}

			// Notify Parent about Selection change.
			fireSelected(null);
			
			this.ResumeLayout(false);
			}
		
		public void AddParameters(clsParams Params)
			{
			clsPropertyEditorElement	editor = this.ActiveControl as clsPropertyEditorElement;
			
			this.SuspendLayout();
			if( editor != null )
				editor.StopUserEntry();

			foreach( clsStdParameter par in Params)
				{
				if( !par.IsVisible )
					continue;

				editor = par.CreatePropertyEditor();
				editor.OnSelected += _evElementSelect;
				editor.MouseWheel +=  _evMouseWheel;
				editor.SizeChanged += _evPropSizeChange; 

				// Link create
				par.OnParameterChange +=new StdParameterChangeDelegate(par_OnParameterChange);

				// Tab order follows insertion order; the scroll bar is already among the controls,
				// so on an empty panel the first row gets index 1.
				editor.TabIndex = this.Controls.Count;
				editor.BackColor = System.Drawing.SystemColors.Control;
				this.Controls.Add(editor);
				
				_propertyEditorControls.Add(editor);
				_params.Add(par);	
				}

			doResize();
			this.ResumeLayout(false);
			}

		#endregion ;
		#region private execution methods

		private void OnParameterSelected(clsPropertyEditorElement obj)
			{
			fireSelected(obj);
			if( obj == null )
				return;

			// Scrolls only as far as needed to show the whole row: a row at Top -30 with Value 50
			// sets Value to 20, clamped to the scroll bar's range.
			if( obj.Top < 0 )
				{
				// scroll up 
				_scrollBar.Value = Math.Max( _scrollBar.Minimum, Math.Min( _scrollBar.Maximum, _scrollBar.Value+obj.Top));
				}
			else if (obj.Bottom > this.ClientRectangle.Height)
				{
				// scroll down 
				_scrollBar.Value = Math.Max( _scrollBar.Minimum, Math.Min( _scrollBar.Maximum, _scrollBar.Value+obj.Bottom-this.ClientRectangle.Height));
				}
			}

		private void ctlPropEditorPanel_SizeChanged(object sender, System.EventArgs e)
			{
			doBlockedResize();	
			}

		private void PropertySizeChanged(object sender, System.EventArgs e)
			{
			doBlockedResize();
			}

		private void OnMouseWheel(object obj, MouseEventArgs e)
			{
			int delta;
			// A negative wheel delta, turned toward the user, moves the view down by a full
			// LargeChange; the sum is clamped to Minimum and Maximum.
			if( e.Delta < 0 ) 
				delta = _scrollBar.LargeChange;
			else
				delta = - _scrollBar.LargeChange;

			_scrollBar.Value = Math.Min(_scrollBar.Maximum, Math.Max(_scrollBar.Minimum, _scrollBar.Value+delta));
			}

		private void doBlockedResize()
			{
			if( !_inResize )
				{
				_inResize = true;
				doResize();
				_inResize = false;
				}
			}

		private void doResize()
			{
			// Get minimum widths
			System.Drawing.Rectangle crt;
			
			int nMinLabelWidth = 0;
			int nMinEditWidth  = 0;
			int nMinUnitWidth  = 0;
			int nPanelMinSz = 0;
			int nRight;
			int top;
			bool redo;

			this.SuspendLayout();

			crt = this.ClientRectangle;
			
			foreach( Control con in this.Controls )
				{
				clsPropertyEditorElement	editor = con as clsPropertyEditorElement;
				if( editor == null )
					continue;

				nMinEditWidth = Math.Max(nMinEditWidth, editor.MinEditWidth);
				nMinLabelWidth = Math.Max(nMinLabelWidth, editor.MinLabelWidth);
				nMinUnitWidth = Math.Max( nMinUnitWidth, editor.MinUnitWidth);
				}


			// Without the scroll bar, rows span the client width less a one-pixel border on each
			// side; with it, they end two pixels left of the bar.
			nRight = crt.Width - c_border - c_border;
			if( _scrollBar.Visible )
				nRight = _scrollBar.Left -2;

			int nLabelLeft = nMinLabelWidth;

			// Shrinks the label column when label, edit and unit do not fit together: with label
			// 80, edit 120, unit 30 and nRight 200, edit starts at 50 and unit at 170.
			if (nLabelLeft > nRight - nMinUnitWidth - nMinEditWidth )
				nLabelLeft = Math.Max( 0, nRight - nMinUnitWidth - nMinEditWidth );

			foreach( Control con in this.Controls )
				{
				clsPropertyEditorElement editor = con as clsPropertyEditorElement;
				if( editor == null )
					continue;

				editor.SetLabelLeft( 0 );
				editor.SetEditLeft( nLabelLeft );
				editor.SetUnitLeft( nRight - nMinUnitWidth );

				// Each row adds its height plus a one-pixel gap, and one more pixel is added after
				// the loop, so three rows of 60 need 184 pixels.
				nPanelMinSz += editor.Height+1;
				}
			nPanelMinSz++;

			if( nPanelMinSz > crt.Height )
				{
				// Showing the bar narrows the rows, so the layout must run again with the new
				// right edge.
				redo = ! _scrollBar.Visible;
				int diff;

				_scrollBar.Visible = true;
				nRight = _scrollBar.Left - 2;

				diff = nPanelMinSz - crt.Height;
				_scrollBar.Maximum = diff + 10;	// dif = Maximum-LargeChange
				_scrollBar.Minimum = 0;
				// Shifts rows up by the scroll position, but never past the overflow: five rows of
				// 60 in a 200-pixel panel give diff 106 and Maximum 116.
				top = 1 - Math.Min(diff, _scrollBar.Value);
				}
			else
				{
				// Hiding the bar widens the rows again, which may change their heights; the depth
				// check stops the nesting after the second level.
				redo = _scrollBar.Visible && !(_resizeRecursionDepth>1);
				_scrollBar.Visible = false;

				top= 1;
				}

			foreach( Control con in this.Controls )
				{
				clsPropertyEditorElement editor = con as clsPropertyEditorElement;
				if( editor == null )
					continue;

				editor.SetBounds( 1, top, nRight, editor.Height);
				top = editor.Bottom+1;
				}			

			if( redo && this.Visible)
				{
				_resizeRecursionDepth++;
				doResize();
				_resizeRecursionDepth--;
				}
			
			this.ResumeLayout(true);
			}

		

		private void fireSelected(clsPropertyEditorElement obj)
			{

			// The handler runs on the calling UI thread, so it may touch controls directly.
			if( OnParamSelected != null ) 
				OnParamSelected(obj);
			}
		#endregion

		#region events

		/// <summary>
		/// Static, so one handler serves every parameter; it refreshes only those assigned rows
		/// whose parameter is the one that changed.
		/// </summary>
		static void par_OnParameterChange(clsStdParameter obj)
			{
			// forward the event to the assigned Editor
			for( int index = 0 ; index < obj.AssignedControls.Count; index++)
				{
				clsPropertyEditorElement editor = obj.AssignedControls[index] as clsPropertyEditorElement;
				if(editor.GetParameter() == obj )
					editor.doUpdateFromParameter();
				}
			}

		public event PEPannelSelectionChangeDeletgate OnParamSelected;

		#endregion

		}
	}
