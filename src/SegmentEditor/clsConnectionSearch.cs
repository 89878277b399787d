/*
 * For one device, finds the nearest compatible connector on any non-moving device, then rewrites
 * the segment's element keys to match. The constructor runs the search once and keeps the best
 * match in fields. PerformChanges later reads those fields to take one of three paths: detach the
 * device, link it to a free connector, or insert it into an occupied trunk link. Each element it
 * touches gets a connection-change event. Whether two connectors can be paired comes from the
 * checker's connection matrix, and distance is compared squared. Power supplies get a second,
 * reverse search.
 */
using SegPlan.Document;
using SegPlan.Data;
using System.Drawing;

namespace SegPlan.SegmentEditor 
{
    public class clsConnectionSearch
    {
        /// <summary>
        /// Squared distance limit: since Distance returns dx*dx+dy*dy, 6400 accepts connectors
        /// closer than 80 units apart.
        /// </summary>
        private const float _maxDistance = 6400;
        private readonly clsVisibleObjects _devices;
        private readonly clsVODevice _currentDev;
        /// <summary>
        /// Connector of the current device chosen by the search, paired with _nearestConn on
        /// _nearestDev.
        /// </summary>
        private clsConnectorPoint _currentConn;
        private clsVODevice _nearestDev;
        private clsConnectorPoint _nearestConn;
        private bool _bConnFound;
        /// <summary>
        /// Best squared distance so far; each accepted candidate lowers it, so a later candidate
        /// must be strictly closer to replace the match.
        /// </summary>
        private float _distance = _maxDistance;
        /// <summary>
        /// True only when the current device has both trunk connectors; then an occupied trunk
        /// connector still counts as a target, so the device can be inserted between two linked
        /// devices.
        /// </summary>
        private readonly bool _canInsertInTrunk;
        private readonly clsSegElements _segment;
        /// <summary>
        /// Set while the power-supply fallback tests the other device's connectors against the
        /// current ones, which swaps which connector is stored as current and which as nearest.
        /// </summary>
        private bool _bReverseConnection;
        /// <summary>
        /// Connection matrix indexed by the two connector types as ints; 0 rejects the pair, and 2
        /// marks terminator pairs that get extra free checks.
        /// </summary>
        private readonly int[,] _matrix;

        public clsConnectionSearch(clsVisibleObjects VOs, clsVisibleObject VO, clsProjectData pd)
        {
            _devices = VOs;
            _currentDev = VO as clsVODevice;
            // For a non-device object the search is skipped, and PerformChanges later returns at
            // once.
            if (_currentDev == null)
                return;
            _matrix = pd.CheckerConfigData.Connections;
            _segment = pd.Segment;
            _canInsertInTrunk = (_currentDev.ConnIn != null) && (_currentDev.ConnOut != null);
            // The search runs here, so the result reflects positions at construction time;
            // PerformChanges only applies it.
            DoSearchConn();
        }

        public void PerformChanges()
        {
            if (_currentDev == null)
                return;
            if (_bConnFound)
            {
                // Already attached at this connector: nothing is rewired and no event is fired.
                if (_nearestConn.ConnectedDevice == _currentDev)
                    return;

                // disconnect connector
                if (this.DoDisconnect())
                    _currentDev.RootElement.FireSegElementChange(enumElementChangeType.ecConnectionChange);
            }
            else
            {
                // No target in range: the device is only detached from its trunk neighbours.
                if (DoDisconnect())
                    _currentDev.RootElement.FireSegElementChange(enumElementChangeType.ecConnectionChange);
                return;
            }

            if (_bConnFound == false)
            {
                _currentDev.RootElement.FireSegElementChange(enumElementChangeType.ecConnectionChange);
                return;
            }

            // Free connector
            if (_nearestConn.ConnectedDevice == null)
            {
                // Free target: keys are written on both sides so each element refers to the other.
                DoSetConnectorKey(_nearestDev.RootElement, _nearestConn, _currentDev.Key);
                DoSetConnectorKey(_currentDev.RootElement, _currentConn, _nearestDev.Key);
                _nearestDev.RootElement.FireSegElementChange(enumElementChangeType.ecConnectionChange);
                _currentDev.RootElement.FireSegElementChange(enumElementChangeType.ecConnectionChange);
                return;
            }

            // insert in trunk
            // device to disconnect
            clsSegElement SegElm = _nearestConn.ConnectedDevice.RootElement;


            // replace nearestDev key trough current key
            DoReplaceKey(SegElm, _nearestDev.Key, _currentDev.Key);

            // if it comes to an change HostPowerSupply -> nearest device have to be empty
            if (_nearestConn.ConnectorType == enumConnectorType.HostPowerSupply)
                DoReplaceKey(SegElm, _currentDev.Key, string.Empty);

            // if it comes to an change: currentConn = HostPowerSupply ->  current device have to completely disconnect
            if (_currentConn.ConnectorType == enumConnectorType.HostPowerSupply || _currentConn.ConnectorType == enumConnectorType.MHostPowerSupply)
                DoReplaceKey(SegElm, _currentDev.Key, string.Empty);

            // insert new element
            DoSetConnectorKey(_nearestDev.RootElement, _nearestConn, _currentDev.Key);
            // Example: B.Out is linked to D, and C's trunk-in lands near B.Out. D's reference to B
            // became C above, B's output becomes C, C's input becomes B, and below C's output
            // becomes D, giving B -> C -> D.
            DoSetConnectorKey(_currentDev.RootElement, _currentConn, _nearestDev.Key);

            // if truncIn then currents out gets disconnected, with the assumption that the connections are identical (out/in | in/out)
            if (_currentConn.ConDescription.IsTruncIn())
                _currentDev.RootElement.OutputKey = _currentDev.ConnOut != null ? SegElm.Key : string.Empty ;
            else
                _currentDev.RootElement.InputKey = _currentDev.ConnIn != null ? SegElm.Key : string.Empty;

            // All three touched elements are notified only after every key is set.
            SegElm.FireSegElementChange(enumElementChangeType.ecConnectionChange);
            _nearestDev.RootElement.FireSegElementChange(enumElementChangeType.ecConnectionChange);
            _currentDev.RootElement.FireSegElementChange(enumElementChangeType.ecConnectionChange);
        }

