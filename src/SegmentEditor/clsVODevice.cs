using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

using SegPlan.Resources;
using SegPlan.Data;
using SegPlan.Document;

namespace SegPlan.SegmentEditor
{
    public class clsVODevice : clsVisibleObject
    {
        #region Fields

        /// <summary> Constant value for the width of the device's bitmap to text bound </summary>
        private const int c_TextWidthBound = 5;
        /// <summary> Constant key to the device, which can provide the builtin master bitmap definition </summary>
        private const string c_BuiltinMasterDef = "gDefDevHost";
        /// <summary> Constant integer value for device builtin master distance </summary>
        private const int c_BuiltinMasterDistance = 32;

        /// <summary> Segment element of this visible object </summary>
        private clsSegElement _segmentElement;
        /// <summary> Flags for substructure of this device</summary>
        private bool _bHasNoSubStructure;
        /// <summary> Input connector of this device</summary>
        private clsConnectorPoint _connIn;
        /// <summary> Output connector of this device </summary>
        private clsConnectorPoint _connOut;
        /// <summary> Spur connectors of this device </summary>
        private clsConnectorPoint[] _connSpurs;
        /// <summary> Cable visible object of this device </summary>
        private clsVOConnector _cableVO;
        /// <summary> Drawing rectangle of the device </summary>
        private Rectangle _deviceRect;
        /// <summary> Bitmap of this device </summary>
        private Bitmap _bmpDevice;
        /// <summary> Rectangle area for device bitmap </summary>
        private Rectangle _rectBitmap;
        /// <summary> SegElement change event </summary>
        private readonly SegElementChangeDelegate _evElementChanged;
        /// <summary> Parameter change event of this device </summary>
        private readonly StdDeviceDelegate _evDeviceChanged;
        /// <summary> Data change event of this device </summary>
        private readonly ObjectChangedEvent _evCheckerChange;

        /// <summary> Flag that mouse is inside the drawing rectangle </summary>
        private bool _bHitTest;
        /// <summary> Flag that mouse is inside the bitmap </summary>
        private bool _bMouseOnBitmap;
        /// <summary> Reference point related to the top-left point of the bitmap on the start of moving </summary>
        private Point _pointRelMoveStart;
        /// <summary> Position of the bitmap </summary>
        private Point _location;
        /// <summary> Rectangle area of the bitmap of the device on the start of moving </summary>
        private Rectangle _posMoveStart;

        // *** Label and data text ***
        /// <summary> Rectangle area of the text </summary>
        private Rectangle _textRect;
        /// <summary> Points of label and data text </summary>
        private clsPointLine _textPoints;
        /// <summary> Text strings to draw </summary>
        private clsStrings _texts;

        // *** Terminator ***
        /// <summary> Flag for draw the termitation bitmap </summary>
        private bool _drawTerminator;
        /// <summary> Rectangle area for drawing the termitation bitmap </summary>
        private Rectangle _rectTerminator;

        // *** Builtin master ***
        /// <summary> Flag for draw the builtin master bitmap </summary>
        private bool _drawBuiltinMaster;
        /// <summary> Positions for builtin master input connector </summary>
        private clsPointLine _ptBMasterIn;
        /// <summary> Rectangle area for drawing the builtin master bitmap </summary>
        private Rectangle _rectBMaster;
        /// <summary> Bitmap of builtin master </summary>
        private Bitmap _bmpBMaster;
        /// <summary> Reverse line from device's spur to master's builtin position </summary>
        private clsPointLine _lineBMaster;

        /// <summary> Flag that reverse arrange is in progress</summary>
        private bool _bReverseConnectionInProgress;
        /// <summary> Flag that this object is moving as selected or Moving an requested by its spur </summary>
        private bool _bInMovingSubStructure;

        #endregion

        /// <summary>
        /// Construction of clsDevice
        /// </summary>
        public clsVODevice()
        {
            _evElementChanged = onSegmentElementChanged;
            _evDeviceChanged = onDevParChanged;
            _evCheckerChange = onCheckerDataChanged;
        }

        #region Public Methods and Properties

        /// <summary>
        /// Attach to given device instance
        /// </summary>
        /// <param name="segmentElement">Corresponding device instance</param>
        public void AttachToDevInstance(clsSegElement segmentElement)
        {
            _segmentElement = segmentElement;
            _bmpDevice = _segmentElement.Device.GraphicInfo.Bitmap;
            _segmentElement.Device.OnParameterChange += _evDeviceChanged;
            _segmentElement.Device.OnCheckerDataChanged += _evCheckerChange;
            _segmentElement.OnElementChange += _evElementChanged;

            clsGraphicInfo info = _segmentElement.Device.GraphicInfo;
            if (info.InCon != null)
            {
                _connIn = new clsConnectorPoint(this, info.InCon);
            }
            if (info.OutCon != null)
            {
                _connOut = new clsConnectorPoint(this, info.OutCon);
            }
            _connSpurs = new clsConnectorPoint[info.SpurCon.Count];
            for (int i = 0; i < _connSpurs.Length; i++)
            {
                _connSpurs[i] = new clsConnectorPoint(this, info.SpurCon[i]);
            }
        }

        /// <summary>
        /// Initialize all connections
        /// </summary>
        public void InitializeConnections()
        {
            // The cable object is looked up under a key derived from this device's key, and its
            // related connector is this device's input.
            _cableVO = _rootVOs[clsSegElement.MakeCableTag(Key)] as clsVOConnector;
            if (_cableVO != null)
            {
                _cableVO.RelatedConnector = _connIn;
            }
            doUpdateConnections();
        }

        /// <summary>
        /// Force start mouse moving of the device
        /// </summary>
        public void ForceStartDrag()
        {
            // The grab point is the bitmap center relative to the device rectangle, so the device
            // follows the cursor as if it had been grabbed at its center.
            _pointRelMoveStart.X = _rectBitmap.X + _rectBitmap.Width / 2 - _deviceRect.X;
            _pointRelMoveStart.Y = _rectBitmap.Y + _rectBitmap.Height / 2 - _deviceRect.Y;
            _bHitTest = true;
            _bMouseOnBitmap = true;
            _isMoving = true;
        }

