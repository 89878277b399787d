/*
 * Runs the power-distribution check in two stages and renders its outcome as an RTF table.
 * Initialize builds a "must" and an "is" sub-checker from the same checker data. CheckIt runs the
 * must stage, and only if that succeeds runs the is stage and builds the report. The report walks
 * the segment tree from the root object, writing one line per device and one per outgoing cable,
 * then the device errors, then a summary with the lowest supply voltage and optional verbose
 * analysis text. Both sub-checkers and the root are dropped after one run, so a further CheckIt
 * needs a new Initialize.
 */
using System;
using SegPlan.Data;
using SegPlan.Document;

namespace SegPlan.Checker
{
    /// <summary>
    /// Collects check instructions and data from architecture and performs checking algorithm.
    /// </summary>
    public sealed class clsPowerDistCheck : ICheckerClass
    {

        #region variables

        /// <summary>
        /// CheckObj checker has to perform
        /// </summary>
        private clsPowerDistCheckMust _chkPowerDistMust;
        /// <summary>
        /// Second-stage checker; its FBDetected, Cycles and DeltaCurrent values feed the exactness
        /// note in the report.
        /// </summary>
        private clsPowerDistCheckIs _chkPowerDistIs;
        private clsCheckObj _root;
        private clsCheckerData _checkerData;
        private enumCheckerResult _chkResult;

        /// <summary>
        /// Set once the power supply's actual input current exceeds its MinOuputCurrentValue. While
        /// set, every device line gets red current values and a Failed result.
        /// </summary>
        private bool errorCurrent = false;
        /// <summary>
        /// Summary value. It starts as the power supply's effective voltage and is lowered by each
        /// device's calculated voltage as lines are written.
        /// </summary>
        private clsParamDouble _lowestVoltage;

        #endregion

        /// <summary>
        /// Returning false tells the caller not to run further checks after this one fails.
        /// </summary>
        public bool ContinueAfterFail
        {
            get { return false; }
        }

        public void Initialize(clsCheckerData CheckerData)
        {
            _root = CheckerData.RootObject;
            _checkerData = CheckerData;
            _chkPowerDistMust = new clsPowerDistCheckMust();
            _chkPowerDistMust.Initialize(CheckerData);
            _chkPowerDistIs = new clsPowerDistCheckIs();
            _chkPowerDistIs.Initialize(CheckerData);
        }


        public string Description
        {
            get { return Resources.Report.PowerDistributionCheck; }
        }

        public enumCheckerResult Result
        {
            get { return _chkResult; }
        }

        public enumCheckerResult CheckIt()
        {
            // Without a must checker or a root, nothing runs and the previous result is returned.
            // This is the case on a second call, because both fields are cleared below.
            if (_chkPowerDistMust != null && _root != null)
            {
                _chkResult = _chkPowerDistMust.CheckIt();
                if (_chkResult == enumCheckerResult.crSuccess)
                {
                    _chkResult = _chkPowerDistIs.CheckIt();
                    // Called before the sub-checkers are cleared because the report reads
                    // _chkPowerDistIs. It may also set _chkResult to crFailed when any device
                    // carries errors.
                    doCreateCheckerResult();
                }

                // Releasing the sub-checkers and the root makes the object single-use until
                // Initialize is called again.
                _chkPowerDistMust = null;
                _chkPowerDistIs = null;
            }
            _root = null;

            return _chkResult;
        }

        /// <summary>
        /// Report in RTF-format
        /// </summary>
        public string RtfReport
        {
            get { return _rtfReport; }
        }

        /// <summary>
        /// Placeholders replaced in the per-line RTF template: must and actual current, must and
        /// actual voltage, the result, and the text to wrap in red.
        /// </summary>
        const string c_Var_CMust = "$(CMust)";
        const string c_Var_CIs = "$(CIs)";
        const string c_Var_VMust = "$(VMust)";
        const string c_Var_VIs = "$(VIs)";
        const string c_Var_Res = "$(Res)";
        const string c_Var_txtRed = "$(txtRed)";
        const string c_CFormat = "0.0";
        const string c_VFormat = "0.000";
        /// <summary>
        /// Currents are multiplied by this factor before being formatted with c_CFormat, e.g. 0.35
        /// becomes "350.0".
        /// </summary>
        const float c_currFact = 1000F;
        /// <summary>
        /// RTF templates and result texts are read from resources once per instance.
        /// </summary>
        private readonly string _rtfpdLineTempl = Resources.Report.RTF_pdLine;
        private readonly string _rtfRedTempl = Resources.Report.RTF_txtRed;
        private readonly string _rtfFailed = Resources.Report.Failed;
        private readonly string _rtfSuccess = Resources.Report.Success;
        private readonly string _rtfSkipped = Resources.Report.Skipped;