        // calculates the squared distance between two connector points
        private static float Distance(Point pt1, Point pt2)
        {
            float dx = pt1.X - pt2.X;
            float dy = pt1.Y - pt2.Y;

            // No square root is taken; every comparison uses squared values, which keeps the same
            // ordering.
            return dx * dx + dy * dy;
        }

        private void DoSearchConn()
        {
            // Search the nearest connection
            foreach (clsVisibleObject VO in _devices)
            {
                // Objects marked as moving are never targets.
                if (VO.IsMoving)
                    continue;

                // searching only the devices connections
                if (!(VO is clsVODevice))
                    continue;

                var VODev = (clsVODevice)VO;

                // clear the reversConnection flag
                _bReverseConnection = false;

                // Search connection of the device
                DoSearchConn(_currentDev.ConnIn, VODev);
                DoSearchConn(_currentDev.ConnOut, VODev);
                // _bConnFound is never reset in this loop, so once any match exists the reverse
                // fallback is skipped for all later devices.
                if (!_bConnFound)
                {
                    // Reverse fallback: the other device's trunk connectors are tested against all
                    // of the current device's connectors. _nearestDev is preset because the inner
                    // search does not set it in reverse mode, and it is restored if nothing
                    // matched.
                    if (_segment[_currentDev.Key].Device.Type == enumDeviceType.dtPowerSupply)
                    {
                        _bReverseConnection = true;
                        clsVODevice _savNearestDev = _nearestDev;
                        _nearestDev = VODev;
                        DoSearchConn(VODev.ConnIn, _currentDev);
                        DoSearchConn(VODev.ConnOut, _currentDev);
                        if (!_bConnFound)
                        {
                            _nearestDev = _savNearestDev;
                        }
                        else
                        {
                            _currentDev.IsReverseConnectionInProgress = true;
                        }
                    }
                }
            }
        }

        private void DoSearchConn(clsConnectorPoint conn, clsVODevice dev)
        {
            if (conn == null)
                return;

            // Each connector of the current device is tested against the other device's in, out
            // and every spur connector.
            DoSearchConn(conn, dev, dev.ConnIn);
            DoSearchConn(conn, dev, dev.ConnOut);
            foreach (clsConnectorPoint _conn in dev.ConnSpurs)
                DoSearchConn(conn, dev, _conn);
        }

