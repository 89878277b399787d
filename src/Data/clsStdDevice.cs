/*
 * Base for project devices loaded from XML. The XML constructor takes a placed device node,
 * records an XPath that finds it again and the segment it sits in, then looks up its Device
 * definition by ID under the root's Devices element and reads flags and three parameter
 * collections from it. Once the collections are filled, applyPropertyAccessors hooks the Tag,
 * DeviceName, TagDesc and every DeviceData parameter so each change surfaces as OnParameterChange,
 * and indexes DeviceData by name for the GetParameter lookups subclasses use.
 * unApplyPropertyAccessors reverses this and is called by PerformSegmentChange and PrepareDelete.
 */
using System;
using System.Xml;
using System.Collections;

namespace SegPlan.Data
{
    /// <summary>
    /// Класс описывает элментарное устройство проекта
    /// </summary>
    public abstract class clsStdDevice : ISerializable
    {
        /// <summary>
        /// Written as the Ver attribute by XMLSerialize.
        /// </summary>
        private const int _serializeVers = 0;

        private readonly string _datasheetLink = String.Empty;
        protected string _deviceID;
        private readonly string _templateID;
        protected clsXmlDescription _description;
        private clsParamString _tag;
        private StdParameterChangeDelegate _evTag;
        private clsParamString _name;
        private StdParameterChangeDelegate _evName;
        private clsParamString _tagDesc;
        private StdParameterChangeDelegate _evTagDesc;
        /// <summary>
        /// The collections start empty, so the copy constructor keeps a usable empty one when the
        /// source's collection is null.
        /// </summary>
        protected readonly clsParams _instanceDescription = new clsParams();
        protected readonly clsParams _deviceData = new clsParams();
        private clsParams _checkerData = new clsParams();
        private readonly clsGraphicInfo _graphicInfo;
        private readonly bool _isEndDevice;
        private readonly bool _isCommunicating;
        private readonly bool _isProtecting;
        private string _segmentXPath;
        protected string _deviceXPath;
        /// <summary>
        /// The Device definition node found in the Devices list, not the placed node passed to the
        /// constructor.
        /// </summary>
        protected readonly XmlNode _deviceXmlNode;
        private readonly bool _isDartDevice;
        private readonly Hashtable _eventhandlers = new Hashtable(); //second parameter on event for each parameter change
        /// <summary>
        /// Name-to-parameter index of DeviceData, filled by applyPropertyAccessors and cleared by
        /// unApplyPropertyAccessors. GetParameter and its typed variants read it, so they return
        /// null while accessors are not applied.
        /// </summary>
        private readonly Hashtable _parameters = new Hashtable();
        /// <summary>
        /// Объект содержит подробное описание ошибок обнаруженных при проектировании и проверке
        /// </summary>
        private clsXmlErrorDescs _errors;
        /// <summary>
        /// Connection flags set from outside; the copy constructor carries them over.
        /// </summary>
        private bool _bHasInConnected;
        private bool _bHasOutConnected;
        /// <summary>
        /// Left at the enum's default value when the definition has no category attribute.
        /// </summary>
        private enumDeviceCategory _deviceCategory;
        private string _deviceFolder;
        public abstract enumDeviceType Type { get; }

        /// <summary>
        /// Overrides return a new instance built from this one, as clsDevLPBarrier does through the
        /// copy constructor.
        /// </summary>
        public abstract clsStdDevice GetCopy();
        /// <summary>
        /// return quadripole with Temperature dependence
        /// </summary>
        public abstract LORVINOR.CQuadripole Quadripole(ref LORVINOR.CFreqParam f, double Temperature);

        /// <summary>
        /// Leaves the collections empty and hooks no parameter events.
        /// </summary>
        protected clsStdDevice()
        {
            _errors = new clsXmlErrorDescs();
        }

