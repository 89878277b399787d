/*
 * Builds a tree of check objects over a segment's elements. It starts from one root element and
 * follows its input, output and spur keys to neighbouring elements, which it looks up in the
 * segment shadow by key. Each child records its parent, the cable on the link to it, the connector
 * on the parent it was reached through, and its own connector that faces the parent. The link
 * straight back to the parent is skipped, so the walk always moves away from that parent. Spur-fed
 * placements are recorded as device errors while the tree is built, and the finished tree is
 * walked by IterateThroughAllSubObjects or CollectAllKeys and released with PrepareDelete.
 */
using SegPlan.Document;
using SegPlan.Data;

namespace SegPlan.Checker
{
    public class clsCheckObj
    {
        public clsPowerDistributionCableData CableData;

        public clsPowerDistributionData DeviceData;

        private readonly string _key;

        private clsDevCable _cable;

        private clsStdDevice _device;

        /// <summary>
        /// Parent in the tree; null only for the root built by the two-argument constructor.
        /// </summary>
        private clsCheckObj _in;

        private clsCheckObjs _outs;

        private clsCheckObjs _spurs;

        /// <summary>
        /// Connector on this device whose key names the parent. It stays null on the root and when
        /// no key of this element names the parent.
        /// </summary>
        public clsConnectorDesc _inputConnector;

        /// <summary>
        /// Connector on the parent device through which this node was reached.
        /// </summary>
        public clsConnectorDesc _connectorAtInputDevice;

        /// <summary>
        /// Root constructor: every neighbour becomes a child, and the neighbour on the input key
        /// goes into Outs together with the output neighbour. The root gets no cable and no input
        /// connector.
        /// </summary>
        public clsCheckObj(clsSegElement SegEl, clsSegElementsShadow Segment)
        {
            _key = SegEl.Key;
            _device = SegEl.Device;
            _in = null;
            _outs = new clsCheckObjs();
            _spurs = new clsCheckObjs();
            if (SegEl.InputKey.Length > 0)
            {
                _outs.Add(new clsCheckObj(Segment[SegEl.InputKey], Segment, this, SegEl, _device.GraphicInfo.InCon));
            }
            if (SegEl.OutputKey.Length > 0)
            {
                _outs.Add(new clsCheckObj(Segment[SegEl.OutputKey], Segment, this, SegEl, _device.GraphicInfo.OutCon));
            }
            // Spur keys may be empty strings for unused connectors; the index still advances so
            // SpurCon[spurIndex] stays aligned with the spur slot.
            var spurIndex = 0;
            do
            {
                if (spurIndex >= SegEl.SpurKeysCount)
                {
                    break;
                }
                string spurKey = SegEl.GetSpurKey(spurIndex);
                if (spurKey.Length > 0)
                {
                    _spurs.Add(new clsCheckObj(Segment[spurKey], Segment, this, SegEl, _device.GraphicInfo.SpurCon[spurIndex]));
                }
                spurIndex++;
            }
            while (true);
        }

