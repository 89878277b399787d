/*
 * Checks, on the program the shared "Program" fixture has already started, that the main window is
 * visible with its six top menus in order and its panels, and that the catalog's device tree holds
 * both segment types, each offering every listed kind of device. Every read of program state goes
 * through _program.Ui, so it runs on the program's UI thread.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SegPlan.Data;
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
		public void TheStartShowsTheMainWindowWithItsMenusAndPanels()
		{
			string[] menus = _program.Ui(() => _program.Main.MainMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text.Replace("&", "")).ToArray());
			Assert.Equal(new[] { "File", "Edit", "View", "Zoom", "Window", "Help" }, menus);
			Assert.True(_program.Ui(() => _program.Main.Visible));
			Assert.True(_program.Ui(() => clsGlobals.TreeViewManager.Visible && clsGlobals.PropertyEditor != null));
		}

		[Fact]
		public void TheShippedCatalogGivesTheDeviceTreeOfBothSegmentTypesWithEveryKindOfDevice()
		{
			TreeNode root = _program.Ui(() => clsXmlMainCatalog.Instance().DeviceTreeNode);
			// Single fails the test unless the device tree root has exactly one child.
			TreeNode fieldbus = root.Nodes.Cast<TreeNode>().Single();
			Assert.Equal(new[] { "Safe area", "Hazardous area" }, fieldbus.Nodes.Cast<TreeNode>().Select(n => n.Text));
			foreach (TreeNode segmentType in fieldbus.Nodes)
			{
				var kinds = new HashSet<enumDeviceType>();
				// Walks groups, then devices, under each segment type and builds each device from
				// its node's Tag to read its Type; Superset still passes if kinds beyond the seven
				// listed appear.
				foreach (TreeNode group in segmentType.Nodes)
					foreach (TreeNode device in group.Nodes)
						kinds.Add(_program.Ui(() => clsXmlMainCatalog.Instance().CreateDevice((XmlNode)device.Tag).Type));
				Assert.Superset(new HashSet<enumDeviceType> { enumDeviceType.dtMaster, enumDeviceType.dtPowerSupply, enumDeviceType.dtJunctionBox,
					enumDeviceType.dtFieldBusBarrier, enumDeviceType.dtLPBarrier, enumDeviceType.dtTerminator, enumDeviceType.dtEndDevice }, kinds);
			}
		}
	}
}
