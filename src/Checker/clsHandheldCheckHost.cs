/*
 * Runs the handheld-host check over a tree of check objects, and only when the boolean project
 * parameter "HandheldCheckerHost" is set. doCheckIt runs the must-have power-distribution check
 * once and stops there unless it succeeds. It then runs a per-object power-distribution check,
 * scans every sub object of _root, and recurses into each spur. _chkResult is shared across the
 * recursion and keeps the largest result seen.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

using SegPlan.Data;
using SegPlan.Resources;

namespace SegPlan.Checker
{
	public sealed class clsHandheldCheckHost : clsHandheldCheckBase
	{
		#region Protected functions

	#region Properties 
	public override string Description
	{
		get{return(Report.HandheldHostCheck);}
	}
	#endregion

	protected override bool IsCheckerEnabled()
	{
		clsStdParameter param = _checkerData.ProjectParams["HandheldCheckerHost"];
		// A missing parameter, or one that is not a clsParamBool, disables the check just as a
		// false value does.
		return (param != null && param is clsParamBool && ((clsParamBool) param).Value);
	}

	protected override enumCheckerResult CalculatePowerDist(clsCheckObj checkObj)
	{
		clsPowerDistCheckIs chkPowerDist = new clsPowerDistCheckIs();
		chkPowerDist.Initialize(_checkerData);
		// The per-object check receives this class's error-text extension, the object itself and
		// the inherited _handheldCurrent.
		chkPowerDist.InitializeHandheldHostCheck(GetReport_HandheldErrorExtension(),checkObj,_handheldCurrent);
		return chkPowerDist.CheckIt();
	}

	protected override enumCheckerResult doCheckIt(clsCheckObj SCObj)
	{
		if(null == SCObj) return enumCheckerResult.crSkipped;
		enumCheckerResult thisResult;
		// Only the first call that finds _chkPowerDistMust null runs it, so recursing into spurs
		// does not repeat the check.
		if (null == _chkPowerDistMust)
		{
			_chkPowerDistMust = new clsPowerDistCheckMust();
			_chkPowerDistMust.Initialize(_checkerData);
			thisResult = _chkPowerDistMust.CheckIt();
			if (thisResult > _chkResult) _chkResult = thisResult;
			if (_chkResult != enumCheckerResult.crSuccess) return _chkResult;
		}
			
		thisResult = CalculatePowerDist(SCObj);

		if (thisResult > _chkResult) _chkResult = thisResult;

		// This scan runs again for every visited object, spurs included, not once per tree.
		_root.IterateThroughAllSubObjects(checkCurrentAndVoltageLimits,null);

		foreach (clsCheckObj subSC in SCObj.Spurs)
		{
			thisResult = doCheckIt(subSC);
			if (thisResult > _chkResult) _chkResult=thisResult;
		}
		return _chkResult;
	}


	protected override string GetReport_HandheldErrorExtension()
	{
		return (Report.HandheldHostErrorExtension);
	
	}
	#endregion // Protected Methods
	}
}
