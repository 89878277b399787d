/*
 * Checks, for each device in the check-object tree that carries a spur short-circuit current,
 * whether the power distribution still meets its must values while that current flows, and writes
 * an RTF table of currents and voltages for each device and cable. CheckIt walks the tree through
 * doCheckIt. That method runs a must check with clsPowerDistCheckMust once, then an is check with
 * clsPowerDistCheckIs against the spur with the largest remaining current. After each is check,
 * doCreateCheckerResult rebuilds the rows from the root, orders devices by their wired in and out
 * connectors, and appends them to the report. Results are merged into one shared field by keeping
 * the larger enum value, except that any device error sets it straight to failed. CheckIt drops
 * the root and checker data when it ends, so Initialize has to be called again before the next
 * run.
 */
using System;
using System.Text;
using SegPlan.Data;

namespace SegPlan.Checker
{
    /// <summary>
    /// Klasse um zu pruefen ob ein Kurzschluss im Bahnhof stattfinden kann
    /// </summary>
    public sealed class clsShortCircuitCheck: ICheckerClass
    {
        /// <summary>
        /// Placeholders in the RTF line template, replaced with the must and is current, the must
        /// and is voltage, and the result text; $(txtRed) is the slot in the red-text template that
        /// wraps a value.
        /// </summary>
        private const string c_Var_CMust = "$(CMust)";
        private const string c_Var_CIs = "$(CIs)";
        private const string c_Var_VMust = "$(VMust)";
        private const string c_Var_VIs = "$(VIs)";
        private const string c_Var_Res = "$(Res)";
        private const string c_Var_txtRed = "$(txtRed)";
        /// <summary>
        /// Report templates and result texts, read from the report resources when the instance is
        /// created.
        /// </summary>
        private readonly string _rtfpdLineTempl = SegPlan.Resources.Report.RTF_pdLine;
        private readonly string _rtfRedTempl = SegPlan.Resources.Report.RTF_txtRed;
        private readonly string _rtfFailed = SegPlan.Resources.Report.Failed;
        private readonly string _rtfSuccess = SegPlan.Resources.Report.Success;
        private readonly string _rtfSkipped = SegPlan.Resources.Report.Skipped;
        /// <summary>
        /// The must checker is created at most once per run, by the first device with a spur
        /// short-circuit current. The is checker is replaced for each such device, and the last one
        /// decides the exactness note. CheckIt resets both to null.
        /// </summary>
        private clsPowerDistCheckMust _chkPowerDistMust;
        private clsPowerDistCheckIs _chkPowerDistIs;
        private clsCheckObj _root;
        private clsCheckerData _checkerData;
        /// <summary>
        /// Result shared by every recursive call of doCheckIt and by the row builders, which can
        /// set it to crFailed directly.
        /// </summary>
        private enumCheckerResult _chkResult;
        /// <summary>
        /// Set when the root power supply's input current exceeds its minimum output current; from
        /// then on, current cells in non-skipped rows are shown red.
        /// </summary>
        private bool errorCurrent;
        /// <summary>
        /// Currents are shown in mA with one decimal and voltages with three; for example 0.01234 A
        /// times 1000 gives 12.3.
        /// </summary>
        private const string c_CFormat = "0.0";
        private const string c_VFormat = "0.000";
        private const float c_currFact = 1000.0f; // A -> mA
        /// <summary>
        /// _rtfReport collects one table for each checked device over a run, _rtfReportErrors holds
        /// the error lines of the table being built, and _verboseText collects analysis text in
        /// verbose mode.
        /// </summary>
        private string _rtfReport = string.Empty;
        private string _rtfReportErrors = string.Empty;
        private string _verboseText = string.Empty;

        /// <summary>
        /// siehe ICheckerClass
        /// </summary>
        public bool ContinueAfterFail
        {
            get { return true; }
        }

        /// <summary>
        /// siehe ICheckerClass
        /// </summary>
        /// <param name="CheckerData">siehe ICheckerClass</param>
        public void Initialize(clsCheckerData CheckerData)
        {
            // Only stores references; the check itself runs in CheckIt.
            _root = CheckerData.RootObject;
            _checkerData = CheckerData;
        }

