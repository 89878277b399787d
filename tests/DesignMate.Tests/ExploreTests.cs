using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using CustomControls;

namespace SegPlan.Tests
{
	[Collection("Program")]
	public class ExploreTests
	{
		private readonly ProgramFixture _program;
		public ExploreTests(ProgramFixture program) { _program = program; }

		[Fact]
		public void Explore()
		{
			_program.UiAsync(() => { try { var d = new SegPlan.Document.FrmDocument("x.xml"); Console.WriteLine("INIT " + d.ProjectData.InitNew()); } catch (Exception e) { Console.WriteLine("EXC " + e); } });
			var dlg = _program.WaitForForm<frmSelectFBType>(20);
			_program.Ui(() => {
				var tree = dlg.Controls.OfType<TreeView>().First();
				tree.SelectedNode = tree.Nodes[0].Nodes[0];
				dlg.DialogResult = DialogResult.OK;
			});
			System.Threading.Thread.Sleep(3000);
			_program.Ui(() => {
				foreach (Form f in Application.OpenForms) Console.WriteLine("FORM " + f.GetType().Name + " " + f.Text + " " + f.Visible);
				Console.WriteLine("MDI " + _program.Main.MdiChildren.Length);
			});
		}
	}
}
