/*
 * A movable note on the design canvas that draws one clsParamFormatedText as text over a filled
 * rectangle sized to the measured text. It caches a Font and a SolidBrush built from the
 * parameter, rebuilds them on each change event and after an XML read, and disposes them in
 * PrepareDelete. HitTest tracks hovering, while MouseDown, MouseMove and MouseUp handle dragging;
 * the arrow-key moves and Move shift _location directly. CalculateLayout sets _drawingRect from
 * the text and _location, and HitTest and Paint both rely on it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SegPlan.Data;

namespace SegPlan.SegmentEditor
{
	/// <summary>
	/// Summary description for clsVONote.
	/// </summary>
	public class clsVONote : clsVisibleObject
	{
		#region Variables
		/// <summary>
		/// Keeps the delegate instance so PrepareDelete can unsubscribe exactly the handler added
		/// in the constructor.
		/// </summary>
		private readonly StdParameterChangeDelegate _evParamChanged;
		private Font _font;
		private SolidBrush _brush;
		private bool _bHitTest;

		private Point _pointRelMoveStart=new Point(0,0);

		private clsParamFormatedText _Text = new clsParamFormatedText();
		private Point _location = new Point(0,0);
		#endregion

		#region Constructors

		public clsVONote()
		{
			_evParamChanged = new StdParameterChangeDelegate(this.onParChanged);
			_Text.OnParameterChange += _evParamChanged;

			// The font and brush must exist before the assignments below, because each one fires a
			// change event whose handler disposes and rebuilds them.
			_font = new Font(_Text.FontFamily,_Text.FontSize,_Text.FontStyle);
			_brush = new SolidBrush(_Text.Color);

			_Text.Value = "Please enter text here.";
			_Text.BackColor = Color.Yellow;
		}
		#endregion

		#region Properties
		public override enumVisibleObjectType VOType
		{
			get
			{
				return enumVisibleObjectType.votNote;
			}
		}

		public override string Key
		{
			get{ return string.Empty;}
		}

		/// <summary>
		/// Position on design canvas measured in pixel.
		/// </summary>
		public override Point Position
		{
			get{return _location;}
			set {_location = value;}
		}

		public override string Name
		{
			get {return("");}
		}

		/// <summary>
		/// Returns pointer to a collecto of parameters.
		/// </summary>
		public override clsParams Parameters
		{
			get
			{
				// Each call returns a new collection that holds the same _Text instance, so edits
				// made through it change this note.
				clsParams tmpParams = new clsParams();
				tmpParams.Add(_Text);
				return tmpParams;
			}
		}

		#endregion
		#region Public Methods 
		/// <summary>
		/// Turn off Hit test active for this object.
		/// </summary>
		/// <returns></returns>
		public override bool SetNoHit()
		{
			// An object being moved or sized refuses to give up its hover state; HitTest on
			// another object then clears its own hit, so the dragged object keeps the mouse.
			if(!(_isMoving || _isSizing))
			{
				_bHitTest = false;
				this.fireVisibleObjectChange(false);
				return true;
			}
			else 
				return false;
		}

		public override void PrepareDelete()
		{
			_Text.OnParameterChange -= _evParamChanged;
			_Text = null;
			_font.Dispose();
			_brush.Dispose();
			base.PrepareDelete ();
		}

		#endregion

		#region Mouse and Keyboard
		// Operations

		public override Cursor Cursor
		{
			get 
			{ 
				if (!_bHitTest) return Cursors.Arrow; 
				return Cursors.Hand;
			}
		}

		public override bool HitTest(Point mousePt,clsVisibleObject oldHitObject)
		{
			// While dragging, the note claims every point, so the drag is not lost when the cursor
			// leaves its rectangle.
			if (_isMoving) return true;

			bool oldHitTest = _bHitTest;

			_bHitTest = this._drawingRect.Contains(mousePt);

			if (_bHitTest && (this != oldHitObject) 
				&& (oldHitObject != null)) 
			{
				_bHitTest = oldHitObject.SetNoHit();
			}

			// Only a change in hover state requests a redraw.
			if (oldHitTest != _bHitTest)
			{
				this.fireVisibleObjectChange(false);
			}

			return _bHitTest;
		}

		public override void MouseDown(Point mousePt, MouseButtons buttons)
		{
			this._isMoving = (_bHitTest && buttons == MouseButtons.Left);

			if (_isMoving)
			{
				// Stores the grab point relative to the rectangle. If the rectangle is at (100,50)
				// and the press is at (110,60), the offset is (10,10), and a move to (200,80) puts
				// the note at (190,70).
				_pointRelMoveStart = new Point(mousePt.X-_drawingRect.X,
					mousePt.Y - this._drawingRect.Y);
			}
		}

		public override void MouseMove(Point mousePt, Keys modifiers)
		{
			if (_isMoving)
			{
				// move the notes rect

				_location = new Point(mousePt.X-_pointRelMoveStart.X,
					mousePt.Y - _pointRelMoveStart.Y);
				this.fireVisibleObjectChange(true);
			}
		}
		public override bool MouseMoveOutOffscreenTest(Point offset, Keys Modifiers)
		{
			// Only tests the move and leaves _location unchanged. At (5,20), an offset of (-10,0)
			// gives x = -5, so the result is false.
			Point tempPoint = _location;
			tempPoint.Offset(offset);
			// Rejects any move that would bring x or y below 0.
			if(tempPoint.Y<0)
				return false;
			if(tempPoint.X<0)
				return false;
			return true;
		}
		private void doMove(Point offset)
		{
			// No bounds check is made here; negative coordinates are clamped to 0 on the next
			// CalculateLayout.
			_location.X = _location.X + offset.X;
			_location.Y = _location.Y + offset.Y;
			this.fireVisibleObjectChange(true);
		}
		public override void MoveRight(Point ptMouse, int iStep, Keys Modifiers)
		{
			Point ptOffset = new Point(iStep,0);
			doMove(ptOffset);
		}
		public override void MoveLeft(Point ptMouse, int iStep, Keys Modifiers)
		{
			Point ptOffset = new Point(-iStep,0);
			doMove(ptOffset);
		}
		public override void MoveUp(Point ptMouse, int iStep, Keys Modifiers)
		{
			Point ptOffset = new Point(0,-iStep);
			doMove(ptOffset);
		}

		public override void Move(int x ,int y)
		{
			_location.X = _location.X + x;
			_location.Y = _location.Y + y;
			this.fireVisibleObjectChange(true);
		}

		public override void MoveDown(Point ptMouse, int iStep, Keys Modifiers)
		{
			Point ptOffset = new Point(0,iStep);
			doMove(ptOffset);
		}
		public override void MouseUp(Point mousePt, Keys modifiers)
		{
			_isMoving = false; 
		}

		#endregion // Operations for mouse and keyboard

		#region Drawing
		public override void CalculateLayout(Graphics graphics)
		{
			if (_Text == null) return;

			// Measured with the cached _font, so a font change is reflected once onParChanged has
			// rebuilt it.
			SizeF textSize = graphics.MeasureString(this._Text.StrValue,_font);
			Size iSize;

			iSize = textSize.ToSize();

			// A 10×10 minimum keeps an empty or tiny text hittable and selectable; for example, a
			// 3×8 measurement becomes 10×10.
			if (iSize.Width < 10) iSize.Width = 10;
			if (iSize.Height < 10) iSize.Height = 10;

			_drawingRect.Size = iSize;

			// Clamps positions that dragging, arrow keys or Move pushed below 0.
			if (_location.X < 0)
				_location.X = 0;
			
			if(_location.Y < 0)
				_location.Y = 0;

			_drawingRect.Location = _location;
		}

		public override void Paint(Point offset,Graphics graphics,bool printing)
		{
			if (_Text == null) return;

			// Rectangle is a struct, so offsetting r leaves _drawingRect unchanged.
			Rectangle r = _drawingRect;

			r.Offset(offset);
			// The background brush is built from BackColor on every paint, while the text uses the
			// cached _brush.
			graphics.FillRectangle(new SolidBrush(_Text.BackColor),r);
			graphics.DrawString(this._Text.StrValue,_font,_brush,r.X,r.Y);

			// Outlines appear only on screen. The black selection outline takes precedence over
			// the gray hover outline.
			if(!printing)
			{
				if (this._isSelected)
				{
					graphics.DrawRectangle(GUIObjs.StdBlackPen,r);
				}
				else if (_bHitTest)
					graphics.DrawRectangle(GUIObjs.StdLGrayPen,r);
			}
		}
		#endregion // Drawing


		#region ISerializable Members

		/// <summary>
		/// Serializes an element on designdoc.
		/// </summary>
		/// <param name="bWrite">Write = true, Read = false.</param>
		/// <param name="xDoc">Document element</param>
		/// <param name="XElement">Actual element</param>
		public override bool XMLSerialize(bool bWrite,System.Xml.XmlDocument xDoc,System.Xml.XmlElement XElement)
		{
			// Base state is handled first, then the text parameter under the "NoteData" element.
			base.XMLSerialize (bWrite, xDoc, XElement);
 
			clsSerialize.SerializeElement(bWrite,xDoc,XElement,"NoteData", _Text);

			if (!bWrite)
			{
				// reinit font and brush from text data
				_font.Dispose();
				_brush.Dispose();

				// Rebuilt so that drawing uses the font and colour just loaded into _Text.
				_font = new Font(_Text.FontFamily,_Text.FontSize,_Text.FontStyle);
				_brush = new SolidBrush(_Text.Color);
			}
			return true;
		}

		#endregion

		public override bool CanDelete()
		{
			return true;
		}

		public override void Delete()
		{
			throw new Exception("This object cannot delete itself.");
		}

		#region Private Functions
		/// <summary>
		/// Runs on every change event of _Text, including text and background changes, and rebuilds
		/// both the font and the brush whichever field changed.
		/// </summary>
		private void onParChanged(clsStdParameter param)
		{
			// only font or color changes
			_font.Dispose();
			_brush.Dispose();

			_font = new Font(_Text.FontFamily,_Text.FontSize,_Text.FontStyle);
			_brush = new SolidBrush(_Text.Color);
			
			this.fireVisibleObjectChange(true);

		}
		#endregion // private functions

		
	}
}