        /// <summary>
        /// siehe ICheckerClass
        /// </summary>
        public string Description
        {
            get { return SegPlan.Resources.Report.ShortCircuit; }
        }

        /// <summary>
        /// siehe ICheckerClass
        /// </summary>
        public enumCheckerResult Result
        {
            get { return _chkResult; }
        }

        /// <summary>
        /// siehe ICheckerClass
        /// </summary>
        public enumCheckerResult CheckIt()
        {
            // Resets per-run state so that the result, the red-current flag and the report of an
            // earlier run do not carry over.
            _chkResult = enumCheckerResult.crSkipped;
            errorCurrent = false;
            _rtfReport = string.Empty;
            // The value doCheckIt returns replaces the merged field, so a disabled or null root
            // gives crDisabled or crSkipped directly.
            _chkResult = doCheckIt(_root);
            // Once these references are dropped, a second CheckIt without a new Initialize throws
            // inside the try block of the parameter lookup, and the null root then makes it return
            // crSkipped.
            _chkPowerDistMust = null;
            _chkPowerDistIs = null;
            _root = null;
            _checkerData = null;
            return _chkResult;
        }

        /// <summary>
        /// siehe ICheckerClass
        /// </summary>
        public string RtfReport
        {
            get { return _rtfReport; }
        }

        /// <summary>
        /// Pruefung durchfuehren
        /// </summary>
        /// <param name="SCObj">Gesamtobjekt zur Analyse</param>
        /// <returns>ENUM fuer Result der Pruefung</returns>
        private enumCheckerResult doCheckIt(clsCheckObj SCObj)
        {
            clsParamLong paramNumberOfSpurs = null;
            clsCheckObj criticalSpur = null;
            // The checker runs unless the project has a ShortCircuitChecker bool parameter set to
            // false. A missing parameter, a non-bool parameter or a failing lookup all leave it
            // enabled. The lookup is repeated on every recursive call.
            bool execShortCircuitChecker = true;
            double maxNetLoadCurrent = 0.0;
            clsParamBool shortCircuitChecker = null;
            try
            {
                shortCircuitChecker = _checkerData.ProjectParams["ShortCircuitChecker"] as clsParamBool;
            }
            catch
            {
                // just in case
            }
            if (shortCircuitChecker != null)
            {
                execShortCircuitChecker = shortCircuitChecker.Value; // false means don't execute this checker
            }

            // no check required
            if (!execShortCircuitChecker)
            {
                return enumCheckerResult.crDisabled;
            }

            // A null node ends this branch with crSkipped, which the caller merges like any other
            // result.
            if (null == SCObj) return enumCheckerResult.crSkipped;
            // (Ausnahme !!!) Kurzschlußpfad beginnt bei einem EXTRA Kurzschlußtrennstecker
            if (SCObj.Device.DeviceData.Contains("ShortCircuitSpurCurrent"))
            {
                // The must check runs only for the first qualifying device in a run. If the merged
                // result is then anything but crSuccess, this device and everything below it are
                // returned without further checks.
                if (null == _chkPowerDistMust)
                {
                    _chkPowerDistMust = new clsPowerDistCheckMust();
                    _chkPowerDistMust.Initialize(_checkerData);
                    enumCheckerResult result = _chkPowerDistMust.CheckIt();	//Muss-Pruefung fuer alle fehlenden Spannungsabgriffe durchfuehren
                    if (result > _chkResult) _chkResult = result;
                    if (_chkResult != enumCheckerResult.crSuccess) return _chkResult;
                }
                // ExtraSurCurrent Objekt holen (ist = evtl. gezogene Leitungslaenge)
                // muss = Pln-Wert
                clsParamDouble SCSpurCurrent = SCObj.Device.DeviceData["ShortCircuitSpurCurrent"] as clsParamDouble;
                // holen ANZAHL VON ABGREIFENDEN Leitungen
                if (SCObj.Device.DeviceData.Contains("NumberOfSpurs"))
                {
                    paramNumberOfSpurs = SCObj.Device.DeviceData["NumberOfSpurs"] as clsParamLong;
                }
                // The spur current and the spur count must both be present. Otherwise this device
                // gets no is check and no table, but its children are still visited.
                if (null != SCSpurCurrent && null != paramNumberOfSpurs)
                {
                    _chkPowerDistIs = new clsPowerDistCheckIs();
                    _chkPowerDistIs.Initialize(_checkerData);
                    // Wenn jeder Anschluss des $Device auch verdrahtet ist wird weiter geprueft
                    if (SCObj.Spurs.Count == paramNumberOfSpurs.Value)
                    {
                        // Runs only when the spur count equals NumberOfSpurs. It picks the spur
                        // whose cable must current leaves the largest positive margin below the
                        // scaled spur current: a spur current of 0.5 with cable must currents of
                        // 0.1 and 0.3 gives margins of 0.4 and 0.2, so the first spur is chosen.
                        // If the counts differ or no margin is above zero, criticalSpur stays null
                        // and is passed on as null.
                        foreach (clsCheckObj tmpSpur in SCObj.Spurs)
                        {
                            double tmpMaxCurrent = SCSpurCurrent.ValueScaled - tmpSpur.CableData.InputCurrentMust;
                            if (tmpMaxCurrent > maxNetLoadCurrent)
                            {
                                criticalSpur = tmpSpur;
                                maxNetLoadCurrent = tmpMaxCurrent;
                            }
                        }
                    }
                    // pruefen
                    _chkPowerDistIs.InitializeShortCircuitCheck(SegPlan.Resources.Report.ShortCircuitErrorExtension, SCObj, criticalSpur, SCSpurCurrent);
                    enumCheckerResult result = _chkPowerDistIs.CheckIt();		//Ist-Pruefung durchfuehren
                    if (result > _chkResult) _chkResult = result;
                    // Each device with a spur short-circuit current appends one more table to
                    // _rtfReport. The report is cleared only at the start of each run.
                    doCreateCheckerResult();
                }
            }

            // Spurs are visited before outs, depth first; each call merges into the same shared
            // result and returns it.
            foreach (clsCheckObj ChkObjSpur in SCObj.Spurs)
            {
                enumCheckerResult result = doCheckIt(ChkObjSpur);	// Spurs pruefen (Stichleitungen)
                if (result > _chkResult) _chkResult = result;
            }
            foreach (clsCheckObj ChkObjOut in SCObj.Outs)
            {
                enumCheckerResult result = doCheckIt(ChkObjOut);	// Outs pruefen (Durchschleifungen)
                if (result > _chkResult) _chkResult = result;
            }

            return _chkResult;
        }

