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
			// CreateDocument skips args[0], the program's own name.
			List<string> args = new List<string>();
			args.Add(Application.ExecutablePath);
			args.AddRange(e.CommandLine);
			((FrmMain)MainForm).CreateDocument(args.ToArray());
		}
	}
}
