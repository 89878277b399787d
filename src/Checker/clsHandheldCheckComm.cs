namespace SegPlan.Checker
{
	using System.ComponentModel;
	using System.Windows.Forms;
	using SegPlan.Data;
	using SegPlan.Resources;

	/// <summary>
	/// Summary description for clsHandheldCheckComm.
	/// </summary>
	public sealed class clsHandheldCheckComm : ICheckerClass
	{
		private clsCheckerData _checkerData;
		private enumCheckerResult _chkResult;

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
			_checkerData = CheckerData;
		}

		/// <summary>
		/// Gets a string containing the list of steps to be performed by an instance of the class.
		/// </summary>
		public string Description
		{
			get
			{
				return Report.HandheldCommCheck;
			}
		}

		/// <summary>
		/// Enabled if any of the three project bools is true. A missing or non-bool parameter
		/// counts as off. Records crDisabled when nothing is enabled.
		/// </summary>
		private bool IsCheckerEnabled()
		{
			bool isEnabled = false;
			string[] handheldWhereParameter = new string[3];
			handheldWhereParameter[0]="HandheldCheckerTrunk";
			handheldWhereParameter[1]="HandheldCheckerField";
			handheldWhereParameter[2]="HandheldCheckerHost";
			foreach(string handheldParameter in handheldWhereParameter)
			{
				clsStdParameter param = _checkerData.ProjectParams[handheldParameter];
				if(param != null && param is clsParamBool)
				{
					isEnabled |= (param as clsParamBool).Value;
				}
			}
	
			if(!isEnabled)
			{
				_chkResult = enumCheckerResult.crDisabled;
			}

			return isEnabled;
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

		/// <summary>
		/// Starts the check.
		/// </summary>
		public enumCheckerResult CheckIt()
		{
			if(!IsCheckerEnabled())
			{
				return enumCheckerResult.crDisabled;
			}

			clsCableLengthCheck cableLengthCheck = new clsCableLengthCheck();
			cableLengthCheck.Initialize(_checkerData);
			// Runs the cable length check with a handheld assumed connected. The extension text
			// marks its report entries as coming from this check.
			_chkResult = cableLengthCheck.CheckItWithHandheldConnected(Report.HandheldCommErrorExtension);


			// Local clean up
			_checkerData = null;

			// _checkerData has been cleared, so running CheckIt again requires another Initialize.
			return _chkResult;
		}

		/// <summary>
		/// Returns a string containing the RTF output (if there is one).
		/// </summary>
		public string RtfReport
		{
			get
			{		
				return string.Empty;
			}
		}
	}
}