        /// <summary>
        /// Funktion zur Erstellung der Testergebnisse und Fehlermeldungen (Errors)
        /// </summary>
        private void doCreateCheckerResult()
        {
            // Verbose text is cleared for each table, so each table carries only its own analysis.
            if (clsGlobals.VerboseMode) _verboseText = "";

            #region Check for max allowed current to the subsequential devices

            // The supply check always looks at the tree root, not at the device that triggered
            // this table, and it adds its error to the supply device whenever this method runs.
            clsDevPowerSupply objectDevPowerSupply = _root.Device as clsDevPowerSupply;
            if (null != objectDevPowerSupply)
            {
                clsPowerDistributionData rootData = _root.DeviceData;
                if (rootData.InputCurrentIs > objectDevPowerSupply.MinOuputCurrentValue)
                {
                    clsXmlErrorDesc localError = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errCurrentToHigh"]);
                    // Both values go into the help text in mA with one decimal: first the input
                    // current, then the supply's minimum output current. For example, 0.0825 A
                    // becomes 82.5.
                    double temp = objectDevPowerSupply.MinOuputCurrentValue * c_currFact;
                    string strMinOutputCurrentValue = temp.ToString(c_CFormat);
                    temp = rootData.InputCurrentIs * c_currFact;
                    string strMinInputCurrentNecessary = temp.ToString(c_CFormat); 
                    localError.Description.Help = string.Format(localError.Description.Help, strMinInputCurrentNecessary, strMinOutputCurrentValue);
                    localError.Description.Text = SegPlan.Resources.Report.ShortCircuitErrorExtension + localError.Description.Text;
                    objectDevPowerSupply.Errors.Add(localError);
                    // errorCurrent is reset at the start of each run. Once it is set, every later
                    // device row of this run shows its currents in red as failed.
                    errorCurrent = true;

                }
            }
            #endregion



            // Each table is a header titled with Description, then the device and cable rows built
            // from the root, then the error lines gathered while building those rows.
            string tmpRtfRows = SegPlan.Resources.Report.RTF_pdHeader.Replace("$(tableHeader)",Description);
            // Cleared before the rows are built, because doOutCheckerResult appends to it.
            _rtfReportErrors = "";
            tmpRtfRows = tmpRtfRows + doCreateCheckerResult(_root, false);
            tmpRtfRows = tmpRtfRows + _rtfReportErrors;
            string stdBodyTemplate;
            // When the last is checker reports FBDetected, a note is added with its cycle count
            // and its current delta in mA with three decimals.
            if (_chkPowerDistIs != null && _chkPowerDistIs.FBDetected == true)
            {
                stdBodyTemplate = SegPlan.Resources.Report.RTF_stdBody;
                stdBodyTemplate = stdBodyTemplate.Replace("$(stdBody)", SegPlan.Resources.Report.PDCheckerExactness);
                double temp = _chkPowerDistIs.DeltaCurrent * c_currFact;
                stdBodyTemplate = string.Format(stdBodyTemplate, _chkPowerDistIs.Cycles, temp.ToString(c_VFormat));
                tmpRtfRows = tmpRtfRows + stdBodyTemplate;
            }
            // Appends instead of replacing, so a run with several qualifying devices yields
            // several tables.
            _rtfReport = _rtfReport + tmpRtfRows;
            if (clsGlobals.VerboseMode && _verboseText.Length > 0)
            {
                _verboseText = clsReport.RtfFilter("Analyse Information:\r\n") + _verboseText;
                stdBodyTemplate = SegPlan.Resources.Report.RTF_stdBody;
                stdBodyTemplate = stdBodyTemplate.Replace("$(stdBody)", _verboseText);
                _rtfReport = _rtfReport + stdBodyTemplate;
            }
        }

