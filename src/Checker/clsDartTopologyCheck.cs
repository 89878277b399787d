/*
 * Checks the cable and device layout below a Dart power supply and attaches error descriptions to
 * the cables and devices that break a rule. CheckIt walks every sub-object of the root with
 * iteratorHandler. Each object with a cable gets a resistance check. Each leaf (no outputs, no
 * spurs) starts a walk up the In chain to the root that counts barriers, end devices and splice
 * length. Initialize must run first to set the root and limits; _result collects failures from all
 * handler calls, and allLPs is shared by every leaf walk.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using SegPlan.Data;

namespace SegPlan.Checker {
    public class clsDartTopologyCheck : ICheckerClass {
        //General settings
       clsCheckObj _root;
        bool _result;
        enumCheckerResult _chkResult;
        double _dartTrunkResMin;
        double _dartTrunkResMax;
        private double _spliceLengthMax;
        public bool ContinueAfterFail { get { return false; } }

        /// <summary>
        /// Copies the root object and the limits from the configuration. The splice maximum is
        /// taken scaled, and the length unit comes from the maximum cable length setting; it is
        /// used only in the splice error text.
        /// </summary>
        public void Initialize(clsCheckerData CheckerData) {
            _root = CheckerData.RootObject;
            _dartTrunkResMin = CheckerData.CheckerConfigData.DartTrunkResistanceMin;
            _dartTrunkResMax = CheckerData.CheckerConfigData.DartTrunkResistanceMax;
            _spliceLengthMax = CheckerData.CheckerConfigData.SpliceLengthMax.ValueScaled;
            _lengthUnit = CheckerData.CheckerConfigData.CableLengthMax.Unit;
        }

        public string Description { get { return null; } }

        public enumCheckerResult Result { get { return _chkResult ; } }

        /// <summary>
        /// Maps each barrier seen on any leaf walk to true while no spur-protector junction box
        /// lies between it and the root. Every walk through a device follows the same In chain, so
        /// a barrier below such a box always ends up false.
        /// </summary>
        readonly Hashtable allLPs = new Hashtable();
        private string _lengthUnit = "m";


        /// <summary>
        /// Runs only when the root device is a Dart power supply; otherwise it reports success
        /// without checking. _root is cleared after the walk, so a second call without a new
        /// Initialize takes the early success path.
        /// </summary>
        public enumCheckerResult CheckIt() {
            if (_root != null && _root.Device is clsDevPowerSupply) {
                clsDevPowerSupply deviceAtTop = _root.Device as clsDevPowerSupply;
                if (deviceAtTop.IsDartDevice()) {
                    _result = true;
                    _root.IterateThroughAllSubObjects(iteratorHandler, null);
                    _root = null;
                    _chkResult = _result? enumCheckerResult.crSuccess : enumCheckerResult.crError;
                    return _chkResult;
                }
            }
            return enumCheckerResult.crSuccess;
        }


        public string RtfReport { get { return null; } }

        /// <summary>
        /// Called once per sub-object and always returns true. The resistance limits are inclusive:
        /// a value equal to the minimum or maximum passes. The help text gets both limits
        /// multiplied by 1000.
        /// </summary>
        bool iteratorHandler(clsCheckObj obj, object wData) {
            if (obj.Cable != null) {
                if (obj.Cable.TrunkLine) {
                    if (obj.Cable.LineResistanceValue > _dartTrunkResMax ||
                        obj.Cable.LineResistanceValue < _dartTrunkResMin) {
                        clsXmlErrorDesc errDesc = new clsXmlErrorDesc(
                            clsGlobals.ErrorDescs["errDartWrongCable"]);
                        errDesc.Description.Help = string.Format(errDesc.Description.Help, _dartTrunkResMin*1000, _dartTrunkResMax* 1000);
                        obj.Cable.Errors.Add(errDesc);
                        _result = false;
                    }
                }                    
                // Only a leaf starts a branch walk, so an object on the way to the root is visited
                // once per leaf below it and can collect the same error more than once.
                if (obj.Outs.Count == 0 && obj.Spurs.Count == 0) {
                    // Becomes true at the first spur-protector junction box on the walk. Only then
                    // is LSMs cleared, so barriers below that box do not count toward the limit of
                    // two.
                    bool nTrunkStart = false;                    
                    List<clsStdDevice> LSMs = new List<clsStdDevice>();
                    List<clsStdDevice> FDs = new List<clsStdDevice>();
                    List<clsDevCable> cables = new List<clsDevCable>();
                    // check branch                    
                    clsCheckObj checkObj = obj;
                    clsCheckObj lastObj = null ;
                    // NaN means no non-trunk junction box has been reached yet; cable lengths are
                    // summed only from that box upward.
                    double spliceLength = Double.NaN;
                    while (checkObj != null && checkObj.Device != null) {
                        // check junction box connection
                        if (checkObj.Device is clsDevJunctionBox && lastObj != null) {
                            // The previous, lower object's connector at its input device tells how
                            // the branch enters this box.
                            if (lastObj.ConnectorAtInputDevice.ConnectorType == enumConnectorType.SpurSegmentProtector) {
                                // new spur but don't change count of LSMs, will be changed by the LSMs the follow                              
                                foreach (clsStdDevice device in LSMs) {
                                    // Barriers already passed lie below a spur protector, so they
                                    // drop out of the count of five.
                                    allLPs[device] = false;
                                } // foreach
                                if (!nTrunkStart) { // we have a new started trunk, clear all devices aside trunk line power supplies
                                    nTrunkStart = true;
                                    LSMs.Clear();                                    
                                } // if
                                // End devices below a spur protector are not reported.
                                FDs.Clear();
                                
                            } // if
                        } // if                        
                        // check cables that are not part of the trunk: splice length and resistance
                        if (!clsCableLengthCheck.IsTrunk(checkObj)) {
                            // Example: the walk reaches a non-trunk junction box whose cable is 30
                            // long, then a non-trunk object whose cable is 50 long. spliceLength
                            // goes 0, 30, 80, and both cables are kept in case the error must be
                            // attached.
                            if (checkObj.Device is clsDevJunctionBox && Double.IsNaN(spliceLength)) {
                                spliceLength = 0.0;
                                cables.Clear();
                            } // if
                            if (!Double.IsNaN(spliceLength) && checkObj.Cable != null && !checkObj.Cable.TrunkLine) {
                                spliceLength += checkObj.Cable.LengthValue;
                                cables.Add(checkObj.Cable);
                                // check resistance
                                if (checkObj.Cable.LineResistanceValue > _dartTrunkResMax ||
                                    checkObj.Cable.LineResistanceValue < _dartTrunkResMin) {
                                    clsXmlErrorDesc errDesc = new clsXmlErrorDesc(
                                        clsGlobals.ErrorDescs["errDartWrongCable"]);
                                    errDesc.Description.Help =
                                        string.Format(errDesc.Description.Help, _dartTrunkResMin*1000,
                                                      _dartTrunkResMax*1000);
                                    checkObj.Cable.Errors.Add(errDesc);
                                    _result = false;
                                } // if
                            }
                        } // if
                        // check new trunk (a power supply connected at a host power supply connector)
                        if (checkObj.Device is clsDevPowerSupply 
                             && lastObj!=null
                             && lastObj.ConnectorAtInputDevice.ConnectorType == enumConnectorType.HostPowerSupply) {
                            // A power supply fed from a host power supply connector starts a new
                            // trunk, so end devices below it are not reported.
                            FDs.Clear();
                            
                        } // if


                        // if LSM, than count here                       
                        if (checkObj.Device is clsDevLPBarrier) {
                            // Set to true on every visit; a spur-protector box passed later in the
                            // same walk sets it back to false.
                            allLPs[checkObj.Device] = true;
                            LSMs.Add(checkObj.Device);
                        } // if
                        // if FD, than count here
                        if (checkObj.Device is clsDevEndDevice) {                            
                            FDs.Add(checkObj.Device);                           
                        } // if                        

                        // Checked at every step, so once more than two barriers are collected,
                        // each further step adds the error to all of them again.
                        if (LSMs.Count > 2) {
                            clsXmlErrorDesc errDesc = new clsXmlErrorDesc(
                                clsGlobals.ErrorDescs["errDartWrongLBPos"]);
                            errDesc.Description.Help = string.Format(errDesc.Description.Help, 2);
                            foreach (clsStdDevice device in LSMs) {
                                device.Errors.Add(errDesc);
                            }
                            _result = false;
                        } // if
                        lastObj = checkObj;
                        checkObj = checkObj.In;
                    } // while
                    // What is left are end devices between the root and the highest spur-protector
                    // box or host-fed power supply on this walk, or every end device on the walk
                    // if there is none.
                    if (FDs.Count > 0) {
                        clsXmlErrorDesc errDesc = new clsXmlErrorDesc(
                            clsGlobals.ErrorDescs["errDartWrongFDPos"]);                        
                        foreach (clsStdDevice device in FDs) {
                            device.Errors.Add(errDesc);
                        }
                        _result = false;
                    }                      
                    // Counts barriers still marked true across all walks so far, not only this
                    // branch.
                    int count = 0;
                    foreach (bool lp in allLPs.Values) {
                        if (lp)
                            count++;
                    }

                    if (count > 5) {
                        clsXmlErrorDesc errDesc = new clsXmlErrorDesc(
                            clsGlobals.ErrorDescs["errTooManyDartLBs"]);
                        errDesc.Description.Help = string.Format(errDesc.Description.Help, 5);
                        foreach (clsStdDevice device in allLPs.Keys) {
                            if ((bool)allLPs[device]) {
                                device.Errors.Add(errDesc);
                            }
                        }
                        _result = false;
                    } // if

                    // A branch without a junction box keeps NaN, and NaN > max is false. This
                    // error is attached to the cables and marks the check as failed.
                    if (spliceLength > _spliceLengthMax) {
                        clsXmlErrorDesc errDesc = new clsXmlErrorDesc(
                            clsGlobals.ErrorDescs["errSpliceLength"]);
                        // Limit and unit are joined into one string, so a maximum of 100 with unit
                        // "m" gives "100m".
                        errDesc.Description.Help = string.Format(errDesc.Description.Help, _spliceLengthMax + _lengthUnit);
                        foreach (clsDevCable cable in cables) {
                            cable.Errors.Add(errDesc);
                        }
                        _result = false;
                    }
                } // if                
            } // if
            return true;
        }
    } // class
}
