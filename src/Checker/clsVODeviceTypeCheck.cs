/*
 * Checks a segment's device tree against a fieldbus-type XML catalog and against limits on how
 * many masters, barriers, DART junction boxes, trunk-line barriers and terminators it may hold.
 * Initialize takes the root object, the global error list and the first clsParamFBType project
 * parameter. CheckIt walks every sub-object through iteratorHandler, which looks up each cable and
 * device XPath and flags mismatches. It also tallies counts and collects the objects behind them.
 * After the walk the totals are compared with their limits, and every collected object of an
 * over-limit group gets the error.
 */
namespace SegPlan.Checker
{
    using SegPlan.Data;
    using System;
    using System.Collections;
    using System.Xml;

    public class clsVODeviceTypeCheck : ICheckerClass
    {
        /// <summary>
        /// Each counter pairs with the list below that gathers the counted objects; an over-limit
        /// error is attached to every object in that list.
        /// </summary>
        private int _cDartSP;
        private int _cfiba;
        private int _cLB;
        private int _cmaster;
        private int _cterminator;
        private clsXmlErrorDescs _globalerrors;
        private readonly ArrayList _master = new ArrayList();
        private readonly ArrayList _fiba = new ArrayList();
        private readonly ArrayList _dartSP = new ArrayList();
        private readonly ArrayList _terminator = new ArrayList();
        private readonly ArrayList _lb = new ArrayList();
        private enumCheckerResult _chkResult;
        private clsCheckObj _root;
        private System.Xml.XmlNode _rootXmlNode;
        private bool _result;

        /// <summary>
        /// Formats the catalog error's Text and Help with the given arguments, attaches it to the
        /// object's device or, for a null object, to the global errors, and marks the run as
        /// failed.
        /// </summary>
        private void doSetError(clsCheckObj obj, string errorKey, params object[] formatParameters)
        {
            clsXmlErrorDesc error = new clsXmlErrorDesc(clsGlobals.ErrorDescs[errorKey]);
            // Calls that pass no arguments leave the catalog text unformatted.
            if (formatParameters.Length > 0)
            {
                error.Description.Text = string.Format(error.Description.Text, formatParameters);
                error.Description.Help = string.Format(error.Description.Help, formatParameters);
            }
            if (obj != null)
            {
                obj.Device.Errors.Add(error);
            }
            else 
            {
                _globalerrors.Add(error);
            }
            
            this._result = false;
        }

        /// <summary>
        /// Applies the single-object overload to every object in the list with the same error and
        /// arguments.
        /// </summary>
        private void doSetError(ArrayList list, string errorKey, params object[] formatParameters)
        {
            foreach (clsCheckObj obj in list)
            {
                this.doSetError(obj, errorKey, formatParameters);
            }
        }

        public enumCheckerResult CheckIt()
        {
            // Without a catalog XML node the XPath lookups cannot run, so the walk is skipped and
            // _result keeps its earlier value (false before any successful run).
            if (this._rootXmlNode == null)
            {
                this._root = null;
            }
            if (this._root != null)
            {
                this._result = true;
                this._root.IterateThroughAllSubObjects(new clsCheckObj.IteratorHandler(this.iteratorHandler), null);
                // A redundant master adds 2 to _cmaster, so one redundant master (2) passes and
                // two redundant masters (4) fail, while only 0 raises errNoMaster.
                if (this._cmaster > 2)
                {
                    this.doSetError(this._master, "errTooManyMasters");
                }
                else if (this._cmaster == 0)
                {
                    // Passing _root selects the single-object overload, so this error lands on the
                    // root's device.
                    this.doSetError(this._root, "errNoMaster");
                }
                if (this._cfiba > 4)
                {
                    // The limit itself is the format argument; with five field barriers, each of
                    // the five gets errTooManyFibas formatted with 4.
                    this.doSetError(this._fiba, "errTooManyFibas", new object[] { 4 });
                }
                if (this._cDartSP > 4)
                {
                    this.doSetError(this._dartSP, "errTooManyDartSPs", new object[] { 4 });
                }
                // The trunk-line barrier limit applies only when the root device is a DART device.
                if (_root.Device.IsDartDevice() && (this._cLB > 5))
                {
                    this.doSetError(this._lb, "errTooManyDartLBs", new object[] { 5 });
                }
                if (this._cterminator > 2)
                {
                    this.doSetError(this._terminator, "errTooManyTerminators", new object[] { 2 });
                }
                // Clearing _root makes a second CheckIt without a new Initialize skip the walk.
                this._root = null;
            }
            this._chkResult = this._result ? enumCheckerResult.cbOK : enumCheckerResult.cbError;
            return this._chkResult;
        }

