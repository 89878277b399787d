/*
 * Entry point that enables visual styles, passes the command-line arguments to a single-instance
 * controller built with the application's resource manager, and shows any exception's message in
 * an error box.
 */
using System;
using System.Windows.Forms;
using System.Resources ; 

namespace DesignMate {
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class MainForm {

		[STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			string[] args = Environment.GetCommandLineArgs();

			try {
				SegPlan.SingleInstanceController controller = new SegPlan.SingleInstanceController(DesignMate.Resources.FFSegPlan.ResourceManager);
				controller.Run(args);
			}
			catch (Exception err) {
				MessageBox.Show(err.Message, "Northwind Consortium DesignMATE", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