        /// <summary>
        /// Errors aufsammeln und Hilfsfunktion
        /// </summary>
        /// <param name="obj">Aktuelles Objekt</param>
        /// <param name="bSkipped">Pruefung geloescht</param>
        /// <returns>String mit RTF_pdLine</returns>
        private string doOutCheckerResult(clsCheckObj obj, ref bool bSkipped)
        {
            System.Text.StringBuilder strCompleteLine = new System.Text.StringBuilder();
            bool bFailed = false;

            clsPowerDistributionData pdData = obj.DeviceData;
            clsPowerDistributionCableData pdcData = obj.CableData;
            // hole den Tag (begrenzt auf 22 Zeichen) des aktuellen Objektes
            string Tag = obj.Device.Tag.StrValue;
            // Tags longer than 22 characters are cut to 22 and followed by "... ", so a
            // 30-character tag shows only its first 22 characters.
            if (Tag.Length > 22)
            {
                Tag = Tag.Substring(0, 22);
                Tag = Tag + "... ";
            }

            // setze Tag in Template
            string newRTF = _rtfpdLineTempl.Replace("$(Tag)", Tag);
            // skipped?
            if (bSkipped)
            {
                // In SOLL-Wert
                double temp = pdData.InputCurrentMust * c_currFact;
                // A skipped row shows only must values; the is columns show a dash and the result
                // shows the skipped text.
                string strInputCurrentMust = temp.ToString(c_CFormat);
                newRTF = newRTF.Replace(c_Var_CMust, strInputCurrentMust);

                newRTF = newRTF.Replace(c_Var_CIs , "-");
                newRTF = newRTF.Replace(c_Var_VMust, pdData.InputVoltageMust.ToString(c_VFormat));
                newRTF = newRTF.Replace(c_Var_VIs , "-");
                newRTF = newRTF.Replace(c_Var_Res , _rtfSkipped);
            }
            else
            {
                // In SOLL-Wert
                double temp = pdData.InputCurrentMust * c_currFact;
                string strInputCurrentMust = temp.ToString(c_CFormat);
                temp = pdData.InputCurrentIs * c_currFact;
                string strInputCurrentIs = temp.ToString(c_CFormat);
                // Once the supply current error is set in this run, every non-skipped row marks
                // its currents red and fails, whatever its own values are.
                if (errorCurrent)
                {
                    strInputCurrentMust = _rtfRedTempl.Replace(c_Var_txtRed, strInputCurrentMust);
                    strInputCurrentIs = _rtfRedTempl.Replace(c_Var_txtRed, strInputCurrentIs);
                    bFailed = true;
                }
                
                newRTF = newRTF.Replace(c_Var_CMust, strInputCurrentMust);
                newRTF = newRTF.Replace(c_Var_CIs, strInputCurrentIs);

                double VCableMust = pdData.InputVoltageMust;
                string strInputVoltageMust = VCableMust.ToString(c_VFormat);
                string strInputVoltageIs = pdData.InputVoltageIs.ToString(c_VFormat);
                // A row fails on voltage when its must input voltage is above its is input
                // voltage. The error is added to the device, so it also shows up in the error loop
                // below.
                if (pdData.InputVoltageMust > pdData.InputVoltageIs)
                {
                    clsXmlErrorDesc localError = new SegPlan.Data.clsXmlErrorDesc(clsGlobals.ErrorDescs["errVoltageToLow"]);
                    localError.Description.Help = string.Format(localError.Description.Help, strInputVoltageIs, strInputVoltageMust);
                    localError.Description.Text = SegPlan.Resources.Report.ShortCircuitErrorExtension + localError.Description.Text;
                    obj.Device.Errors.Add(localError);
                    strInputVoltageMust = _rtfRedTempl.Replace(c_Var_txtRed, strInputVoltageMust);
                    strInputVoltageIs = _rtfRedTempl.Replace(c_Var_txtRed, strInputVoltageIs);
                    bFailed = true;
                }
                newRTF = newRTF.Replace(c_Var_VMust, strInputVoltageMust);
                newRTF = newRTF.Replace(c_Var_VIs, strInputVoltageIs);

                if (bFailed)
                {
                    newRTF = newRTF.Replace(c_Var_Res, _rtfRedTempl.Replace(c_Var_txtRed, _rtfFailed));
                }
                else
                {
                    newRTF = newRTF.Replace(c_Var_Res, _rtfSuccess);
                }
            }
            strCompleteLine.Append(newRTF);

            // Every error on the device, including ones added earlier, sets the shared result to
            // crFailed and adds an error line to the table.
            foreach (SegPlan.Data.clsXmlErrorDesc error in obj.Device.Errors)
            {
                _chkResult = enumCheckerResult.crFailed;
                _rtfReportErrors += clsReport.CreateErrorLine(Tag, error, "");
            }

            // Cable rows for outs and spurs are shown as skipped when this row was skipped or
            // failed.
            foreach (clsCheckObj childObj in obj.Outs)
            {
                strCompleteLine.Append(doCreateCheckerResultForCable(childObj, bSkipped ? true : bFailed));
            }

            foreach (clsCheckObj childObj in obj.Spurs)
            {
                strCompleteLine.Append(doCreateCheckerResultForCable(childObj, bSkipped ? true : bFailed));
            }

            // Passes the skip state back through the ref parameter, so after one failed row, later
            // rows that share the flag are listed as skipped.
            bSkipped = bSkipped ? true : bFailed;

            // In verbose mode, the must and is analysis of the cable and the device is added under
            // the object's key.
            if (clsGlobals.VerboseMode)
            {
                if (pdData.VerboseTextMust.Length > 0)
                {
                    _verboseText += clsReport.RtfFilter(obj.Key + " Must:\r\n");
                    if (pdcData != null) _verboseText += clsReport.RtfFilter("Cable:\r\n" + pdcData.VerboseTextMust);
                    _verboseText += clsReport.RtfFilter("Device:\r\n" + pdData.VerboseTextMust);
                }
                if (pdData.VerboseTextIs.Length > 0)
                {
                    _verboseText += clsReport.RtfFilter(obj.Key + " Is:\r\n");
                    if (pdcData != null) _verboseText += clsReport.RtfFilter("Cable:\r\n" + pdcData.VerboseTextIs);
                    _verboseText += clsReport.RtfFilter("Device:\r\n" + pdData.VerboseTextIs);
                }

                _verboseText += clsReport.RtfFilter("\r\n");
            }

            return strCompleteLine.ToString();
        }

