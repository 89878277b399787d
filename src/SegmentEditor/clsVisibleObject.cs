/*
 * Base for every object drawn in the segment editor. Subclasses supply position, layout, painting
 * and mouse handling. The base keeps selection, tooltip and move flags, the drawing rectangle used
 * for hit testing, and two events. Its XML method both writes and reads version, type and position
 * through the same ref variables. Copy, cut, paste and delete are refused unless a subclass
 * overrides them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;

using System.Windows.Forms;
using SegPlan.Data;

using System.Resources;
using System.Runtime.CompilerServices;
using SegPlan.SegmentEditor;

namespace SegPlan.SegmentEditor
{
	public abstract class clsVisibleObject : ISerializable, ICopyPaste
	{
        /// <summary>
        /// Version written as the Ver attribute of each serialized object.
        /// </summary>
        private const int _serializeVers = 0;

		public abstract enumVisibleObjectType VOType 
		{
			get;
		}

		public abstract string Key {get;}

		public abstract Point Position
		{
			get;
			set;
		}

		public abstract void Move(int x, int y);

		public abstract string Name
		{
			get;
		}

		public abstract clsParams Parameters { get; }
		public abstract bool SetNoHit();
		public abstract void MouseDown(Point mousePt, MouseButtons buttons);
		public abstract void MouseMove(Point mousePt, Keys modifiers);
        public abstract void MoveRight(Point ptMouse, int iStep, Keys Modifiers);
        public abstract void MoveLeft(Point ptMouse, int iStep, Keys Modifiers);
        public abstract void MoveUp(Point ptMouse, int iStep, Keys Modifiers);
        public abstract void MoveDown(Point ptMouse, int iStep, Keys Modifiers);
        public abstract void MouseUp(Point mousePt, Keys modifiers);
		public abstract void CalculateLayout(Graphics graphics);
		public abstract void Paint(Point offset, Graphics graphics, bool printing);

        public virtual bool Visible { get { return true; } }

		/// <summary>
		/// Raises OnObjectChange with false, meaning no data change, and only when the value
		/// actually changes.
		/// </summary>
		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				if (_isSelected != value)
				{
					_isSelected = value;
					fireVisibleObjectChange(false);
				}
			}
		}
        public bool IsVisibleToolTip
        {
            get
            {
                return _bVisibleTooltip;
            }
            set
            {
                _bVisibleTooltip = value;
            }
        }

		/// <summary>
		/// Links the object to its owning collection; PrepareDelete clears this link again.
		/// </summary>
		public void SetVOsCollection(clsVisibleObjects rootVOs)
		{
            _rootVOs = rootVOs;
		}

		public event EventVisibleObjectChange OnObjectChange
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_OnObjectChange += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_OnObjectChange -= value;
			}
		}

		public bool IsMoving
		{
			get
			{
				return _isMoving;
			}
		}

        public bool IsManualMove
        {
            get
            {
                return _isManualMove;
            }
            set
            {
                _isManualMove = value;
            }
        }
        public Rectangle DrawingRect
		{
			get
			{
				return _drawingRect;
			}
		}
		public Rectangle ToolTipRect
		{
			get
			{
				return _rectToolTip;
			}
		}

        public virtual void PrepareDelete()
        {
            _rootVOs = null;
        }

		public event EventConnectSearcheRequest OnConnectSearchRequest
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_OnConnectSearchRequest += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_OnConnectSearchRequest -= value;
			}
		}
		public virtual Cursor Cursor
		{
			get{return Cursors.Arrow;}
		}
		/// <summary>
		/// A hit needs the point inside the drawing rectangle and one of three cases: no earlier
		/// hit, the earlier hit is this object, or the earlier hit gives way through SetNoHit.
		/// Because &amp;&amp; stops at the first false operand, SetNoHit is asked only when the
		/// point is inside. While the rectangle is still empty, Contains fails and nothing is hit.
		/// </summary>
		public virtual bool HitTest(Point mousePT, clsVisibleObject oldHitObject)
		{
			return _drawingRect.Contains(mousePT) && 
				(oldHitObject == this || oldHitObject == null || oldHitObject.SetNoHit());
		}

		public virtual bool MouseMoveOutAllowed(Point mousePt, Keys modifiers)
		{
			return true;
		}

		public virtual bool MouseMoveOutOffscreenTest(Point offset, Keys modifiers)
		{
			return true;
		}

		public virtual Rectangle GetSubSegmentRegion()
		{
			return Rectangle.Empty;
		}
        public virtual void DrawTooltip(Point offset, Graphics graphics)
        {
        }
		#region ISerializable for Save/Load

        /// <summary>
        /// In write mode the locals carry the current values into attributes. In read mode the same
        /// ref locals are filled from the attributes, and only the position is applied back,
        /// through the abstract Position setter.
        /// </summary>
        public virtual bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
        {
            int Ver = _serializeVers;
            int iType = (int)VOType;

            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref Ver);
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Type", ref iType);
            //
            // Position
            //
            int locX = Position.X;
            int locY = Position.Y;
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "LocationX", ref locX);
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "LocationY", ref locY);
            if (!bWrite)
            {
                Position = new Point(locX, locY);
            }
            return true;
        }
        /// <summary>
        /// Reads the integer Type attribute written by XMLSerialize and casts it to the enum; the
        /// node must carry that attribute.
        /// </summary>
        public static enumVisibleObjectType ReadXmlObjectType(XmlNode oNode)
        {
            return (enumVisibleObjectType)XmlConvert.ToInt32(oNode.Attributes["Type"].Value);
        }

		#endregion

		#region ICopyPaste

		/// <summary>
		/// Every Can method returns false here and every action throws. A subclass that enables one
		/// must therefore also override the matching action.
		/// </summary>
		public virtual bool CanCopy()
		{
			return false;
		}

		public virtual bool CanCut()
		{
			return false;
		}

		public virtual bool CanPaste()
		{
			return false;
		}

		public virtual bool CanDelete()
		{
			return false;
		}

		public virtual void Copy()
		{
			throw new Exception ("This call is not allowed.");
		}

		public virtual void Cut()
		{
			throw new Exception ("This call is not allowed.");
		}

		public virtual void Paste()
		{
			throw new Exception ("This call is not allowed.");
		}

		public virtual void Delete()
		{
			throw new Exception ("This call is not allowed.");
		}

		#endregion

		/// <summary>
		/// The flag is passed through unchanged; IsSelected sends false.
		/// </summary>
		protected void fireVisibleObjectChange(bool bDataChange)
		{		
			if (_OnObjectChange != null)
			{
				_OnObjectChange(this, bDataChange);
			}
		}

		protected void fireConnectSearcheRequest()
		{		
			if (_OnConnectSearchRequest != null)
			{
				_OnConnectSearchRequest(this);
			}
		}
		#region rounding

		/// <summary>
		/// Math.Round rounds halves to even by default, so 2.5 gives 2 and 3.5 gives 4.
		/// </summary>
		protected static int iRound(double f)
		{
			return (int)Math.Round(f);
		}
		#endregion

		/// <summary>
		/// Subclasses update this rectangle; HitTest and DrawingRect read it.
		/// </summary>
		protected System.Drawing.Rectangle _drawingRect =	new Rectangle(0,0,0,0);	// actual rect
		protected System.Drawing.Rectangle _rectToolTip	=	new Rectangle(0,0,0,0);  // ToolTips
		protected bool _isSelected;
        protected bool _bVisibleTooltip = false;
		protected bool _isMoving;
		protected bool _isManualMove;
		protected bool _isSizing;
		protected clsVisibleObjects _rootVOs;
		private EventVisibleObjectChange _OnObjectChange;
		private EventConnectSearcheRequest _OnConnectSearchRequest;
	}
}
