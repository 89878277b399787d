/*
 * Handheld check for the field case, enabled by the boolean project parameter
 * HandheldCheckerField. Each handheld placement is computed with a fresh clsPowerDistCheckIs set
 * up as a handheld end-device check.
 */
using SegPlan.Data;
using SegPlan.Resources;


namespace SegPlan.Checker
{
    public sealed class clsHandheldCheckField : clsHandheldCheckBase
    {
        public override string Description
        {
            get { return Report.HandheldFieldCheck; }
        }

        protected override bool IsCheckerEnabled()
        {
            clsStdParameter param = _checkerData.ProjectParams["HandheldCheckerField"];
            // A missing parameter, or one that is not a clsParamBool, leaves the checker disabled.
            return param != null && param is clsParamBool &&
                ((param as clsParamBool).Value == true);
        }

        protected override enumCheckerResult CalculatePowerDist(clsCheckObj checkObj)
        {
            // A new instance is built and initialized for every placement, with the field error
            // extension, the placement object and the handheld current.
            clsPowerDistCheckIs chkPowIs = new clsPowerDistCheckIs();
            chkPowIs.Initialize(_checkerData);
            chkPowIs.InitializeHandheldEndDeviceCheck(GetReport_HandheldErrorExtension(), checkObj, _handheldCurrent);
            return chkPowIs.CheckIt();
        }

        protected override string GetReport_HandheldErrorExtension()
        {
            return Report.HandheldFieldErrorExtension;
        }
    }
}
