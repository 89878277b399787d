/*
 * Two checks run over a tree of clsCheckObj nodes taken from clsCheckerData. The first looks at
 * power supplies whose minimum output voltage exceeds 31.0 and matches junction boxes flagged
 * ProtectWithSAA against KLD2-SAA devices in each output branch. The second locates the start and
 * end terminators of the segment, marks the cables between them as trunk line and flags every
 * other terminator. Each check needs Initialize to store the root before CheckIt walks the tree
 * with IterateThroughAllSubObjects callbacks. CheckIt adds entries from clsGlobals.ErrorDescs to
 * the affected device's Errors and clears the root, so a repeated CheckIt needs a new Initialize.
 */
using System;
using SegPlan.Data;

namespace SegPlan.Checker
{
	/// <summary>
	/// This checker checks the SAA protection for power supplies
	/// </summary>
	public sealed class clsSAACheck : ICheckerClass
	{
		/// <summary>
		/// Set by Initialize and cleared at the end of CheckIt.
		/// </summary>
		private clsCheckObj _root;
		private bool _result;
		private enumCheckerResult _chkResult;

		public bool ContinueAfterFail
		{
			get { return true; }
		}

		public void Initialize(clsCheckerData CheckerData)
		{
			_root = CheckerData.RootObject;
		}

		public string Description
		{
			get { return null; }
		}

		public enumCheckerResult Result
		{
			get { return _chkResult; }
		}

		public enumCheckerResult CheckIt()
		{
			_result = true;
			if (_root != null)
			{
				var aPwrSupply = _root.Device as clsDevPowerSupply;
				// The limit is exclusive, so a supply at exactly 31.0 is not checked and passes.
				if ((aPwrSupply != null) && (aPwrSupply.MinOuputVoltageValue > 31.0))
				{
					// Each output branch is judged on its own, and one failing branch makes the
					// whole check fail.
					foreach (clsCheckObj aChkObj in _root.Outs)
					{
						// The branch needs SAA when iterating it with jbscHandler returns false,
						// which jbscHandler causes by answering false for a junction box flagged
						// ProtectWithSAA.
						bool needSAA = !aChkObj.IterateThroughAllSubObjects(jbscHandler, aChkObj);

						if (needSAA)
						{
							_result &= !aChkObj.IterateThroughAllSubObjects(saaHandler, aChkObj);
						}
					}
					// Only one warning is added to the supply, however many branches failed.
					if (!_result)
					{
						_root.Device.Errors.Add(clsGlobals.ErrorDescs["warnPowerSupplyVoltage"]);
					}
				}
				_root = null;
			}
			_chkResult = _result ? enumCheckerResult.Ok : enumCheckerResult.Failed;

			return _chkResult;
		}

		public string RtfReport
		{
			get { return null; }
		}

		#region private parts

		/// <summary>
		/// Answers true for anything that is not a KLD2-SAA device; for a KLD2-SAA device the
		/// answer comes from iterating its own subtree with jbscHandler.
		/// </summary>
		private static bool saaHandler(clsCheckObj obj, object wData)
		{
			return ((obj.Device == null) || (obj.Device.DeviceID != "KLD2-SAA") ||
			        (obj.IterateThroughAllSubObjects(jbscHandler, obj)));
		}

		private static bool jbscHandler(clsCheckObj obj, object wData)
		{
			if ((obj.Device != null) && (obj.Device as clsDevJunctionBox) != null)
			{
				var aJBsc = obj.Device as clsDevJunctionBox;
				if ((aJBsc.ProtectWithSAA != null) && (aJBsc.ProtectWithSAA.Value))
				{
					return false;
				}
			}
			return true;
		}

		#endregion
	}

	/// <summary>
	/// This checker checks the terminator position against the cable end
	/// </summary>
	public sealed class clsTerminatorCheck : ICheckerClass
	{
		private clsCheckObj _root;
		private clsCheckObj _termStart;
		private clsCheckObj _termEnd;
		private bool _result;
		private enumCheckerResult _chkResult;

		public bool ContinueAfterFail
		{
			get { return true; }
		}

		public void Initialize(clsCheckerData CheckerData)
		{
			_root = CheckerData.RootObject;
		}

		public string Description
		{
			get { return null; }
		}

		public enumCheckerResult Result
		{
			get { return _chkResult; }
		}

