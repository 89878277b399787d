/*
 * One element of a segment: a catalog device, an optional cable, and string keys that point at its
 * input, output and spur neighbours. Key, Device and Cable are write-once through their setters.
 * The element listens to parameter changes of its own device and cable, keeps a derived cable tag
 * in step with the device tag, and relays each change to OnElementChange subscribers. XMLSerialize
 * stores the catalog location of the device and cable next to their data, and on read it recreates
 * both from the main catalog before restoring that data.
 */
using System.Xml;
using SegPlan.Data;

namespace SegPlan.Document
{
    public sealed class clsSegElement : ISerializable
    {
        private const int _serializeVers = 0;

        private clsStdDevice _device;

        private clsDevCable _cable;

        private string _key = "";

        private string _inputKey = "";

        private string _ouputKey = "";

        private clsStrings _spurKeys = new clsStrings();

        /// <summary>
        /// Held in a field so the same delegate instance can be removed again in PrepareDelete.
        /// </summary>
        private readonly StdDeviceDelegate _evOnParameterChanged;

        private SegElementChangeDelegate _elementChange;

        public clsSegElement()
        {
            _evOnParameterChanged = onParameterChanged;
        }

        /// <summary>
        /// The device and cable are copied with GetCopy and hooked to this element's handler. The
        /// spur key list is copied, but the change event subscribers are not.
        /// </summary>
        public clsSegElement(clsSegElement ToCopy)
        {
            _evOnParameterChanged = onParameterChanged;
            _key = ToCopy._key;
            _device = ToCopy._device.GetCopy();
            _device.OnParameterChange += _evOnParameterChanged;
            if (ToCopy._cable != null)
            {
                _cable = ToCopy._cable.GetCopy() as clsDevCable;
                _cable.OnParameterChange += _evOnParameterChanged;
            }
            _inputKey = ToCopy._inputKey;
            _ouputKey = ToCopy._ouputKey;
            _spurKeys = new clsStrings(ToCopy._spurKeys);
        }

        public event SegElementChangeDelegate OnElementChange {
            add => _elementChange += value;
            remove => _elementChange -= value;
        }

        /// <summary>
        /// Once a cable is set, any further assignment throws, even of null. Assigning null to an
        /// unset cable does nothing.
        /// </summary>
        public clsDevCable Cable {
            get => _cable;
            set {
                if (_cable != null)
                {
                    throw new System.Exception(
                        "Once a cable has been assigned to a clsSegElement object it cannot be changed anymore!");
                }
                if (value != null)
                {
                    _cable = value;
                    _cable.OnParameterChange += _evOnParameterChanged;
                }
            }
        }

        public clsStdDevice Device {
            get => _device;
            // Throws once a device is set. The value must not be null, since it is subscribed to
            // at once.
            set {
                if (_device != null)
                {
                    throw new System.Exception(
                        "Once a device has been assigned to a clsSegElement object it cannot be changed anymore!");
                }
                _device = value;
                _device.OnParameterChange += _evOnParameterChanged;
                // The spur key list is replaced with one built from the device's spur connector
                // count, so spur indices line up with the SpurCon indices used when the check tree
                // is built.
                _spurKeys = new clsStrings(_device.GraphicInfo.SpurCon.Count);
            }
        }

        public string InputKey {
            get => _inputKey;
            set => _inputKey = value;
        }

        public string Key {
            get => _key;
            // Only this setter enforces the rule; XMLSerialize reads the key straight into the
            // field.
            set {
                if (_key.Length > 0)
                {
                    throw new System.Exception(
                        "Once a key has been assigned to a clsSegElement object it cannot be changed anymore!");
                }
                _key = value;
            }
        }

        public string OutputKey {
            get => _ouputKey;
            set => _ouputKey = value;
        }

        public int SpurKeysCount => _spurKeys.Count;

        public string GetSpurKey(int i)
        {
            return _spurKeys[i];
        }

        public void SetSpurKey(int i, string nKey)
        {
            _spurKeys[i] = nKey;
        }

        public void FireSegElementChange(enumElementChangeType type)
        {
            if (_elementChange != null)
            {
                _elementChange(this, type);
            }
        }