        private string _rtfReport = "";
        /// <summary>
        /// Error lines gathered during the tree walk. They are appended after the table, so all
        /// errors follow all lines.
        /// </summary>
        private string _rtfReportErrors = "";
        /// <summary>
        /// Verbose analysis accumulated per device during the walk; it is printed only in verbose
        /// mode.
        /// </summary>
        private string _verboseText = "";

        /// <summary>
        /// Builds _rtfReport after a successful must stage. It checks the supply's current limit
        /// and seeds the lowest voltage, then writes the table, the errors, the exactness note and
        /// the summary.
        /// </summary>
        private void doCreateCheckerResult()
        {
            _lowestVoltage = new clsParamDouble();
            _lowestVoltage.setUnit("V");

            clsDevPowerSupply devPower = _root.Device as clsDevPowerSupply;
            if (devPower != null)
            {
                clsPowerDistributionData dataP = _root.DeviceData;
                // The help text is formatted with the actual current first and the limit second,
                // both scaled. For example, 0.52 against 0.5 gives "520.0" and "500.0".
                if (dataP.InputCurrentIs > devPower.MinOuputCurrentValue)
                {
                    clsXmlErrorDesc error = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errCurrentToHigh"]);
                    double dVal = devPower.MinOuputCurrentValue * c_currFact;
                    string sVal = dVal.ToString(c_CFormat);
                    double dVal2 = dataP.InputCurrentIs * c_currFact;
                    string sVal2 = dVal2.ToString(c_CFormat);
                    error.Description.Help = string.Format(error.Description.Help, sVal2, sVal);
                    devPower.Errors.Add(error);
                    errorCurrent = true;
                }
                // Effective supply voltage: the input voltage, minus the drop over the series
                // resistance, minus the fixed voltage drop. For example, 24 - 2 × 0.5 - 0.5 =
                // 22.5.
                _lowestVoltage.ValuePlain = dataP.InputVoltageIs - dataP.SeriesResistance * dataP.InputCurrentIs - dataP.VoltageDrop;
            }

            _rtfReport = Resources.Report.RTF_pdHeader.Replace("$(tableHeader)", Description);
            // Reset before the walk because doOutCheckerResult appends to it.
            _rtfReportErrors = "";
            _rtfReport += doCreateCheckerResult(_root, false);
            _rtfReport += _rtfReportErrors;
            // The exactness note appears only when the is stage reports FBDetected. Its delta
            // current is scaled like the other currents but formatted with three decimals.
            if (_chkPowerDistIs != null && _chkPowerDistIs.FBDetected)
            {
                double deltaCurrent = _chkPowerDistIs.DeltaCurrent * c_currFact;
                string exactnessText = Resources.Report.RTF_stdBody;
                exactnessText = exactnessText.Replace("$(stdBody)", Resources.Report.PDCheckerExactness);
                exactnessText = string.Format(exactnessText, _chkPowerDistIs.Cycles, deltaCurrent.ToString(c_VFormat));
                _rtfReport += exactnessText;
            }
            string sTemp = Resources.Report.RTF_tableSubHeader;
            _rtfReport += "\\pard\\par ";
            _rtfReport += sTemp.Replace("$(tableSubHeader)", "Summary:");
            sTemp = Resources.Report.RTF_stdBody;
            sTemp = sTemp.Replace("$(stdBody)", Resources.Report.MinimumVoltageAtDevice);
            sTemp = string.Format(sTemp, _lowestVoltage.ValuePlain.ToString(c_VFormat), _lowestVoltage.Unit);
            _rtfReport += sTemp;
            // The verbose block gets a heading and is written only when verbose mode is on and at
            // least one device contributed text.
            if (clsGlobals.VerboseMode && _verboseText.Length > 0)
            {
                _verboseText = clsReport.RtfFilter("Analyse Information:\r\n") + _verboseText;
                sTemp = Resources.Report.RTF_stdBody;
                sTemp = sTemp.Replace("$(stdBody)", _verboseText);
                _rtfReport += sTemp;
            }
        }