        /// <summary>
        /// Uses the first clsParamFBType among the project parameters; if there is none,
        /// _rootXmlNode stays unchanged.
        /// </summary>
        public void Initialize(clsCheckerData CheckerData)
        {
            clsParamFBType param = null;
            this._globalerrors = CheckerData.GlobalErrors;
            foreach (clsStdParameter projectParam in CheckerData.ProjectParams)
            {
                param = projectParam as clsParamFBType;
                if (param != null)
                {
                    break;
                }
            }
            this._root = CheckerData.RootObject;
            if (param != null)
            {
                this._rootXmlNode = param.RootXmlNode;
            }
        }

        /// <summary>
        /// Returns true for every object.
        /// </summary>
        private bool iteratorHandler(clsCheckObj obj, object wData)
        {
            if (obj.Cable != null)
            {
                // A cable whose XPath finds no node in the catalog XML counts as a wrong cable
                // type.
                XmlNode cableNode = this._rootXmlNode.SelectSingleNode(obj.Cable.DeviceXPath);
                if (cableNode == null)
                {
                    this.doSetError(obj, "errWrongCableType");
                }
            }
            if (obj.Device != null)
            {
                XmlNode deviceNode = this._rootXmlNode.SelectSingleNode(obj.Device.DeviceXPath);
                if (deviceNode == null)
                {
                    this.doSetError(obj, "errWrongDeviceType");
                }
                if (_root.Device != null)
                {
                    // Under a DART root only end devices and DART devices are allowed; under any
                    // other root every DART device is rejected.
                    if (_root.Device.IsDartDevice())
                    {
                        if (!obj.Device.IsEndDevice()&& !obj.Device.IsDartDevice())
                        {
                            doSetError(obj, "errDartWrongDevice");
                        }
                    }
                    else if (obj.Device.IsDartDevice())
                    {
                        doSetError(obj, "errDartWrongDevice");                    
                    }
                }
                // countsAsMaster must keep the master state until the count below. For power
                // supplies it is replaced by the integrated-master setting.
                bool countsAsMaster = obj.Device.Type == SegPlan.Data.enumDeviceType.dtMaster;
                // A redundant master is counted once here and once more below, so it weighs 2
                // against the limit.
                if (countsAsMaster && ((SegPlan.Data.clsDevMaster)(obj.Device)).Redundant)
                {
                    this._cmaster++;
                }
                if (obj.Device.Type == enumDeviceType.dtPowerSupply)
                {
                    // A power supply counts as a master only when its integrated master is on,
                    // with one extra count when that master is redundant.
                    countsAsMaster = ((clsDevPowerSupply) obj.Device).IntegratedMaster.Value;
                    if (countsAsMaster && (((clsDevPowerSupply) obj.Device).RedundantMaster))
                    {
                        this._cmaster++;
                    }
                }
                // A device can add a terminator through this flag and again below if its type is
                // dtTerminator.
                clsParamBool deviceData = obj.Device.DeviceData["Terminator"] as clsParamBool;
                if ((deviceData != null) && deviceData.Value)
                {
                    this._cterminator++;
                    this._terminator.Add(obj);
                }
                if (countsAsMaster)
                {
                    this._cmaster++;
                    this._master.Add(obj);
                }
                // DART junction boxes whose DeviceID starts with "TerminalBlock" are not counted.
                if (obj.Device.Type == enumDeviceType.dtJunctionBox && obj.Device.IsDartDevice() && (!obj.Device.DeviceID.StartsWith("TerminalBlock")))
                {
                    this._cDartSP++;
                    this._dartSP.Add(obj);
                }
                if (obj.Device.Type == enumDeviceType.dtFieldBusBarrier)
                {
                    this._cfiba++;
                    this._fiba.Add(obj);
                }
                if (obj.Device.Type == enumDeviceType.dtTerminator)
                {
                    this._cterminator++;
                    this._terminator.Add(obj);
                }
                // Only dtLPBarrier devices reached over a trunk-line cable count toward the limit
                // of 5.
                if ((obj.Device.Type == enumDeviceType.dtLPBarrier) && (obj.Cable != null) && obj.Cable.TrunkLine)
                {
                    this._cLB++;
                    this._lb.Add(obj);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true, whatever the result.
        /// </summary>
        public bool ContinueAfterFail
        {
            get
            {
                return true;
            }
        }

        public string Description
        {
            get
            {
				return null;
            }
        }

        public enumCheckerResult Result
        {
            get
            {
                return this._chkResult;
            }
        }

        public string RtfReport
        {
            get
            {
                return null;
            }
        }
    }
}