        /// <summary>
        /// Get connector point by given connection key
        /// </summary>
        /// <param name="strKey">Connection key</param>
        /// <returns>Connector of the key, if not match return NULL</returns>
        private clsConnectorPoint GetConnectorForKey(string strKey)
        {
            if (_segmentElement.InputKey == strKey)
            {
                return _connIn;
            }
            if (_segmentElement.OutputKey == strKey)
            {
                return _connOut;
            }
            for (int i = 0; i < _segmentElement.SpurKeysCount; i++)
            {
                // The length check skips spur keys that have no matching connector in the graphic
                // info.
                if (_segmentElement.GetSpurKey(i) == strKey && _connSpurs.Length > i)
                {
                    return _connSpurs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Set all substructure devices into 'being moved to substructure' state
        /// </summary>
        private void SetIsMovingToSubStructure()
        {
            if (_connOut != null && _connOut.ConnectedDevice != null)
            {
                _connOut.ConnectedDevice.SetIsMovingToSubStructure();
            }
            foreach (clsConnectorPoint conn in _connSpurs)
            {
                if (conn.ConnectedDevice != null)
                {
                    conn.ConnectedDevice.SetIsMovingToSubStructure();
                }
            }
        }

        /// <summary>
        /// Move self and substructure by given offset
        /// </summary>
        /// <param name="offset">Offset of moving</param>
        /// <param name="bIncludeOuput">Flag for include output branch</param>
        private void MovingSubStructure(Point offset, bool bIncludeOuput)
        {
            MovingSubStructure(offset, bIncludeOuput, true);
        }
        /// <summary>
        /// Move self and substructure by given offset
        /// </summary>
        /// <param name="offset">Offset of moving</param>
        /// <param name="bIncludeOuput">Flag for include output branch</param>
        /// <param name="bFireVisibleObjectChange">Flag to fire change event</param>
        private void MovingSubStructure(Point offset, bool bIncludeOuput, bool bFireVisibleObjectChange)
        {
            // This re-entrancy guard stops the recursion when the connection graph leads back to a
            // device that is already being moved, so no device is offset twice in one call.
            if (_bInMovingSubStructure)
            {
                return;
            }
            _bInMovingSubStructure = true;

            _location.Offset(offset.X, offset.Y);
            if (bFireVisibleObjectChange)
            {
                fireVisibleObjectChange(false);
            }

            if (bIncludeOuput && _connOut != null && _connOut.ConnectedDevice != null)
            {
                _connOut.ConnectedDevice.MovingSubStructure(offset, true);
            }
            if (_connSpurs != null)
            {
                foreach (clsConnectorPoint conn in _connSpurs)
                {
                    if (conn.ConnectedDevice != null)
                    {
                        conn.ConnectedDevice.MovingSubStructure(offset, true);
                    }
                }
            }

            // The flag is reset only after the whole branch has moved; an exception in between
            // would leave it set, and later moves of this device would then be ignored.
            _bInMovingSubStructure = false;
        }

        /// <summary>
        /// Test whether self and substructure can move by given offset (offscreen)
        /// </summary>
        /// <param name="offset">Offset of moving</param>
        /// <param name="bIncludeOuput">Flag for include output branch</param>
        /// <returns>Flag that this movement is available</returns>
        private bool TestMovingSubStructure(Point offset, bool bIncludeOuput)
        {
            Point newLocation = _drawingRect.Location;
            newLocation.Offset(offset.X, offset.Y);
            // The test uses _drawingRect, which includes the text, terminator and master, so a
            // move is refused as soon as any of them would reach X or Y zero or less.
            if (newLocation.Y <= 0)
            {
                return false;
            }
            if (newLocation.X <= 0)
            {
                return false;
            }

            if (bIncludeOuput && _connOut != null && _connOut.ConnectedDevice != null &&
                _connOut.ConnectedDevice != this)
            {
                if (!_connOut.ConnectedDevice.TestMovingSubStructure(offset, true))
                {
                    return false;
                }
            }
            if (_connSpurs != null)
            {
                foreach (clsConnectorPoint conn in _connSpurs)
                {
                    if (conn.ConnectedDevice != null)
                    {
                        if (!conn.ConnectedDevice.TestMovingSubStructure(offset, true))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Get the rectangle area when current movement will be undone
        /// </summary>
        /// <param name="bIncludeOuput">Flag to include outout branch</param>
        /// <returns>The rectangle area when current movement will be undone</returns>
        private Rectangle RectMovingSubStructure(bool bIncludeOuput)
        {
            Rectangle result = _drawingRect;
            // Only MouseDown sets _bHasNoSubStructure to false, and MouseUp sets it back to true,
            // so the branches are only joined in while a drag is in progress.
            if (_bHasNoSubStructure)
            {
                return result;
            }
            if (bIncludeOuput && _connOut != null && _connOut.ConnectedDevice != null &&
                _connOut.ConnectedDevice != this)
            {
                result = Rectangle.Union(result, _connOut.ConnectedDevice.RectMovingSubStructure(true));
            }
            if (_connSpurs != null)
            {
                foreach (clsConnectorPoint conn in _connSpurs)
                {
                    if (conn.ConnectedDevice != null && conn.ConnectedDevice != this)
                    {
                        result = Rectangle.Union(result, conn.ConnectedDevice.RectMovingSubStructure(true));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Move self and substructure by given offset
        /// </summary>
        /// <param name="offset">Offset of moving</param>
        /// <param name="bIncludeOuput">Flag for include output branch</param>
        private void ManualMovingSubStructure(Point offset, bool bIncludeOuput)
        {
            // Unlike MovingSubStructure, this guard is never cleared here, so each device moves at
            // most once until _isManualMove is reset somewhere else.
            if (_isManualMove)
            {
                return;
            }
            _isManualMove = true;

            _location.Offset(offset.X, offset.Y);
            fireVisibleObjectChange(false);

            if (bIncludeOuput && _connOut != null && _connOut.ConnectedDevice != null &&
                _connOut.ConnectedDevice != this)
            {
                _connOut.ConnectedDevice.ManualMovingSubStructure(offset, true);
            }
            if (_connSpurs != null)
            {
                foreach (clsConnectorPoint conn in _connSpurs)
                {
                    if (conn.ConnectedDevice != null && conn.ConnectedDevice != this)
                    {
                        conn.ConnectedDevice.ManualMovingSubStructure(offset, true);
                    }
                }
            }
        }

        /// <summary>
        /// Calculate a boundary rectangle position includes self and substructures
        /// </summary>
        /// <param name="bIncludeOuput">Flag for include output branch</param>
        /// <returns>The boundary rectangle includes self and substructures</returns>
        private Rectangle CalculateBoundingRectangle(bool bIncludeOuput)
        {
            Rectangle rect = _drawingRect;
            // _cableVO is read without a null check, so this method expects InitializeConnections
            // to have found a cable for this device.
            if (_cableVO.Visible)
            {
                rect = Rectangle.Union(_cableVO.TextRect, rect);
            }
            foreach (clsConnectorPoint conn in _connSpurs)
            {
                if (conn.ConnectedDevice != null && conn.ConnectedDevice != this)
                {
                    rect = Rectangle.Union(conn.ConnectedDevice.CalculateBoundingRectangle(true), rect);
                }
            }
            if (bIncludeOuput && _connOut != null && _connOut.ConnectedDevice != null &&
                _connOut.ConnectedDevice != this)
            {
                rect = Rectangle.Union(_connOut.ConnectedDevice.CalculateBoundingRectangle(true), rect);
            }
            return rect;
        }

        /// <summary> Connector visible object of this device </summary>
        public clsVOConnector ConnectorObject { get { return _cableVO; } }

        /// <summary> Input connector of this device</summary>
        public clsConnectorPoint ConnIn { get { return _connIn; } }

        /// <summary> Output connector of this device </summary>
        public clsConnectorPoint ConnOut { get { return _connOut; } }

        /// <summary> Spur connectors of this device </summary>
        public clsConnectorPoint[] ConnSpurs { get { return _connSpurs; } }

        /// <summary> Root segment element of this visible object </summary>
        public clsSegElement RootElement { get { return _segmentElement; } }

        /// <summary> Valueu for reverse arrange is in progress</summary>
        public bool IsReverseConnectionInProgress { set { _bReverseConnectionInProgress = value; } }

        #endregion;

        #region Base overrides


        /// <summary> Type of this visible object </summary>
        public override enumVisibleObjectType VOType
        {
            get { return enumVisibleObjectType.votDevice; }
        }

        /// <summary> Key of this visible object </summary>
        public override string Key
        {
            get { return _segmentElement.Key; }
        }

        /// <summary> Position of this visible object </summary>
        public override Point Position
        {
            get { return _location; }
            set { _location = value; }
        }

        /// <summary> Name of this visible object </summary>
        public override string Name
        {
            get { return _segmentElement.Device.Description.Text; }
        }

        /// <summary> Get device specific parameters </summary>
        public override clsParams Parameters
        {
            get
            {
                clsParams result = new clsParams();
                result.Add(_segmentElement.Device.InstanceDescription);
                result.Add(_segmentElement.Device.DeviceData);
                return result;
            }
        }

        /// <summary> Get tooltip text of this visible object </summary>
        private string ToolTipText
        {
            get
            {
                string strResult = "";
                string strLine;
                if (_cableVO != null && _cableVO.Visible && _cableVO.ConnectedConnector != null)
                {
                    strLine = Strings.SegmentEditor_Tooltip_DevConnection;
                    strLine = strLine.Replace("%%tag%%", _cableVO.ConnectedConnector.OwnerDevice.RootElement.Device.Tag.Value);
                    strLine = strLine.Replace("%%desc%%", _cableVO.ConnectedConnector.ConDescription.Description.Text);
                    strResult += strLine;
                }
                if (_connOut != null && _connOut.ConnectedDevice != null &&
                    _connOut.ConnectedDevice.ConnIn != null)
                {
                    strLine = Strings.SegmentEditor_Tooltip_DevConnection;
                    strLine = strLine.Replace("%%tag%%", _connOut.ConnectedDevice.RootElement.Device.Tag.Value);
                    strLine = strLine.Replace("%%desc%%", _connOut.ConnectedDevice.ConnIn.ConDescription.Description.Text);
                    strResult += strLine;
                }
                if (strResult.Length == 0)
                {
                    strResult = Strings.SegmentEditor_Tooltip_DevNoConnection;
                }
                strLine = Strings.SegmentEditor_Tooltip_DevHeader;
                strLine = strLine.Replace("%%tag%%", _segmentElement.Device.Tag.Value);
                strLine = strLine.Replace("%%desc%%", _segmentElement.Device.Description.Text);
                strResult = strLine + strResult;
                return strResult;
            }
        }

        /// <summary> De-activate mouse cursor hit test</summary>
        /// <returns>True if the hit state was reset</returns>
        public override bool SetNoHit()
        {
            if (!_isMoving && !_isSizing)
            {
                _bHitTest = false;
                _bMouseOnBitmap = false;

                fireVisibleObjectChange(false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Release all devices
        /// </summary>
        public override void PrepareDelete()
        {
            _segmentElement.Device.OnParameterChange -= _evDeviceChanged;
            _segmentElement.Device.OnCheckerDataChanged -= _evCheckerChange;
            _segmentElement.OnElementChange -= _evElementChanged;
            _segmentElement = null;

            _connIn = null;
            _connOut = null;
            _connSpurs = null;
            base.PrepareDelete();
        }

        /// <summary> Cursor appreance for this device </summary>
        public override Cursor Cursor
        {
            get
            {
                return !_bHitTest || !_bMouseOnBitmap ? Cursors.Arrow : Cursors.Hand;
            }
        }

        /// <summary>
        /// Mouse cursor test
        /// </summary>
        /// <param name="MousePT">Position of mouse cursor</param>
        /// <param name="oldHitObject">Current hit object</param>
        /// <returns>True if the position is hit</returns>
        public override bool HitTest(Point MousePT, clsVisibleObject oldHitObject)
        {
            if (_isMoving)
            {
                return true;
            }

            bool bOldHitTest = _bHitTest;
            // A device only keeps the hit if the previous hit object gives it up; an object in the
            // middle of a move or resize refuses, so the hover stays with it.
            _bHitTest = _deviceRect.Contains(MousePT);
            if (_bHitTest && this != oldHitObject && oldHitObject != null)
            {
                _bHitTest = oldHitObject.SetNoHit();
            }
            _bMouseOnBitmap = _bHitTest && _rectBitmap.Contains(MousePT);
            if (bOldHitTest != _bHitTest)
            {
                fireVisibleObjectChange(false);
            }
            return _bHitTest;
        }

        /// <summary>
        /// Mouse button down event for this visible object
        /// </summary>
        /// <param name="MousePt">Position of mouse</param>
        /// <param name="Buttons">Mouse button type</param>
        public override void MouseDown(Point MousePt, MouseButtons Buttons)
        {
            if (!_isMoving)
            {
                // Dragging starts only with the left button, pressed on the bitmap of the hovered
                // device.
                _isMoving = _bHitTest && _bMouseOnBitmap && Buttons == MouseButtons.Left;
                if (_isMoving)
                {
                    _posMoveStart = _rectBitmap;
                    _bHasNoSubStructure = false;
                    // A device with no spurs and no output connector cannot carry a branch, so
                    // RectMovingSubStructure returns just its own rectangle.
                    if (_connSpurs.Length == 0 && _connOut == null)
                    {
                        _bHasNoSubStructure = true;
                    }
                    foreach (clsConnectorPoint conn in _connSpurs)
                    {
                        if (conn.ConnectedDevice != null)
                        {
                            conn.ConnectedDevice.SetIsMovingToSubStructure();
                        }
                    }
                    // The grab offset is reset to the bitmap center, so the device jumps to center
                    // itself under the cursor whatever point was clicked.
                    _pointRelMoveStart = new Point(
                        _rectBitmap.Width / 2, _rectBitmap.Height / 2);
                }
            }
        }

        /// <summary>
        /// Mouse move event for this visible object
        /// </summary>
        /// <param name="MousePt">Position of mouse</param>
        /// <param name="Modifiers">Pressed modifier keys</param>
        public override void MouseMove(Point MousePt, Keys Modifiers)
        {
            if (_isMoving)
            {
                // The offset is the distance from the current location to the point where the
                // bitmap would sit with its center under the cursor; for example mouse (150,100),
                // center offset (16,16) and location (100,60) give (34,24).
                Point offset = new Point(MousePt.X - _pointRelMoveStart.X - _location.X,
                    MousePt.Y - _pointRelMoveStart.Y - _location.Y);

                // Without Shift or Ctrl only this device and its spurs move and a connection
                // search is requested; Ctrl also takes the output chain along, while Shift alone
                // moves without searching.
                if ((Modifiers & (Keys.Shift | Keys.Control)) == 0)
                {
                    MovingSubStructure(offset, false);

                    // No connection search is made while the cursor stays inside the bitmap's
                    // starting area, so a small jitter does not rewire the device.
                    if (!_posMoveStart.Contains(MousePt))
                    {
                        fireConnectSearcheRequest();
                    }
                }
                else
                {
                    MovingSubStructure(offset, (Modifiers & Keys.Control) != 0);
                }
                fireVisibleObjectChange(false);
            }
        }

        public override bool MouseMoveOutAllowed(Point MousePt, Keys Modifiers)
        {
            if (_isMoving)
            {
                Point offset = new Point(MousePt.X - _pointRelMoveStart.X - _location.X,
                    MousePt.Y - _pointRelMoveStart.Y - _location.Y);

                return MouseMoveOutOffscreenTest(offset, Modifiers);
            }
            return true;
        }

        public override Rectangle GetSubSegmentRegion()
        {
            Rectangle ret = new Rectangle();
            if (_isMoving)
                ret = RectMovingSubStructure(true);
            return ret;
        }

        public override bool MouseMoveOutOffscreenTest(Point offset, Keys Modifiers)
        {
            bool ret;
            if ((Modifiers & (Keys.Shift | Keys.Control)) == 0)
            {
                ret = TestMovingSubStructure(offset, false);
            }
            else
            {
                ret = TestMovingSubStructure(offset, (Modifiers & Keys.Control) != 0);
            }
            return ret;
        }

        private void doMove(Point ptMouse, Point offset, Keys Modifiers)
        {
            if ((Modifiers & (Keys.Shift | Keys.Control)) == 0)
            {
                MovingSubStructure(offset, false);

                if (!_posMoveStart.Contains(ptMouse))
                {
                    fireConnectSearcheRequest();
                }
            }
            else
            {
                MovingSubStructure(offset, (Modifiers & Keys.Control) != 0);
            }
            fireVisibleObjectChange(false);
        }

        public override void MoveRight(Point ptMouse, int iStep, Keys Modifiers)
        {
            Point ptOffset = new Point(iStep, 0);
            doMove(ptMouse, ptOffset, Modifiers);
        }

        public override void MoveLeft(Point ptMouse, int iStep, Keys Modifiers)
        {
            Point ptOffset = new Point(-iStep, 0);
            doMove(ptMouse, ptOffset, Modifiers);
        }

        public override void MoveUp(Point ptMouse, int iStep, Keys Modifiers)
        {
            Point ptOffset = new Point(0, -iStep);
            doMove(ptMouse, ptOffset, Modifiers);

        }

        public override void MoveDown(Point ptMouse, int iStep, Keys Modifiers)
        {
            Point ptOffset = new Point(0, iStep);
            doMove(ptMouse, ptOffset, Modifiers);
        }
        /// <summary>
        /// Mouse button up event for this visible object
        /// </summary>
        /// <param name="mousePt">Position of mouse</param>
        /// <param name="modifiers">Pressed modifier keys</param>
        public override void MouseUp(Point mousePt, Keys modifiers)
        {
            _bHasNoSubStructure = true;
            if (_isMoving && (modifiers & (Keys.Shift | Keys.Control)) == 0)
            {
                // Releasing the button inside the starting area is treated as a cancelled drag,
                // and the device goes back to its exact starting location.
                if (_posMoveStart.Contains(mousePt))
                {
                    Point newPos = _posMoveStart.Location;
                    newPos.Offset(-_location.X, -_location.Y);
                    MovingSubStructure(newPos, false);
                }
                else
                {
                    doArrangeOptimized();
                    if (_bReverseConnectionInProgress)
                    {
                        // The flag is already true at this point; it is reset to false after the
                        // spur devices have been arranged.
                        _bReverseConnectionInProgress = true;
                        foreach (clsConnectorPoint conn in ConnSpurs)
                        {
                            if (conn.ConnectedDevice != null)
                            {
                                conn.ConnectedDevice.doArrangeOptimized();
                            }
                        }
                        _bReverseConnectionInProgress = false;
                    }
                }
            }
            _isMoving = false;
        }

        /// <summary>
        /// Calculate the layout for drawing of the device
        /// </summary>
        /// <param name="graphics">Graphic environment for measuring the text width.</param>
        public override void CalculateLayout(Graphics graphics)
        {
            clsStdDevice dev = _segmentElement.Device;
            // A negative location is moved back to zero together with the whole branch, so nothing
            // is laid out above or to the left of the origin.
            if (_location.X < 0 || _location.Y < 0)
            {
                Point offset = new Point(_location.X < 0 ? -_location.X : 0, _location.Y < 0 ? -_location.Y : 0);
                MovingSubStructure(offset, true);
            }

            if (_connIn != null)
            {
                // The connector reference points must be updated before any line or bounding box
                // is worked out, because every connector position is taken from them.
                _connIn.ReferencePoint = _location;
            }
            if (_connOut != null)
            {
                _connOut.ReferencePoint = _location;
            }
            foreach (clsConnectorPoint conn in _connSpurs)
            {
                conn.ReferencePoint = _location;
            }

            // The text layout has to come before the bounds are set, because _deviceRect is the
            // union of the bitmap and _textRect.
            doCalculateTextLayout(graphics);

            // Device bitmaps
            if (dev.GraphicInfo.AlternativeBmpValueID != null)
            {
                // The alternative-bitmap flag is looked up in the device data first, then in the
                // checker data; if neither holds a bool parameter, the bitmap in use stays as it
                // is.
                clsParamBool actBmpFlag = dev.DeviceData[dev.GraphicInfo.AlternativeBmpValueID] as clsParamBool;
                if (actBmpFlag == null)
                {
                    actBmpFlag = dev.CheckerData[dev.GraphicInfo.AlternativeBmpValueID] as clsParamBool;
                }
                if (actBmpFlag != null)
                {
                    _bmpDevice = actBmpFlag.Value ? dev.GraphicInfo.AlternativeBmp : dev.GraphicInfo.Bitmap;
                }
            }
            _drawingRect.Size = _bmpDevice.Size;
            _drawingRect.Location = _location;
            _rectBitmap = new Rectangle(new Point(_location.X, _location.Y), _bmpDevice.Size);
            _deviceRect = Rectangle.Union(_drawingRect, _textRect);
            // The one-pixel margin keeps the hover test and outline inside the area that is
            // invalidated; _drawingRect then grows further for the terminator and the master.
            _deviceRect.Inflate(1, 1);
            _drawingRect = _deviceRect;

            // Terminator
            clsParamBool termValue = dev.DeviceData["Terminator"] as clsParamBool;
            _drawTerminator = false;
            if (termValue != null)
            {
                _drawTerminator = termValue.Value;
                if (_drawTerminator)
                {
                    _rectTerminator.Location = dev.GraphicInfo.TerminatorPos;
                    _rectTerminator.Offset(_location);
                    _rectTerminator.Size = dev.GraphicInfo.TerminatorBmp.Size;
                    _drawingRect = Rectangle.Union(_drawingRect, _rectTerminator);
                }
            }

            // Builtin master connector
            doCheckBuiltinMaster();

            // Tooltip
            doMeasureTooltip(graphics);
        }

        /// <summary>
        /// Draw this visible object.
        /// </summary>
        /// <param name="offset">Visible rectangle offset</param>
        /// <param name="graphics">GDI object of the graphics board</param>
        /// <param name="printing">Flag for drawing to a printer</param>
        public override void Paint(Point offset, Graphics graphics, bool printing)
        {
            Rectangle rectDevBitmap = _rectBitmap;
            rectDevBitmap.Offset(offset);

            // Draw error object
            enumErrorType errLevel = _segmentElement.Device.Errors.ErrorLevel;
            // Errors are shaded behind the bitmap; tasks and warnings use the same yellow, and
            // errors are shown in a darker red when the device is selected.
            switch (errLevel)
            {
                case enumErrorType.Error:
                    graphics.FillRectangle(_isSelected ? GUIObjs.StdRedBrush : GUIObjs.StdLRedBrush, rectDevBitmap);
                    break;
                case enumErrorType.Task:
                    graphics.FillRectangle(GUIObjs.StdYellowBrush, rectDevBitmap);
                    break;
                case enumErrorType.Warning:
                    graphics.FillRectangle(GUIObjs.StdYellowBrush, rectDevBitmap);
                    break;
            }

            // Draw device bitmap
            graphics.DrawImage(_bmpDevice, rectDevBitmap);

            //Draw Labels and Checkdata
            for (int i = 0; i < _texts.Count; i++)
            {
                Point pt = _textPoints[i];
                pt.Offset(offset.X, offset.Y);
                // The first text line is drawn in bold, matching the fonts used to measure it in
                // doCalculateTextLayout.
                graphics.DrawString(_texts[i], i > 0 ? FrmMain.StdFont : FrmMain.BoldFont,
                    GUIObjs.StdBlackBrush, pt);
            }

            // Draw terminator
            if (_drawTerminator)
            {
                Rectangle rectDevTerm = _rectTerminator;
                rectDevTerm.Offset(offset);
                graphics.DrawImage(_segmentElement.Device.GraphicInfo.TerminatorBmp, rectDevTerm);
            }

            // Draw builtin maser
            if (_drawBuiltinMaster)
            {
                Rectangle rectDevBMaster = _rectBMaster;
                rectDevBMaster.Offset(offset);
                graphics.DrawImage(_bmpBMaster, rectDevBMaster);
                graphics.DrawLines(GUIObjs.StdBlackPen, _lineBMaster.CreateArray(offset));
            }

            // Draw connection line
            if (_connIn != null && _cableVO.Visible)
            {
                doDrawConnectorLine(graphics, _cableVO, _connIn, offset);
            }
            if (_connOut != null && _connOut.ConnectedDevice != null)
            {
                doDrawConnectorLine(graphics, _connOut.ConnectedDevice.ConnectorObject, _connOut, offset);
            }
            foreach (clsConnectorPoint conn in _connSpurs)
            {
                if (conn.ConnectedDevice != null)
                {
                    doDrawConnectorLine(graphics, conn.ConnectedDevice.ConnectorObject, conn, offset);
                }
            }

            // Draw hit rectangle
            if (!printing)
            {
                if (_isSelected)
                {
                    graphics.DrawRectangle(GUIObjs.StdBlackPen, rectDevBitmap);
                }
                else if (_bHitTest)
                {
                    graphics.DrawRectangle(GUIObjs.StdLGrayPen, rectDevBitmap);
                }
            }
        }
        /// <summary>
        /// Measure the tooltip rectangle
        /// </summary>
        /// <param name="graphics">Graphic environment for measuring the text width.</param>
        private void doMeasureTooltip(Graphics graphics)
        {
            _rectToolTip.X = _drawingRect.Left;
            _rectToolTip.Y = _drawingRect.Bottom;
            Font fnt = FrmMain.StdFont;
            SizeF size = graphics.MeasureString(ToolTipText, fnt);
            _rectToolTip.Width = (int)size.Width;
            _rectToolTip.Height = (int)size.Height;
        }

        /// <summary>
        /// Draw the visible objects tooltip
        /// </summary>
        /// <param name="offset">Visible rectangle offset</param>
        /// <param name="graphics">GDI graphical area</param>
        public override void DrawTooltip(Point offset, Graphics graphics)
        {
            Font fnt = FrmMain.StdFont;
            Pen pen = GUIObjs.StdBlackPen;
            Rectangle rect = _rectToolTip;
            rect.Offset(offset);
            if (_bVisibleTooltip)
            {
                graphics.FillRectangle(GUIObjs.StdTooltipBrush, rect.Left, rect.Top, rect.Width, rect.Height);
                graphics.DrawRectangle(pen, rect.Left, rect.Top, rect.Width, rect.Height);
                graphics.DrawString(ToolTipText, fnt, GUIObjs.StdBlackBrush, rect.Left, rect.Top);
            }
        }

        /// <summary>
        /// Serialize or deserialize this instance
        /// </summary>
        /// <param name="bWrite">Flag for serialize</param>
        /// <param name="xDoc">Related xml document</param>
        /// <param name="XElement">Xml element from this instance</param>
        /// <returns>True if serialization done</returns>
        public override bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
        {
            base.XMLSerialize(bWrite, xDoc, XElement);
            if (bWrite)
            {
                clsSerialize.SerializeAttribute(xDoc, XElement, "Tag", Key);
            }
            return true;
        }

        /// <summary>
        /// Read object key from xml node element
        /// </summary>
        /// <param name="oNode">XML node element</param>
        /// <returns>Object element key</returns>
        public static string ReadXmlObjectKey(XmlNode oNode)
        {
            // An XML node without a Tag attribute throws a NullReferenceException here.
            return oNode.Attributes["Tag"].Value;
        }

        /// <summary>
        /// Check whether this object can be deleted
        /// </summary>
        /// <returns>True if the device is not being moved</returns>
        public override bool CanDelete()
        {
            return !_isMoving;
        }

        /// <summary>
        /// Delete this object
        /// </summary>
        public override void Delete()
        {
            throw new Exception("This object cannot delete itself.");
        }

        #endregion;

        #region Private Methods (Event handling)

        /// <summary>
        /// Device parameter change event
        /// </summary>
        /// <param name="dev">Device of which parameter changed</param>
        /// <param name="param">Parameter changed</param>
        private void onDevParChanged(clsStdDevice dev, clsStdParameter param)
        {
            fireVisibleObjectChange(false);
        }

        /// <summary>
        /// Data change event of its connected stuff
        /// </summary>
        /// <param name="Obj">Connected stuff</param>
        private void onCheckerDataChanged(object Obj)
        {
            fireVisibleObjectChange(false);
        }

        /// <summary>
        /// Segment element change event
        /// </summary>
        /// <param name="segEle">Segment element which changed</param>
        /// <param name="type">Type of the change</param>
        private void onSegmentElementChanged(clsSegElement segEle, enumElementChangeType type)
        {
            doUpdateConnections();
            fireVisibleObjectChange(false);
            // A connection change updates and repaints twice; the second pass sees connections
            // that the first pass may have changed in other devices.
            if (type == enumElementChangeType.ecConnectionChange)
            {
                doUpdateConnections();
                fireVisibleObjectChange(false);
            }
        }

        #endregion;

        #region Private Methods (Drawing)

        /// <summary>
        /// Get display text
        /// </summary>
        /// <param name="strID">Parameter id</param>
        /// <param name="dev">Device holding the parameter</param>
        /// <returns>Value and unit of the parameter, or an empty string</returns>
        private static string GetDisplayText(string strID, clsStdDevice dev)
        {
            if (String.IsNullOrEmpty(strID))
            {
                return String.Empty;
            }
            clsStdParameter par = dev.InstanceDescription[strID];
            if (par == null)
            {
                par = dev.DeviceData[strID];
            }
            if (par == null)
            {
                par = dev.CheckerData[strID];
            }
            if (par != null)
            {
                // The value and the unit are joined without a separator.
                return par.StrValue + par.Unit;
            }
            return "";
        }

        /// <summary>
        /// Calculate the text layout
        /// </summary>
        private void doCalculateTextLayout(Graphics graphics)
        {
            clsStdDevice device = _segmentElement.Device;
            clsTextBoxAdjustment textBoxOrientation = device.GraphicInfo.TextBoxAdjustment;
            // Reset text object
            _textRect = new Rectangle(0, 0, 0, 0);
            _texts = new clsStrings();
            _textPoints = new clsPointLine();

            // Resolve label and data text string
            string strText = GetDisplayText(device.GraphicInfo.LabelValueID, device);
            if (strText.Length > 0)
            {
                _texts.Add(strText);
            }
            strText = GetDisplayText(device.GraphicInfo.DataValueID, device);
            if (strText.Length > 0)
            {
                _texts.Add(strText);
            }

            foreach (clsStdParameter par in device.CheckerData)
            {
                if (par.IsVisible)
                {
                    _texts.Add(par.StrValue + par.Unit);
                }
            }

            // Calculate text block dimension
            for (int i = 0; i < _texts.Count; i++)
            {
                // Each line's point is the bottom of the block so far, so the lines stack
                // downward; the block width is the widest line.
                SizeF textSizeF = graphics.MeasureString(_texts[i], i > 0 ? FrmMain.StdFont : FrmMain.BoldFont);
                Size textSize = textSizeF.ToSize();
                _textPoints.Add(new Point(0, _textRect.Bottom));
                _textRect.Width = Math.Max(_textRect.Width, textSize.Width);
                _textRect.Height += textSize.Height;
            }

            // Add some space and left point
            _textRect.Width += c_TextWidthBound;

            // Resolve text block topleft point
            Point offset = textBoxOrientation.Position;
            offset.Offset(_location.X, _location.Y);

            // change left point when neccessary
            switch (textBoxOrientation.HorizAdjust)
            {
                case enumTextAdjustments.taMiddle:
                    offset.X -= _textRect.Width / 2;
                    break;
                case enumTextAdjustments.taBottom:
                    offset.X -= _textRect.Width;
                    break;
            }
            // change top point when neccessary
            switch (textBoxOrientation.VertAdjust)
            {
                case enumTextAdjustments.taMiddle:
                    offset.Y -= _textRect.Height / 2;
                    break;
                case enumTextAdjustments.taBottom:
                    offset.Y -= _textRect.Height;
                    break;
            }
            // Make rectangle 
            _textRect.Location = offset;

            for (int i = 0; i < _textPoints.Count; i++)
            {
                _textPoints[i] = new Point(offset.X + _textPoints[i].X, offset.Y + _textPoints[i].Y);
            }

            // Apply minimum width and height
            if (_textRect.Width < textBoxOrientation.MinWidth)
            {
                _textRect.Width = textBoxOrientation.MinWidth;
            }
            if (_textRect.Height < textBoxOrientation.MinHeight)
            {
                _textRect.Height = textBoxOrientation.MinHeight;
            }
        }

        /// <summary>
        /// Check builtin master connector
        /// </summary>
        private void doCheckBuiltinMaster()
        {
            int iSpurHeigh = 0;
            clsConnectorPoint conMaster = null;
            _drawBuiltinMaster = false;
            clsParamBool bParam = _segmentElement.Device.DeviceData["IntegratedMaster"] as clsParamBool;
            if (bParam != null)
            {
                _drawBuiltinMaster = bParam.Value;
                // Only the first power-supply spur is used; it is locked while the built-in master
                // is shown, so it cannot be rewired by hand.
                foreach (clsConnectorPoint conn in _connSpurs)
                {
                    if (conn.ConnectorType == enumConnectorType.MSpurPowerSupply ||
                        conn.ConnectorType == enumConnectorType.MHostPowerSupply)
                    {
                        iSpurHeigh = c_BuiltinMasterDistance;
                        conn.IsLocked = _drawBuiltinMaster;
                        conMaster = conn;
                        if (!_drawBuiltinMaster)
                        {
                            break;
                        }
                        _lineBMaster = conn.CalculateReverseLine();
                        break;
                    }
                }
                if (_drawBuiltinMaster && conMaster != null)
                {
                    if (_bmpBMaster == null)
                    {
                        _bmpBMaster = clsXmlMainCatalog.Instance().GraphicInfos[c_BuiltinMasterDef].Bitmap;
                        _ptBMasterIn = clsXmlMainCatalog.Instance().GraphicInfos[c_BuiltinMasterDef].InCon;
                    }

                    // The master bitmap sits above the device by the built-in master distance; for
                    // example location Y 200, distance 32 and bitmap height 40 give a Y of 128.
                    int iPosY = _location.Y - iSpurHeigh - _bmpBMaster.Height;
                    Point ptRef = conMaster.ConDescription[0];
                    int iPosX = ptRef.X;
                    ptRef = _ptBMasterIn[0];
                    // The offset lines up the master's input connector with the spur connector
                    // horizontally, so the reverse line runs straight up into the master.
                    int iOffset = iPosX - ptRef.X;
                    _rectBMaster.X += iOffset;
                    iOffset += _location.X;
                    foreach (Point pt in _ptBMasterIn)
                    {
                        // Point is a value type, so Offset changes only the loop copy, and the
                        // copy, not the stored point, is added to the line.
                        pt.Offset(iOffset, iPosY);
                        _lineBMaster.Add(pt);
                    }
                    _rectBMaster.Location = new Point(iOffset, iPosY);
                    _rectBMaster.Size = _bmpBMaster.Size;
                    _drawingRect = Rectangle.Union(_drawingRect, _rectBMaster);
                }
            }
        }
        /// <summary>
        /// Update connections
        /// </summary>
        private void doUpdateConnections()
        {
            if (_rootVOs == null) return;
            if (_connIn != null)
            {
                // A key that resolves to this device itself is treated as not connected, so a
                // device is never its own neighbour.
                if (this != _rootVOs[_segmentElement.InputKey])
                {
                    _connIn.ConnectedDevice = _rootVOs[_segmentElement.InputKey] as clsVODevice;
                }
                else
                {
                    _connIn.ConnectedDevice = null;
                }
                // The cable stores the partner's connector for this device's key, and
                // HasInConnected reflects whether that connector was found.
                _cableVO.ConnectedConnector = _connIn.ConnectedDevice == null
                    ? null : _connIn.ConnectedDevice.GetConnectorForKey(Key);
                _segmentElement.Device.HasInConnected = _cableVO.ConnectedConnector != null;
            }
            if (_connOut != null)
            {
                if (this != _rootVOs[_segmentElement.OutputKey])
                {
                    _connOut.ConnectedDevice = _rootVOs[_segmentElement.OutputKey] as clsVODevice;
                }
                else
                {
                    _connOut.ConnectedDevice = null;
                }
                _segmentElement.Device.HasOutConnected = _connOut.ConnectedDevice != null;
            }
            for (int i = 0; i < _segmentElement.SpurKeysCount; i++)
            {
                // Spur keys beyond the number of spur connectors described in the graphic info are
                // ignored.
                if (_connSpurs.Length > i)
                {
                    if (this != _rootVOs[_segmentElement.GetSpurKey(i)])
                    {
                        _connSpurs[i].ConnectedDevice = _rootVOs[_segmentElement.GetSpurKey(i)] as clsVODevice;
                    }
                    else
                    {
                        _connSpurs[i].ConnectedDevice = null;
                    }
                }
            }
        }

        private void doArrangeOptimized()
        {
            bool bConnMaster = false;
            bool bConnSpurOut = false;
            clsVODevice vdevConnected = null;
            if (_connIn != null && _connIn.ConnectedDevice != null)
            {
                vdevConnected = _connIn.ConnectedDevice;
                // When the input device is known, _cableVO.ConnectedConnector is expected to be
                // set as well, because doUpdateConnections looks it up from the same input device.
                bConnMaster = _cableVO.ConnectedConnector.ConnectorType == enumConnectorType.MSpurPowerSupply;
                bConnMaster |= _cableVO.ConnectedConnector.ConnectorType == enumConnectorType.MHostPowerSupply;
                bConnSpurOut = _cableVO.ConnectedConnector.ConDescription.IsSpurOut();
            }

            // A device hanging on a power-supply spur is placed above the connector, leaving room
            // for the built-in master distance and the cable's label text, and then the parent is
            // arranged in turn.
            if (bConnMaster)
            {
                Point masterPos = _cableVO.ConnectedConnector.Position;
                masterPos.Y -= c_BuiltinMasterDistance;
                Point refPos = _cableVO.ReferencePoint;
                masterPos.Y -= _cableVO.TextRect.Height;
                Point offset = masterPos;
                offset.X -= refPos.X;
                offset.Y -= refPos.Y;
                // Arrange its all structure
                MovingSubStructure(offset, true);
                // Go on arrangment on connected master
                vdevConnected.doArrangeOptimized();
            }
            else
            {
                // Master or device connection
                Point myPos = _cableVO.ReferencePoint;
                // The reference point is moved left by the cable label width so that the label is
                // taken into account when the device is lined up.
                myPos.X -= _cableVO.TextRect.Width;
                if (bConnSpurOut)
                {
                    Rectangle selfRect = CalculateBoundingRectangle(false);
                    // Calculate output to move
                    if (_connOut != null && _connOut.ConnectedDevice != null)
                    {
                        // The output branch is pushed right by the width of its overlap with this
                        // device's own branch, so both stay side by side after the move.
                        Rectangle outRect = _connOut.ConnectedDevice.CalculateBoundingRectangle(true);
                        outRect.Intersect(selfRect);
                        if (outRect.Width > 0)
                        {
                            _connOut.ConnectedDevice.MovingSubStructure(new Point(outRect.Width, 0), true);
                        }
                    }
                    int iSiblingIndex = _cableVO.ConnectedConnector.ConDescription.Index;
                    Point offset = _cableVO.ConnectedConnector.Position;
                    selfRect = CalculateBoundingRectangle(true);
                    // Find siblings
                    Rectangle siblingRect = new Rectangle(0, 0, 0, 0);
                    Rectangle rectStable = vdevConnected._drawingRect;
                    rectStable = Rectangle.Union(rectStable, vdevConnected._textRect);
                    foreach (clsConnectorPoint sibling in vdevConnected._connSpurs)
                    {
                        if (sibling.ConDescription.Index > iSiblingIndex && sibling.ConnectedDevice != null)
                        {
                            rectStable = Rectangle.Union(rectStable, sibling.ConnectedDevice.CalculateBoundingRectangle(true));
                        }
                    }
                    // The new top is the lower of the parent connector's Y and the bottom of the
                    // parent plus every higher-indexed sibling branch, so this device is stacked
                    // below them; selfRect.Top is subtracted to shift the whole bounding box, not
                    // just the bitmap, onto that line.
                    offset.Y = Math.Max(offset.Y, rectStable.Bottom) - selfRect.Top + myPos.Y;
                    Point move = offset;
                    move.X -= myPos.X;
                    // A fixed 10-pixel gap to the right of the parent connector, plus the X of
                    // this device's own input connector when one is described, so the input sits
                    // beside the spur rather than under it.
                    move.X += 10;
                    if (_connIn.ConDescription != null)
                    {
                        move.X += _connIn.ConDescription[0].X;
                    }
                    move.Y -= myPos.Y;
                    // Events are not fired here because the final fireVisibleObjectChange at the
                    // end of this method repaints once after every move of the arrangement.
                    MovingSubStructure(move, true, false);
                    selfRect.Offset(move.X, move.Y);
                    rectStable = Rectangle.Union(rectStable, selfRect);
                    // Move lower siblings
                    for (int i = iSiblingIndex - 1; i >= 0; i--)
                    {
                        clsConnectorPoint sibling = vdevConnected._connSpurs[i];
                        if (sibling.ConnectedDevice != null && sibling.ConnectorType != enumConnectorType.MSpurPowerSupply &&
                            sibling.ConnectorType != enumConnectorType.MHostPowerSupply)
                        {
                            // A width of zero marks the rectangle as still empty; a union with the
                            // empty rectangle at (0,0) would otherwise stretch it to the origin.
                            if (siblingRect.Width > 0)
                            {
                                siblingRect = Rectangle.Union(siblingRect, sibling.ConnectedDevice.CalculateBoundingRectangle(true));
                            }
                            else
                            {
                                siblingRect = sibling.ConnectedDevice.CalculateBoundingRectangle(true);
                            }
                        }
                    }
                    // Siblings are only moved down when they overlap, for example a stable bottom
                    // of 240 and a sibling top of 200 gives a move of 40; a negative value leaves
                    // them where they are.
                    move = new Point(0, rectStable.Bottom - siblingRect.Top);
                    if (move.Y > 0)
                    {
                        for (int i = iSiblingIndex - 1; i >= 0; i--)
                        {
                            clsConnectorPoint sibling = vdevConnected._connSpurs[i];
                            if (sibling.ConnectedDevice != null &&
                                sibling.ConnectorType != enumConnectorType.MSpurPowerSupply &&
                                sibling.ConnectorType != enumConnectorType.MHostPowerSupply)
                            {
                                sibling.ConnectedDevice.MovingSubStructure(move, true);
                            }
                        }
                    }
                    // Go on arrangment on connected and siblings
                    vdevConnected.doArrangeOptimized();
                }
                else if (_cableVO.ConnectedConnector == null)
                {
                    if (_connOut != null && _connOut.ConnectedDevice != null)
                    {
                        Rectangle selfRect = CalculateBoundingRectangle(false);
                        clsVOConnector vocon = _connOut.ConnectedDevice.ConnectorObject;
                        if (vocon.RelatedConnector != null)
                        {
                            Rectangle outRect = _connOut.ConnectedDevice.CalculateBoundingRectangle(true);
                            outRect = Rectangle.Union(outRect, vocon.TextRect);
                            // If the output branch already starts to the right of this device's
                            // width, only this device moves, so that its right edge meets the
                            // branch and its output lines up in height with the next input;
                            // otherwise the output branch is first pushed right to make room.
                            if (outRect.Left > selfRect.Width)
                            {
                                Point moveConn = new Point(outRect.X - selfRect.Right, vocon.RelatedConnector.Position.Y - _connOut.Position.Y);
                                MovingSubStructure(moveConn, false, false);
                            }
                            else
                            {
                                Point moveExtra = new Point(selfRect.Width - outRect.Left, 0);
                                _connOut.ConnectedDevice.MovingSubStructure(moveExtra, true);
                                Point moveConn = new Point(0 - selfRect.X, vocon.RelatedConnector.Position.Y - _connOut.Position.Y);
                                MovingSubStructure(moveConn, false, false);
                            }
                        }
                    }
                }
                else if (vdevConnected != null)
                {
                    // The device is placed at the right edge of the connected device's branch,
                    // excluding that device's output chain, at the connector's height.
                    Point myOutput = _cableVO.ConnectedConnector.Position;
                    Rectangle myBound = vdevConnected.CalculateBoundingRectangle(false);
                    myOutput.X = myBound.Right;
                    Point move = myOutput;
                    move.X -= myPos.X;
                    move.Y -= myPos.Y;
                    MovingSubStructure(move, false, false);
                    // Avoid overlapping with its output
                    if (_connOut != null && _connOut.ConnectedDevice != null)
                    {
                        myBound = CalculateBoundingRectangle(false);
                        Rectangle outBound = _connOut.ConnectedDevice.CalculateBoundingRectangle(true);
                        // If the device now overlaps its own output chain, that chain is pushed
                        // right by exactly the overlap, for example right 300 and left 280 gives a
                        // shift of 20.
                        if (myBound.Right > outBound.Left)
                        {
                            Point extMove = new Point(myBound.Right - outBound.Left, 0);
                            _connOut.ConnectedDevice.MovingSubStructure(extMove, true);
                        }
                    }
                }
            }
            fireVisibleObjectChange(false);
        }

        /// <summary>
        /// Manual move
        /// </summary>
        /// <param name="x">X coordinate in points</param>
        /// <param name="y">Y coordinate in points</param>
        public override void Move(int x, int y)
        {
            ManualMovingSubStructure(new Point(x, y), true);
            fireVisibleObjectChange(true);
        }

        /// <summary>
        /// Draw connection line
        /// </summary>
        /// <param name="graphics">GDI graphical area</param>
        /// <param name="connector">Connector visible object providing the pen</param>
        /// <param name="conn">Connector point of the line</param>
        /// <param name="offset">Visible rectangle offset</param>
        private static void doDrawConnectorLine(Graphics graphics, clsVOConnector connector, clsConnectorPoint conn, Point offset)
        {
            clsPointLine line = conn.CalculateLine();
            // At least two points are needed for DrawLines, so an unconnected or degenerate line
            // is skipped.
            if (line.Count > 1)
            {
                graphics.DrawLines(connector.Pen, line.CreateArray(offset));
            }
        }
        #endregion;
    }
}
