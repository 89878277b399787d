/*
 * Runs a project check on a background thread and turns the results into an RTF report and an
 * error log table. doCheck resets error state on the project's elements and collects them into a
 * fresh shadow. It then picks the single power supply as the root of the check object tree and
 * runs seven checkers in a fixed order over one shared clsCheckerData. The UI thread polls Status
 * and can end a run early with Stop.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Collections;

using SegPlan.Data;
using SegPlan.Checker;

namespace SegPlan.Document
{
	/// <summary>
	/// project checker management
	/// </summary>
	public sealed class clsCheckerManager
	{
		/// <summary>
		/// Written on the worker thread and read by the UI thread, which also sets it to stopped to
		/// end a run; stays at its default until the run ends as finished or stopped.
		/// </summary>
		private enumCheckerStatus _status;
		private string _errorDescr = "";
		private readonly clsParams _projectData;
		private readonly clsParams _projectDesc;
		private readonly clsProjectData _project;
		private readonly clsCheckerConfigData _checkerConfigData;
		private readonly clsSegElementsShadow _srcShadow;
		private clsSegElementsShadow _shadow;
		private Thread _thread;
		private clsCheckObj _rootObj;
		private DataSet _errorLogDataSet;
		private readonly ArrayList _checkers = new ArrayList();
		private bool _hasErrors;
		private string _rtfReport = "";

		private readonly clsXmlErrorDescs _globalErrors = new clsXmlErrorDescs();

		#region constructor

		public clsCheckerManager(clsProjectData projectData)
		{
			_projectData = new clsParams(projectData.DataParams);
			_projectDesc = new clsParams(projectData.DescParams);
			_checkerConfigData = new clsCheckerConfigData(projectData.CheckerConfigData);
			// The shadow is held by reference, and doMoveShadow and doCreateCheckObjects later
			// modify the elements it returns.
			_srcShadow = projectData.Segment.Shadow;
			_project = projectData;
		}

		#endregion

		#region Public members

		public clsSegElementsShadow Shadow
		{
			get
			{
				return _shadow;
			}
		}

		public enumCheckerStatus Status
		{
			get
			{
				return _status;
			}
		}

		public DataSet ErrorLogDataSet
		{
			get
			{
				return _errorLogDataSet;
			}
		}

		public bool HasErrors
		{
			get
			{
				return _hasErrors;
			}
		}

		public string RTFReport
		{
			get
			{
				return _rtfReport;
			}
		}

		/// <summary>
		/// Stop joins _thread, so it must not be called before this. As a background thread, the
		/// worker does not keep the process alive.
		/// </summary>
		public void StartCheck()
		{
			_thread = new Thread(new ThreadStart(doCheck));
			_thread.Priority = ThreadPriority.BelowNormal;
			_thread.IsBackground = true;
			_thread.Start();
		}

		/// <summary>
		/// Asks a running check to stop after its current checker and waits for it to end.
		/// </summary>
		public void Stop()
		{
			_status = enumCheckerStatus.csStopped;
			_thread.Join();
		}

		public void PrepareDelete()
		{
			_shadow.PrepareDelete();
		}

		#endregion

		#region private methods

		private const string c_E = "E";
		private const string c_W = "W";
		private const string c_T = "T";
		private const string c_ExecutionError = "Execution Error wile Checking!";
				
		private void doCheck()	// thread procedure
		{
			//doo all checks
			try
			{
				//copy shadow
				doMoveShadow();

				//include all checkers
				ICheckerClass obj;
				//topology
				obj = new clsTopologyCheck();
				_checkers.Add(obj);
				//powerdist
				obj = new clsPowerDistCheck();
				_checkers.Add(obj);
				//short circuit
				obj = new clsShortCircuitCheck();
				_checkers.Add(obj);
				//Handheld Comm
				obj = new clsHandheldCheckComm();
				_checkers.Add(obj);
				//Handheld Host
				obj = new clsHandheldCheckHost();
				_checkers.Add(obj);
				//Handheld Field
				obj = new clsHandheldCheckField();
				_checkers.Add(obj);
				//Handheld TrunkSys
				obj = new clsHandheldCheckTrunk();
				_checkers.Add(obj);

				//create check objects
				doCreateCheckObjects();

				//init all checkers
				clsCheckerData data = new clsCheckerData(_globalErrors, _rootObj, _projectDesc, _projectData, _checkerConfigData, _project);
				// Every checker gets the same data object just before it runs. The loop ends after
				// a failed result unless that checker has ContinueAfterFail set, or once Stop has
				// set the status, which is only checked between checkers.
				foreach (ICheckerClass checker in _checkers)
				{
					checker.Initialize(data);
					//execute checker, terminate if failed or stop was requested
					enumCheckerResult result = checker.CheckIt();
					if (((! checker.ContinueAfterFail) && (result == enumCheckerResult.crFailed))
						|| (_status == enumCheckerStatus.csStopped))
						break;
				}

				//create report
				clsReport report = new clsReport(data, _checkers);
				_rtfReport = report.CreateReport();

				doBuildErrorLogTable();
				if (_status != enumCheckerStatus.csStopped)
					_status = enumCheckerStatus.csFinished;
			}
			catch (Exception e)
			{
				// Because _errorDescr is now set, doBuildErrorLogTable writes one execution-error
				// row in place of all element errors. The message box is shown from the worker
				// thread.
				_errorDescr = e.Message;
				MessageBox.Show( e.Message, clsGlobals.GetProductName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
				doBuildErrorLogTable();
				_status = enumCheckerStatus.csStopped;
			}
		}

		/// <summary>
		/// Clears the source's Changed flag. Then, for each non-null element, it replaces the
		/// device and cable error lists, clears TrunkLine, and hides checker-data parameters before
		/// adding the element to the new shadow.
		/// </summary>
		private void doMoveShadow()
		{
			//reset changed flag
			_srcShadow.Changed = false;

			//clear values and parameters
			_shadow = new clsSegElementsShadow();
			_shadow.CreateCopies = false;
			foreach (string key in _srcShadow.GetKeys())
			{
				clsSegElement element = _srcShadow[key];
				if (element != null)
				{
					if (element.Cable != null)
					{
						element.Cable.Errors = new clsXmlErrorDescs();
						element.Cable.TrunkLine = false;
					}
					element.Device.Errors = new clsXmlErrorDescs();
					if (element.Device.CheckerData != null)
						foreach (clsStdParameter param in element.Device.CheckerData)
							param.setIsVisible(false);
					_shadow.Add(element);
				}
			}
		}

		/// <summary>
		/// Keys come from the new shadow, but elements are read from the source shadow. Once a
		/// second power supply appears, every supply, including the first, gets errPowerSupply and
		/// no tree is built. With no supply, only a global taskPowerSupply entry is added.
		/// </summary>
		private void doCreateCheckObjects()
		{
			//get root object
			clsSegElement rootObjElement = null;
			bool rootMultiple = false;
			clsStrings keys = _shadow.GetKeys();
			foreach (string key in keys)
			{
				clsSegElement element = _srcShadow[key];
				if (element.Device.Type == enumDeviceType.dtPowerSupply)
				{
					if (rootObjElement == null)
						rootObjElement = element;
					else
					{
						rootMultiple = true;
						element.Device.Errors.Add(clsGlobals.ErrorDescs["errPowerSupply"]);
					}
				}
			}
			//validate
			if ((rootObjElement == null) || rootMultiple)
			{
				if (rootObjElement == null)
					_globalErrors.Add(clsGlobals.ErrorDescs["taskPowerSupply"]);
				else
					rootObjElement.Device.Errors.Add(clsGlobals.ErrorDescs["errPowerSupply"]);
			}
			else
			{				
				_rootObj = new clsCheckObj(rootObjElement, _shadow);

				//Get dissociated devices
				clsStrings connKeys = new clsStrings();
				// Any key that CollectAllKeys does not reach from the root is flagged
				// warnNotConnected.
				_rootObj.CollectAllKeys(connKeys);
				foreach (string key in keys)
					if (! connKeys.Contains(key))
					{
						clsSegElement element = _srcShadow[key];
						if (element != null)
							element.Device.Errors.Add(clsGlobals.ErrorDescs["warnNotConnected"]);
					}
			}
		}

		/// <summary>
		/// Columns are filled by position: 0 tag, 1 type letter, 2 text, 3 help or exception
		/// message, 4 a space, 5 key, 6 and 7 help document and key. Global errors have an empty
		/// tag and key.
		/// </summary>
		private void doBuildErrorLogTable()
		{
			DataSet dataSet = clsGlobals.ErrorLog.GetStdDataSet();
			DataTable table = dataSet.Tables[0];

			if (_errorDescr.Length > 0)
			{			
				DataRow row = table.NewRow();
				row[1] = c_E;
				row[2] = c_ExecutionError;
				row[3] = _errorDescr;
				row[4] = " ";
				_hasErrors = true;
				table.Rows.Add(row);
			}
			else
			{
				//add global errors
				foreach (clsXmlErrorDesc err in _globalErrors)
					table.Rows.Add(doBuildErrorLogRow(table, "", "", err));

				//get all errors from shadow
				foreach (string key in _shadow.GetKeys())
				{
					clsSegElement element = _shadow[key];
					string tag = element.Device.Tag.StrValue;
					foreach (clsXmlErrorDesc err in element.Device.Errors)
						table.Rows.Add(doBuildErrorLogRow(table, tag, key, err));
					if (element.Cable != null)
						foreach (clsXmlErrorDesc err in element.Cable.Errors)
							table.Rows.Add(doBuildErrorLogRow(table, element.Cable.Tag.StrValue, key, err));
				}
			}
			_errorLogDataSet = dataSet;
		}

		/// <summary>
		/// Any type other than Task or Warning maps to E and sets _hasErrors; nothing here sets it
		/// back to false.
		/// </summary>
		private DataRow doBuildErrorLogRow(DataTable Table, string Tag, string Key, clsXmlErrorDesc err)
		{
			DataRow row = Table.NewRow();
			row[0] = Tag;
			switch (err.Type)
			{
				case enumErrorType.Task:
					row[1] = c_T;
					break;
				case enumErrorType.Warning:
					row[1] = c_W;
					break;
				default:
					row[1] = c_E;
					_hasErrors = true;
					break;
			}
			row[2] = err.Description.Text;
			row[4] = " ";
			row[5] = Key;
			row[3] = err.Description.Help;
			row[6] = err.Description.HelpDocument;
			row[7] = err.Description.HelpKey;
			return row;
		}
        #endregion
    }
}
