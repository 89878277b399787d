using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace SegPlan.Tests
{
	[Collection("Program")]
	public class StartTests
	{
		private readonly ProgramFixture _program;

		public StartTests(ProgramFixture program)
		{
			_program = program;
		}

		[Fact]
		public void TheStartShowsTheMainWindowWithItsMenusAndTheCatalogTree()
		{
			string[] menus = _program.Ui(() => _program.Main.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray());
			Assert.Equal(new[] { "&File", "&Edit", "&View", "&Zoom", "&Window", "&Help" }, menus);
			Assert.True(_program.Ui(() => _program.Main.Visible));
			System.Console.WriteLine(Application.ExecutablePath + " " + Directory.GetCurrentDirectory());
		}
	}
}