        private void DoSearchConn(clsConnectorPoint conn, clsVODevice dev, clsConnectorPoint devConn)
        {
            if (devConn == null)
                return;
            if (conn == null)
                return;
            // Locked connectors are never candidates.
            if (devConn.IsLocked) // may no connected device exist
                return;

            // test for valid connection
            int connectionValid = _matrix[(int)conn.ConnectorType, (int)devConn.ConnectorType];
            if (connectionValid == 0) // no valid connection
                return;

            // test for valid distance
            float distance = Distance(conn.Position, devConn.Position);
            // Strict comparison: an equally distant candidate keeps the earlier match.
            if (distance >= _distance) // no valid connection
                return;

            // Try to connect a Isolator Subbase/Short Circuit Isolator
            // Only if free will be connected
            bool bFree = true;
            // if devConn (device connectors)
            if (devConn.ConDescription.IsSpurOut())
            {
                // check if connected device of device connectors is null or is the current device                       
                bFree = devConn.ConnectedDevice == null || devConn.ConnectedDevice == _currentDev;
            }
            // if in- or outgoing stream elements are preset
            else if (!_canInsertInTrunk)
            {
                // check if connected device of device connectors is null or is the current device                       
                bFree = devConn.ConnectedDevice == null || devConn.ConnectedDevice == _currentDev;
            }

            // Terminators
            if (connectionValid == 2)
            {
                // With value 2, a target InTerminator counts as free when its device's out
                // connector has nothing attached, and an OutTerminator when its in connector has
                // nothing attached. A terminator on the current side needs the target itself free.
                // Later checks overwrite bFree, so the last matching rule wins.
                if (devConn.ConnectorType == enumConnectorType.InTerminator)
                {
                    bFree = dev.ConnOut.ConnectedDevice == null || devConn.ConnectedDevice == _currentDev;
                } // if (ConnectorType.InTerminator)

                if (devConn.ConnectorType == enumConnectorType.OutTerminator)
                {
                    bFree = dev.ConnIn.ConnectedDevice == null || devConn.ConnectedDevice == _currentDev;
                } // if (ConnectorType.OutTerminator)

                if (conn.ConnectorType == enumConnectorType.InTerminator || conn.ConnectorType == enumConnectorType.OutTerminator)
                {
                    bFree = devConn.ConnectedDevice == null || devConn.ConnectedDevice == _currentDev;
                }// if (ConnectorType.InTerminator || cType.Out Terminator


            }// if (connectionValid == 2)

            // Outside terminator pairs, a spur-out target, or any target when trunk insertion
            // isn't possible, must be unconnected or linked to the current device. An occupied
            // trunk target is accepted so the device can be inserted there.
            if (bFree)
            {
                _bConnFound = true;
                // In reverse mode conn belongs to the other device and devConn to the current one,
                // so the roles are swapped when stored.
                if (!this._bReverseConnection)
                {
                    _nearestConn = devConn;
                    _nearestDev = dev;
                    _currentConn = conn;
                    _distance = distance;
                }
                else
                {
                    _nearestConn = conn;
                    _currentConn = devConn;
                    _distance = distance;
                }
            }
        }

        /// <summary>
        /// Replaces only the first slot holding keySearch, checked as input, then output, then
        /// spurs in index order; with no match the element is unchanged.
        /// </summary>
        private static void DoReplaceKey(clsSegElement element, string keySearch, string keyReplace)
        {
            if (element.InputKey == keySearch)
            {
                element.InputKey = keyReplace;
                return;
            }

            if (element.OutputKey == keySearch)
            {
                element.OutputKey = keyReplace;
                return;
            }

            for (var i = 0; i < element.SpurKeysCount; ++i)
            {
                if (element.GetSpurKey(i) == keySearch)
                {
                    element.SetSpurKey(i, keyReplace);
                    return;
                }
            }
        }

        private static void DoSetConnectorKey(clsSegElement element, clsConnectorPoint conn, string key)
        {
            // Relies on enum order: types up to InTerminator are input-side, those up to
            // OutTerminator are output-side, and the rest are spurs addressed by their descriptor
            // index.
            if (conn.ConnectorType <= enumConnectorType.InTerminator)
            {
                element.InputKey = key;
                return;
            }

            if (conn.ConnectorType <= enumConnectorType.OutTerminator)
            {
                element.OutputKey = key;
                return;
            }

            // spur, set according to index
            element.SetSpurKey(conn.ConDescription.Index, key);
        }

        /// <summary>
        /// Bridges the current device's trunk neighbours to each other and clears its own trunk
        /// keys. For example, A -&gt; C -&gt; B becomes A -&gt; B, and with only A present, A's
        /// reference to C becomes empty. Returns true when at least one neighbour existed.
        /// </summary>
        private bool DoDisconnect()
        {
            clsSegElement inElement = null;
            clsSegElement outElement = null;
            string inKey = string.Empty;
            string outKey = string.Empty;
            string currentKey = _currentDev.Key;

            if (_currentDev.ConnIn != null)
            {
                if (_currentDev.ConnIn.ConnectedDevice != null)
                {
                    inElement = _currentDev.ConnIn.ConnectedDevice.RootElement;
                    inKey = inElement.Key;
                }
            }

            if (_currentDev.ConnOut != null)
            {
                if (_currentDev.ConnOut.ConnectedDevice != null)
                {
                    outElement = _currentDev.ConnOut.ConnectedDevice.RootElement;
                    outKey = outElement.Key;
                }
            }

            if (inElement != null)
                DoReplaceKey(inElement, currentKey, outKey);
            if (outElement != null)
                DoReplaceKey(outElement, currentKey, inKey);

            // Spur keys of the current element are left as they are.
            _currentDev.RootElement.InputKey = string.Empty;
            _currentDev.RootElement.OutputKey = string.Empty;

            if (inElement != null)
                inElement.FireSegElementChange(enumElementChangeType.ecConnectionChange);
            if (outElement != null)
                outElement.FireSegElementChange(enumElementChangeType.ecConnectionChange);

            if (inElement != null)
                return true;

            return outElement != null;
        }
    }
}