        /// <summary>
        /// Unsubscribes before delegating, so the device or cable no longer reaches this element.
        /// </summary>
        public void PrepareDelete()
        {
            if (_cable != null)
            {
                _cable.OnParameterChange -= _evOnParameterChanged;
                _cable.PrepareDelete();
            }
            if (_device != null)
            {
                _device.OnParameterChange -= _evOnParameterChanged;
                _device.PrepareDelete();
            }
        }

        public static string MakeCableTag(string tag)
        {
            return "(" + tag + ")";
        }

        /// <summary>
        /// Undoes MakeCableTag: "(PS1)" gives "PS1" and "()" gives "". Strings shorter than two
        /// characters, or not wrapped in both parentheses, come back unchanged.
        /// </summary>
        public static string StripSystemTag(string cableTag)
        {
            if (cableTag.Length < 2)
            {
                return cableTag;
            }
            if (cableTag.StartsWith("(") && cableTag.EndsWith(")"))
            {
                return cableTag.Substring(1, cableTag.Length - 2);
            }
            return cableTag;
        }

        /// <summary>
        /// Unlike the Device setter, this swaps the device without the write-once check and without
        /// touching event subscriptions or spur keys.
        /// </summary>
        public void UpdateDevice(clsStdDevice dev)
        {
            _device = null;
            _device = dev;
        }

        private void onParameterChanged(clsStdDevice dev, clsStdParameter param)
        {
            if (dev == _device)
            {
                // A device tag change flows into the cable tag only while that tag is empty or
                // still in parentheses; for example, device tag "PS2" sets the cable tag to
                // "(PS2)". A tag typed without parentheses is kept.
                if (_cable != null && param == _device.Tag &&
                    (_cable.Tag.Value.StartsWith("(") && _cable.Tag.Value.EndsWith(")") ||
                     _cable.Tag.Value.Length == 0))
                {
                    _cable.Tag.Value = MakeCableTag(_device.Tag.Value);
                }
                FireSegElementChange(enumElementChangeType.ecDeviceParamChange);
            }
            else if (dev == _cable)
            {
                // Clearing the cable tag restores the derived form from the device tag.
                if (_cable.Tag.Value.Length == 0)
                {
                    _cable.Tag.Value = MakeCableTag(_device.Tag.Value);
                }
                FireSegElementChange(enumElementChangeType.ecCableParamChange);
            }
            else
            {
                FireSegElementChange(enumElementChangeType.ecCableParamChange);
            }
        }

