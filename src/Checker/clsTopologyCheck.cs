namespace SegPlan.Checker
{
	using System;
	using System.Windows.Forms;
	using SegPlan.Data;

	/// <summary>
	/// Starting class for the whole topology check. At the moment very simple.
	/// </summary>
	public sealed class clsTopologyCheck : ICheckerClass
	{
		private clsVODeviceTypeCheck  _chkDeviceType;
		private clsDartTopologyCheck  _chkDartTopology;
		private clsTerminatorCheck    _chkTerminator;
		private clsCableLengthCheck   _chkCableLength;
		private clsSAACheck			  _chkKAA;
		private clsCheckObj           _root = null;
		private enumCheckerResult     _chkResult;
		private string				  _rtfReport = "";

		#region ICheckerClass Members
		public bool ContinueAfterFail
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Initialize needed fields using a clsCheckerData object.
		/// </summary>
		/// <param name="CheckerData">Any parameters including the root object.</param>
		public void Initialize(clsCheckerData CheckerData)
		{
			_root = CheckerData.RootObject;
			_chkDeviceType = new clsVODeviceTypeCheck();
			_chkDeviceType.Initialize(CheckerData);
			_chkTerminator = new clsTerminatorCheck();
			_chkTerminator.Initialize(CheckerData);
			_chkCableLength= new clsCableLengthCheck();
			_chkCableLength.Initialize(CheckerData);
			_chkKAA = new clsSAACheck();
			_chkKAA.Initialize(CheckerData);
			_chkDartTopology = new clsDartTopologyCheck();
			_chkDartTopology.Initialize(CheckerData);

		}
		/// <summary>
		/// Gets a string containing the list of steps to be performed by an instance of the class.
		/// </summary>
		public string Description
		{
			get
			{
				return SegPlan.Resources.Report.TopologyCheck;
			}
		}
		
		/// <summary>
		/// Gets the result of the check.
		/// </summary>
		public enumCheckerResult Result
		{
			get
			{
				return _chkResult;
			}
		}
		#endregion
		#region Control Flow
		/// <summary>
		/// Starts the check.
		/// </summary>
		public enumCheckerResult CheckIt()
		{
			// Sub-checkers are cleared after the first run. A second call without Initialize
			// reruns nothing, returns the stored result and leaves the report as it is.
			if (_chkDeviceType != null)
			{
				// The terminator and device type checks both always run, and the larger numeric
				// result is kept.
				enumCheckerResult resTerm = _chkTerminator.CheckIt();
				enumCheckerResult resDev = _chkDeviceType.CheckIt();
				_chkResult = (enumCheckerResult)Math.Max((int)resTerm, (int)resDev);

				// check for dart sensor protection through FIO
				if(_chkResult == enumCheckerResult.crSuccess)
				{
					// Each later stage runs only if every earlier one returned crSuccess. The
					// result is therefore that of the first stage that does not succeed.
					_chkResult = _chkDartTopology.CheckIt();
				}

				// check for possible cable lengh violation
				if (_chkResult == enumCheckerResult.crSuccess)
				{
					_chkResult = _chkCableLength.CheckIt();
				}

				// check for topology violations
				if (_chkResult == enumCheckerResult.crSuccess)
				{
					_chkResult = _chkKAA.CheckIt();
				}

				// release resources

				_chkDartTopology = null;	
				_chkDeviceType = null;		
				_chkTerminator = null;		
				_chkCableLength = null;		
				_chkKAA = null;				
			}

			if (_root != null)
			{
				// The error table is built whatever the check outcome, so a failed run still
				// produces a report.
				_rtfReport = clsReport.CreateErrorTable(_root);
			}

			_root = null;               // release the reference
			return _chkResult;
		}

		/// <summary>
		/// Returns a string containing the RTF output (if there is one).
		/// </summary>
		public string RtfReport
		{
			get
			{		
				return _rtfReport;
			}
		}
		#endregion
	}
}