        /// <summary>
        /// Gives the copy an empty error list and new clsParams built from the source collections;
        /// the remaining fields take the source's values as they are.
        /// </summary>
        protected clsStdDevice(clsStdDevice srcObj)
        {
            _errors = new clsXmlErrorDescs();
            _deviceID = srcObj._deviceID;
            _description = srcObj._description;
            if (srcObj._instanceDescription != null)
                _instanceDescription = new clsParams(srcObj._instanceDescription);
            if (srcObj._deviceData != null)
                _deviceData = new clsParams(srcObj._deviceData);
            if (srcObj._checkerData != null)
                CheckerData = new clsParams(srcObj._checkerData);
            _isEndDevice = srcObj._isEndDevice;
            _isCommunicating = srcObj._isCommunicating;
            _isProtecting = srcObj._isProtecting;
            _deviceXPath = srcObj._deviceXPath;
            _segmentXPath = srcObj._segmentXPath;
            _templateID = srcObj._templateID;
            _deviceXmlNode = srcObj._deviceXmlNode;
            _graphicInfo = srcObj._graphicInfo;
            _bHasInConnected = srcObj._bHasInConnected;
            _bHasOutConnected = srcObj._bHasOutConnected;
            _deviceFolder = srcObj._deviceFolder;
            _datasheetLink = srcObj._datasheetLink;
            _isDartDevice = srcObj._isDartDevice;
            // Needed so Tag, TagDesc and the GetParameter lookups work on the copy; without it
            // they stay null.
            applyPropertyAccessors();
        }

        protected clsStdDevice(XmlNode node)
        {
            _errors = new clsXmlErrorDescs();
            // The node passed in is a placed device referring to its definition by deviceIDRef; a
            // node without that attribute is rejected with ArgumentException.
            XmlNode attr = node.Attributes.GetNamedItem("deviceIDRef");
            if (attr == null)
                throw new ArgumentException("Wrong node to initialize device");
            _deviceID = attr.Value;

            attr = node.Attributes.GetNamedItem("templateIDRef");
            if (attr != null)
                _templateID = attr.Value;

            // Builds the path upward to the nearest DeviceGroupTree or ProjectData ancestor. For
            // Device under Segment under DeviceGroupTree the loop yields
            // DeviceGroupTree/Segment/Device and stops. Only ancestors are tested, never the
            // node's own name.
            _deviceXPath = node.Name;
            XmlNode xmlNode = node;
            do
            {
                xmlNode = xmlNode.ParentNode;
                if (xmlNode == null)
                    break;
                _deviceXPath = xmlNode.Name + "/" + _deviceXPath;
            } while (xmlNode.Name != "DeviceGroupTree" && xmlNode.Name != "ProjectData");
            // A null xmlNode means neither ancestor was found, so there is no segment and the path
            // gets a // prefix. Otherwise .// makes it relative to a context node, and the segment
            // path is taken from the ancestor's parent.
            if (xmlNode == null)
            {
                _deviceXPath = "//" + _deviceXPath;
                _segmentXPath = "";
            }
            else
            {
                _deviceXPath = ".//" + _deviceXPath;
                _segmentXPath = getSegmentXPath(xmlNode.ParentNode);
            }
            // The ID filter applies to the last step only; with ID D1 the example above becomes
            // .//DeviceGroupTree/Segment/Device[@deviceIDRef = "D1"].
            _deviceXPath += "[@deviceIDRef = \"" + _deviceID + "\"]";

            // The definition is searched in the whole owner document, under a Devices element of
            // the root, by matching deviceIDKey to the ID; a missing definition throws
            // ArgumentException.
            xmlNode = node.OwnerDocument.SelectSingleNode(String.Format("*/Devices/Device[@deviceIDKey = \"{0}\"]", _deviceID));
            if (xmlNode == null)
                throw new ArgumentException("Device not found");

            _deviceXmlNode = xmlNode;

            _description = new clsXmlDescription(xmlNode);

            // graphicIDRef, isEndDevice, isCommunicating and isProtecting must be present on the
            // definition; isDart, category, folder and datasheetLinkKey are checked for null
            // first. XmlConvert.ToBoolean accepts true, false, 1 or 0 and throws FormatException
            // otherwise.
            attr = xmlNode.Attributes.GetNamedItem("graphicIDRef");
            _graphicInfo = clsXmlMainCatalog.Instance().GraphicInfos[attr.Value];

            attr = xmlNode.Attributes.GetNamedItem("isEndDevice");
            _isEndDevice = XmlConvert.ToBoolean(attr.Value);

            attr = xmlNode.Attributes.GetNamedItem("isDart");
            if (attr != null)
                _isDartDevice = XmlConvert.ToBoolean(attr.Value);

            attr = xmlNode.Attributes.GetNamedItem("category");
            if (attr != null)
                setDeviceCategory(attr.Value);

            attr = xmlNode.Attributes.GetNamedItem("folder");
            if (attr != null)
                setDeviceFolder(attr.Value);

            attr = xmlNode.Attributes.GetNamedItem("isCommunicating");
            _isCommunicating = XmlConvert.ToBoolean(attr.Value);

            attr = xmlNode.Attributes.GetNamedItem("isProtecting");
            _isProtecting = XmlConvert.ToBoolean(attr.Value);

            // The InstanceDescription, DeviceData and CheckerData child elements are optional; a
            // missing one leaves its collection empty.
            _instanceDescription = new clsParams();
            XmlNode attrNode = xmlNode.SelectSingleNode("InstanceDescription");
            readDescriptionParams(attrNode);

            attr = xmlNode.Attributes.GetNamedItem("datasheetLinkKey");
            if (attr != null)
                _datasheetLink = attr.Value;

            _deviceData = new clsParams();
            attrNode = xmlNode.SelectSingleNode("DeviceData");
            // The placed node is passed as well so that overrides of readDataParams can use it;
            // the base version does not read it.
            readDataParams(attrNode, node);

            _checkerData = new clsParams();
            attrNode = xmlNode.SelectSingleNode("CheckerData");
            readCheckerParams(attrNode);

            // Runs last, after all three collections are read, because it walks them to hook
            // events and build the name index.
            applyPropertyAccessors();
        }