        /// <summary>
        /// One method for both directions: bWrite true emits Ver, Key, the Cable and Device
        /// children and the keys, and false reads them. Reading needs a fresh element, since the
        /// Device and Cable setters throw if either is already set.
        /// </summary>
        public bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
        {
            clsDevCable cable = null;
            var version = 0;
            var templateID = "";
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref version);
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Key", ref _key);
            if (bWrite)
            {
                if (_cable != null)
                {
                    var cableElement = xDoc.CreateElement("Cable");
                    XElement.AppendChild(cableElement);
                    // The catalog location is stored next to the data so the reader can recreate
                    // the same device type before loading its values.
                    clsSerialize.SerializeAttribute(xDoc, cableElement, "SegmentXPath", _cable.SegmentXPath);
                    clsSerialize.SerializeAttribute(xDoc, cableElement, "DeviceXPath", _cable.DeviceXPath);
                    clsSerialize.SerializeAttribute(xDoc, cableElement, "TemplateID", _cable.TemplateID);
                    clsSerialize.SerializeElement(true, xDoc, cableElement, "Data", _cable);
                }
                if (_device != null)
                {
                    var deviceElement = xDoc.CreateElement("Device");
                    XElement.AppendChild(deviceElement);
                    clsSerialize.SerializeAttribute(xDoc, deviceElement, "SegmentXPath", _device.SegmentXPath);
                    clsSerialize.SerializeAttribute(xDoc, deviceElement, "DeviceXPath", _device.DeviceXPath);
                    clsSerialize.SerializeAttribute(xDoc, deviceElement, "TemplateID", _device.TemplateID);
                    clsSerialize.SerializeElement(true, xDoc, deviceElement, "Data", _device);
                }
            }
            else
            {
                var child = (XmlElement)XElement.SelectSingleNode("Cable");
                if (child != null)
                {
                    var segmentXPath = child.Attributes.GetNamedItem("SegmentXPath").Value;
                    var deviceXPath = child.Attributes.GetNamedItem("DeviceXPath").Value;
                    var templateAttr = child.Attributes.GetNamedItem("TemplateID");
                    if (templateAttr != null)
                    {
                        templateID = templateAttr.Value;
                    }
                    // The search root is the whole catalog document, or the node picked by
                    // SegmentXPath when one is given.
                    XmlNode segmentNode = clsXmlMainCatalog.Instance().Document;
                    if (segmentXPath.Length > 0)
                    {
                        segmentNode = segmentNode.SelectSingleNode(segmentXPath);
                    }
                    var deviceIDNode = segmentNode.SelectSingleNode(deviceXPath);
                    // Fallbacks: first the same path with "oldDeviceIDRef", then the entry named
                    // by TemplateID, or "GenericCable" when none was stored.
                    if (deviceIDNode == null)
                    {
                        deviceXPath = deviceXPath.Replace("deviceIDRef", "oldDeviceIDRef");
                        deviceIDNode = segmentNode.SelectSingleNode(deviceXPath);
                        if (deviceIDNode == null)
                        {
                            var deviceID = templateID.Length > 0 ? templateID : "GenericCable";
                            deviceXPath = $".//DeviceGroupTree/DeviceID[@deviceIDRef = \"{deviceID}\"]";
                            deviceIDNode = segmentNode.SelectSingleNode(deviceXPath);
                        }
                    }
                    // If no catalog entry is found, or the entry does not create a cable, the
                    // element is read without a cable.
                    if (deviceIDNode != null)
                    {
                        cable = clsXmlMainCatalog.Instance().CreateDevice(deviceIDNode) as clsDevCable;
                        if (cable != null)
                        {
                            clsSerialize.SerializeElement(false, xDoc, child, "Data", cable);
                        }
                    }
                }
                child = (XmlElement)XElement.SelectSingleNode("Device");
                if (child != null)
                {
                    var segmentXPath = child.Attributes.GetNamedItem("SegmentXPath").Value;
                    var deviceXPath = child.Attributes.GetNamedItem("DeviceXPath").Value;
                    var templateAttr = child.Attributes.GetNamedItem("TemplateID");
                    if (templateAttr != null)
                    {
                        templateID = templateAttr.Value;
                    }
                    XmlNode segmentNode = clsXmlMainCatalog.Instance().Document;
                    if (segmentXPath.Length > 0)
                    {
                        segmentNode = segmentNode.SelectSingleNode(segmentXPath);
                    }
                    var deviceIDNode = segmentNode.SelectSingleNode(deviceXPath);
                    if (deviceIDNode == null)
                    {
                        deviceXPath = deviceXPath.Replace("deviceIDRef", "oldDeviceIDRef");
                        deviceIDNode = segmentNode.SelectSingleNode(deviceXPath);
                        if (deviceIDNode == null)
                        {
                            // The device lookup uses the same fallback chain, with
                            // "GenericEndDevice" as the last default.
                            var deviceID = templateID.Length > 0 ? templateID : "GenericEndDevice";
                            deviceXPath = $".//DeviceGroupTree/DeviceID[@deviceIDRef = \"{deviceID}\"]";
                            deviceIDNode = segmentNode.SelectSingleNode(deviceXPath);
                        }
                    }
                    if (deviceIDNode != null)
                    {
                        Device = clsXmlMainCatalog.Instance().CreateDevice(deviceIDNode);
                        if (_device != null)
                        {
                            clsSerialize.SerializeElement(false, xDoc, child, "Data", _device);
                            // An empty saved cable tag is filled from the device tag, e.g. "(PS1)"
                            // for device "PS1".
                            if (cable != null && cable.Tag.Value.Length == 0)
                            {
                                cable.Tag.Value = MakeCableTag(_device.Tag.Value);
                            }
                        }
                    }
                }
                // Assigned only now, after its tag may have been filled, so that fill happens
                // before this element subscribes to the cable. A null cable leaves Cable unset.
                Cable = cable;
            }
            // The keys are handled after the device in both directions, so the spur key list
            // created by the Device setter is the one passed when SpurKeys is read.
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "InputKey", ref _inputKey);
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "OutputKey", ref _ouputKey);
            clsSerialize.SerializeElement(bWrite, xDoc, XElement, "SpurKeys", _spurKeys);
            return true;
        }
    }
}
