/*
 * Checks a segment tree against configured limits and attaches error descriptors to the devices
 * and cables that break them. A first walk over every object counts communication members and sums
 * cable length, trunk length and worst trunk resistance. CheckIt then flags too many members, too
 * much total cable, too long a DART trunk, and splice and placement problems at the root. A second
 * walk climbs from each end device toward the root to check protection nesting, nested branches
 * and spur lengths. Initialize must run before each CheckIt, since CheckIt drops the root when
 * done. Initialize does not reset the running counters, so they start from zero only on a new
 * instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using SegPlan.Data;

namespace SegPlan.Checker
{
    public sealed class clsCableLengthCheck : ICheckerClass
    {
        public bool ContinueAfterFail
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the root and all limits from the configuration. The unit text comes from
        /// CableLengthMax alone and is appended to every length printed in help texts, including
        /// the splice and spur limits.
        /// </summary>
        public void Initialize(clsCheckerData CheckerData)
        {
            _root = CheckerData.RootObject;
            // If the configured value has a fraction, the int cast drops it.
            _CommMembersMax = (int) CheckerData.CheckerConfigData.CommMembersMax.Value;
            _CableLengthMax = CheckerData.CheckerConfigData.CableLengthMax.ValueScaled;
            _LengthUnit = CheckerData.CheckerConfigData.CableLengthMax.Unit;
            _SubSpurLengthMax = CheckerData.CheckerConfigData.SubSpurLengthMax.ValueScaled;
            _SpliceLengthMax = CheckerData.CheckerConfigData.SpliceLengthMax.ValueScaled;
            _SubSpurLengthDelta = CheckerData.CheckerConfigData.SubSpurLengthDelta.ValueScaled;
            _SpurLengthTable = CheckerData.CheckerConfigData.SpurLengthTable;
            _dartTrunkLengthTable = CheckerData.CheckerConfigData.DartTrunkLengthTable;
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
                return _chkResult;
            }
        }

        /// <summary>
        /// Runs every check and returns crOK or crFailed. With no root it skips all checks and
        /// reports whatever _result an earlier run left, which is false on a new instance.
        /// </summary>
        public enumCheckerResult CheckIt()
        {
            if (_root != null)
            {
                // First pass: GetCommMembersCount visits every object and fills the member count,
                // total cable length, trunk length, worst trunk resistance and the count of
                // protecting DART boxes used below.
                _root.IterateThroughAllSubObjects(GetCommMembersCount, null);

                // handheld tool
                if (_handheldConnected)
                {
                    // A connected handheld tool counts as one more member, so 31 devices plus the
                    // tool give 32.
                    _commMembers++;
                }

                // Starts the pass/fail state for the limit checks below, and each failing check
                // clears it.
                _result = true;
                if (_commMembers > _CommMembersMax)
                {
                    // One descriptor is built, prefixed and formatted with the limit, and
                    // SetCommMemberError attaches that same instance to every communication
                    // member.
                    _commMembersError = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errTooManyCommMembers"]);
                    _commMembersError.Description.Text = _checkerPrefix + _commMembersError.Description.Text;
                    _commMembersError.Description.Help = string.Format(_commMembersError.Description.Help, _CommMembersMax);
                    _root.IterateThroughAllSubObjects(SetCommMemberError, null);
                    _result = false;
                }
                // _maxLength is the sum of all cable lengths, with a redundant master's cable
                // counted twice, not the longest single cable.
                if (_maxLength > _CableLengthMax)
                {
                    // As with the member error, one shared instance is attached to every cable in
                    // the tree.
                    _commCableToLong = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errMaxCableLength"]);
                    _commCableToLong.Description.Text = _checkerPrefix + _commCableToLong.Description.Text; 
                    _commCableToLong.Description.Help = string.Format(_commCableToLong.Description.Help, _CableLengthMax + _LengthUnit);
                    _root.IterateThroughAllSubObjects(SetCableLengthError, null);
                    _result = false;
                }
                // For DART roots the limit for the summed trunk length comes from a table. Each
                // row's first column is a resistance threshold, and the other columns are length
                // limits chosen by the number of protecting DART junction boxes.
                if (_root.Device.IsDartDevice())
                {
                    // check worst trunk cable resistance and length against ProfiDart-Fiber (dt_fiba) value
                    double maxTrunkCableLengthForFiber = _CableLengthMax;
                    // Every row whose threshold lies below the worst trunk resistance overwrites
                    // the limit, so the last such row wins. If no threshold is exceeded, the total
                    // cable limit applies.
                    for (int currFiberCol = 0; currFiberCol < _dartTrunkLengthTable.GetLength(0); currFiberCol++)
                    {
                        if (_trunkCableWorstResistance > _dartTrunkLengthTable[currFiberCol, 0])
                        {
                            // The column is clamped to 1 through width − 1, which keeps the
                            // threshold column out. With _cDartFiba 0 the column is 1; with 5 in a
                            // four-column table it is 3.
                            int tableColIndex = Math.Max(_cDartFiba, 1);
                            tableColIndex = Math.Min(tableColIndex, _dartTrunkLengthTable.GetLength(1) - 1);
                            maxTrunkCableLengthForFiber = _dartTrunkLengthTable[currFiberCol, tableColIndex];
                        }
                    }
                    if (_trunkLength > maxTrunkCableLengthForFiber)
                    {
                        // SetTrunkCableLengthError attaches this error only to trunk-line cables.
                        _commTrunkCableToLong = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errDartTrunkMaxCableLength"]);

                        _commTrunkCableToLong.Description.Help = string.Format(_commTrunkCableToLong.Description.Help, maxTrunkCableLengthForFiber + _LengthUnit);
                        _root.IterateThroughAllSubObjects(SetTrunkCableLengthError, maxTrunkCableLengthForFiber);
                    }
                }
                // The root-level splice and placement checks run only when the member-count and
                // total-length checks passed.
                if (_result == true)
                {
                    // Each root output that leaves through a spur connector must stay within the
                    // splice limit, and it is allowed only when the root has a single output.
                    foreach (clsCheckObj item in _root.Outs)
                    {
                        if (item.InputConnector.IsSpurOut())
                        {
                            if (item.Cable.LengthValue > _SpliceLengthMax)
                            {
                                clsXmlErrorDesc cableError = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errSpliceLength"]);
                                cableError.Description.Help = string.Format(cableError.Description.Help, _SpliceLengthMax + _LengthUnit);
                                cableError.Description.Text = _checkerPrefix + cableError.Description.Text;
                                item.Cable.Errors.Add(cableError);
                                _result = false;
                            }
                            // This is tested once per spur output, so with three outputs of which
                            // two are spurs, both spur cables get errPowerSupplyPlacement.
                            if (_root.Outs.Count > 1)
                            {
                                clsXmlErrorDesc error = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errPowerSupplyPlacement"]);
                                error.Description.Text = _checkerPrefix + error.Description.Text;
                                item.Cable.Errors.Add(error);
                                _result = false;
                            }
                        }
                    }
                }
                if (_result == true)
                {
                    // Picks the spur limit for the member count. The loop stops at the first point
                    // whose X exceeds the count, so the points must be in ascending X order. For
                    // example, points (1, 100) and (10, 50) give 100 for 5 members and 50 for 12.
                    // If the first X already exceeds the count, _SpurLengthMax keeps its previous
                    // value.
                    foreach (PointF point in _SpurLengthTable)
                    {
                        if (_commMembers >= point.X)
                            _SpurLengthMax = point.Y;
                        else
                            break;
                    }

                    // For DART roots, spurs at a host power supply connector whose cable exceeds
                    // the splice limit are collected. One such spur is tolerated; with two or
                    // more, every one gets errDartHostSpurLength on its device.
                    if (_root.Device.IsDartDevice())
                    {
                        ArrayList hostSpurPowerSupplies = new ArrayList();
                        foreach (clsCheckObj spur in _root.Spurs)
                        {
                            if (spur.ConnectorAtInputDevice.ConnectorType == enumConnectorType.MHostPowerSupply || spur.ConnectorAtInputDevice.ConnectorType == enumConnectorType.HostPowerSupply)
                            {
                                if (spur.Cable.LengthValue > _SpliceLengthMax)      // spur cable to power supply is longer that the 'normal' spur splice length
                                {
                                    hostSpurPowerSupplies.Add(spur);    // add power supply to list of devices with too long spur cable
                                }
                            }
                        }
                        // create error, since there are 2 or more host power supply devices with too long spur cable 
                        if (hostSpurPowerSupplies.Count > 1)
                        {
                            foreach (clsCheckObj powerSupply in hostSpurPowerSupplies)
                            {
                                clsXmlErrorDesc cableError = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errDartHostSpurLength"]);
                                cableError.Description.Text = _checkerPrefix + cableError.Description.Text;
                                powerSupply.Device.Errors.Add(cableError);
                            }
                        }
                    }

                    // Clears the per-box spur limits cached by CheckBottomUp, so each box's limit
                    // is computed once per run.
                    _maxSpurLengthHash.Clear();
                    // Second pass: CheckBottomUp acts only at end devices and climbs from each one
                    // toward the root.
                    _root.IterateThroughAllSubObjects(CheckBottomUp, null);
                }
                // Without a root, later CheckIt calls skip every check until Initialize supplies
                // one again.
                _root = null;
            }
            _chkResult = _result ? enumCheckerResult.crOK : enumCheckerResult.crFailed;
            return _chkResult;
        }

        public string RtfReport
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Sets the prefix for error texts and counts a handheld tool as an extra member. Both stay
        /// set for any later CheckIt on this instance.
        /// </summary>
        public enumCheckerResult CheckItWithHandheldConnected(string checkerPrefix)
        {
            _checkerPrefix = checkerPrefix;
            _handheldConnected = true;
            return CheckIt();
        }
            
        /// <summary>
        /// Adds one object's share to the running totals. A type B cable is accepted only on a
        /// master or unknown device fed directly from a power supply or junction box, or on a
        /// junction box fed directly from a power supply. Anywhere else it gets errWrongCableTypeB.
        /// </summary>
        private bool GetCommMembersCount(clsCheckObj obj, object wData)
        {
            bool jcheck = false;
            if (obj.In != null)
            {
                if (obj.Device.Type == enumDeviceType.dtMaster || obj.Device.Type == enumDeviceType.dtUnknown)
                {
                    jcheck = obj.In.Device.Type == enumDeviceType.dtPowerSupply || obj.In.Device.Type == enumDeviceType.dtJunctionBox;
                }
                else
                {
                    if (obj.Device.Type == enumDeviceType.dtJunctionBox)
                    {
                        jcheck = obj.In.Device.Type == enumDeviceType.dtPowerSupply;
                    }
                }
            }
            if (obj.Cable != null)
            {
                if (jcheck == false)
                {
                    if (obj.Cable.CableMainType == enumCableMainType.TypeB)
                    {
                        _result = false;
                        obj.Cable.Errors.Add(clsGlobals.ErrorDescs["errWrongCableTypeB"]);
                    }
                }

                if (obj.Device.Type == enumDeviceType.dtMaster)
                {
                    clsDevMaster master = (clsDevMaster)obj.Device;
                    // For a redundant connection the cable length is counted twice, because it is
                    // added again below.
                    if (master.RedundantConnectionFlag)
                    {
                        _maxLength += obj.Cable.LengthValue;
                    }
                    // A redundant master adds one member on top of whatever the IsCommMember test
                    // below adds for it.
                    if (master.Redundant)
                        _commMembers += 1;
                }
                // Counts protecting DART junction boxes; CheckIt uses this count to pick the trunk
                // table column.
                if (obj.Device.Type == enumDeviceType.dtJunctionBox && obj.Device.IsDartDevice() && obj.Device.IsProtecting())
                    _cDartFiba += 1;

                // Only trunk-line cables enter the trunk length sum and the highest line
                // resistance.
                if (obj.Cable.TrunkLine)
                {
                    _trunkLength += obj.Cable.LengthValue;
                    _trunkCableWorstResistance = Math.Max(_trunkCableWorstResistance, obj.Cable.LineResistanceValue);
                }
                
                _maxLength += obj.Cable.LengthValue;
            }

            // Power supplies count only through their integrated master: one member for it and a
            // second if that master is also redundant. IsCommMember is not consulted for them.
            if (obj.Device is clsDevPowerSupply)
            {
                clsDevPowerSupply power = obj.Device as clsDevPowerSupply;
                if (power.IntegratedMaster.Value == true)
                    _commMembers += 1;
                if (power.IntegratedMaster.Value == true && power.RedundantMaster == true)
                    _commMembers += 1;
            }
            else if (obj.Device.IsCommMember())
            {
                _commMembers += 1;
            }
            return true;
        }

        /// <summary>
        /// Like the two setters below, this attaches one shared descriptor to each matching object
        /// and returns true for every object.
        /// </summary>
        private bool SetCommMemberError(clsCheckObj obj, object wData)
        {
            if (obj.Device.IsCommMember())
            {
                obj.Device.Errors.Add(_commMembersError);
            }
            return true;
        }

        private bool SetCableLengthError(clsCheckObj obj, object wData)
        {
            if (obj.Cable != null)
            {
                obj.Cable.Errors.Add(_commCableToLong);
            }
            return true;
        }

        /// <summary>
        /// Only cables flagged as trunk lines receive the shared trunk error.
        /// </summary>
        private bool SetTrunkCableLengthError(clsCheckObj obj, object wData)
        {
            if (obj.Cable != null && obj.Cable.TrunkLine)
            {
                obj.Cable.Errors.Add(_commTrunkCableToLong);
            }
            return true;
        }

        /// <summary>
        /// For an end device, follows the In chain to the root while tracking state along the path.
        /// That state covers whether a protecting device was already passed, non-trunk boxes
        /// reached through spur outputs, the length of the current cable run between boxes, and the
        /// non-trunk cables walked so far. Returns false right after a protection or nesting error,
        /// and true otherwise, including for objects that are not end devices.
        /// </summary>
        private bool CheckBottomUp(clsCheckObj obj, object wData)
        {
            if (obj.Device.IsEndDevice())
            {
                clsCheckObj walk = obj;
                bool isProtecting = false;
                ArrayList nestedTrunkJBs = new ArrayList();
                ArrayList panicArray = new ArrayList();
                double lengthSegment = 0;
                bool isSegmentTooLong = false;
                double maxSpurLength = this._SpurLengthMax;

                for (; walk != null; walk = walk.In)
                {
                    // Protection nesting is judged only for steps hanging at a non-trunk
                    // connector. A step at a trunk output, or with no input connector, leaves
                    // isProtecting unchanged.
                    if (!(walk.ConnectorAtInputDevice == null || walk.ConnectorAtInputDevice.IsTruncOut()))
                    {
                        if (walk.Device.IsProtecting())
                        {
                            // Meeting a second protecting device above one already passed is an
                            // error: a barrier gets errFBBAtProtSpur and a junction box gets
                            // errSegProtAtProtSpur.
                            if (isProtecting)
                            {
                                if (walk.Device.Type == enumDeviceType.dtFieldBusBarrier)
                                {
                                    // kein Barriere auf geschützter Spur
                                    clsXmlErrorDesc error = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errFBBAtProtSpur"]);
                                    error.Description.Text = _checkerPrefix + error.Description.Text;
                                    walk.Device.Errors.Add(error);
                                    _result = false;
                                }
                                if (walk.Device.Type == enumDeviceType.dtJunctionBox)
                                {
                                    // //  ProfiDart-Spur darf nur eimal isoliert werden
                                    clsXmlErrorDesc error = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errSegProtAtProtSpur"]);
                                    error.Description.Text = _checkerPrefix + error.Description.Text;
                                    walk.Device.Errors.Add(error);
                                    _result = false;
                                }
                                // This also returns false when an earlier spur or splice length
                                // error in this pass has already cleared _result.
                                if (!_result) return false;
                            }
                        }
                        isProtecting |= walk.Device.IsProtecting();
                    }
                    //
                    // we support only one JB in an explosive Spur
                    // Problem begins with fieldbus barriers !!
                    //

                    if (walk.Device.IsProtecting())
                    {
                        // Any barrier or junction box anywhere below a protecting device's spurs
                        // is an error. _jbs is shared scratch, cleared here, and FindJBs adds each
                        // device to it once.
                        _jbs.Clear();
                        foreach (clsCheckObj spurs in walk.Spurs)
                        {
                            spurs.IterateThroughAllSubObjects(this.FindJBs, null);
                        }
                        foreach (clsStdDevice jb in _jbs)
                        {
                            clsXmlErrorDesc error = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errJBAtProtSpur"]);
                            if (jb.IsDartDevice())
                            {
                                //  ProfiDart-Spur darf nur eimal isoliert werden
                                error = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errSegProtAtProtSpur"]);
                            }
                            error.Description.Text = _checkerPrefix + error.Description.Text;
                            jb.Errors.Add(error);
                            _result = false;
                        }
                        if (!_result) return false;
                    }

                    // panicArray collects non-trunk boxes reached through spur outputs while
                    // climbing, and a trunk step reached through a spur output empties it. Two
                    // such boxes with no trunk between them mark a nested branch.
                    if (walk.ConnectorAtInputDevice != null && walk.ConnectorAtInputDevice.IsSpurOut())
                    {
                        if (!IsTrunk(walk))
                        {
                            if (walk.Device is clsDevJunctionBox || walk.Device is clsDevFieldBusBarrier)
                                panicArray.Add(walk.Device);
                        }
                        else
                            panicArray.Clear();
                    }
                    if (panicArray.Count > 1)
                    {
                        clsXmlErrorDesc error = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errNestedTrunkBranch"]);
                        error.Description.Text = _checkerPrefix + error.Description.Text;
                        foreach (clsStdDevice dev in panicArray)
                        {
                            dev.Errors.Add(error);
                            _result = false;
                        }
                        if (!_result) return false;
                    }


                    // Only non-trunk steps take part in run length accounting; trunk steps add
                    // neither length nor cables.
                    if (!IsTrunk(walk))
                    {
                        if (walk.Device is clsDevJunctionBox || walk.Device is clsDevFieldBusBarrier)
                        {
                            // Reaching a box closes the run below it. That run is remembered if it
                            // exceeded the splice limit, and counting restarts with the box's own
                            // cable.
                            isSegmentTooLong |= (lengthSegment > _SpliceLengthMax);
                            lengthSegment = 0;
                            // Each box's limit is computed once per pass and cached, because every
                            // end device below the box reaches it again.
                            if (!_maxSpurLengthHash.ContainsKey(walk))
                            {
                                _spurCommCount = 0;
                                walk.IterateThroughAllSubObjects(CountSpurCommDevices, null);
                                // handheld tool
                                if (_handheldConnected)
                                {
                                    _spurCommCount++;
                                }
                                if (_spurCommCount > 0)
                                {
                                    // With SubSpurLengthMax 120 and delta 30: 1 member gives 120,
                                    // 3 give 120 − 2·30 = 60, and 6 are capped at 4, giving 30.
                                    // The table limit then caps the result. With zero members, the
                                    // limit carried up this path is kept before that cap.
                                    maxSpurLength = _SubSpurLengthMax - (Math.Min(_spurCommCount, 4) - 1) * _SubSpurLengthDelta;
                                }
                                maxSpurLength = Math.Min(this._SpurLengthMax, maxSpurLength);
                                _maxSpurLengthHash[walk] = maxSpurLength;
                            }
                            else
                            {
                                maxSpurLength = _maxSpurLengthHash[walk];
                            }
                        }
                        if (walk.Cable != null)
                        {
                            lengthSegment += walk.Cable.LengthValue;
                            // The list holds every non-trunk cable on the path so far, not only
                            // the current run, so the errors below reach all of them.
                            nestedTrunkJBs.Add(walk.Cable);
                        }
                    }
                    // Once any run exceeded the splice limit, the current run is judged against
                    // that limit; otherwise it is judged against the limit of the last box passed.
                    // Only cables with no errors yet are tagged, so each cable keeps the first
                    // error it received.
                    if (isSegmentTooLong == true && lengthSegment > _SpliceLengthMax)
                    {
                        clsXmlErrorDesc error = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errSpliceLength"]);
                        error.Description.Text = _checkerPrefix + error.Description.Text;
                        error.Description.Help = string.Format(error.Description.Help, _SpliceLengthMax + _LengthUnit);

                        foreach (clsDevCable cable in nestedTrunkJBs)
                        {
                            if (cable.Errors.Count == 0)
                                cable.Errors.Add(error);
                        }
                        _result = false;
                    }
                    else if (lengthSegment > maxSpurLength)
                    {
                        clsXmlErrorDesc error = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errSpurLength"]);
                        error.Description.Text = _checkerPrefix + error.Description.Text;

                        error.Description.Help = string.Format(error.Description.Help, maxSpurLength + _LengthUnit);
                        foreach (clsDevCable cable in nestedTrunkJBs)
                        {
                            if (cable.Errors.Count == 0)
                                cable.Errors.Add(error);
                        }
                        _result = false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Counts members below a box by rules that differ from the first pass. A redundant master,
        /// or a power supply with an integrated master, each add one on top of the IsCommMember
        /// test. A redundant integrated master adds nothing more here.
        /// </summary>
        private bool CountSpurCommDevices(clsCheckObj obj, object wData)
        {
            if (obj.Device.IsCommMember())
            {
                _spurCommCount++;
            }
            if (obj.Device is clsDevMaster && (obj.Device as clsDevMaster).Redundant)
            {
                _spurCommCount++;
            }
            if (obj.Device is clsDevPowerSupply && (obj.Device as clsDevPowerSupply).IntegratedMaster.Value)
            {
                _spurCommCount++;
            }
            return true;
        }

        /// <summary>
        /// Collects each barrier or junction box below a protecting device only once, however many
        /// paths reach it.
        /// </summary>
        private bool FindJBs(clsCheckObj obj, object wData)
        {
            if (obj.Device is clsDevFieldBusBarrier || obj.Device is clsDevJunctionBox)
            {
                if (!_jbs.Contains(obj.Device))
                    _jbs.Add(obj.Device);
            }
            return true;
        }

        /// <summary>
        /// A step counts as trunk when its barrier, junction box or power supply has the terminator
        /// set, or when its cable is a trunk line. Any other device depends on the cable flag
        /// alone.
        /// </summary>
        public static bool IsTrunk(clsCheckObj obj)
        {
            bool trunk = false;
            if (obj.Device is clsDevFieldBusBarrier)
            {
                trunk = (obj.Device as clsDevFieldBusBarrier).Terminator.Value;
            }
            else if (obj.Device is clsDevJunctionBox)
            {
                trunk = (obj.Device as clsDevJunctionBox).Terminator.Value;
            }
            else if (obj.Device is clsDevPowerSupply)
            {
                trunk = (obj.Device as clsDevPowerSupply).Terminator.Value;
            }
            if (obj.Cable != null)
            {
                trunk |= obj.Cable.TrunkLine;
            }
            return trunk;
        }


        #region private field

        private clsCheckObj _root;
        private string _checkerPrefix = string.Empty;
        private bool _result;
        private enumCheckerResult _chkResult;
        private int _commMembers;
        /// <summary>
        /// Holds the sum of all counted cable lengths.
        /// </summary>
        private double _maxLength;
        private double _SpurLengthMax;
        private double _trunkLength;
        private double _trunkCableWorstResistance;
        private bool _handheldConnected;
        private int _spurCommCount;

        private clsPointFLine _SpurLengthTable;
        private readonly ArrayList _jbs = new ArrayList();
        private double[,] _dartTrunkLengthTable;
        /// <summary>
        /// Number of protecting DART junction boxes, used as the trunk table column before
        /// clamping.
        /// </summary>
        private int _cDartFiba;

        /// <summary>
        /// Spur limit per box, keyed by the box's check object and cleared at the start of each
        /// bottom-up pass.
        /// </summary>
        private readonly Dictionary<clsCheckObj, double> _maxSpurLengthHash = new Dictionary<clsCheckObj, double>();

        private clsXmlErrorDesc _commMembersError;
        private clsXmlErrorDesc _commCableToLong;
        private clsXmlErrorDesc _commTrunkCableToLong;

        /// <summary>
        /// These defaults apply only until Initialize overwrites them with configured values.
        /// </summary>
        private int _CommMembersMax = 32;
        private double _CableLengthMax = 1900;
        private string _LengthUnit = "m";
        private double _SubSpurLengthMax = 120;
        private double _SpliceLengthMax = 1;
        private double _SubSpurLengthDelta = 30;

        #endregion
    }
}