        /// <summary>
        /// Writes one table line for a device and updates its visible calculated current, voltage
        /// and load parameters. It adds a voltage error when the actual voltage is below the must
        /// value and records all of the device's errors. It then appends lines for each outgoing
        /// and spur cable.
        /// </summary>
        private string doOutCheckerResult(clsCheckObj obj, ref bool bSkipped)
        {
            string sRes = string.Empty;
            bool errorDetected = false;
            clsPowerDistributionData data = obj.DeviceData;
            clsPowerDistributionCableData dataC = obj.CableData;

            clsParamDouble calculatedCurrent = null;
            clsParamDouble calculatedVoltage = null;
            clsParamDouble calculatedLoad = null;

            // These parameters are optional; a missing one is simply not updated.
            if (obj.Device.CheckerData != null)
            {
                calculatedCurrent = obj.Device.CheckerData["CalculatedCurrent"] as clsParamDouble;
                calculatedVoltage = obj.Device.CheckerData["CalculatedVoltage"] as clsParamDouble;
                calculatedLoad = obj.Device.CheckerData["CalculatedLoad"] as clsParamDouble;
            }

            string strName = obj.Device.Tag.StrValue;
            // Tags longer than 22 characters are cut to 22 and given a "... " suffix to keep the
            // column narrow.
            if (strName.Length > 22)
            {
                strName = strName.Substring(0, 22);
                strName += "... ";
            }

            string sLine = _rtfpdLineTempl.Replace("$(Tag)", strName);

            // Skipped lines show only the must values, with "-" for the actual ones and the
            // Skipped result.
            if (bSkipped)
            {
                double dVal = data.InputCurrentMust * c_currFact;
                string sVal = dVal.ToString(c_CFormat);
                sLine = sLine.Replace(c_Var_CMust, sVal);
                sLine = sLine.Replace(c_Var_CIs, "-");
                sLine = sLine.Replace(c_Var_VMust, data.InputVoltageMust.ToString(c_VFormat));
                sLine = sLine.Replace(c_Var_VIs, "-");
                sLine = sLine.Replace(c_Var_Res, _rtfSkipped);
            }
            else
            {
                // Do format RTF-line
                double dVal = data.InputCurrentMust * c_currFact;
                string sValM = dVal.ToString(c_CFormat);
                dVal = data.InputCurrentIs * c_currFact;
                string sValI = dVal.ToString(c_CFormat);
                if (calculatedCurrent != null)
                {
                    calculatedCurrent.setIsVisible(true);
                    calculatedCurrent.ValuePlain = dVal;
                }
                // Load is filled in only for power supplies: the scaled current divided by the
                // supply's MinOuputCurrentValue, times the load parameter's scale factor.
                if (calculatedCurrent != null && calculatedLoad != null
                    && obj.Device.Type == enumDeviceType.dtPowerSupply)
                {
                    calculatedLoad.setIsVisible(true);
                    calculatedLoad.ValuePlain = calculatedCurrent.ValueScaled / (obj.Device as clsDevPowerSupply).MinOuputCurrentValue * calculatedLoad.ScaleFactor;
                }
                if (errorCurrent)
                {
                    sValM = _rtfRedTempl.Replace(c_Var_txtRed, sValM);
                    sValI = _rtfRedTempl.Replace(c_Var_txtRed, sValI);
                    errorDetected = true;
                }

                sLine = sLine.Replace(c_Var_CMust, sValM);
                sLine = sLine.Replace(c_Var_CIs, sValI);
                double dValM = data.InputVoltageMust;
                sValM = dValM.ToString(c_VFormat);
                sValI = data.InputVoltageIs.ToString(c_VFormat);
                if (calculatedVoltage != null)
                {
                    calculatedVoltage.setIsVisible(true);

                    // A power supply reports the effective voltage after series resistance and
                    // voltage drop. Any other device reports its input voltage unchanged.
                    if (obj.Device.Type == enumDeviceType.dtPowerSupply)
                    {
                        double EffectiveVoltage = data.InputVoltageIs - data.SeriesResistance * data.InputCurrentIs - data.VoltageDrop;
                        calculatedVoltage.ValuePlain = EffectiveVoltage;
                    }
                    else
                        calculatedVoltage.ValuePlain = data.InputVoltageIs;
                }

                // Example: a must value of 9.000 against an actual 8.750 adds errVoltageToLow with
                // help text "8.750" then "9.000", and paints both values red.
                if (data.InputVoltageMust > data.InputVoltageIs)
                {
                    clsXmlErrorDesc error = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errVoltageToLow"]);
                    error.Description.Help = string.Format(error.Description.Help, sValI, sValM);
                    obj.Device.Errors.Add(error);
                    sValM = _rtfRedTempl.Replace(c_Var_txtRed, sValM);
                    sValI = _rtfRedTempl.Replace(c_Var_txtRed, sValI);
                    errorDetected = true;
                }
                sLine = sLine.Replace(c_Var_VMust, sValM);
                sLine = sLine.Replace(c_Var_VIs, sValI);
                if (errorDetected)
                    sLine = sLine.Replace(c_Var_Res, _rtfRedTempl.Replace(c_Var_txtRed, _rtfFailed));
                else
                    sLine = sLine.Replace(c_Var_Res, _rtfSuccess);

                // The summary's lowest voltage tracks only devices that have a CalculatedVoltage
                // parameter.
                if (calculatedVoltage != null)
                    _lowestVoltage.ValuePlain = Math.Min(_lowestVoltage.ValuePlain, calculatedVoltage.ValuePlain);
            }
            sRes += sLine;

            // Every error on the device turns the overall result to crFailed and adds an error
            // line. This includes errors added by the sub-checkers and by this report.
            clsXmlErrorDescs errors = obj.Device.Errors;
            foreach (clsXmlErrorDesc error in errors)
            {
                _chkResult = enumCheckerResult.crFailed;
                _rtfReportErrors += clsReport.CreateErrorLine(strName, error, "");
            }
            // Cables below a failed or skipped device are written as skipped.
            foreach (clsCheckObj obChild in obj.Outs)
                sRes += doCreateCheckerResultForCable(obChild, bSkipped ? true : errorDetected);
            foreach (clsCheckObj obChild in obj.Spurs)
                sRes += doCreateCheckerResultForCable(obChild, bSkipped ? true : errorDetected);
            // In verbose mode the device's must and is texts are added, each preceded by its
            // cable's text when the device has cable data.
            if (clsGlobals.VerboseMode)
            {
                if (data.VerboseTextMust.Length > 0)
                {
                    _verboseText += clsReport.RtfFilter(strName + " Must:\r\n");
                    if (dataC != null)
                        _verboseText += clsReport.RtfFilter("Cable:\r\n" + dataC.VerboseTextMust);
                    _verboseText += clsReport.RtfFilter("Device:\r\n" + data.VerboseTextMust);
                }
                if (data.VerboseTextIs.Length > 0)
                {
                    _verboseText += clsReport.RtfFilter(strName + " Is:\r\n");
                    if (dataC != null)
                        _verboseText += clsReport.RtfFilter("Cable:\r\n" + dataC.VerboseTextIs);
                    _verboseText += clsReport.RtfFilter("Device:\r\n" + data.VerboseTextIs);
                }
                _verboseText += clsReport.RtfFilter("\r\n");
            }

            return sRes;
        }