        /// <summary>
        /// Funktion zur Erstellung der Testergebnisse und Fehlermeldungen 
        /// fuer alle angeschlossenen Kabel und abgreifenden Devices 
        /// (besonders RTF Erstellung)
        /// (Errors werden nicht aufsammeln)
        /// </summary>
        /// <param name="Obj">Aktuelles Objekt</param>
        /// <returns>RTF-String mit Kabel-/Geraetedaten</returns>
        private string doCreateCheckerResult(clsCheckObj Obj, bool bSkipped)
        {
            bool bInConnected = false;
            bool bOutConnected = false;
            string strCompleteLine = string.Empty;

            // Spur rows come first. bSkipped is passed by reference, so a failing spur makes the
            // following spurs and this device's own rows show as skipped.
            foreach (clsCheckObj objChild in Obj.Spurs)
            {
                strCompleteLine += doOutCheckerResult(objChild, ref bSkipped);
            }

            // getting in/out check status
            SegPlan.Document.clsSegElement checkElement = _checkerData.ProjectData.Segment[Obj.Key];
            // A node with no segment element, or with neither connector wired, adds no row of its
            // own, only its spur rows.
            if (null != checkElement)
            {
                if (checkElement.Device.HasInConnected) bInConnected = true;
                if (checkElement.Device.HasOutConnected) bOutConnected = true;
            }

            // left Devices
            if (bInConnected)
            {
                // With an input wired, the chain along the first out is listed first, starting
                // from its far end, and then this device's own row.
                strCompleteLine += doCheckerDataLeft(Obj, bSkipped, true);
                strCompleteLine += doOutCheckerResult(Obj, ref bSkipped);
            }
            // left and right devices
            if (bInConnected && bOutConnected)
            {
                // With both sides wired, the first out belongs to the left chain, so the right
                // pass starts at the second out.
                strCompleteLine += doCheckerDataRight(Obj, bSkipped, true, false);
            }
            else if (bOutConnected) // right devices
            {
                // With only the output wired, this device's row comes first and the right pass
                // covers every out from the first.
                strCompleteLine += doOutCheckerResult(Obj, ref bSkipped);
                strCompleteLine += doCheckerDataRight(Obj, bSkipped, true, true);
            }

            return strCompleteLine;
        }

