/*
 * Draws a cable as an orthogonal polyline between two connector points, with a movable text box of
 * cable data, and keeps that drawing in step with the connectors and the cable. Setting either
 * connector or attaching a cable subscribes change handlers that only raise a visible-object
 * change. The layout itself is rebuilt in CalculateLayout, which must run before Paint because
 * Paint reads the line and text points it creates. The text box position is stored relative to the
 * related connector in an adjustment object: doAutoLayout seeds it, doMoveTextBox rewrites it
 * during a drag, and XMLSerialize saves and restores it. The mouse handlers share the hit and move
 * flags, so MouseDown arms a drag only on the text box and movement begins after a small
 * threshold.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using SegPlan.Data;
using SegPlan.Document;

namespace SegPlan.SegmentEditor
{
	public class clsVOConnector : clsVisibleObject
	{
		/// <summary>
		/// Padding added on every side of the measured text block, so the frame is 6 pixels wider
		/// and taller than the text.
		/// </summary>
		private const int c_TextBounds    = 3;
		/// <summary>
		/// Tolerance in pixels around each line segment for hit testing; it is also the vertical
		/// spacing, per connector index, between lines that leave one spur.
		/// </summary>
		private const int c_LineDistance  = 3;
		/// <summary>
		/// Compared with the squared mouse travel, so a drag starts only past about 3.2 pixels: a
		/// travel of (3,1) gives 10 and does not start, while (3,2) gives 13 and does.
		/// </summary>
		private const int c_DistanceToStart = 10;

		// State flag for highlight state
		private bool				_bHitTest	= false;
		/// <summary>
		/// _related anchors the text box and the line's end; _connected is where the line starts.
		/// </summary>
		private clsConnectorPoint	_related;
		private clsConnectorPoint	_connected;


		private readonly ObjectChangedEvent			_evRelChanged;		// Identifizieren des Events
		private readonly ObjectChangedEvent			_evConChanged;		// Identifizieren des Events
		private readonly StdDeviceDelegate			_evCableChanged;	// Identifizieren des Events

		/// <summary>
		/// Text box placement relative to the related connector: an anchor offset plus which edge
		/// or centre sits on it, with taTop and taBottom also standing for left and right.
		/// </summary>
		private clsTextBoxAdjustment	_txtAdjustment    = new clsTextBoxAdjustment();
		private clsDevCable			    _cable            = null;
		private string					_key;
		private bool					_isVisible        = false;
		private Rectangle				_textRect         = new Rectangle(0,0,0,0);
		/// <summary>
		/// Holds one draw origin per entry of _texts, in the same order.
		/// </summary>
		private clsPointLine			_textPoints       = null;
		private clsStrings				_texts            = null;
		private clsPointLine			_line             = null;
		/// <summary>
		/// Chooses whether the middle run of the line is horizontal (text above or below) or
		/// vertical (text left or right).
		/// </summary>
		private bool					_bIsHorizontal    = true;
		private Pen						_pen;
		private Point					_referencePoint   = new Point(0,0);
		private Point					_startPoint       = new Point(0, 0);
		private Point					_endPoint         = new Point(0, 0);
		/// <summary>
		/// Extra shift applied after anchoring, 6 pixels away from the line on the anchored axis;
		/// XMLSerialize rebuilds it from the adjustment.
		/// </summary>
		private Point					_frameTextOffset  = new Point(0, 0);
		private bool					_bMouseOnText     = false;

		private Point					_pointMoveStart    = new Point(0, 0);
		/// <summary>
		/// Mouse position minus the text box's top left, plus the related position; subtracting it
		/// from a later mouse point gives the box origin relative to the related connector.
		/// </summary>
		private Point					_pointMoveRelStart = new Point(0, 0);
		/// <summary>
		/// Set once the drag threshold is passed and stays set until the next MouseDown.
		/// </summary>
		private bool					_doPerformMove     = false;

		public clsVOConnector()
		{
			// Initialisieren
			_evRelChanged		= new ObjectChangedEvent(onPointsChanged);			// Initialisieren Event
			_evConChanged		= new ObjectChangedEvent(onPointsChanged);			// Initialisieren Event
			_evCableChanged     = new StdDeviceDelegate(onCableChanged);			// Initialisieren Event
			_pen                = GUIObjs.StdBlackPen;
		}

		/// <summary>
		/// Swapping the connector moves the change subscription from the old point to the new one
		/// and resets text placement, so a user-moved text box returns to its default spot.
		/// </summary>
		public clsConnectorPoint RelatedConnector
		{
			set
			{
				if (_related != value)
				{
					if (_related != null)
						_related.OnObjectChanged -= _evRelChanged;	// Event-Handler für das ObjectChanged-Event deregistrieren
					_related = value;
					if (_related != null)
						_related.OnObjectChanged += _evRelChanged;	// Event-Handler für das ObjectChanged-Event registrieren
					doAutoLayout(true);
					fireVisibleObjectChange(false);
				}
			}
			get
			{
				return _related;
			}
		}


		/// <summary>
		/// Works like RelatedConnector; the connector becomes visible only once both points are
		/// set.
		/// </summary>
		public clsConnectorPoint ConnectedConnector
		{
			set
			{
				if (_connected != value)
				{
					if (_connected != null)
						_connected.OnObjectChanged -= _evConChanged;	// Event-Handler für das ObjectChanged-Event deregistrieren
					_connected = value;
					if (_connected != null)
						_connected.OnObjectChanged += _evConChanged;	// Event-Handler für das ObjectChanged-Event registrieren
					doAutoLayout(true);
					fireVisibleObjectChange(false);
				}
			}
			get
			{
				return _connected;
			}
		}

		public Point ReferencePoint
			{
			get { return _referencePoint; }
			}

		public Rectangle TextRect
			{
			get { return _textRect; }
			}

		public Pen Pen
		{ get { return _pen; } }

		/// <summary>
		/// Takes the element's cable and a tag built from its key; checker data changes reuse the
		/// connector handler. This must run before a visible connector is laid out or painted,
		/// since those steps read _cable.
		/// </summary>
		public void AttachToDevInstance(clsSegElement element)
		{
			_cable = element.Cable;
			_key = clsSegElement.MakeCableTag(element.Key);
			_cable.OnParameterChange  += _evCableChanged;
			_cable.OnCheckerDataChanged += _evRelChanged;
			}

		public override enumVisibleObjectType VOType
		{
			get {
				return enumVisibleObjectType.votCable;
			}
		}


		public override string Key
		{
			get {
				return _key;
			}
		}


		/// <summary>
		/// Position comes from the layout rectangle; the setter ignores values because placement
		/// follows the connectors.
		/// </summary>
		public override Point Position
		{
			get
			{ return _drawingRect.Location; }
			set
			{
			}
		}


		public override bool Visible
		{
			get { return _isVisible; }
		}


		public override string Name
		{
			get { return ""; }
		}

		/// <summary>
		/// Builds a new list on each call from the cable's instance description and device data.
		/// </summary>
		public override clsParams Parameters
		{
			get
			{
				clsParams ret = new clsParams();
				ret.Add(_cable.InstanceDescription);
				ret.Add(_cable.DeviceData);
					return ret;
				}
			}


		/// <summary>
		/// While a drag runs this keeps the hover and returns false, which HitTest uses to leave
		/// the dragging object as the hit one.
		/// </summary>
		public override bool SetNoHit()
		{
			bool bOldState = _bHitTest;
			if (!_isMoving)
			{
				_bHitTest = false;
				if (bOldState != _bHitTest)
					fireVisibleObjectChange(false);
				return true;
			}
			return false;
		}

		/// <summary>
		/// The cable's handlers are removed here; setting both connectors to null goes through the
		/// setters, which unsubscribe the connectors' change handlers before the object is dropped.
		/// </summary>
		public override void PrepareDelete()
		{
			_cable.OnParameterChange -= _evCableChanged;
			_cable.OnCheckerDataChanged -= _evRelChanged;
			_cable = null;
			RelatedConnector = null;
			ConnectedConnector = null;
			base.PrepareDelete();
		}

		public override Cursor Cursor
		{
			get
			{
				if (_bHitTest && _bMouseOnText)
					return Cursors.Hand;
				return Cursors.Arrow;
				}
		}

		/// <summary>
		/// Tests the text box first and then each segment's bounding box widened by c_LineDistance.
		/// Only a hit on the text box counts as on-text for the hand cursor and for dragging.
		/// </summary>
		public override bool HitTest (Point MousePT, clsVisibleObject oldHitObject)
		{
			bool	bOldState = _bHitTest;

			if (!_isVisible)
				return false;

			if (_isMoving)
				return true;

			if (_drawingRect.Contains(MousePT))
			{
				_bHitTest = _textRect.Contains(MousePT);
				_bMouseOnText = _bHitTest;
				if (_line != null && !_bHitTest)
				{
					// A segment from (10,10) to (50,10) is hit for X from 7 to 53 and Y from 7 to
					// 13.
					for (int i = 0; i < _line.Count-1 && !_bHitTest; i++)
					{
						Point ptStart = _line[i];
						Point ptEnd = _line[i+1];
						_bHitTest = (Math.Min(ptStart.X, ptEnd.X) - c_LineDistance <= MousePT.X)
							&&      (Math.Max(ptStart.X, ptEnd.X) + c_LineDistance >= MousePT.X)
							&&      (Math.Min(ptStart.Y, ptEnd.Y) - c_LineDistance <= MousePT.Y)
							&&      (Math.Max(ptStart.Y, ptEnd.Y) + c_LineDistance >= MousePT.Y);
						}
					}
				 // When another object held the hit, it is asked to give it up; if it is moving it
				 // refuses and this object stays unhit.
				 if (_bHitTest && oldHitObject != this && oldHitObject != null)
					_bHitTest = oldHitObject.SetNoHit();
				}
			else
				_bHitTest = false;

			if (bOldState != _bHitTest)
				fireVisibleObjectChange(false);
			return _bHitTest;
			}


		public override void MouseDown(Point mousePt, MouseButtons buttons)
		{
			if (!_isMoving)
				{
				// Only a left press on the hovered text box starts a drag.
				_isMoving = _bHitTest && _bMouseOnText && buttons == MouseButtons.Left;
				if (_isMoving)
					{
					// Example: mouse (120,80), text box at (100,70) and related at (40,30) give
					// (60,40); a later mouse at (125,80) then yields the origin (65,40) relative
					// to the related connector.
					_pointMoveRelStart.X = mousePt.X - _textRect.X + _related.Position.X;
					_pointMoveRelStart.Y = mousePt.Y - _textRect.Y + _related.Position.Y;
					_pointMoveStart	= mousePt;
					_doPerformMove		= false;
					}
				}
		}//MouseDown


		public override void MouseMove(Point mousePt, Keys modifiers)
		{
			if (_isMoving)
			{
				if (!_doPerformMove)
				{
					int dx = mousePt.X - _pointMoveStart.X;
					int dy = mousePt.Y - _pointMoveStart.Y;
					
					_doPerformMove = (dx * dx + dy * dy > c_DistanceToStart);
				}
				if (_doPerformMove)
				{
					Point ptNewPos = new Point(mousePt.X - _pointMoveRelStart.X, mousePt.Y - _pointMoveRelStart.Y);
					doMoveTextBox(ptNewPos);
					fireVisibleObjectChange(true);
				}
			}
		}//MouseMove
		 
		/// <summary>
		/// Returns false when shifting the layout rectangle by offset would put its top or left
		/// edge at or before 0, and true otherwise.
		/// </summary>
		public override bool MouseMoveOutOffscreenTest(Point offset, Keys Modifiers)
		{
			Rectangle DocRect;
			
			DocRect = this._drawingRect;
			DocRect.Offset(offset.X, offset.Y);
						
			if (DocRect.Y <= 0)
			return false; 

			if (DocRect.X <= 0)
			return false; 
			
			return true;
			}
		 
		/// <summary>
		/// Keyboard moves share the drag threshold with the mouse. The new origin is the current
		/// text frame shifted by offset, made relative to the related connector and corrected by
		/// half the frame offset before doMoveTextBox places it.
		/// </summary>
		private void DoMove(Point ptMouse, Point offset)
		{
			if (!_doPerformMove)
			{
				int dx = ptMouse.X - _pointMoveStart.X;
				int dy = ptMouse.Y - _pointMoveStart.Y;
					
				_doPerformMove = (dx * dx + dy * dy > c_DistanceToStart);
			}
			if (_doPerformMove)
			{
				Point ptNewPos		= new Point(_textRect.X + offset.X, _textRect.Y + offset.Y);
				Point RelPos		= _related.Position;
				ptNewPos.Offset(-RelPos.X, -_related.Position.Y);
				ptNewPos.Offset(-(_frameTextOffset.X / 2), -(_frameTextOffset.Y / 2));
				doMoveTextBox(ptNewPos);
				fireVisibleObjectChange(true);
			}
		}

		/// <summary>
		/// Only signals a change; the connector has no position of its own to move.
		/// </summary>
		public override void Move(int x, int y)
		{
			fireVisibleObjectChange(true);
		}//Move 

		public override void MoveRight(Point ptMouse, int iStep, System.Windows.Forms.Keys Modifiers)
		{
			Point offset = new Point(iStep, 0);
			DoMove(ptMouse, offset);
		}

		public override void MoveLeft(Point ptMouse, int iStep, System.Windows.Forms.Keys Modifiers)
		{
			Point offset = new Point(-iStep, 0);
			DoMove(ptMouse, offset);
		}

		public override void MoveUp(Point ptMouse, int iStep, System.Windows.Forms.Keys Modifiers)
		{
			Point offset = new Point(0, -iStep);
			DoMove(ptMouse, offset);
		}

		public override void MoveDown(Point ptMouse, int iStep, System.Windows.Forms.Keys Modifiers)
		{
			Point offset = new Point(0, iStep);
			DoMove(ptMouse, offset);
		}

		public override void MouseUp(Point mousePt, Keys modifiers)
		{
			_isMoving = false;
		}//MouseUp


		/// <summary>
		/// Rebuilds the polyline, text block and bounds from the current connector positions
		/// without resetting text placement; the pen is updated even when the connector is
		/// invisible.
		/// </summary>
		public override void CalculateLayout(Graphics graphics)
		{
			Point	relPT;
			if (_isVisible)
			{
				relPT = _related.Position;
				doAutoLayout(false);
				_line = new clsPointLine();
				_line.Add(_connected.Position);
				// Skips a zero-length first segment when the start point equals the connected
				// position.
				if (_startPoint != _connected.Position)
					_line.Add(_startPoint);
				// relPT becomes the text anchor: the related position plus the stored offset.
				Point relOffset = _txtAdjustment.Position;
				relPT.Offset(relOffset.X, relOffset.Y);

				Point middlePT = relPT;
				// Horizontal example: start (0,0), end (100,50) and anchor Y 20 give the points
				// start, (0,20), (100,20), end, so the text's anchored edge runs along the middle
				// segment.
				if (_bIsHorizontal)
					{
					middlePT.X = _startPoint.X;
					_line.Add(middlePT);
					middlePT.X = _endPoint.X;
					_line.Add(middlePT);
					}
				else
					{
					middlePT.Y = _startPoint.Y;
					_line.Add(middlePT);
					middlePT.Y = _endPoint.Y;
					_line.Add(middlePT);
					}
				_line.Add(_endPoint);
				// Bounds start as the box spanned by both connector positions, then grow to
				// include the text frame and the start and end points.
				_drawingRect = new Rectangle(Math.Min(_connected.Position.X, _related.Position.X),
					Math.Min(_connected.Position.Y, _related.Position.Y),
					Math.Max(_connected.Position.X, _related.Position.X) - Math.Min(_connected.Position.X, _related.Position.X),
					Math.Max(_connected.Position.Y, _related.Position.Y) - Math.Min(_connected.Position.Y, _related.Position.Y)
					);
				DoCalculateTextLayout(graphics);
				_drawingRect = Rectangle.Union(_drawingRect, _textRect);
				_drawingRect = DoUnion(_drawingRect, _startPoint);
				_drawingRect = DoUnion(_drawingRect, _endPoint);
				_referencePoint = new Point(_related.Position.X, _related.Position.Y);
				}
			// Trunk cables draw with the bold pen; a missing cable falls back to the standard pen.
			if (_cable is clsDevCable)
				_pen = (_cable.TrunkLine ? GUIObjs.BoldBlackPen : GUIObjs.StdBlackPen);
			else
				_pen = GUIObjs.StdBlackPen;
			}


		/// <summary>
		/// Relies on CalculateLayout having built _line, _texts and _textPoints. The fill colour
		/// follows the cable's error level, and any other level leaves the text box unfilled.
		/// </summary>
		public override void Paint(Point offset, Graphics graphics, bool printing)
		{
			enumErrorType		nErrorLevel;
			if (_isVisible)
			{
				Rectangle		textRect = _textRect;
				textRect.Offset(offset);

				nErrorLevel = _cable.Errors.ErrorLevel;
				switch (nErrorLevel)
				{
				case enumErrorType.Error:
					graphics.FillRectangle(_isSelected ? GUIObjs.StdRedBrush : GUIObjs.StdLRedBrush, textRect);
					break;
				case enumErrorType.Task:
					graphics.FillRectangle(GUIObjs.StdYellowBrush, textRect);
					break;
				case enumErrorType.Warning:
					graphics.FillRectangle(GUIObjs.StdYellowBrush, textRect);
					break;
				}
				Point[]		line = _line.CreateArray(offset);
				// The wide gray pen is drawn first so the normal line sits on top of it as a
				// selection halo; printing skips it.
				if (_isSelected && !printing)
					graphics.DrawLines(GUIObjs.HugeLGrayPen, line);

				graphics.DrawLines(_pen, line);
				
				for(int i = 0; i < _texts.Count; i++)
				{
					Point p = _textPoints[i];
					p.Offset(offset.X, offset.Y);
					// The first line is bold, matching how DoCalculateTextLayout measured it.
					graphics.DrawString(_texts[i], i > 0 ? FrmMain.StdFont : FrmMain.BoldFont, GUIObjs.StdBlackBrush , p);
				}

				// Frames show selection or hover on screen only.
				if (!printing)
				{
					if (_isSelected)
						graphics.DrawRectangle(GUIObjs.StdBlackPen, textRect);
					else if (_bHitTest)
						graphics.DrawRectangle(GUIObjs.StdLGrayPen, textRect);
				}
			}
		}


		/// <summary>
		/// The locals are passed by reference, so on write they carry the current values out and on
		/// read they come back with the stored ones; copying them back is then harmless on write.
		/// The Tag attribute is only written, never read.
		/// </summary>
		public override bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
		{
			base.XMLSerialize(bWrite, xDoc, XElement);
			int vertID = (int)_txtAdjustment.VertAdjust;
			int horizID = (int)_txtAdjustment.HorizAdjust;
			int posX = _txtAdjustment.X;
			int posY = _txtAdjustment.Y;

			if (bWrite)
				clsSerialize.SerializeAttribute(xDoc, XElement, "Tag", this.Key);

			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "vertID", ref vertID);
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "horzID", ref horizID);
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "posX", ref posX);
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "posY", ref posY);


			_txtAdjustment.VertAdjust = (enumTextAdjustments) vertID;
			_txtAdjustment.HorizAdjust = (enumTextAdjustments) horizID;
			_txtAdjustment.X = posX;
			_txtAdjustment.Y = posY;

			// After reading, the frame offset is rebuilt from the adjustments: the edge anchored
			// on the line gets a 6 pixel push away from it, the same values doMoveTextBox and
			// doAutoLayout set.
			if(!bWrite)
			{
				// Texte ausrichten.
				switch (_txtAdjustment.VertAdjust)
				{
				case enumTextAdjustments.taTop:
					_frameTextOffset.Y = 6;
					break;
				case enumTextAdjustments.taBottom:
					_frameTextOffset.Y = -6;
					break;
				default:
					_frameTextOffset.Y = 0;
					break;
				}

				switch (_txtAdjustment.HorizAdjust)
				{
				case enumTextAdjustments.taTop:
					_frameTextOffset.X = 6;
					break;
				case enumTextAdjustments.taBottom:
					_frameTextOffset.X = -6;
					break;
				default:
					_frameTextOffset.X = 0;
					break;
				}
			}
			return true;
		}//XMLSerialize


		/// <summary>
		/// Both handlers only ask for a redraw; the layout is recomputed later in CalculateLayout.
		/// </summary>
		private void onPointsChanged(object obj)
		{
			fireVisibleObjectChange(false);
		}
		

		private void onCableChanged(clsStdDevice dev, clsStdParameter param)
		{
			fireVisibleObjectChange(false);
		}


		/// <summary>
		/// Looks the ID up in the instance description, then the device data, then the checker
		/// data, and returns the first match's value followed directly by its unit. An empty ID or
		/// no match gives an empty string.
		/// </summary>
		private static string GetDisplayText(string strID, clsStdDevice dev)
		{
			if (strID.Length == 0)
				return "";
			
			clsStdParameter	param = dev.InstanceDescription[strID];
			if (param == null)
				param = dev.DeviceData[strID];
			if (param == null)
				param = dev.CheckerData[strID];
			return param != null ? param.StrValue + param.Unit : "";
		}


		/// <summary>
		/// Collects the text lines, measures them, anchors the block around the related connector
		/// and right-aligns each line. Example: widths 80 and 50 with heights 15 give an 80 by 30
		/// block with temporary points (80,0) and (50,15); placed at (100,200), these become
		/// (100,200) and (130,215).
		/// </summary>
		private void DoCalculateTextLayout(Graphics graphics)
		{
			// The cable's own adjustment is used only for the minimum size; placement comes from
			// _txtAdjustment.
			clsTextBoxAdjustment	adjust	= _cable.GraphicInfo.TextBoxAdjustment;

			_textRect	= new Rectangle(0,0,0,0);
			_texts		= new clsStrings();
			_textPoints = new clsPointLine();

			// Zeilenweise die Strings speichern
			string strTmp = _cable.Description.Text;
			if (strTmp.Length > 0)
				_texts.Add(strTmp);

			strTmp = GetDisplayText(_cable.GraphicInfo.LabelValueID, _cable);
			if (strTmp.Length > 0)
				_texts.Add(strTmp);

			strTmp = GetDisplayText(_cable.GraphicInfo.DataValueID, _cable);
			if (strTmp.Length > 0)
				_texts.Add(strTmp);

			// Visible checker values are shown without their unit.
			foreach(clsStdParameter param in _cable.CheckerData)
			{
				if (param.IsVisible)
					_texts.Add(param.StrValue);
			}

			// Ausmass berechnen.
			for(int i = 0; i < _texts.Count; i++)
				{
				SizeF	size = graphics.MeasureString(_texts[i], i > 0 ? FrmMain.StdFont : FrmMain.BoldFont);
				Size	sizeInt = size.ToSize();
				// Temporarily stores the line's width and its top offset within the block; these
				// are turned into absolute origins once the block is placed.
				_textPoints.Add(new Point(sizeInt.Width, _textRect.Bottom));

				_textRect.Width	 = Math.Max(_textRect.Width, sizeInt.Width);
				_textRect.Height+= sizeInt.Height;
				}

			if (_textRect.Width < adjust.MinWidth)
				_textRect.Width = adjust.MinWidth;

			if (_textRect.Height < adjust.MinHeight)
				_textRect.Height = adjust.MinHeight;

			// taBottom puts the block's bottom edge, or horizontally its right edge, on the
			// anchor; taMiddle centres it; anything else puts the top or left edge there.
			switch (_txtAdjustment.VertAdjust)
				{
				case enumTextAdjustments.taMiddle:
					_textRect.Y = _txtAdjustment.Position.Y + _related.Position.Y - (_textRect.Height/2);
					break;
				case enumTextAdjustments.taBottom:
					_textRect.Y = _txtAdjustment.Position.Y + _related.Position.Y - _textRect.Height;
					break;
				case enumTextAdjustments.taTop:
				default:
					_textRect.Y = _txtAdjustment.Position.Y + _related.Position.Y;
					break;
				}
				switch (_txtAdjustment.HorizAdjust)
				{
				case enumTextAdjustments.taMiddle:
					_textRect.X = _txtAdjustment.Position.X + _related.Position.X - (_textRect.Width/2);
					break;
				case enumTextAdjustments.taBottom:
					_textRect.X = _txtAdjustment.Position.X + _related.Position.X - (_textRect.Width);
					break;
				case enumTextAdjustments.taTop:
				default:
					_textRect.X = _txtAdjustment.Position.X + _related.Position.X;
					break;
				}

				// With taBottom vertically, the text ends 6 pixels above the anchor, and after the
				// inflate by c_TextBounds the frame ends 3 pixels above the line segment running
				// through the anchor.
				_textRect.Offset(_frameTextOffset.X, _frameTextOffset.Y);
				for (int i = 0; i < _textPoints.Count; i++)
					_textPoints[i] = new Point(_textRect.Right - _textPoints[i].X, _textRect.Y + _textPoints[i].Y);

				_textRect.Inflate(c_TextBounds, c_TextBounds);
			}


		/// <summary>
		/// Visible only when both connectors are set. Start and end points come from the connector
		/// positions, and with bInitialize the text placement is also reset to a default beside the
		/// related connector.
		/// </summary>
		private void doAutoLayout(bool bInitialize)
		{
			_isVisible	= _related != null && _connected != null;
			if (!_isVisible)
				return;
			// Verbindungslinie zu einem Spur?
			if (_connected.ConDescription.IsSpurOut())
			{
				// For power supply spurs, the default puts the box's right edge and top on the
				// related connector, so the box sits below and to the left of it.
				if (_connected.ConnectorType == enumConnectorType.MSpurPowerSupply ||
					_connected.ConnectorType == enumConnectorType.MHostPowerSupply)
				{
					_endPoint.X = _related.Position.X;
					_endPoint.Y = _related.Position.Y;

					_startPoint.X = _connected.Position.X;
					_startPoint.Y = _connected.Position.Y;

					if (bInitialize)
					{
						_txtAdjustment.HorizAdjust = enumTextAdjustments.taBottom;
						_txtAdjustment.VertAdjust = enumTextAdjustments.taTop;
						_txtAdjustment.Position = new Point(0, 0);
						_frameTextOffset = new Point(-6, 6);
					}

				}
				else
				{
					_startPoint.X = _connected.Position.X;
					// Other spur lines start below the connector by Index times 3 pixels, so index
					// 2 gives 6, which spreads lines by their connector index.
					_startPoint.Y = _connected.Position.Y + _connected.ConDescription.Index*c_LineDistance; 

					_endPoint.X = _related.Position.X;
					_endPoint.Y = _related.Position.Y;
					if (bInitialize)
					{
						// This default puts the box above and to the left of the related
						// connector.
						_txtAdjustment.HorizAdjust = enumTextAdjustments.taBottom;
						_txtAdjustment.VertAdjust = enumTextAdjustments.taBottom;
						_txtAdjustment.Position = new Point(0, 0);
						_frameTextOffset = new Point(-6, -6);
					}
				}
			}
			else
			{
				_startPoint.X = _connected.Position.X;
				_startPoint.Y = _connected.Position.Y;

				_endPoint.X = _related.Position.X;
				_endPoint.Y = _related.Position.Y;
				if (bInitialize)
				{
					_txtAdjustment.HorizAdjust = enumTextAdjustments.taBottom;
					_txtAdjustment.VertAdjust = enumTextAdjustments.taBottom;
					_txtAdjustment.Position = new Point(0, 0);
					_frameTextOffset = new Point(-6, -6);
				}
			}
		}//doAutoLayout


		/// <summary>
		/// Places the text box whose top left, relative to the related connector, is newPos. It
		/// picks the cable side from the box centre, clamps the centre along the cable's extent,
		/// and stores the anchor and frame offset that DoCalculateTextLayout will reproduce.
		/// </summary>
		private void doMoveTextBox(Point newPos)
		{				
			Rectangle	abs_textRect = _textRect;
			abs_textRect.Offset(-_related.Position.X, -_related.Position.Y);
			abs_textRect.Location = newPos;
			Point newPos2 = newPos;
			newPos2.Offset(abs_textRect.Width/2, abs_textRect.Height/2); // Mittelpunkt der TextBox
			// Helper-Rectangle bilden
			Rectangle	helperRect = new Rectangle(Math.Min(_endPoint.X, _startPoint.X), Math.Min(_endPoint.Y, _startPoint.Y), 0, 0);
			Point p2 = new Point(Math.Max(_endPoint.X, _startPoint.X), Math.Max(_endPoint.Y, _startPoint.Y));

			helperRect.Width	= p2.X - helperRect.X;
			helperRect.Height	= p2.Y - helperRect.Y;
			helperRect.Inflate(abs_textRect.Width/2 + 3, abs_textRect.Height/2 + 3);
			helperRect.X -= _related.Position.X;
			helperRect.Y -= _related.Position.Y;

			p2.X = helperRect.X + (helperRect.Width/2);
			p2.Y = helperRect.Y + (helperRect.Height/2);

			// testen in welchem der vier Dreiecke sich der Mauszeiger befindet
			int iTriangle;
			// With a vertical or horizontal cable the diagonal test cannot split the space, so
			// only the side of the line decides the triangle; the line is taken relative to the
			// related connector, like newPos2.
			if (_endPoint.X == _startPoint.X)
				iTriangle = (newPos2.X > _endPoint.X - _related.Position.X) ? 3 : 2;
			else if (_endPoint.Y == _startPoint.Y)
				iTriangle = (newPos2.Y > _endPoint.Y - _related.Position.Y) ? 1 : 0;
			else
				if (newPos2.Y < (p2.Y - newPos2.X + p2.X)) 
					iTriangle =  (newPos2.Y < (p2.Y + newPos2.X - p2.X)) ? 0 : 2;
				else 
					iTriangle = (newPos2.Y < (p2.Y + newPos2.X - p2.X)) ? 3 : 1;

			// The two 45 degree diagonals through p2 split the plane into triangle 0 above, 1
			// below, 2 left and 3 right; triangles 0 and 1 make the middle segment horizontal.
			// With p2 at (50,50), a centre at (60,20) lies above both diagonals and gives 0.
			_bIsHorizontal		= iTriangle <= 1;
			if (_bIsHorizontal)
			{
				// The centre is clamped to the widened span, so with helperRect running from -20
				// to 80, a centre at 95 moves back to 80 and the box moves with it.
				if (newPos2.X < helperRect.Left)
				{
					abs_textRect.Offset(helperRect.Left - newPos2.X, 0);
					newPos2.Offset(helperRect.Left - newPos2.X, 0);
				}
				else if (newPos2.X > helperRect.Right)
				{
					abs_textRect.Offset(helperRect.Right - newPos2.X, 0);
					newPos2.Offset(helperRect.Right - newPos2.X, 0);
				}
				_txtAdjustment.HorizAdjust	= enumTextAdjustments.taMiddle;
				_txtAdjustment.X			= newPos2.X;
				// Above the centre the box's bottom edge becomes the anchor, and below it the top
				// edge; either way the frame is pushed 6 pixels away from the line.
				if (newPos2.Y < p2.Y)
				{
					_txtAdjustment.VertAdjust	= enumTextAdjustments.taBottom;
					_txtAdjustment.Y			= abs_textRect.Bottom;
					_frameTextOffset			= new Point(0, -6);
				}
				else
				{
					_txtAdjustment.VertAdjust	= enumTextAdjustments.taTop;
					_txtAdjustment.Y			= abs_textRect.Top;
					_frameTextOffset			= new Point(0, 6);
				}
			}
			else
			{
				if (newPos2.Y < helperRect.Top)
				{
					abs_textRect.Offset(0, helperRect.Top - newPos2.Y);
					newPos2.Offset(0, helperRect.Top - newPos2.Y);
				}
				else if (newPos2.Y > helperRect.Bottom)
				{
					abs_textRect.Offset(0, helperRect.Bottom - newPos2.Y);
					newPos2.Offset(0, helperRect.Bottom - newPos2.Y);
				}
				_txtAdjustment.VertAdjust	= enumTextAdjustments.taMiddle;
				_txtAdjustment.Y			= newPos2.Y;
				// Left of the centre the right edge is anchored (taBottom), and right of it the
				// left edge (taTop).
				if (newPos2.X < p2.X)
				{
					_txtAdjustment.HorizAdjust	= enumTextAdjustments.taBottom;
					_txtAdjustment.X            = abs_textRect.Right;
					_frameTextOffset			= new Point(-6, 0);
				}
				else
				{
					_txtAdjustment.HorizAdjust	= enumTextAdjustments.taTop;
					_txtAdjustment.X			= abs_textRect.Left;
					_frameTextOffset			= new Point(6, 0);
				}
			}
		}

		/// <summary>
		/// When pt lies right of or below rect, the width or height is set so that edge reaches pt;
		/// for example, X 10 and width 20 with pt X 50 give width 40, so Right reaches 50.
		/// </summary>
		private static Rectangle DoUnion(Rectangle rect, Point pt)
		{
			if (rect.X > pt.X)
			{
				rect.Width += pt.X - rect.X;
				rect.X = pt.X;
			}
			else if (rect.Right < pt.X)
				rect.Width = pt.X - rect.X;
			if (rect.Y > pt.Y)
			{
				rect.Height += pt.Y - rect.Y;
				rect.Y = pt.Y;
			}
			else if (rect.Bottom < pt.Y)
				rect.Height = pt.Y - rect.Y;
			return rect;
		}
	}//clsVOConnector
}//SegPlan.SegmentEditor