        /// <summary>
        /// Raised with this device and the changed parameter whenever a hooked Tag, DeviceName,
        /// TagDesc or DeviceData parameter reports a change.
        /// </summary>
        public event StdDeviceDelegate OnParameterChange;
        /// <summary>
        /// Raised when the CheckerData property is assigned; this class does not watch the
        /// collection's contents.
        /// </summary>
        public event ObjectChangedEvent OnCheckerDataChanged;
        /// <summary>
        /// XPath в XML-дереве описывающего данный элемент
        /// </summary>
        public string DeviceXPath { get { return _deviceXPath; } }
        /// <summary>
        /// Empty when the device does not sit below a ProtectionGroupTree; see getSegmentXPath.
        /// </summary>
        public string SegmentXPath { get { return _segmentXPath; } }
        public string DeviceID{ get { return _deviceID; }}
        public string TemplateID{ get { return _templateID; }}
        /// <summary>
        /// Описание элемента
        /// </summary>
        public clsXmlDescription Description
        {
            get { return _description; }
        }
        /// <summary>
        /// Datasheet link of element if any
        /// </summary>
        public string DatasheetLink { get { return _datasheetLink; } }

        public enumDeviceCategory DeviceCategory
        {
            get { return _deviceCategory; }
        }

        /// <summary>
        /// Условное обозначение в схеме защдиты
        /// </summary>
        public clsParamString Tag { get { return _tag; } }
        /// <summary>
        /// Null until applyPropertyAccessors finds a TagDesc entry in InstanceDescription, and null
        /// again after unApplyPropertyAccessors; Tag behaves the same.
        /// </summary>
        public clsParamString TagDesc { get { return _tagDesc; } }

