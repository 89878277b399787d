using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;


[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SegPlan.Tests
{
	/// <summary>
	/// Starts the program once through its own start (SingleInstanceController, as MainForm.Main
	/// does) on a UI thread of its own; the tests act on the running program through Ui.
	/// </summary>
	public sealed class ProgramFixture
	{
		public ProgramFixture()
		{
			// Runs the program's Main, which also makes DesignMate.exe the entry assembly whose
			// attributes give the product name, company and version.
			string exe = typeof(FrmMain).Assembly.Location;
			// Under the test host the process's command line names the host, and the program takes
			// its folder (the catalog's) from the command line's first word: start as DesignMate.exe.
			mono_runtime_set_main_args(1, new[] { exe });
			var thread = new Thread(() => AppDomain.CurrentDomain.ExecuteAssembly(exe));
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			// The start dialog comes up once the main window is shown; the tests start from there.
			frmStart start = WaitForForm<frmStart>();
			Ui(() => start.DialogResult = DialogResult.Cancel);
		}

		[DllImport("__Internal")]
		private static extern int mono_runtime_set_main_args(int argc, string[] argv);

		public FrmMain Main => clsGlobals.MainFrame;

		public void Ui(Action action) => Main.Invoke(action);

		public T Ui<T>(Func<T> func) => (T)Main.Invoke(func);

		/// <summary>
		/// Starts an action on the UI thread without waiting for it, for one that opens a modal
		/// dialog.
		/// </summary>
		public void UiAsync(Action action) => Main.BeginInvoke(action);

		/// <summary>
		/// Clicks the menu item reached through the given texts (ampersands left out).
		/// </summary>
		public void ClickMenu(bool wait, params string[] path)
		{
			Action click = () =>
			{
				ToolStripItemCollection items = Main.MainMenuStrip.Items;
				ToolStripMenuItem item = null;
				foreach (string text in path)
				{
					item = items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == text);
					item.ShowDropDown();
					items = item.DropDownItems;
				}
				item.PerformClick();
			};
			if (wait)
				Ui(click);
			else
				UiAsync(click);
		}

		/// <summary>
		/// Waits until a form of type T is open (a modal dialog, say) and returns it.
		/// </summary>
		public T WaitForForm<T>(int seconds = 60) where T : Form
		{
			for (int i = 0; i < seconds * 10; i++)
			{
				if (Main != null && Main.IsHandleCreated)
				{
					T form = Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible));
					if (form != null)
						return form;
				}
				if (i == 50) foreach (Form f in Application.OpenForms) foreach (Control c in f.Controls) Console.WriteLine("CTL " + c.Text);
				if (i % 50 == 0) Console.WriteLine(Application.ExecutablePath + "wait " + (Main != null) + " " + (Main != null && Main.IsHandleCreated) + " " + string.Join(",", Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name)));
				Thread.Sleep(100);
			}
			throw new TimeoutException(typeof(T).Name + " did not open");
		}
	}

	[CollectionDefinition("Program")]
	public sealed class ProgramCollection : ICollectionFixture<ProgramFixture>
	{
	}
}
