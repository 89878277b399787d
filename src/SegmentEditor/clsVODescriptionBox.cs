/*
 * Draws a project information box on the segment canvas: a header with the project name and the
 * current date, a description band, and one row per remaining project parameter with its value and
 * unit. It subscribes to change events of the project parameters to request redraws, and
 * unsubscribes on re-attach or delete. The mouse can drag the box, or resize it from its
 * bottom-right corner, which changes only a uniform scale factor. CalculateLayout turns text
 * measurements into offsets and _drawingRect, which hit testing, dragging and Paint rely on. The
 * scale is saved with the document.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;

using SegPlan.Document;
using SegPlan.Data;


namespace SegPlan.SegmentEditor
{
    /// <summary>
    /// For displaying segment information ...
    /// </summary>
    public class clsVODescriptionBox : clsVisibleObject
    {
        private const int c_bounds = 2;
        /// <summary>
        /// Size in pixels of the bottom-right corner area that starts a resize, and of the resize
        /// button drawn there.
        /// </summary>
        private const int c_resizeBounds = 16;
        /// <summary>
        /// Hit-test states: none, moving (anywhere else in the box) and sizing (the corner).
        /// </summary>
        private const int c_HTNo = -1;
        private const int c_HTMoving = 0;
        private const int c_HTSize = 1;

        private string _strDate = string.Empty;

        private clsStdParameter _projectName;
        private clsStdParameter _projectDescription;
        private clsParams _projectData;
        /// <summary>
        /// Kept as one instance so that the same delegate can be removed again in
        /// doClearParameters.
        /// </summary>
        private readonly StdParameterChangeDelegate _evParamChanged;

        private Point _location = new Point(0, 0);
        private Size _size = new Size(0, 0);

        /// <summary>
        /// Uniform scale applied when drawing; the unscaled layout stays in _size. Saved as the
        /// "Scale" attribute.
        /// </summary>
        private float _scale = 1F;

        private const string C_Key = "PrjDesc";

        /// <summary>
        /// Layout offsets in unscaled pixels, set by CalculateLayout and used by Paint.
        /// </summary>
        private int _xOffDate;
        private int _yOffDesc;
        private int _yOffParams;
        private int _xOffParamVal;
        private int _dyOffParam;

        private int _hitTestResult = c_HTNo;
        /// <summary>
        /// Offset of the grab point from the box position at mouse down.
        /// </summary>
        private Point _ptStartMove = new Point(0, 0);

        public clsVODescriptionBox()
        {
            _evParamChanged = new StdParameterChangeDelegate(stdParameterChangeEvent);
        }

        /// <summary>
        /// Connects document data to IVisibleObject information
        /// </summary>
        /// <param name="ProjectData">Document data</param>
        public void AttachProjectData(clsProjectData ProjectData)
        {
            // Drops subscriptions from a previously attached project so that old parameters no
            // longer trigger redraws. Name and description are then kept apart, and every other
            // descriptive parameter and all data parameters become table rows. All of them, name
            // and description included, are subscribed for change events.
            doClearParameters();
            _projectName = ProjectData.DescParams["ProjectName"];
            _projectDescription = ProjectData.DescParams["ProjectDesc"];
            _projectData = new clsParams();

            foreach (clsStdParameter param in ProjectData.DescParams)
            {
                param.OnParameterChange += _evParamChanged;
                if (param != _projectName && param != _projectDescription)
                    _projectData.Add(param);
            }

            foreach (clsStdParameter param in ProjectData.DataParams)
            {
                param.OnParameterChange += _evParamChanged;
                _projectData.Add(param);
            }

            setDateString();
        }

        //
        // IVisibleObject implementation:
        //

        public override enumVisibleObjectType VOType
        {
            get { return enumVisibleObjectType.votDescriptionBox; }
        }

        public override string Key
        {
            get { return C_Key; }
        }

        public override Point Position
        {
            get
            {
                return _location;
            }

            set
            {
                _location = value;
            }
        }

        public override string Name
        {
            get { return _projectName.StrValue; }
        }

        /// <summary>
        /// Gets a list of parameters with relevant information for checking ...
        /// </summary>
        public override clsParams Parameters
        {
            get
            {
                // Built anew on every call from the name, the description and the row collection.
                clsParams param = new clsParams();

                param.Add(_projectName);
                param.Add(_projectDescription);
                param.Add(_projectData);

                return param;
            }
        }

        /// <summary>
        /// Refuses to drop the hit while a drag or resize is running, so another object cannot take
        /// the mouse mid-drag.
        /// </summary>
        public override bool SetNoHit()
        {
            if (!_isMoving && !_isSizing)
            {
                _hitTestResult = c_HTNo;
                fireVisibleObjectChange(false);
                return true;
            }

            return false;
        }

        public override void PrepareDelete()
        {
            doClearParameters();
            base.PrepareDelete();
        }

        public override Cursor Cursor
        {
            get
            {
                if (_hitTestResult > c_HTNo)
                    switch (_hitTestResult)
                    {
                        case c_HTSize:
                            return Cursors.SizeNWSE;
                        default:
                            return Cursors.Hand;
                    }

                return Cursors.Arrow;
            }
        }

        /// <summary>
        /// Decides whether the mouse is over the box and whether it is over the resize corner. A
        /// previous hit object is asked to release first; if it refuses, this box does not claim
        /// the hit. A change event fires only when the state changes.
        /// </summary>
        public override bool HitTest(Point MousePT, clsVisibleObject oldHitObject)
        {
            int iOldResult = _hitTestResult;
            // During a drag the box keeps the hit even if the pointer leaves it.
            if (_isMoving)
                return true;

            bool HandledElement;
            if (_drawingRect.Contains(MousePT))
            {
                HandledElement = true;
                if (oldHitObject != this && oldHitObject != null)
                {
                    HandledElement = oldHitObject.SetNoHit();
                }
            }
            else
            {
                HandledElement = false;
            }

            if (HandledElement)
            {
                // Example: with the rectangle's right edge at 200 and bottom at 100, a pointer at
                // (190, 90) is 10 pixels from both edges, which is under 16, so it selects
                // resizing.
                if (((_drawingRect.Bottom - MousePT.Y) < c_resizeBounds) && ((_drawingRect.Right - MousePT.X) < c_resizeBounds))
                {
                    _hitTestResult = c_HTSize;
                }
                else
                {
                    _hitTestResult = c_HTMoving;
                }
            }
            else
            {
                _hitTestResult = c_HTNo;
            }

            if (iOldResult != _hitTestResult)
            {
                fireVisibleObjectChange(false);
            }

            return (_hitTestResult > c_HTNo);
        }

        public override void MouseDown(Point MousePt, MouseButtons Buttons)
        {
            if (_hitTestResult == c_HTNo)
                return;

            if (Buttons == MouseButtons.Left)
            {
                _isMoving = true;
                _isSizing = (_hitTestResult == c_HTSize);
                // Storing the grab offset keeps the box from jumping to the pointer when the drag
                // starts.
                _ptStartMove = new Point(MousePt.X - _location.X, MousePt.Y - _location.Y);
            }
            else
            {
                _isMoving = false;
                _isSizing = false;
            }

        }

        public override void MouseMove(Point MousePt, Keys Modifiers)
        {
            if (_isMoving)
            {
                // Pointer position relative to the drawn rectangle's origin, which CalculateLayout
                // set to _location.
                Point newPoint = new Point(MousePt.X - _drawingRect.X, MousePt.Y - _drawingRect.Y);
                if (newPoint != _ptStartMove)
                {
                    switch (_hitTestResult)
                    {
                        case c_HTSize:
                            // The scale grows by how far the pointer lies beyond the unscaled
                            // size, relative to that size, and the larger of the horizontal and
                            // vertical ratios wins. Example: width 200 and pointer x 300 give 100
                            // / 201 ≈ 0.4975, so the scale becomes about 1.50; pointer x 100 gives
                            // about 0.50. The scale never drops below 0.1.
                            float scale = Math.Max((float)(newPoint.X - _size.Width) / (float)(_size.Width + 1),
                                                   (float)(newPoint.Y - _size.Height) / (float)(_size.Height + 1));
                            _scale = 1F + scale;
                            if (_scale < 0.1F) _scale = 0.1F;
                            break;
                        default:
                            // This equals the pointer minus the grab offset, clamped so the box
                            // never moves into negative coordinates.
                            _location.X = Math.Max(_drawingRect.X - _ptStartMove.X + newPoint.X, 0);
                            _location.Y = Math.Max(_drawingRect.Y - _ptStartMove.Y + newPoint.Y, 0);
                            break;
                    }

                    fireVisibleObjectChange(true);
                }
            }
        }

        public override bool MouseMoveOutOffscreenTest(System.Drawing.Point offset, Keys Modifiers)
        {
            Point pt = _location;
            // Zero counts as inside, so the box can move along the edge at its default (0, 0).
            pt.Offset(offset.X, offset.Y);
            /* must be within the positive quadrant ... */
            if (pt.Y < 0) return false;
            if (pt.X < 0) return false;
            return true;
        }

        /// <summary>
        /// Keyboard and programmatic moves shift the position without clamping at zero.
        /// </summary>
        private void doMove(Point offset)
        {
            _location.X += offset.X;
            _location.Y += offset.Y;
            fireVisibleObjectChange(true);
        }

        public override void MoveRight(Point ptMouse, int iStep, Keys Modifiers)
        {
            Point ptOffset = new Point(iStep, 0);
            doMove(ptOffset);
        }

        public override void MoveLeft(Point ptMouse, int iStep, Keys Modifiers)
        {
            Point ptOffset = new Point(-iStep, 0);
            doMove(ptOffset);
        }

        public override void MoveUp(Point ptMouse, int iStep, Keys Modifiers)
        {
            Point ptOffset = new Point(0, -iStep);
            doMove(ptOffset);
        }
        public override void Move(int x, int y)
        {
            _location.X += x;
            _location.Y += y;
            fireVisibleObjectChange(true);
        }
        public override void MoveDown(Point ptMouse, int iStep, Keys Modifiers)
        {
            Point ptOffset = new Point(0, iStep);
            doMove(ptOffset);
        }

        public override void MouseUp(Point mousePt, Keys modifiers)
        {
            _isMoving = false;
            _isSizing = false;
        }

        /** give visible object a chance to draw it's stuff on the drawingWindow !
        */
        public override void CalculateLayout(Graphics graphics)
        {
            // Measures all texts and derives the offsets and the unscaled size. The box is as wide
            // as the widest of: name plus date, the description, or row name plus value. Example:
            // a name 120 wide and a date 60 wide give 182, which beats a 150-wide description and
            // 80 + 70 + 6 for the rows. The date cell then starts at 120 and the box is 186 wide.
            // _drawingRect gets the scaled size plus one pixel.
            int iMaxHeight = 0;
            int iMaxNameWidth = 0;
            int iMaxValWidth = 0;
            SizeF size = graphics.MeasureString(_projectName.StrValue, FrmMain.LargeFont);
            Size sizeProjName = size.ToSize();
            // The date is refreshed on every layout, so the box shows today's date.
            _strDate = System.DateTime.Now.ToShortDateString();
            size = graphics.MeasureString(_strDate, FrmMain.StdFont);
            Size sizeProjDate = size.ToSize();
            size = graphics.MeasureString(_projectDescription.StrValue, FrmMain.StdFont);
            Size sizeProjDesc = size.ToSize();
            foreach(clsStdParameter param in _projectData)
            {
                size = graphics.MeasureString(param.Description.Text, FrmMain.StdFont);
                Size sizeParam = size.ToSize();
                iMaxHeight = Math.Max(iMaxHeight, sizeParam.Height);
                iMaxNameWidth = Math.Max(iMaxNameWidth, sizeParam.Width);
                size = graphics.MeasureString(param.StrValue + param.Unit, FrmMain.StdFont);
                sizeParam = size.ToSize();
                iMaxHeight = Math.Max(iMaxHeight, sizeParam.Height);
                iMaxValWidth = Math.Max(iMaxValWidth, sizeParam.Width);
            }

            int couldDisplayWidth = (int)Math.Max(sizeProjName.Width + sizeProjDate.Width + 2, sizeProjDesc.Width);
            couldDisplayWidth = (int)Math.Max(couldDisplayWidth, iMaxNameWidth + iMaxValWidth + 6);
            _xOffDate = couldDisplayWidth - sizeProjDate.Width - 2;
            _yOffDesc = 4 + Math.Max(sizeProjName.Height, sizeProjDate.Height);
            _yOffParams = 4 + _yOffDesc + sizeProjDesc.Height;
            _xOffParamVal = iMaxNameWidth + 4;
            _dyOffParam = iMaxHeight + 4;
            _size = new Size(couldDisplayWidth + 4, _yOffParams + _projectData.Count * _dyOffParam);
            _drawingRect.Size = new Size(iRound(_size.Width * _scale) + 1, iRound(_size.Height * _scale) + 1);
            _drawingRect.Location = new Point(_location.X, _location.Y);
        }

        public override void Paint(Point offset, Graphics gr, bool printing)
        {
            Rectangle drawRect = new Rectangle(_location, _size);
            drawRect.Offset(offset);
            System.Drawing.Drawing2D.GraphicsState gState = gr.Save();

            // Under the scale transform, the position is divided by the scale so that it lands on
            // the unscaled screen position. The size stays unscaled, and the transform enlarges
            // it.
            gr.ScaleTransform(_scale, _scale);
            drawRect.X = iRound(drawRect.X / _scale);
            drawRect.Y = iRound(drawRect.Y / _scale);

            Rectangle DateRect = drawRect;
            DateRect.Height = _yOffDesc;
            gr.FillRectangle(GUIObjs.StdLGrayBrush, DateRect);
            gr.DrawRectangle(GUIObjs.BoldBlackPen, DateRect);
            DateRect.Width = _xOffDate;
            // Despite its name, this cell holds the date; it starts at _xOffDate and runs to the
            // right edge.
            Rectangle VersionRect = new Rectangle(DateRect.Left + _xOffDate, DateRect.Top, drawRect.Width - _xOffDate, DateRect.Height);
            gr.DrawRectangle(GUIObjs.StdBlackPen, VersionRect);
            gr.DrawString(_projectName.StrValue, FrmMain.LargeFont, GUIObjs.StdBlackBrush, new Point(DateRect.X + 2, DateRect.Y + 2), GUIObjs.StdStringFormat);
            gr.DrawString(_strDate, FrmMain.StdFont, GUIObjs.StdBlackBrush, new Point(VersionRect.X + 2, VersionRect.Y + 2), GUIObjs.StdStringFormat);

            DateRect.Y = drawRect.Y + _yOffDesc;
            DateRect.Height = _yOffParams - _yOffDesc;
            DateRect.Width = drawRect.Width;
            gr.DrawRectangle(GUIObjs.StdBlackPen, DateRect);

            gr.DrawString(_projectDescription.StrValue, FrmMain.StdFont, GUIObjs.StdBlackBrush, new Point(DateRect.X + 2, DateRect.Y + 2), GUIObjs.StdStringFormat);

            DateRect.Y = drawRect.Y + _yOffParams;
            DateRect.Width = _xOffParamVal;
            DateRect.Height = _dyOffParam;
            // Each row has a name column _xOffParamVal wide and a value column filling the rest,
            // and is _dyOffParam high.
            VersionRect = new Rectangle(DateRect.X + DateRect.Width, DateRect.Y, drawRect.Width - DateRect.Width, _dyOffParam);
            foreach (clsStdParameter param in _projectData)
            {
                gr.DrawRectangle(GUIObjs.StdBlackPen, DateRect);
                gr.DrawRectangle(GUIObjs.StdBlackPen, VersionRect);

                gr.DrawString(param.Description.Text, FrmMain.StdFont, GUIObjs.StdBlackBrush, new Point(DateRect.X + 2, DateRect.Y + 2), GUIObjs.StdStringFormat);
                gr.DrawString(param.StrValue + param.Unit, FrmMain.StdFont, GUIObjs.StdBlackBrush, new Point(VersionRect.X + 2, VersionRect.Y + 2), GUIObjs.StdStringFormat);

                DateRect.Offset(0, _dyOffParam);
                VersionRect.Offset(0, _dyOffParam);
            }


            // Restored before drawing the resize button so that it is drawn unscaled, 16 × 16
            // pixels, in the corner. It is drawn only while the mouse is over the box, when not
            // printing, and when the box is taller than the button.
            gr.Restore(gState);

            if (_hitTestResult != c_HTNo && _drawingRect.Height > (c_resizeBounds) && !printing)
                gr.DrawImage(clsGlobals.BmpResizeButton, _drawingRect.Right - c_resizeBounds + offset.X, _drawingRect.Bottom - c_resizeBounds + offset.Y, c_resizeBounds, c_resizeBounds);
        }

        public override bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
        {
            base.XMLSerialize(bWrite, xDoc, XElement);

            // Besides the base class data, only the scale is stored; the layout is rebuilt by
            // CalculateLayout.
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Scale", ref _scale);

            return true;
        }

        private void stdParameterChangeEvent(clsStdParameter obj)
        {
            fireVisibleObjectChange(false);
        }

        /// <summary>
        /// Name and description are unsubscribed separately because they are not in the row
        /// collection.
        /// </summary>
        private void doClearParameters()
        {
            if (_projectName != null)
            {
                _projectName.OnParameterChange -= _evParamChanged;
                _projectName = null;
            }
            if (_projectDescription != null)
            {
                _projectDescription.OnParameterChange -= _evParamChanged;
                _projectDescription = null;
            }
            if (_projectData != null)
            {
                foreach (clsStdParameter param in _projectData)
                    param.OnParameterChange -= _evParamChanged;
                _projectData.Clear();
                _projectData = null;
            }
        }

        /// <summary>
        /// Fires a change only when the formatted date text differs from the one currently shown.
        /// </summary>
        private void setDateString()
        {
            DateTime now = System.DateTime.Now;
            string strNewDate = now.ToShortDateString();
            if (strNewDate != _strDate)
            {
                _strDate = strNewDate;
                fireVisibleObjectChange(false);
            }
        }
    }
}