        /// <summary>
        /// Коллекция вторичных атрибутов (без связи с остальными характеристиками)
        /// </summary>
        public clsParams InstanceDescription
        {
            get { return _instanceDescription; }
        }
        /// <summary>
        /// Коллекция первичных атрибутов экземпляра устройства
        /// </summary>
        public clsParams DeviceData
        {
            get
            {
                return _deviceData;
            }

        }
        /// <summary>
        /// Collection of parameters used in consistency checking
        /// </summary>
        public clsParams CheckerData
        {
            get { return _checkerData; }
            // Assigning replaces the collection and raises OnCheckerDataChanged; XMLSerialize does
            // not store this collection.
            set { _checkerData = value; fireCheckerDataChanged(); }
        }

        public clsGraphicInfo GraphicInfo { get { return _graphicInfo; } }

        /// <summary>
        /// Объект содержит подробное описание ошибок обнаруженных при проектировании и проверке
        /// </summary>
        public clsXmlErrorDescs Errors
        {
            get { return _errors; }
            // Each constructor starts with an empty error list, so copies do not take over the
            // source's errors.
            set { _errors = value; }
        }

        public bool HasInConnected
        {
            get
            {
                return _bHasInConnected;
            }
            set { _bHasInConnected = value; }
        }

        public bool HasOutConnected
        {
            get
            {
                return _bHasOutConnected;
            }
            set { _bHasOutConnected = value; }
        }
        /// <summary>
        /// Задание категории устройства по её строчному представлению
        /// </summary>
        /// <param name="strVal"> строчное представление категории устройства</param>
        private void setDeviceCategory(string strVal)
        {
            // Lowercasing makes the match case-insensitive. Template gives dcTemplate, USER gives
            // dcUserDefined, and any other text, including empty, gives dcStandard.
            strVal = strVal.ToLower();
            switch (strVal)
            {
                case "template":
                    _deviceCategory = enumDeviceCategory.dcTemplate;
                    break;
                case "user":
                    _deviceCategory = enumDeviceCategory.dcUserDefined;
                    break;
                default:
                    _deviceCategory = enumDeviceCategory.dcStandard;
                    break;
            }
        }

        protected void setDeviceCategory(enumDeviceCategory cat)
        {
            _deviceCategory = cat;
        }

        private void setDeviceFolder(string strVal)
        {
            // Stored lowercased, so the original casing of the folder name is not kept.
            _deviceFolder = strVal.ToLower();
        }
        /// <summary>
        /// возвращает признак является ли устройство предохраняющим
        /// </summary>
        public bool IsProtecting()
        {
            return _isProtecting;
        }
        /// <summary>
        /// Возвращает признак является ли устройство устройством конца линии
        /// </summary>
        public bool IsEndDevice()
        {
            return _isEndDevice;
        }
        /// <summary>
        /// Возвращает признак DART-устройства
        /// </summary>
        public bool IsDartDevice()
        {
            return _isDartDevice;
        }
        /// <summary>
        /// Возвращает признак является ли устройство непосредственным участником процесса обмена информацией по протоколу
        /// </summary>
        public bool IsCommMember()
        {
            return _isCommunicating;
        }

        /// <summary>
        /// Checks that the device path resolves under the new segment node and changes nothing if
        /// it does not. Otherwise it unhooks, records the new segment path and hooks again, so
        /// custom actions rerun with SegmentXPath already updated.
        /// </summary>
        public void PerformSegmentChange(XmlNode segmentNode)
        {
            XmlNode deviceNode = segmentNode.SelectSingleNode(_deviceXPath);
            if (deviceNode == null)
                return;

            // Unhooking first is required. Reapplying on a filled name index would call
            // Hashtable.Add with existing keys and throw ArgumentException.
            unApplyPropertyAccessors();
            _segmentXPath = getSegmentXPath(segmentNode);
            applyPropertyAccessors();
        }

        public void PrepareDelete()
        {
            // Drops the event hooks and the name index, so the device no longer raises
            // OnParameterChange and GetParameter lookups return null afterwards.
            unApplyPropertyAccessors();
        }

