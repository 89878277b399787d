/*
 * Runs the handheld trunk check when the project enables it, and otherwise adds nothing. The power
 * distribution work goes to a clsPowerDistCheckIs set up for the trunk case with this checker's
 * report text and handheld current.
 */
using SegPlan.Data;
using SegPlan.Resources;

namespace SegPlan.Checker
{
	public sealed class clsHandheldCheckTrunk : clsHandheldCheckBase
  {
    public override string Description
    {
			get	{	return Report.HandheldTrunkCheck;	}
    }

		protected override bool IsCheckerEnabled()
    {
      clsStdParameter par = _checkerData.ProjectParams["HandheldCheckerTrunk"];
      // A missing parameter, or one that is not a clsParamBool, counts as disabled.
      return (par != null) && (par is clsParamBool) 
															&& ((par as clsParamBool).Value);
    }

    protected override enumCheckerResult CalculatePowerDist(clsCheckObj checkObj)
    {
      clsPowerDistCheckIs powerDistCheckIs = new clsPowerDistCheckIs();
      // Initialize must run before InitializeHandheldTrunkCheck, and both before CheckIt.
      powerDistCheckIs.Initialize(_checkerData);

			powerDistCheckIs.InitializeHandheldTrunkCheck(GetReport_HandheldErrorExtension(), 
																										checkObj, _handheldCurrent);

      return powerDistCheckIs.CheckIt();
    }

    protected override string GetReport_HandheldErrorExtension()
    {
			return Report.HandheldTrunkErrorExtension;
    }

  }
}