        /// <summary>
        /// Verkabelte Leftdata pruefen und RTF erstellen
        /// </summary>
        /// <param name="Obj">Aktuelles Obj</param>
        /// <param name="bIgnoreFirstElement">IN-Device nicht pruefen</param>
        /// <returns></returns>
        private string doCheckerDataLeft(clsCheckObj Obj, bool bSkipped, bool bIgnoreFirstElement)
        {
            // Recurses along the first out before writing the current device, so the chain prints
            // from its far end back toward the start: called on A, whose first out is B, whose
            // first out is C, it prints C and then B. bSkipped is passed by value, so a failure
            // deeper in the chain does not mark nearer rows as skipped.
            string strCompleteLine = string.Empty;
            if (Obj.Outs.Count > 0) strCompleteLine += doCheckerDataLeft(Obj.Outs[0], bSkipped, false);
            if (!bIgnoreFirstElement)
            {
                strCompleteLine += doOutCheckerResult(Obj, ref bSkipped);
                foreach (clsCheckObj objChild in Obj.Spurs)
                {
                    strCompleteLine += doCheckerDataRight(objChild, bSkipped, false, false);
                }
            }

            return strCompleteLine;
        }

        /// <summary>
        /// Verkabelte Rightdata pruefen und RTF erstellen
        /// </summary>
        /// <param name="Obj">Aktuelles Obj</param>
        /// <param name="bIgnoreFirstElement">IN-Device nicht pruefen</param>
        /// <returns></returns>
        private string doCheckerDataRight(clsCheckObj Obj, bool bSkipped, bool bIgnoreFirstElement, bool bRightOnly)
        {
            // Writes the device, then its spur subtrees, then every out subtree in order, depth
            // first. When the first element is ignored, no device row is written and the out loop
            // starts at index 1, or at 0 when bRightOnly is set.
            string strCompleteLine = "";
            int i = 0;
            if (!bIgnoreFirstElement)
            {
                strCompleteLine += doOutCheckerResult(Obj, ref bSkipped);
                foreach (clsCheckObj objChild in Obj.Spurs)
                {
                    strCompleteLine += doCheckerDataRight(objChild, bSkipped, false, false);
                }
            }
            else
            {
                i = bRightOnly ? 0 : 1;
            }
            for (; i < Obj.Outs.Count; ++i)
            {
                clsCheckObj objChild = Obj.Outs[i];
                strCompleteLine += doCheckerDataRight(objChild, bSkipped, false, false);
            }

            return strCompleteLine;
        }