        protected clsStdParameter GetParameter(string attributeName)
        {
            // Returns null when no DeviceData parameter has that name. The typed variants below
            // also return null when the parameter has a different type.
            return _parameters[attributeName] as clsStdParameter;
        }

        protected clsParamDouble GetParameterDouble(string attributeName)
        {
            return _parameters[attributeName] as clsParamDouble;
        }

        protected clsParamBool GetParameterBool(string attributeName)
        {
            return _parameters[attributeName] as clsParamBool;
        }

        protected clsParamLong GetParameterLong(string attributeName)
        {
            return _parameters[attributeName] as clsParamLong;
        }

        private void readDescriptionParams(XmlNode attrNode)
        {
            if (attrNode != null)
            {
                foreach (XmlNode node in attrNode.ChildNodes)
                {
                    var par = createParameter(node);
                    if (par != null)
                        _instanceDescription.Add(par);
                }
            }
        }

        /// <summary>
        /// A DeviceData child with a type attribute is itself a parameter. One without it is
        /// treated as a group whose children become parameters, one level deep, all in the same
        /// flat collection. Nodes that createParameter turns into null are skipped.
        /// </summary>
        protected virtual void readDataParams(XmlNode attrNode, XmlNode mainNode)
        {
            if (attrNode != null)
            {
                foreach (XmlNode node in attrNode.ChildNodes)
                {
                    XmlNode type = node.Attributes["type"];
                    if (type == null)
                    {
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            var paramChild = createParameter(childNode);
                            if (paramChild != null)
                                _deviceData.Add(paramChild);
                        }
                    }
                    else
                    {
                        var param = createParameter(node);
                        if (param != null)
                            _deviceData.Add(param);
                    }
                }
            }
        }

        private void readCheckerParams(XmlNode attrNode)
        {
            if (attrNode != null)
            {
                foreach (XmlNode node in attrNode.ChildNodes)
                {
                    var par = createParameter(node);
                    if (par != null)
                        _checkerData.Add(par);
                }
            }
        }

        /// <summary>
        /// Hooks instance-description parameters, then DeviceData, then subclass custom actions, so
        /// overrides of AddCustomActions can already use GetParameter.
        /// </summary>
        private void applyPropertyAccessors()
        {
            applyPropertyAccessors(_instanceDescription);
            applyPropertyAccessors(_deviceData);
            AddCustomActions();
        }

        protected virtual void AddCustomActions()
        {
        }

        /// <summary>
        /// Params is compared by reference to decide which collection to process, so only the two
        /// owned collections have any effect.
        /// </summary>
        private void applyPropertyAccessors(clsParams Params)
        {
            if (Params == _instanceDescription)
            {
                foreach (clsStdParameter stdPar in _instanceDescription)
                {
                    switch (stdPar.Name)
                    {
                        // Only Tag, DeviceName and TagDesc are hooked from InstanceDescription;
                        // other entries there do not raise OnParameterChange.
                        case "Tag":
                            {
                                _tag = stdPar as clsParamString;
                                _evTag = OnEventParameterChanged;
                                _tag.OnParameterChange+=_evTag;
                                break;
                            }
                        case "DeviceName":
                            {
                                _name = stdPar as clsParamString;
                                _evName = OnEventParameterChanged;
                                _name.OnParameterChange+=_evName;
                                break;
                            }
                        case "TagDesc":
                            {
                                _tagDesc = stdPar as clsParamString;
                                _evTagDesc = OnEventParameterChanged;
                                _tagDesc.OnParameterChange+=_evTagDesc;
                                break;
                            }
                    }
                }
            }

            if (Params == _deviceData)
            {
                foreach (clsStdParameter param in _deviceData)
                {
                    // Each handler is kept by name so unApplyPropertyAccessors can remove that
                    // same delegate. DeviceData names must be unique, including across flattened
                    // groups, because both Hashtable.Add calls throw on a duplicate key.
                    var eventhandler = (StdParameterChangeDelegate) OnEventParameterChanged;
                    param.OnParameterChange += eventhandler;
                    _parameters.Add(param.Name, param);
                    _eventhandlers.Add(param.Name, eventhandler);
                }
            }
        }