        /// <summary>
        /// Creates report line for one segment ...
        /// </summary>
        /// <param name="Obj">segment element ...</param>
        /// <returns>report line ...</returns>
        private string doCreateCheckerResult(clsCheckObj Obj, bool bSkipped)
        {
            // Orders the lines for the whole tree. Root spurs come first. Then, depending on which
            // connectors of the root element are wired, come the chain on the in side, the root
            // itself and the chain on the out side. If neither connector is wired, only the spurs
            // are written.
            bool bLHS = false, bRHS = false;
            string sRes = "";
            foreach (clsCheckObj spur in Obj.Spurs)
                sRes += doOutCheckerResult(spur, ref bSkipped);
            // The segment element tells which connectors are wired; it is looked up in the
            // checked project.
            clsSegElement element = _checkerData.ProjectData.Segment[Obj.Key];
            if (element != null)
            {
                if (element.Device.HasInConnected)
                    bLHS = true;
                if (element.Device.HasOutConnected)
                    bRHS = true;
            }
            if (bLHS)
            {
                // The left chain is written farthest element first, followed by the root.
                sRes += doCheckerDataLeft(Obj, bSkipped, true);
                sRes += doOutCheckerResult(Obj, ref bSkipped);
            }
            if (bLHS && bRHS)
            {
                // Outs[0] was already walked as the left chain, so the right side starts from the
                // second out.
                sRes += doCheckerDataRight(Obj, bSkipped, true, false);
            }
            else if (bRHS)
            {
                // With only the out connector wired, the root comes first, followed by all its
                // outs from index 0.
                sRes += doOutCheckerResult(Obj, ref bSkipped);
                sRes += doCheckerDataRight(Obj, bSkipped, true, true);
            }

            // This must come last: the line writers read DeviceData and CableData, which this call
            // nulls for the whole tree.
            doClearWorkingData(Obj);
            return sRes;
        }

