/*
 * Runs a handheld power check over the checker tree. First it runs one required-power check for
 * the whole project, and only if that passes does it continue. It then places the handheld at each
 * object in turn and lets the derived class compute the power distribution for that placement.
 * After each placement it scans every object from the root for an input voltage below its required
 * value and for a power-supply current above its limit. Subclasses decide whether the check is
 * enabled, supply the text put in front of each error and do the per-placement calculation.
 * Initialize must run before CheckIt; CheckIt clears the root and checker data at its end, so
 * another run needs a new Initialize.
 */
using SegPlan.Data;
using SegPlan.Resources;


namespace SegPlan.Checker
{
    public abstract class clsHandheldCheckBase : ICheckerClass
    {
        /// <summary>
        /// Both currents in the current-too-high error are multiplied by this before formatting;
        /// with format 0.0 a value of 0.05 is shown as 50.0.
        /// </summary>
        private const float c_currFact = 1000f;
        private const string c_CFormat = "0.0";
        protected clsCheckerData _checkerData;
        protected clsParamDouble _handheldCurrent;
        /// <summary>
        /// Created on the first doCheckIt call and cleared at the end of CheckIt, so the
        /// required-power check runs once per CheckIt.
        /// </summary>
        protected clsPowerDistCheckMust _chkPowerDistMust;
        protected clsCheckObj _root;
        /// <summary>
        /// Running result for the whole check; each step only raises it, so it holds the highest
        /// enumCheckerResult value seen.
        /// </summary>
        protected enumCheckerResult _chkResult;

        #region ICheckerClass members

        public abstract string Description { get; }

        protected abstract bool IsCheckerEnabled();

        protected abstract string GetReport_HandheldErrorExtension();

        protected abstract enumCheckerResult CalculatePowerDist(clsCheckObj checkObj);

        #endregion

        #region ICheckerClass implementation

        // false if no further checks should be done, e.g. if power requirement fails
        public bool ContinueAfterFail
        {
            get { return true; }
        }

        public void Initialize(clsCheckerData CheckerData)
        {
            _root = CheckerData.RootObject;
            _checkerData = CheckerData;
            // The handheld current is taken only when the project parameter exists and is a
            // clsParamDouble; otherwise CheckIt returns crSkipped.
            clsStdParameter param = _checkerData.ProjectParams["HandheldCurrent"];
            if (param != null && param is clsParamDouble)
                _handheldCurrent = param as clsParamDouble;
        }

        public enumCheckerResult Result
        {
            get { return _chkResult; }
        }

        public enumCheckerResult CheckIt()
        {
            if (! IsCheckerEnabled())
            {
                _chkResult = enumCheckerResult.crDisabled;
                return _chkResult;
            }
            // This path returns crSkipped without storing it, so Result keeps whatever value it
            // had before.
            if (_handheldCurrent == null) return enumCheckerResult.crSkipped;
            _chkResult = doCheckIt(_root);
            // After this, a CheckIt without a new Initialize calls doCheckIt with a null root and
            // gets crSkipped.
            _chkPowerDistMust = null;
            _root = null;
            _checkerData = null;
            return _chkResult;
        }

        public string RtfReport
        {
            get { return string.Empty; }
        }

        #endregion

        /// <summary>
        /// Walks depth first from SCObj, spurs before outs, and returns the running _chkResult
        /// rather than a result for SCObj alone.
        /// </summary>
        protected virtual enumCheckerResult doCheckIt(clsCheckObj SCObj)
        {
            if (SCObj == null) return enumCheckerResult.crSkipped;

            enumCheckerResult res;
            if (_chkPowerDistMust == null)
            {
                _chkPowerDistMust = new clsPowerDistCheckMust();
                _chkPowerDistMust.Initialize(_checkerData);
                res = _chkPowerDistMust.CheckIt();
                // If the required-power result is anything but crSuccess, no handheld placement is
                // tried at all.
                if (res > _chkResult)
                    _chkResult = res;
                if (_chkResult != enumCheckerResult.crSuccess)
                    return _chkResult;
            }

            // The handheld is placed at SCObj, so every object from _root is checked again for
            // each placement; an error whose key a device already holds is not added twice.
            res = CalculatePowerDist(SCObj);
            // The callback raises _chkResult to crFailed itself, so violations found in this walk
            // count even though only the CalculatePowerDist result is compared below.
            _root.IterateThroughAllSubObjects(checkCurrentAndVoltageLimits, null);
            if (res > _chkResult)
                _chkResult = res;

            foreach (clsCheckObj checkObj in SCObj.Spurs)
            {
                res = doCheckIt(checkObj);
                if (res > _chkResult)
                    _chkResult = res;
            }

            foreach (clsCheckObj checkObj in SCObj.Outs)
            {
                res = doCheckIt(checkObj);
                if (res > _chkResult)
                    _chkResult = res;
            }
            return _chkResult;
        }

        /// <summary>
        /// Callback for IterateThroughAllSubObjects; it always returns true. Each violation adds a
        /// new copy of a global error description to the device, with the subclass's error
        /// extension put in front of its text. In the help text the actual value fills {0} and the
        /// limit fills {1}.
        /// </summary>
        protected bool checkCurrentAndVoltageLimits(clsCheckObj obj, object workingData)
        {
            clsPowerDistributionData pdd = obj.DeviceData;
            double d;
            string limitText;
            string actualText;
            // Example: required 24.0 and actual 23.5 give a help text filled with 23.500 and
            // 24.000.
            if (pdd != null && pdd.InputVoltageMust > pdd.InputVoltageIs)
            {
                d = pdd.InputVoltageMust;
                limitText = d.ToString("0.000");
                d = pdd.InputVoltageIs;
                actualText = d.ToString("0.000");
                clsXmlErrorDesc err = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errVoltageToLow"]);
                err.Description.Text = GetReport_HandheldErrorExtension() + err.Description.Text;
                err.Description.Help = string.Format(err.Description.Help, actualText, limitText);
                obj.Device.Errors.Add(err);
                if (_chkResult < enumCheckerResult.crFailed)
                    _chkResult = enumCheckerResult.crFailed;
            }

            clsDevPowerSupply ps = obj.Device as clsDevPowerSupply;
            // A power supply with no DeviceData has no current to compare and is passed over.
            if (ps != null && pdd != null && pdd.InputCurrentIs > ps.MinOuputCurrentValue)
            {
                clsXmlErrorDesc err = new clsXmlErrorDesc(clsGlobals.ErrorDescs["errCurrentToHigh"]);
                // Limit and actual current are scaled by c_currFact before formatting, so both
                // appear with one decimal in the same scaled unit.
                d = ps.MinOuputCurrentValue*c_currFact;
                limitText = d.ToString(c_CFormat);
                d = pdd.InputCurrentIs*c_currFact;
                actualText = d.ToString(c_CFormat);
                err.Description.Text = GetReport_HandheldErrorExtension() + err.Description.Text;
                err.Description.Help = string.Format(err.Description.Help, actualText, limitText);
                ps.Errors.Add(err);
                if (_chkResult < enumCheckerResult.crFailed)
                    _chkResult = enumCheckerResult.crFailed;
            }
            return true;
        }
    }
}
