using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;

namespace SegPlan
{
	/// <summary>
	/// The program's start: loads the global resources, runs the one main window, and hands the
	/// command-line files of a second start to the running window.
	/// </summary>
	public class SingleInstanceController : WindowsFormsApplicationBase
	{
		public SingleInstanceController(ResourceManager resourceManager)
		{
			clsGlobals.Resources.LoadGlobalResources(resourceManager);
			IsSingleInstance = true;
			StartupNextInstance += onStartupNextInstance;
		}

		protected override void OnCreateMainForm()
		{
			MainForm = new FrmMain();
		}

		private void onStartupNextInstance(object sender, StartupNextInstanceEventArgs e)
		{
			// The second start hands over the whole command line that Main passed to Run, whose
			// args[0] is the program's own name; CreateDocument skips it.
			List<string> args = new List<string>(e.CommandLine);
			((FrmMain)MainForm).CreateDocument(args.ToArray());
		}
	}
}