		/// <summary>
		/// Without a root, the result of the previous run is reported, and before any run _result
		/// is false, so the result is Failed.
		/// </summary>
		public enumCheckerResult CheckIt()
		{
			if (_root != null)
			{
				_result = true;
				clsCheckObj aFirst = _root;
				// The search starts from the root; the last output whose input connector is a
				// spur-out replaces it.
				foreach (clsCheckObj aChkObj in _root.Outs)
				{
					if (aChkObj.InputConnector.IsSpurOut())
					{
						aFirst = aChkObj;
					}
				}
				// With two outputs, a terminator on aFirst itself is the start, and the end is
				// searched along Outs[1] first, then Outs[0].
				if (aFirst.Outs.Count == 2)
				{
					if (hasTerminator(aFirst))
					{
						_termStart = aFirst;
						_termEnd = doGetTerminator(aFirst.Outs[1], true) ?? doGetTerminator(aFirst.Outs[0], true);
					}
					else
					{
						_termStart = doGetTerminator(aFirst.Outs[0], true);
						_termEnd = doGetTerminator(aFirst.Outs[1], true);
					}
				}
				else if (aFirst.Outs.Count == 1)
				{
					// With one output, the start is searched only in aFirst's spurs and aFirst
					// itself, without following its output.
					_termStart = doGetTerminator(aFirst, false);
					_termEnd = doGetTerminator(aFirst.Outs[0], true);
				}

				// With no outputs or more than two, both ends stay null and the errNoStartTerm
				// branch is taken.
				_result = (_termStart != null) && (_termEnd != null);

				if (_result)
				{
					// Walks In links back from the terminator and marks each cable on the way,
					// stopping before aFirst or at a node without In.
					for (clsCheckObj aChkObj = _termStart; aChkObj != aFirst && aChkObj.In != null; aChkObj = aChkObj.In)
					{
						aChkObj.Cable.TrunkLine = true;
					}
					for (clsCheckObj aChkObj = _termEnd; aChkObj != aFirst && aChkObj.In != null; aChkObj = aChkObj.In)
					{
						aChkObj.Cable.TrunkLine = true;
					}
				}
				else if ((_termStart != null) && (_termEnd == null))
				{
					aFirst.Device.Errors.Add(clsGlobals.ErrorDescs["errNoEndTerm"]);
				}
				else
				{
					// Also reached when both terminators are missing or only the end one exists.
					aFirst.Device.Errors.Add(clsGlobals.ErrorDescs["errNoStartTerm"]);
				}

				// Runs even after a failure, so misplaced terminators are reported in every case.
				_root.IterateThroughAllSubObjects(iteratorHandler, null);
				_root = null;
				_termStart = null;
				_termEnd = null;
			}
			_chkResult = _result ? enumCheckerResult.Ok : enumCheckerResult.Failed;

			return _chkResult;
		}

		public string RtfReport
		{
			get { return null; }
		}

		#region private parts

		/// <summary>
		/// A Terminator bool in DeviceData decides on its own when present, even against a
		/// dtTerminator device type.
		/// </summary>
		private static bool hasTerminator(clsCheckObj obj)
		{
			var param = obj.Device.DeviceData["Terminator"] as clsParamBool;
			if (param != null)
			{
				return param.Value;
			}
			return obj.Device.Type == enumDeviceType.dtTerminator;
		}

		/// <summary>
		/// Searches depth first along Outs[0] only, then each spur in order, then obj itself, so
		/// the node farthest down the first output wins; for A→B→C with B and C terminated, a
		/// search from A returns C.
		/// </summary>
		private static clsCheckObj doGetTerminator(clsCheckObj obj, bool bWalkThroughOutputs)
		{
			clsCheckObj aTerm = null;
			if (bWalkThroughOutputs && (obj.Outs.Count > 0))
			{
				aTerm = doGetTerminator(obj.Outs[0], true);
			}
			if (aTerm == null)
			{
				foreach (clsCheckObj aChkObj in obj.Spurs)
				{
					if (hasTerminator(aChkObj))
					{
						aTerm = aChkObj;
						break;
					}
					aTerm = doGetTerminator(aChkObj, true);
					if (aTerm != null)
					{
						break;
					}
				}
			}
			if ((aTerm == null) && hasTerminator(obj))
			{
				aTerm = obj;
			}
			return aTerm;
		}

		/// <summary>
		/// Here a dtTerminator device counts even when its Terminator parameter is false, and any
		/// such node other than the chosen start and end clears _result.
		/// </summary>
		private bool iteratorHandler(clsCheckObj obj, object wData)
		{
			clsCheckObj aTerm = null;
			if (obj.Device.Type == enumDeviceType.dtTerminator)
			{
				aTerm = obj;
			}
			var param = obj.Device.DeviceData["Terminator"] as clsParamBool;
			if ((param != null) && param.Value)
			{
				aTerm = obj;
			}
			if ((aTerm != null) && (aTerm != _termStart) && (aTerm != _termEnd))
			{
				_result = false;
				obj.Device.Errors.Add(clsGlobals.ErrorDescs["errWrongTermPos"]);
			}
			return true;
		}

		#endregion
	}
}