        /// <summary>
        /// Funktion zur Erstellung der Testergebnisse und Fehlermeldungen 
        /// fuer alle angeschlossenen Anschlusskabel 
        /// (besonders RTF Erstellung)
        /// </summary>
        /// <param name="obj">Aktuelles Objekt</param>
        /// <returns>RTF-String mit Kabeldaten</returns>
        private string doCreateCheckerResultForCable(clsCheckObj obj, bool bSkipped)
        {
            string tmpCompleteLine = "";

            clsPowerDistributionCableData pdcData = obj.CableData;

            // hole den Tag (begrenzt auf 22 Zeichen) des aktuellen Objektes
            string Tag = obj.In.Device.Tag.StrValue;
            if (Tag.Length > 22)
            {
                Tag = Tag.Substring(0, 22);
                Tag = Tag + "... ";
            }
            string tmpRtf;

            // A spur output connector is labelled with its own description text; any other
            // connector gets the generic output text.
            if (obj.ConnectorAtInputDevice.IsSpurOut())
            {
                // setze Tag in Template
                tmpRtf = _rtfpdLineTempl.Replace("$(Tag)", Tag + ":" + obj.ConnectorAtInputDevice.Description.Text);
            }
            else
            {
                // setze Tag in Template
                tmpRtf = _rtfpdLineTempl.Replace("$(Tag)", Tag + ":" + clsReport.RtfFilter(SegPlan.Resources.Report.Output));
            }

            // skipped?
            if (bSkipped)
            {
                // In SOLL-Wert
                double temp = pdcData.InputCurrentMust * c_currFact;
                // Skipped cable rows show must values, with dashes for the is values.
                string strInputCurrentMust = temp.ToString(c_CFormat);

                tmpRtf = tmpRtf.Replace(c_Var_CMust, strInputCurrentMust);
                tmpRtf = tmpRtf.Replace(c_Var_CIs, "-");
                tmpRtf = tmpRtf.Replace(c_Var_VMust, pdcData.InputVoltageMust.ToString(c_VFormat));
                tmpRtf = tmpRtf.Replace(c_Var_VIs, "-");
                tmpRtf = tmpRtf.Replace(c_Var_Res, _rtfSkipped);
            }
            else
            {
                // In SOLL-Wert
                double temp = pdcData.InputCurrentMust * c_currFact;
                // A non-skipped cable row shows must and is values with no comparison, no red
                // marking and an empty result cell; cable rows never add errors.
                string strInputCurrentMust = temp.ToString(c_CFormat);
                temp = pdcData.InputCurrentIs * c_currFact;
                string strInputCurrentIs = temp.ToString(c_CFormat);
                tmpRtf = tmpRtf.Replace(c_Var_CMust, strInputCurrentMust);
                tmpRtf = tmpRtf.Replace(c_Var_CIs, strInputCurrentIs);

                double VCableMust = pdcData.InputVoltageMust;
                string strInputVoltageMust = VCableMust.ToString(c_VFormat);
                string strInputVoltageIs = pdcData.InputVoltageIs.ToString(c_VFormat);
                tmpRtf = tmpRtf.Replace(c_Var_VMust, strInputVoltageMust);
                tmpRtf = tmpRtf.Replace(c_Var_VIs, strInputVoltageIs);

                tmpRtf = tmpRtf.Replace(c_Var_Res, "");
            }
            tmpCompleteLine += tmpRtf;

            return tmpCompleteLine;
        }
    }
}