        /// <summary>
        /// Child constructor, called recursively with the parent object, the parent's segment
        /// element and the parent's connector that leads here.
        /// </summary>
        public clsCheckObj(clsSegElement SegEl, clsSegElementsShadow Segment, clsCheckObj InputDev, clsSegElement InputSegEl, clsConnectorDesc ConnectorAtInputDev)
        {
            _key = SegEl.Key;
            _device = SegEl.Device;
            _in = InputDev;
            _outs = new clsCheckObjs();
            _spurs = new clsCheckObjs();
            _connectorAtInputDevice = ConnectorAtInputDev;
            // If this element's input key names the parent, the link cable is this element's own.
            // Otherwise the parent element's cable is used and this element's input neighbour
            // becomes a further child.
            if (SegEl.InputKey == InputDev.Key)
            {
                _cable = SegEl.Cable;
                _inputConnector = _device.GraphicInfo.InCon;
            }
            else
            {
                _cable = InputSegEl.Cable;
                if (SegEl.InputKey.Length > 0)
                {
                    _outs.Add(new clsCheckObj(Segment[SegEl.InputKey], Segment, this, SegEl, _device.GraphicInfo.InCon));
                }
            }
            // An output key that names the parent marks the output connector as the one facing the
            // parent instead of creating a child.
            if (SegEl.OutputKey.Length > 0)
            {
                if (SegEl.OutputKey != InputDev.Key)
                {
                    _outs.Add(new clsCheckObj(Segment[SegEl.OutputKey], Segment, this, SegEl, _device.GraphicInfo.OutCon));
                }
                else
                {
                    _inputConnector = _device.GraphicInfo.OutCon;
                }
            }
            int count = SegEl.SpurKeysCount;
            for (var spurIndex = 0; spurIndex < count; spurIndex++)
            {
                if (SegEl.GetSpurKey(spurIndex).Length > 0)
                {
                    if (SegEl.GetSpurKey(spurIndex) != InputDev.Key)
                    {
                        _spurs.Add(new clsCheckObj(Segment[SegEl.GetSpurKey(spurIndex)], Segment, this, SegEl, _device.GraphicInfo.SpurCon[spurIndex]));
                    }
                    else
                    {
                        // Reached from the parent through one of this device's spur connectors.
                        _inputConnector = _device.GraphicInfo.SpurCon[spurIndex];
                        // If the parent has a parent of its own, this device gets errNoSpurInput.
                        // If the parent is the root and has an output key, the root's device gets
                        // errPowerSupplyPlacement instead.
                        if (InputDev.In != null)
                        {
                            _device.Errors.Add(clsGlobals.ErrorDescs["errNoSpurInput"]);
                        }
                        else if (InputSegEl.OutputKey.Length > 0)
                        {
                            InputSegEl.Device.Errors.Add(clsGlobals.ErrorDescs["errPowerSupplyPlacement"]);
                        }
                    }
                }
            }
        }

        public clsConnectorDesc ConnectorAtInputDevice => _connectorAtInputDevice;

        public clsDevCable Cable => _cable;

        public clsCheckObj In => _in;

        public clsConnectorDesc InputConnector => _inputConnector;

        public string Key => _key;

        public clsStdDevice Device => _device;

        public clsCheckObjs Outs => _outs;

        public clsCheckObjs Spurs => _spurs;

        /// <summary>
        /// Breaks the references and passes PrepareDelete on to both child collections. Afterwards
        /// Outs and Spurs are null, so the object must not be walked again.
        /// </summary>
        public void PrepareDelete()
        {
            _cable = null;
            _device = null;
            _in = null;
            _outs.PrepareDelete();
            _outs = null;
            _spurs.PrepareDelete();
            _spurs = null;
        }

        /// <summary>
        /// Pre-order depth-first walk: the handler runs on this node, then on all Outs, then on all
        /// Spurs. The first false from the handler at any depth stops the walk and is returned up
        /// to the caller.
        /// </summary>
        public bool IterateThroughAllSubObjects(IteratorHandler handler, object workingData)
        {
            if (!handler(this, workingData))
            {
                return false;
            }
            foreach (clsCheckObj _out in _outs)
            {
                if (_out.IterateThroughAllSubObjects(handler, workingData))
                {
                    continue;
                }
                return false;
            }
            foreach (clsCheckObj _spur in _spurs)
            {
                if (_spur.IterateThroughAllSubObjects(handler, workingData))
                {
                    continue;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pre-order like IterateThroughAllSubObjects, but it visits Spurs before Outs, so the key
        /// order differs from the iteration order.
        /// </summary>
        public void CollectAllKeys(clsStrings Keys)
        {
            Keys.Add(_key);
            foreach (clsCheckObj _spur in _spurs)
            {
                _spur.CollectAllKeys(Keys);
            }
            foreach (clsCheckObj _out in _outs)
            {
                _out.CollectAllKeys(Keys);
            }
        }

        /// <summary>
        /// Return true to continue the walk, false to stop it.
        /// </summary>
        public delegate bool IteratorHandler(clsCheckObj Obj, object workingData);
    }
}
