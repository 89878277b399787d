/*
 * Holds the state of one segment planning project: description and data parameters built from the
 * main catalog, the segment of device and cable elements, the error log and a background checker.
 * The constructor reads parameter definitions from the catalog and routes every parameter change
 * and segment change into one handler, which may apply bulk changes after asking the user and then
 * reports through FireChangedEvents. Notifications stay suppressed until InitNew or OpenDocument
 * clears _preventEvent, so one of them must follow construction. Files are read and written by
 * doSerialize, which also carries user-defined catalog devices and needs the form set by
 * AttachToForm. TriggerChecker is polled to collect finished check results and start new checks,
 * and PrepareDelete tears everything down.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Xml;
using SegPlan.Data;
using SegPlan.Resources;
using SegPlan.DeviceCatalogEditor;

namespace SegPlan.Document {
    /// <summary>
    /// Values are single bits so they can be combined; idAll is 1+2+4+8+16 = 31 and leaves out
    /// idVisibleAspect (32).
    /// </summary>
    public enum enumPDEventType {
        idZero = 0,
        idProjectName = 1,
        idProjectParamChange = 2,
        idDeviceTreeChange = 4,
        idSegmentChanged = 8,
        idErrorLogChanged = 16,
        idVisibleAspect = 32,
        idAll = idProjectName + idProjectParamChange + idDeviceTreeChange + idSegmentChanged + idErrorLogChanged,
    }

    public delegate void ProjectDataDelegate(clsProjectData SubjeP, enumPDEventType idEvent);

    public sealed class clsProjectData {
        #region private declarations
        /// <summary>
        /// Placeholder in the localized confirmation texts, replaced by the new parameter value
        /// before the question is shown.
        /// </summary>
        private const string c_replace1 = "#1";

        /// <summary>
        /// Written as the Ver attribute of the root element; doSerialize passes a local copy, so
        /// reading a file never changes this value.
        /// </summary>
        private const int _serializeVers = 0;
        private string _strProjectName = "";
        private string _strProjectFile = "";
        /// <summary>
        /// Version string stamped into saved files; OpenDocument overwrites it with the file's
        /// SCVersion attribute, or with "0.0" when the file has none, so a resave keeps the opened
        /// file's stamp.
        /// </summary>
        private string _scVersion = "";
        private bool _bIsDirty;
        private FrmDocument _theDocument;

        private clsParams _colDescription;
        private clsParams _colData;
        private clsParamFBType _parFBType;
        private clsParamCableType _parCableType;
        private clsParamDouble _parStdSpurCurrent;
        private clsParamDouble _parStdSpurLength;
        private clsParamBool _parShortCircuitCheck;
        private clsParamDouble _parHandheldCurrent;
        private clsParamBool _parHandheldCheckField;
        private clsParamBool _parHandheldCheckTrunk;
        private clsParamBool _parHandheldCheckHost;
        private clsParamDouble _parEnvTemperature;
        private clsParamString _parPrjName;
        private clsParamString _parPrjDesc;

        private clsCheckerConfigData _checkerConfigData;
        private int _protectionGroupCount;

        private clsSegElements _segment;

        private StdParameterChangeDelegate _evOnPrjParamChange;
        private SegElementChangeDelegate _evOnSegmentChanged;
        /// <summary>
        /// Checker for the current check; set when TriggerChecker starts one and cleared once its
        /// results have been collected.
        /// </summary>
        private clsCheckerManager _checker;
        /// <summary>
        /// Error log bound to the shared log view; null until ActivateViews or a finished check
        /// sets it.
        /// </summary>
        private DataSet _errorLogTable;
        /// <summary>
        /// Result of the last collected check, used to choose the status icon when no new check is
        /// needed.
        /// </summary>
        private bool _errorChecked;
        /// <summary>
        /// Starts true so parameter setup and file loading raise no OnProjectDataChange and ask no
        /// bulk-change questions; InitNew and OpenDocument clear it at their end.
        /// </summary>
        private bool _preventEvent = true;
        /// <summary>
        /// Set by PrepareDelete so TriggerChecker no longer starts a checker for a project being
        /// torn down.
        /// </summary>
        private bool _inDestruction;

        private ProjectDataDelegate _onProjectDataChange;
        #endregion

        #region Constructor/Destructor
        public clsProjectData() {
            // The main catalog singleton supplies every parameter definition below, so its
            // document must be loaded before a project is created.
            clsXmlLoader ld = clsXmlMainCatalog.Instance();

            _scVersion = clsGlobals.GetVersion();
            _evOnPrjParamChange = new StdParameterChangeDelegate(this.onPrjParamChange);
            _evOnSegmentChanged = new SegElementChangeDelegate(this.onSegmentChanged);
            _colData = new clsParams();
            _colDescription = new clsParams();

            XmlNodeList xNodeLstProtectionGroup = ld.Document.SelectNodes("*/DeviceTreeRoot/FieldBusTree/ProtectionGroupTree");
            XmlNode xNodeProtectionGroup = xNodeLstProtectionGroup[0];
            // With only one protection group the type is made constant and InitNew asks for no
            // choice; the first group found becomes the initial segment root.
            _protectionGroupCount = xNodeLstProtectionGroup.Count;

            _parFBType = new clsParamFBType(xNodeProtectionGroup);
            _parFBType.setName("_parFBType");
            _parFBType.setIsConst(_protectionGroupCount <= 1); // switch off possibility to change protection group if there is only one
            _colData.Add(_parFBType);

            // The initial cable type is looked up under the chosen protection group as the cable
            // device with deviceIDRef CableTypeA08, and the node found is passed on unchanged.
            XmlNode xDev = _parFBType.RootXmlNode.SelectSingleNode(".//DeviceGroupTree[@deviceGroupType = 'Cable']/DeviceID[@deviceIDRef='CableTypeA08']");
            _parCableType = new clsParamCableType(xDev);
            _parCableType.TypeAOnly = true;
            _colData.Add(_parCableType);

            XmlNode xNodeSegments = ld.Document.SelectSingleNode("//ProjectData/ProjectDataSet");

            XmlNode xSingleNodeDesc = xNodeSegments.SelectSingleNode("EnvironmentTemperature");
            _parEnvTemperature = new clsParamDouble(xSingleNodeDesc);
            _colData.Add(_parEnvTemperature);

            xSingleNodeDesc = xNodeSegments.SelectSingleNode("StdSpurCurrent");
            _parStdSpurCurrent = new clsParamDouble(xSingleNodeDesc);
            _colData.Add(_parStdSpurCurrent);

            xSingleNodeDesc = xNodeSegments.SelectSingleNode("StdSpurLength");
            _parStdSpurLength = new clsParamDouble(xSingleNodeDesc);
            _colData.Add(_parStdSpurLength);

            xSingleNodeDesc = xNodeSegments.SelectSingleNode("HandheldCurrent");
            _parHandheldCurrent = new clsParamDouble(xSingleNodeDesc);
            _colData.Add(_parHandheldCurrent);

            xSingleNodeDesc = xNodeSegments.SelectSingleNode("ShortCircuitChecker");
            _parShortCircuitCheck = new clsParamBool(xSingleNodeDesc);
            _colData.Add(_parShortCircuitCheck);

            xSingleNodeDesc = xNodeSegments.SelectSingleNode("HandheldCheckerField");
            _parHandheldCheckField = new clsParamBool(xSingleNodeDesc);
            _colData.Add(_parHandheldCheckField);

            xSingleNodeDesc = xNodeSegments.SelectSingleNode("HandheldCheckerTrunk");
            _parHandheldCheckTrunk = new clsParamBool(xSingleNodeDesc);
            _colData.Add(_parHandheldCheckTrunk);

            xSingleNodeDesc = xNodeSegments.SelectSingleNode("HandheldCheckerHost");
            _parHandheldCheckHost = new clsParamBool(xSingleNodeDesc);
            _colData.Add(_parHandheldCheckHost);

            XmlNode xNodeProjectDescription;
            xNodeProjectDescription = ld.Document.SelectSingleNode("//ProjectData/ProjectDescription");

            // Name and description are taken by position, as the first and second child of
            // ProjectDescription, not by element name.
            xSingleNodeDesc = xNodeProjectDescription.ChildNodes[0];
            _parPrjName = new clsParamString(xSingleNodeDesc);
            _colDescription.Add(_parPrjName);

            xSingleNodeDesc = xNodeProjectDescription.ChildNodes[1];
            _parPrjDesc = new clsParamString(xSingleNodeDesc);
            _colDescription.Add(_parPrjDesc);

            // All twelve parameters share one handler, which tells them apart by reference;
            // PrepareDelete removes the same twelve subscriptions.
            _parFBType.OnParameterChange += _evOnPrjParamChange;
            _parCableType.OnParameterChange += _evOnPrjParamChange;
            _parStdSpurCurrent.OnParameterChange += _evOnPrjParamChange;
            _parStdSpurLength.OnParameterChange += _evOnPrjParamChange;
            _parHandheldCurrent.OnParameterChange += _evOnPrjParamChange;
            _parShortCircuitCheck.OnParameterChange += _evOnPrjParamChange;
            _parEnvTemperature.OnParameterChange += _evOnPrjParamChange;
            _parPrjName.OnParameterChange += _evOnPrjParamChange;
            _parPrjDesc.OnParameterChange += _evOnPrjParamChange;
            _parHandheldCheckField.OnParameterChange += _evOnPrjParamChange;
            _parHandheldCheckTrunk.OnParameterChange += _evOnPrjParamChange;
            _parHandheldCheckHost.OnParameterChange += _evOnPrjParamChange;

            _segment = new clsSegElements();
            // Every element change in the segment is reported as idSegmentChanged and marks the
            // project dirty.
            _segment.OnElementChange += _evOnSegmentChanged;
        }
        #endregion

        #region Event-Management
        public event ProjectDataDelegate OnProjectDataChange{
            add{
                _onProjectDataChange += value;
            }
            remove{
                _onProjectDataChange -= value;
            }
        }
        #endregion

        public clsSegElements Segment {
            get {
                return _segment;
            }
        }

        public void AttachToForm(FrmDocument TheDocument) {
            _theDocument = TheDocument;
        }

        public string ProjectName {
            get {
                return _strProjectName;
            }
            set {
                // Assigning an equal name does nothing; a different one marks the project dirty
                // and raises idProjectName, unless notifications are still suppressed.
                if (!(_strProjectName.Equals(value))) {
                    _strProjectName = value;
                    FireChangedEvents(enumPDEventType.idProjectName,true);
                }
            }
        }

        public void ActivateViews() {
            // Uses the form set by AttachToForm, which must have been called before.
            _theDocument.EditorView.SegmentEditor.ActivatePropertyEditor(false);
            clsGlobals.TreeViewManager.ActivateTree(_parFBType.RootXmlNode);

            // load an empty error log
            if(_errorLogTable == null)
                _errorLogTable = clsGlobals.ErrorLog.GetStdDataSet();
            clsGlobals.ErrorLog.SetBinding(_errorLogTable);
        }

        private void DeactivateViews() {
            if(_theDocument != null) // if no new document has ever been opened, null is true...
                _theDocument.EditorView.SegmentEditor.DeactivatePropertyEditor();            
            clsGlobals.TreeViewManager.ActivateTree(null);
        }

        public bool InitNew() {
            bool bRet = true;
            // A protection group is chosen interactively only when the catalog has more than one;
            // when StartEditAction returns false, checker configuration is not loaded and
            // TriggerChecker keeps returning false.
            if (_protectionGroupCount > 1) { // propertygrid not working for 1 item
                bRet = _parFBType.StartEditAction();
            }

            // get all needed data for checker config
            if (bRet == true) {
                doUpdateCheckerConfigData();
            }

            // Notifications are enabled whether or not setup succeeded.
            _preventEvent = false;
            return bRet;
        }

        public bool SaveDocument(string fileName) {

            try {
                XmlDocument xDoc = new XmlDocument();
                // The whole project is built into a fresh document before the file is written, so
                // a serialization error leaves the file as it was.
                doSerialize(true, xDoc);

                xDoc.Save(fileName);
                this.doSetNewFileName(fileName);
                // A successful save clears the dirty flag, and the saved path becomes the new
                // project file and name.
                FireChangedEvents(enumPDEventType.idAll,false);
                return true;
            }
            catch(Exception e) {
                MessageBox.Show(e.Message, clsGlobals.GetProductName(),
                                   MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Reached only after a failure, which leaves the project marked dirty.
            FireChangedEvents(enumPDEventType.idAll, true);
            return false;
        }

        public static void SaveDocumentAsRTF(string fileName, FrmDocument doc) {
            try {
                // Writes the report view's current RTF text as it is; File.CreateText overwrites
                // an existing file at that path.
                StreamWriter sw = File.CreateText(fileName);
                sw.Write(doc.ReportView.RTFReport);
                sw.Flush();
                sw.Close();
            }
            catch(Exception e) {
                MessageBox.Show(e.Message, clsGlobals.GetProductName(),
                                   MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public bool OpenDocument(string fileName) {
            XmlDocument xDoc = null;

            bool bRet = true;
            try {
                xDoc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                xDoc.XmlResolver = null;
                xDoc.Load(fileName);
                // The root element is named PojectData, matching what doSerialize writes; a file
                // without SCVersion gets new Version().ToString(), which is "0.0".
                XmlNode SCVersionNode = xDoc.SelectSingleNode("/PojectData/@SCVersion");
                _scVersion = (SCVersionNode != null) ? SCVersionNode.Value : new Version().ToString();
                // Before the model is read, the text nonHaz becomes NonHaz in three attribute
                // forms, one of them inside escaped attribute text, and a MaxSpurVoltage element
                // with Value 10 becomes 13; each replacement matches exact text only, so other
                // spacing or attribute order is left alone.
                xDoc.InnerXml = xDoc.InnerXml.Replace("Protection=\"nonHaz\"", "Protection=\"NonHaz\"");
                xDoc.InnerXml = xDoc.InnerXml.Replace("protectionType = &quot;nonHaz&quot;", "protectionType = &quot;NonHaz&quot;");
                xDoc.InnerXml = xDoc.InnerXml.Replace("protectionType=\"nonHaz\"", "protectionType=\"NonHaz\"");
                xDoc.InnerXml = xDoc.InnerXml.Replace("<MaxSpurVoltage Ver=\"0\" Value=\"10\" />", "<MaxSpurVoltage Ver=\"0\" Value=\"13\" />");
            }
            catch (Exception e) {
                MessageBox.Show(e.Message, clsGlobals.GetProductName(),
                                   MessageBoxButtons.OK, MessageBoxIcon.Error);
                // While notifications are still suppressed, as for a fresh project, this only
                // marks the project dirty.
                FireChangedEvents(enumPDEventType.idAll, true);
                bRet = false;
            }

            if(bRet == true) {
                try {
                    // Reading works on the rewritten document, so the model sees the replaced
                    // texts.
                    doSerialize(false, xDoc);
                    doSetNewFileName(fileName);
                    // Checker configuration follows the protection group restored from the file.
                    doUpdateCheckerConfigData();
                    FireChangedEvents(enumPDEventType.idAll,false);
                }
                catch (Exception e) {
                    MessageBox.Show(e.Message, clsGlobals.GetProductName(),
                                       MessageBoxButtons.OK, MessageBoxIcon.Error);
                    bRet = false;
                    FireChangedEvents(enumPDEventType.idAll, true);
                }
            }
            // Notifications are enabled even when loading failed, so the project can still be
            // edited afterwards.
            _preventEvent = false;
            return bRet;
        }

        private void FireChangedEvents(enumPDEventType idEType, bool newDirty) {
            // Every call, including the one after a successful save or load, marks the segment
            // shadow as changed, so the next TriggerChecker starts a fresh check; the dirty flag
            // and this mark are set even while notifications are suppressed.
            _bIsDirty = newDirty;
            _segment.Shadow.Changed = true;
            if(_preventEvent==false) {
                if(( _onProjectDataChange != null ) ) {
                    _onProjectDataChange(this, idEType);
                }
            }
        }
        /// <summary>
        /// same as FireChangedEvents(idEType,DIRTY), this overload will mark the object as drity
        /// </summary>
        /// <param name="idEType"></param>
        public void FireChangedEvents(enumPDEventType idEType) {
            FireChangedEvents(idEType, true);
        }
       
        public clsParamFBType SegmentType {
            get {
                return _parFBType;
            }
        }

        public clsParams DescParams {
            get {
                return _colDescription;
            }
        }

        public clsParams DataParams {
            get {
                return _colData;
            }
        }

        public bool IsDirty {
            get {
                return _bIsDirty;
            }
        }

        public string ProjectFile {
            get {
                return _strProjectFile;
            }
        }

        public clsSegElement CreateSegmentElement(XmlNode devNode) {
            clsSegElement segElem = new clsSegElement();
            // Both device and cable are new instances from the catalog, and the cable follows the
            // project's current cable type.
            clsStdDevice device = clsXmlMainCatalog.Instance().CreateDevice(devNode);
            clsStdDevice cable = clsXmlMainCatalog.Instance().CreateDevice(_parCableType.CableDeviceNode);
            setDeviceDefaults(device);
            setDeviceDefaults(cable);
            segElem.Device = device;
            segElem.Cable = (clsDevCable) cable;

            return segElem;
        }

        private void setDeviceDefaults(clsStdDevice Dev) {
            clsParamDouble pdtemp = null;
            clsParamDouble pdLength = null;

            // Masters and end devices take the standard spur current as input current, and cables
            // take the standard spur length; a value marked constant keeps its catalog value, and
            // other device types are left unchanged.
            if(Dev.Type == enumDeviceType.dtMaster) {
                pdtemp = ((clsDevMaster) Dev).InputCurrent;
            }
            else if(Dev.Type == enumDeviceType.dtEndDevice) {
                pdtemp = ((clsDevEndDevice) Dev).InputCurrent;
            }
            if((pdtemp!=null) && (pdtemp.IsConst==false)) {
                pdtemp.ValuePlain = _parStdSpurCurrent.ValuePlain;
            }

            if(Dev.Type == enumDeviceType.dtCable) {
                pdLength = ((clsDevCable) Dev).Length;
            }

            if(pdLength!=null && pdLength.IsConst == false) {
                pdLength.ValuePlain = _parStdSpurLength.ValuePlain;
            }
        }

        public void PrepareDelete() {
            // Set first, so a TriggerChecker call during teardown returns at once instead of
            // starting a new check.
            _inDestruction = true;
            // a running check reads this project until it ends
            if (_checker != null)
                _checker.Stop();
            this.DeactivateViews();
            // undo binding of log table
            clsGlobals.ErrorLog.SetBinding(null);

            // disconnect from param events
            _parFBType.OnParameterChange -= _evOnPrjParamChange;
            _parCableType.OnParameterChange -= _evOnPrjParamChange;
            _parStdSpurCurrent.OnParameterChange -= _evOnPrjParamChange;
            _parStdSpurLength.OnParameterChange -= _evOnPrjParamChange;
            _parShortCircuitCheck.OnParameterChange -= _evOnPrjParamChange;
            _parEnvTemperature.OnParameterChange -= _evOnPrjParamChange;
            _parPrjName.OnParameterChange -= _evOnPrjParamChange;
            _parPrjDesc.OnParameterChange -= _evOnPrjParamChange;
            this._segment.OnElementChange -= _evOnSegmentChanged;
            this._parHandheldCurrent.OnParameterChange -= _evOnPrjParamChange;
            this._parHandheldCheckField.OnParameterChange -= _evOnPrjParamChange;
            this._parHandheldCheckTrunk.OnParameterChange -= _evOnPrjParamChange;
            this._parHandheldCheckHost.OnParameterChange -= _evOnPrjParamChange;

            // Afterwards the project holds no form; ActivateViews and serialization need
            // AttachToForm again.
            _segment.PrepareDelete();
            _theDocument = null;
        }

        private void doUpdateCheckerConfigData() {
            if(_parFBType == null)
                return;
            if(_parFBType.RootXmlNode == null)
                return;
            // The current protection group names its checker configuration through this attribute.
            XmlNode protGroupAttr = _parFBType.RootXmlNode.Attributes["checkerConfigDataRef"];

            // Configuration is rebuilt only when the referenced ID differs from the loaded one, so
            // groups sharing a configuration keep the existing object.
            if (_checkerConfigData != null && protGroupAttr.Value == _checkerConfigData.CheckerID)
                return;

            // load data for checker if neccessary
            _checkerConfigData = new clsCheckerConfigData(_parFBType.RootXmlNode);
        }

        /// <summary>
        /// (Re)Initialize configuration data for project checker 
        /// and notify neccessary elements that checker data might have changed
        /// </summary>
        private void onPrjParamChange(clsStdParameter obj) {
            // A protection group change moves every element's cable and device and the cable type
            // parameter to the new root, reloads checker configuration if needed and shows the new
            // tree; it reports idDeviceTreeChange rather than idProjectParamChange.
            if(obj == _parFBType) {
                if(clsGlobals.CurrentEditObject == this) {
                    clsGlobals.TreeViewManager.ActivateTree(_parFBType.RootXmlNode);
                }
                //foreach element in myself	
                foreach(clsSegElement segElement in _segment) {
                    segElement.Cable.PerformSegmentChange(_parFBType.RootXmlNode);
                    segElement.Device.PerformSegmentChange(_parFBType.RootXmlNode);
                }
                _parCableType.ChangeSegmentRoot(_parFBType.RootXmlNode);

                doUpdateCheckerConfigData();
                clsGlobals.TreeViewManager.ActivateTree(_parFBType.RootXmlNode);
                FireChangedEvents(enumPDEventType.idDeviceTreeChange);
            }
            else if(obj == _parPrjName) {
                if(clsGlobals.CurrentEditObject == this) {
                    clsGlobals.PropertyEditorHeader.Text = _parPrjName.StrValue;
                }
                FireChangedEvents(enumPDEventType.idProjectParamChange);
            }
            else if(obj == _parCableType) {
                // Bulk updates are offered only once notifications are enabled, so values set
                // during construction or loading never prompt the user; the change is still
                // recorded as dirty.
                if(_preventEvent==false)
                    doChangeAllCables();
                FireChangedEvents(enumPDEventType.idProjectParamChange);
            }
            else if(obj == _parStdSpurCurrent) {
                if(_preventEvent==false)
                    doChangeAllSpurCurrent();
                FireChangedEvents(enumPDEventType.idProjectParamChange);
            }
            else if(obj == _parStdSpurLength) {
                if(_preventEvent==false)
                    doChangeAllSpurLength();
                FireChangedEvents(enumPDEventType.idProjectParamChange);
            }
            else {
                FireChangedEvents(enumPDEventType.idProjectParamChange);
            }
        }

        /// <summary>
        /// The element and the kind of change are not used; every segment change is reported the
        /// same way.
        /// </summary>
        private void onSegmentChanged(clsSegElement DataObj, enumElementChangeType type) {
            FireChangedEvents(enumPDEventType.idSegmentChanged);
        }

        private void doChangeAllCables() {
            string msg;
            string title;
            title = Strings.clsProjectData_CableChange_title;
            msg = Strings.clsProjectData_CableChange_text;
            msg = msg.Replace(c_replace1, _parCableType.StrValue);
            // Only Yes applies the change; No and Cancel both leave the elements as they are, and
            // No is the default button.
            if(DialogResult.Yes == MessageBox.Show(msg, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)) {
                foreach(clsSegElement segElement in _segment) {
                    // Each element's own cable type takes the project value as text.
                    segElement.Cable.CableType.StrValue = _parCableType.StrValue;
                }
            }
        }

        private void doChangeAllSpurCurrent() {
            string msg;
            string title;
            title = Strings.clsProjectData_SpurCurrentChange_title;
            msg = Strings.clsProjectData_SpurCurrentChange_text;
            // Value and unit are joined without a space, so a StrValue of "20" with Unit "mA"
            // appears as "20mA" in the question.
            msg = msg.Replace(c_replace1, _parStdSpurCurrent.StrValue + _parStdSpurCurrent.Unit);
            if(DialogResult.Yes == MessageBox.Show(msg, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)) {
                foreach(clsSegElement segElement in _segment) {
                    // Only end devices whose input current is not constant are updated; masters,
                    // which do get the default in setDeviceDefaults, are left unchanged here.
                    if(segElement.Device.Type == enumDeviceType.dtEndDevice) {
                        clsDevEndDevice dev = segElement.Device as clsDevEndDevice;
                        if(dev != null) {
                            if(dev.InputCurrent.IsConst == false) {
                                dev.InputCurrent.ValuePlain = _parStdSpurCurrent.ValuePlain;
                            }
                        }
                    }
                }
            }
        }

        private void doChangeAllSpurLength() {
            string msg;
            string title;
            title = Strings.clsProjectData_SpurLengthChange_title;
            msg = Strings.clsProjectData_SpurLengthChange_text;
            msg = msg.Replace(c_replace1, _parStdSpurLength.StrValue + _parStdSpurLength.Unit);
            if(DialogResult.Yes == MessageBox.Show(msg, title, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)) {
                foreach(clsSegElement segElement in _segment) {
                    // Only end devices with a cable count. When the element's input key names an
                    // element whose device is a clsDevLPBarrier, the length goes to that element's
                    // cable instead of the end device's own; otherwise the end device's own cable
                    // takes it.
                    if(segElement.Cable!=null && segElement.Device is clsDevEndDevice) {
                        if (!string.IsNullOrEmpty(segElement.InputKey)
                            && _segment[segElement.InputKey].Device is clsDevLPBarrier) {
                            if (_segment[segElement.InputKey].Cable != null) {
                                _segment[segElement.InputKey].Cable.Length.ValuePlain = _parStdSpurLength.ValuePlain;
                            }
                        }
                        else {
                            segElement.Cable.Length.ValuePlain = _parStdSpurLength.ValuePlain;
                        }
                    }
                }
            }
        }

        public clsCheckerConfigData CheckerConfigData {
            get {
                return _checkerConfigData;
            }
        }

        /// <summary>
        /// Main Entry fkt to check the current segment data. 
        /// </summary>
        public bool TriggerChecker() {
            // Returns true when nothing remains to do, and false while a check is running or has
            // just started, or when checker configuration is not loaded yet.
            bool bRet = true; // default: return that no update is neccessary -> finalize
            if(_inDestruction==true)
                return bRet; // do not start a new checker while deleting this project...
            if(_checkerConfigData == null)
                return false; // not ready yet.

            // check if there is a checker running
            if ( this._checker != null ) {
                // Status values from csFinished upward count as done, so the results are collected
                // before anything else happens.
                if (  this._checker.Status >= enumCheckerStatus.csFinished ) {
                    // store Checker results in shadow objects and set to real elements,
                    // update isDirty Flag, Update Log, Update Report
                    // collect infos from all checker elements
                    foreach (string key in _checker.Shadow.GetKeys()) {
                        clsSegElement shadowElem = _checker.Shadow[key];
                        clsSegElement targetElem = _segment[key];
                        if (shadowElem != null && targetElem != null) {
                            if (targetElem.Cable != null && shadowElem.Cable != null) {
                                targetElem.Cable.Errors = shadowElem.Cable.Errors;
                                targetElem.Cable.TrunkLine = shadowElem.Cable.TrunkLine;
                                targetElem.Cable.CheckerData = shadowElem.Cable.CheckerData;
                            }
                            targetElem.Device.Errors = shadowElem.Device.Errors;
                            targetElem.Device.CheckerData = shadowElem.Device.CheckerData;
                        }
                    }

                    _errorChecked = _checker.HasErrors;

                    // The checker's log replaces the current one and is bound to the shared error
                    // log view.
                    _errorLogTable = _checker.ErrorLogDataSet;
                    clsGlobals.ErrorLog.SetBinding(_errorLogTable);

                    // Redraw and report go to the globally current document, not to the form
                    // attached to this project.
                    clsGlobals.CurrentEditDocument.EditorView.SegmentEditor.Invalidate();

                    // store RTF Report information into rtf report
                    clsGlobals.CurrentEditDocument.ReportView.RTFReport = _checker.RTFReport;

                    _checker.PrepareDelete();
                    // With the finished checker dropped, the code below can start a new one in the
                    // same call if the segment changed meanwhile.
                    _checker = null;
                }
                else {
                    // result not ready yet
                    clsGlobals.MainFrame.ShowCheckState(enumCheckStateIcon.CheckProg);
                    return false;
                }
            }
            // check if there is new data for a checker
            if(this._segment.Shadow.Changed == true) {
                _checker = new clsCheckerManager(this);
                _checker.StartCheck();
                clsGlobals.MainFrame.ShowCheckState(enumCheckStateIcon.CheckProg);
                // A freshly started check also returns false, so the caller keeps polling.
                bRet = false;
            }
            else {
                // With nothing new to check, the icon shows the last collected result.
                clsGlobals.MainFrame.ShowCheckState(this._errorChecked ?
                    enumCheckStateIcon.CheckedWithErrors :
                    enumCheckStateIcon.CheckedError_Free);
            }
            return bRet;
        }

        private void doSetNewFileName(string fname) {
            _strProjectFile = fname;
            // The project name is the part after the last directory separator; a name without one
            // is kept whole.
            int nameStart = fname.LastIndexOf(Path.DirectorySeparatorChar);
            // With backslash as separator, "plans\seg1.xml" gives the name "seg1.xml"; the field
            // is set directly, so the ProjectName change notification is not raised.
            _strProjectName = nameStart >= 0 ? fname.Substring(nameStart + 1) : fname;
        }

        private void doSerialize(bool bWrite, XmlDocument xDoc) {

            int nLocVersion = _serializeVers;
            XmlElement xElem;

            if(bWrite) {
                xElem = xDoc.CreateElement("PojectData");
                xDoc.AppendChild(xElem);
            }
            else {
                xElem = (XmlElement) xDoc.SelectSingleNode("PojectData");
            }

            if(!bWrite) {
                // On reading, the user catalog is merged into the main catalog and its derived
                // data rebuilt before the parameters and segment are read from the file.
                doUnSerializeUserCatalog(xDoc, xElem);
            }

            clsSerialize.SerializeAttribute(bWrite, xDoc, xElem, "Ver", ref nLocVersion);
            clsSerialize.SerializeAttribute(bWrite, xDoc, xElem, "ProjectName", ref _strProjectName);
            clsSerialize.SerializeAttribute(bWrite, xDoc, xElem, "ProjectFile", ref _strProjectFile);
            
            clsSerialize.SerializeElement(bWrite,xDoc,xElem,"ColDescription",_colDescription);
            clsSerialize.SerializeElement(bWrite,xDoc,xElem,"ColData",_colData);

            clsSerialize.SerializeElement(bWrite,xDoc,xElem,"Segment",_segment);
            // The segment editor's own data is stored too, which is why a form must be attached
            // before saving or opening.
            clsSerialize.SerializeElement(bWrite,xDoc,xElem,"EditorData",_theDocument.EditorView.SegmentEditor);

            if(bWrite) {
                // SCVersion and the user catalog come after all other content when writing; on
                // reading, OpenDocument takes SCVersion separately.
                clsSerialize.SerializeAttribute(true, xDoc, xElem, "SCVersion", ref _scVersion);
                this.doSerializeUserCatalog(xDoc, xElem);
            }
        }

        /// <summary>
        /// Serialize the data for the user edited catalogue, only for the device elements in the currentsegment.
        /// </summary>
        private void doSerializeUserCatalog(XmlDocument xDoc, XmlElement xElem) {
            System.Collections.Generic.List<System.Xml.XmlNode> xNodes = new System.Collections.Generic.List<XmlNode>();
            // get all endDevices from segment
            foreach(clsSegElement item in this._segment) {
                if(item.Device.Type == enumDeviceType.dtEndDevice) {
                    clsDevEndDevice endDev = item.Device as clsDevEndDevice;
                    // if deviceCategory is userdefined then we serialize it
                    if(endDev.DeviceCategory == enumDeviceCategory.dcUserDefined) {
                        // See if the xml connected to the device is still there in main catalog
                        string path = endDev.SegmentXPath;
                        // A user-defined device or cable is included only when both its segment
                        // path and its device path still resolve in the main catalog; otherwise it
                        // is left out of the file.
                        XmlNode tmpXmlNode = clsXmlMainCatalog.Instance().Document.SelectSingleNode(path);
                        if(tmpXmlNode != null) {
                            path = endDev.DeviceXPath;
                            tmpXmlNode = clsXmlMainCatalog.Instance().Document.SelectSingleNode(path);
                            if(tmpXmlNode != null) {
                                xNodes.Add(tmpXmlNode);
                            }
                        }
                    }
                }
                if(item.Cable != null && item.Cable.DeviceCategory == enumDeviceCategory.dcUserDefined) {
                    // See if the xml connected to the cable is still there in main catalog
                    string path = item.Cable.SegmentXPath;
                    XmlNode tmpXmlNode = clsXmlMainCatalog.Instance().Document.SelectSingleNode(path);
                    if(tmpXmlNode != null) {
                        path = item.Cable.DeviceXPath;
                        tmpXmlNode = clsXmlMainCatalog.Instance().Document.SelectSingleNode(path);
                        if(tmpXmlNode != null) {
                            xNodes.Add(tmpXmlNode);
                        }
                    }
                }
            }
            // serialize the text
            string strVal = UserCatalogLoader.Instance().SerializeProjectCatalog(xNodes.ToArray());
            
            // write it to project file now

            XmlElement xDevCatElem = xDoc.CreateElement("DeviceCatalogEditorData");
            // The serialized catalog is stored as element text, so it is escaped as character data
            // and parsed back as XML by doUnSerializeUserCatalog.
            XmlElement xUserEndDev = xDoc.CreateElement("UserEndDevices");
            xUserEndDev.InnerText = strVal;
            xDevCatElem.AppendChild(xUserEndDev);
            xElem.AppendChild(xDevCatElem);
        }
        // deserialize the user edited catalog from project file
        private static void doUnSerializeUserCatalog(XmlDocument xDoc, XmlElement xElem) {
            // de serialize data from the xml to UserCatalogLoader
            XmlNode deCatNode = xElem.SelectSingleNode("DeviceCatalogEditorData/UserEndDevices");
            // create device catalog xmldoc
            XmlDocument xDevDoc = new XmlDocument();
            // The UserEndDevices element is required; a project file without it fails here, and
            // OpenDocument reports the exception. With no resolver, references inside the embedded
            // text are not fetched.
            xDevDoc.XmlResolver = null;
            // Load the text in the document
            xDevDoc.LoadXml(deCatNode.InnerText);

            // deserialized the doc
            UserCatalogLoader.Instance().DeserializeProjectCatalog(xDevDoc);

            // Merge the project catalog into the main catalog
            clsXmlMainCatalog.Instance().MergeIntoMainCatalog(UserCatalogLoader.Instance());

            // Validate the main catalog again.
            clsXmlMainCatalog.Instance().ValidateAgain();
            // After the merge, derived catalog data is regenerated in this order, from image list
            // offsets through graphic info and tree images to the tree nodes.
            clsXmlMainCatalog.Instance().RecalculateImgListOffsets();
            clsXmlMainCatalog.Instance().GenerateGraphicInfoCollection();
            clsXmlMainCatalog.Instance().GenerateTreeImageList();
            clsXmlMainCatalog.Instance().GenerateTreeNode();
        }
    }
}
