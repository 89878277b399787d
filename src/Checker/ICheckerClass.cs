using System;

namespace SegPlan.Checker
{
	/// <summary>
	/// One checker of the checker manager's run: initialized with the run's data, executed by
	/// CheckIt, and asked for its result and report afterwards.
	/// </summary>
	public interface ICheckerClass
	{
		bool ContinueAfterFail { get; }
		void Initialize(clsCheckerData CheckerData);
		enumCheckerResult CheckIt();
		enumCheckerResult Result { get; }
		string Description { get; }
		string RtfReport { get; }
	}

	/// <summary>
	/// Higher is worse; the checkers use several names for success and failure.
	/// </summary>
	public enum enumCheckerResult
	{
		crSkipped,
		crSuccess,
		crDisabled,
		crFailed,
		Ok = crSuccess,
		cbOK = crSuccess,
		crOK = crSuccess,
		ValueOK = crSuccess,
		Failed = crFailed,
		cbError = crFailed,
		crError = crFailed,
		ValueNotOK = crFailed
	}
}

namespace SegPlan.Document
{
	/// <summary>
	/// State of a checker manager's run: running until it has finished or was stopped.
	/// </summary>
	public enum enumCheckerStatus
	{
		csRunning,
		csFinished,
		csStopped
	}
}
