/*
 * Places one connector of a visual device. It keeps the connector's outline from a description,
 * shifts the first point and the outline by the owner's reference point, and records which device
 * is connected. Changing the connected device, or setting the reference point through the
 * property, raises OnObjectChanged.
 */
using System.Drawing;
using System.Resources;
using System.Runtime.CompilerServices;

using SegPlan.Data;
using SegPlan.SegmentEditor;

namespace SegPlan.SegmentEditor
{
	public class clsConnectorPoint
	{
		public clsConnectorPoint(clsVODevice ownerDev,clsConnectorDesc conDesc)
		{
			_ownerDev		= ownerDev;
			_conDesc		= conDesc;
            _line = _conDesc;
            // Likewise the position starts at the description's first point.
            if (_conDesc.Count > 0) _pos = _conDesc[0];
		}
		public Point ReferencePoint
		{
			get
			{
				return _referencePoint;
			}
			set
			{
				SetReferencePoint(value, true);
			}
		}
		/// <summary>
		/// Does nothing when the point is unchanged. Because the reference point starts at (0,0),
		/// setting (0,0) first keeps the position and line built in the constructor. Otherwise the
		/// position becomes the first description point moved by the reference point, and the line
		/// is rebuilt from the description.
		/// </summary>
		private void SetReferencePoint(Point referencePoint, bool bFireObjectChange)
		{
			if (_referencePoint != referencePoint)
			{
				_referencePoint = referencePoint;
				_pos = _conDesc[0]; // first
				_pos.Offset(_referencePoint.X, _referencePoint.Y);

                _line = new clsPointLine();
                foreach (Point point in _conDesc)
                {
                    point.Offset(_referencePoint.X, _referencePoint.Y);
                    _line.Add(point);
                }
                if (bFireObjectChange) fireObjectChanged();
			}
		}

		public Point Position
		{
			get
			{
				return _pos;
			}
		}

		public clsConnectorDesc ConDescription
		{
			get
			{
				return _conDesc;
			}
		}

		public clsVODevice ConnectedDevice
		{
			get
			{
				return _conDev;
			}
			set
			{
				if (_conDev != value)
				{
					_conDev = value;
					fireObjectChanged();
				}
			}
		}

		public clsVODevice OwnerDevice
		{
			get
			{
				return _ownerDev;
			}
		}

        public bool IsLocked
        {
            get { return _bLock; }
            set { _bLock = value; }
        }
        public enumConnectorType ConnectorType
        {
            get 
            {
                return _conDesc.ConnectorType; 
            }
        }

        /// <summary>
        /// Returns the stored line itself, so callers share it with this connector.
        /// </summary>
        public SegPlan.Data.clsPointLine CalculateLine()
        {
            return _line;
        }

        public clsPointLine CalculateReverseLine()
        {
            // The count comes from the description, so the stored line must hold at least that
            // many points.
            int iLength = _conDesc.Count - 1;
            clsPointLine line = new clsPointLine();
            for (int i = iLength; i >= 0; i--)
            {
                line.Add(_line[i]);
            }
            return line;
        }
#region event OnObjectChanged
        /// <summary>
        /// Add and remove are synchronized on the instance, so subscribing from several threads
        /// does not lose handlers.
        /// </summary>
        public event ObjectChangedEvent OnObjectChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_OnObjectChanged += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_OnObjectChanged -= value;
			}
		}

		#endregion

		#region private
		private void fireObjectChanged()
		{
			if (_OnObjectChanged != null)
			{
				_OnObjectChanged(this);
			}
		}
		private Point _pos;
		private Point _referencePoint;
		private readonly clsConnectorDesc _conDesc;
		private clsVODevice _conDev;
		private readonly clsVODevice _ownerDev;
        private bool _bLock;
        private clsPointLine _line;
        private ObjectChangedEvent _OnObjectChanged;
		#endregion
	}
}