        /// <summary>
        /// Clears working data ...
        /// </summary>
        /// <param name="Obj">checker object data ...</param>
        private static void doClearWorkingData(clsCheckObj Obj)
        {
            Obj.DeviceData = null;
            Obj.CableData = null;

            foreach (clsCheckObj spur in Obj.Spurs)
                doClearWorkingData(spur);
            foreach (clsCheckObj Out in Obj.Outs)
                doClearWorkingData(Out);
        }

        /// <summary>
        /// Follows only Outs[0], recursively, and writes on the way back, so the deepest element
        /// comes first. Each element is followed by its spurs' subtrees. bIgnoreFirstElement
        /// suppresses the starting element, which the caller writes itself.
        /// </summary>
        private string doCheckerDataLeft(clsCheckObj Obj, bool bSkipped, bool bIgnoreFirstElement)
        {
            string sRes = "";

            // first process connections with in-connector
            if (Obj.Outs.Count > 0)
                sRes += doCheckerDataLeft(Obj.Outs[0], bSkipped, false);
            if (!bIgnoreFirstElement)
            {
                sRes += doOutCheckerResult(Obj, ref bSkipped);
                foreach (clsCheckObj spur in Obj.Spurs)
                    sRes += doCheckerDataRight(spur, bSkipped, false, false);
            }
            return sRes;
        }

        /// <summary>
        /// Walks depth-first, pre-order: the element, then its spurs' subtrees, then its outs from
        /// iCnt onward. When the starting element is skipped, iCnt is 1 unless bRightOnly is set,
        /// which leaves Outs[0] to the left walk.
        /// </summary>
        private string doCheckerDataRight(clsCheckObj Obj, bool bSkipped, bool bIgnoreFirstElement, bool bRightOnly)
        {
            string sRes = "";
            int iCnt = 0;

            if (!bIgnoreFirstElement)
            {
                sRes += doOutCheckerResult(Obj, ref bSkipped);
                foreach (clsCheckObj spur in Obj.Spurs)
                    sRes += doCheckerDataRight(spur, bSkipped, false, false);
            }
            else
            {
                iCnt = bRightOnly ? 0 : 1;
            }
            for (int index = iCnt; index < Obj.Outs.Count; index++)
                sRes += doCheckerDataRight(Obj.Outs[index], bSkipped, false, false);
            return sRes;
        }

        /// <summary>
        /// Writes one line for a connection, labelled with the feeding device's tag. Spur outputs
        /// add the connector description; other connections add the resource "Output" text. Cable
        /// lines carry must and actual values but an empty result column, and no limits are checked
        /// here.
        /// </summary>
        private string doCreateCheckerResultForCable(clsCheckObj obj, bool bSkipped)
        {
            string sRes = "";
            clsPowerDistributionCableData data = obj.CableData;

            string strName = obj.In.Device.Tag.StrValue;
            if (strName.Length > 22)
            {
                strName = strName.Substring(0, 22);
                strName += "... ";
            }

            string sHeader;
            if (obj.ConnectorAtInputDevice.IsSpurOut())
                sHeader = _rtfpdLineTempl.Replace("$(Tag)", strName + ":" + obj.ConnectorAtInputDevice.Description.Text);
            else
                sHeader = _rtfpdLineTempl.Replace("$(Tag)", strName + ":" + clsReport.RtfFilter(Resources.Report.Output));

            if (bSkipped)
            {
                double dVal = data.InputCurrentMust * c_currFact;
                string sVal = dVal.ToString(c_CFormat);
                sHeader = sHeader.Replace(c_Var_CMust, sVal);
                sHeader = sHeader.Replace(c_Var_CIs, "-");
                sHeader = sHeader.Replace(c_Var_VMust, data.InputVoltageMust.ToString(c_VFormat));
                sHeader = sHeader.Replace(c_Var_VIs, "-");
                sHeader = sHeader.Replace(c_Var_Res, _rtfSkipped);
            }
            else
            {
                double dValM = data.InputCurrentMust * c_currFact;
                string sValMust = dValM.ToString(c_CFormat);
                dValM = data.InputCurrentIs * c_currFact;
                string sValIs = dValM.ToString(c_CFormat);
                sHeader = sHeader.Replace(c_Var_CMust, sValMust);
                sHeader = sHeader.Replace(c_Var_CIs, sValIs);

                double dValV = data.InputVoltageMust;
                sValMust = dValV.ToString(c_VFormat);
                sValIs = data.InputVoltageIs.ToString(c_VFormat);
                sHeader = sHeader.Replace(c_Var_VMust, sValMust);
                sHeader = sHeader.Replace(c_Var_VIs, sValIs);

                sHeader = sHeader.Replace(c_Var_Res, "");
            }

            sRes += sHeader;
            return sRes;
        }
    }
}