        private void unApplyPropertyAccessors()
        {
            // Reverses the apply order: custom actions are removed first, while the name index is
            // still filled.
            RemoveCustomActions();
            unApplyPropertyAccessors(_instanceDescription);
            unApplyPropertyAccessors(_deviceData);
        }

        protected virtual void RemoveCustomActions()
        {
        }

        private void unApplyPropertyAccessors(clsParams Params)
        {
            if (Params == _instanceDescription)
            {

                if (_tag != null)
                {
                    _tag.OnParameterChange -= _evTag;
                    _evTag = null;
                    _tag = null;
                }
                if (_name != null)
                {
                    _name.OnParameterChange -= _evName;
                    _evName = null;
                    _name = null;
                }
                if (_tagDesc != null)
                {
                    _tagDesc.OnParameterChange -= _evTagDesc;
                    _evTagDesc = null;
                    _tagDesc = null;
                }
            }
            if (Params == _deviceData)
            {
                // Removes each stored delegate from the parameter with the same name, then clears
                // both tables.
                foreach (var key in _eventhandlers.Keys)
                {
                    var param = _parameters[key] as clsStdParameter;
                    var eventhandler = _eventhandlers[key] as StdParameterChangeDelegate;
                    param.OnParameterChange -= eventhandler;
                }
                _parameters.Clear();
                _eventhandlers.Clear();
            }
        }

        private void fireChangedEvents(clsStdParameter par)
        {
            if (OnParameterChange != null)
            {
                OnParameterChange(this, par);
            }
        }

        /// <summary>
        /// Shared handler for every hooked parameter; it forwards the change to OnParameterChange
        /// with this device as sender.
        /// </summary>
        private void OnEventParameterChanged(clsStdParameter par)
        {
            fireChangedEvents(par);
        }

        private void fireCheckerDataChanged()
        {
            if (OnCheckerDataChanged != null)
                OnCheckerDataChanged(this);
        }

        private static clsStdParameter createParameter(XmlNode node)
        {
            return clsStdParameter.CreateParameterFromNode(node);
        }

        private static string getSegmentXPath(XmlNode segmentNode)
        {
            XmlNode node = segmentNode;
            if (node.Name != "ProtectionGroupTree")
                return "";

            string res = node.Name + "[@protectionType = \"" + node.Attributes.GetNamedItem("protectionType").Value + "\"]";
            node = node.ParentNode;

            res = node.Name + "[@fieldBusType = \"" + node.Attributes.GetNamedItem("fieldBusType").Value + "\"]/" + res;
            node = node.ParentNode;
            res = "//" + node.Name + "/" + res;
            return res;
        }

        #region ISerializable Members
        /// <summary>
        /// Сериализация объекта описывающего элементаречское устройство
        /// </summary>
        /// <param name="bWrite">При true объект сохраняет в XMLElement а при false читает</param>
        /// <param name="xDoc">Xml-документ</param>
        /// <param name="XElement">Элемент XML, из которого или в который будет записан текущий объект</param>
        /// <returns>Возвращает true если сериализация прошла успешно</returns>
        public virtual bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
        {
            // The same calls read or write depending on bWrite. Only the version attribute,
            // InstanceDescription and DeviceData are covered, so CheckerData, flags and connection
            // state are not stored here, and the method returns true.
            int iVer = _serializeVers;
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref iVer);
            clsSerialize.SerializeElement(bWrite, xDoc, XElement, "InstanceDescription", _instanceDescription);
            clsSerialize.SerializeElement(bWrite, xDoc, XElement, "DeviceData", _deviceData);
            return true;
        }

        #endregion

    }
}
