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
					item = items.OfType<ToolStripMenuItem>().First(i => i.Text?.Replace("&", "") == text);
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
		/// File > New: picks the segment type (0 safe area, 1 hazardous area) in the dialog that
		/// a new project opens, and returns the new document window.
		/// </summary>
		public Document.FrmDocument NewDocument(int segmentType = 0)
		{
			int before = Ui(() => Main.MdiChildren.Length);
			ClickMenu(false, "File", "New");
			CustomControls.frmSelectFBType dialog = WaitForForm<CustomControls.frmSelectFBType>();
			Ui(() =>
			{
				TreeView tree = dialog.Controls.OfType<TreeView>().First();
				tree.SelectedNode = tree.Nodes[0].Nodes[segmentType];
				dialog.DialogResult = DialogResult.OK;
			});
			for (int i = 0; i < 100 && Ui(() => Main.MdiChildren.Length) == before; i++)
				Thread.Sleep(100);
			return Ui(() => (Document.FrmDocument)Main.ActiveMdiChild);
		}

		/// <summary>
		/// Closes a document, answering a save question with No.
		/// </summary>
		public void CloseWithoutSaving(Document.FrmDocument document)
		{
			bool dirty = Ui(() => document.ProjectData.IsDirty);
			UiAsync(() => document.Close());
			if (dirty)
				ClickButton(WaitForForm<frmSaveList>(), "_No");
			for (int i = 0; i < 100 && Ui(() => !document.IsDisposed); i++)
				Thread.Sleep(100);
		}

		/// <summary>
		/// Clicks the button of an open form by its name.
		/// </summary>
		public void ClickButton(Form form, string name)
		{
			UiAsync(() => ((Button)form.Controls.Find(name, true)[0]).PerformClick());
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
