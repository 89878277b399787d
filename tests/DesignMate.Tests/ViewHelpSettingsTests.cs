/*
 * Drives the running program through its View, Help and Window menus, the settings dialog and the
 * context menus of the tree and the editor, and checks what each shows or changes. Private fields
 * and protected mouse handlers are reached by reflection with the Private flags. Modal dialogs are
 * opened with ClickMenu(false, ...) or UiAsync, so the test thread stays free to find and answer
 * them, while WaitFor polls conditions on the UI thread. Settings, panels and open documents are
 * put back in finally blocks, since every test in the collection shares one program instance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using SegPlan.Controls;
using SegPlan.Document;
using SegPlan.Settings;
using Xunit;

namespace SegPlan.Tests
{
	[Collection("Program")]
	public class ViewHelpSettingsTests
	{
		/// <summary>
		/// Covers instance and static members, so the same flags find instance fields such as
		/// _currentTree and the static PopupMenu.shown.
		/// </summary>
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		private readonly ProgramFixture _program;

		public ViewHelpSettingsTests(ProgramFixture program)
		{
			_program = program;
		}

		[Fact]
		public void SettingsEnglishAndFahrenheitShowFeetAndFahrenheitRerunTheCheckerAndAreKept()
		{
			FrmDocument doc = NewNormalDocument();
			try
			{
				ChooseUnits("English", "Fahrenheit");
				Assert.True(WaitFor(() => Labels(clsGlobals.PropertyEditor).Contains("ft")));
				Assert.Contains("F", _program.Ui(() => Labels(clsGlobals.PropertyEditor)));
				// The checker runs again and its report gives the default cable length, 50 m, in feet.
				Assert.True(WaitFor(() => doc.ReportView.RTFReport.Contains("164ft")));

				// The next start reads the choice back from the registry settings.
				_program.Ui(() =>
				{
					// Resetting the globals first means the asserts below can only pass if
					// doDeserializeSettings reads English and Fahrenheit back from the registry.
					clsGlobals.Measures = clsGlobals.enumMeasures.Metric;
					clsGlobals.TemperatureUnit = clsGlobals.enumTemperatureUnits.Celsius;
					typeof(FrmMain).GetMethod("doDeserializeSettings", Private).Invoke(_program.Main, null);
				});
				Assert.Equal(clsGlobals.enumMeasures.English, clsGlobals.Measures);
				Assert.Equal(clsGlobals.enumTemperatureUnits.Fahrenheit, clsGlobals.TemperatureUnit);
			}
			finally
			{
				// Runs in finally so Metric and Celsius are restored and written even when an
				// assert above fails.
				ChooseUnits("Metric", "Celsius");
				_program.CloseWithoutSaving(doc);
				// Mono writes registry values out some seconds after a change: a test host ended
				// before that leaves the settings keys without values, and the next start fails.
				Flush(Registry.CurrentUser.OpenSubKey(clsGlobals.Resources.RegistrySettingsKey));
			}
		}

		[Fact]
		public void HelpTopicsHandsTheManualThatShipsWithTheProgramToTheHelpViewer()
		{
			// Mono's Help.ShowHelp starts the program named by MONO_HELP_VIEWER with the file.
			string viewer = Path.GetTempFileName();
			// The fake viewer writes its arguments into this file, so its content is what
			// Help.ShowHelp passed.
			string opened = viewer + ".txt";
			File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" > " + opened + "\n");
			// WaitForExit makes the script executable before the menu is clicked.
			Process.Start("chmod", "+x " + viewer).WaitForExit();
			// The fixture executes the program's assembly in this same AppDomain, so a variable
			// set here reaches the program's Help call.
			Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
			try
			{
				_program.ClickMenu(true, "Help", "Plan Generation Methodology");
				Assert.True(WaitFor(() => File.Exists(opened) && File.ReadAllText(opened).Length > 0));
				// Trim drops the newline that echo adds.
				Assert.Equal(clsGlobals.Resources.ManualFilename, File.ReadAllText(opened).Trim());
				Assert.True(File.Exists(clsGlobals.Resources.ManualFilename));
			}
			finally
			{
				// Clearing the variable and deleting both files keeps the fake viewer out of later
				// tests.
				Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
				File.Delete(viewer);
				File.Delete(opened);
			}
		}

		[Fact]
		public void HelpAboutShowsTheBitmapVersionCopyrightAndLicence()
		{
			// About is modal, so the click is posted without waiting.
			_program.ClickMenu(false, "Help", "About");
			frmAbout about = _program.WaitForForm<frmAbout>();
			_program.Ui(() =>
			{
				Control picture = about.Controls.Find("_pVersion", true)[0];
				Assert.Same(clsGlobals.Resources.AboutBitmap, picture.BackgroundImage);
				Assert.Equal(clsGlobals.Resources.AboutBackcolor, picture.BackColor);
				Assert.Equal(clsGlobals.GetVersion(), about.Controls.Find("_lblVersNum", true)[0].Text);
				Assert.Equal(clsGlobals.GetCopyright(), about.Controls.Find("_lblCopyrightText", true)[0].Text);
				Assert.Contains("licence", about.Controls.Find("_richTextBoxLicense", true)[0].Text);
			});
			// ClickButton posts the click; WaitFor then polls until the dialog has closed.
			_program.ClickButton(about, "_Ok");
			Assert.True(WaitFor(() => !about.Visible));
		}

		[Fact]
		public void TheDatasheetLinkOfTheTreeAndOfTheEditorReportsTheShellsFailure()
		{
			FrmDocument doc = _program.NewDocument();
			try
			{
				// The shipped catalog gives the power supply a datasheet key.
				TreeView tree = _program.Ui(() => (TreeView)typeof(ctlTreeViewManager).GetField("_currentTree", Private).GetValue(clsGlobals.TreeViewManager));
				// Leaves yields only childless nodes, the devices; First throws if no device has a
				// datasheet key.
				TreeNode node = _program.Ui(() => Leaves(tree.Nodes).First(n => Device(n).DatasheetLink.Length > 0));
				string key = _program.Ui(() => Device(node).DatasheetLink);

				// Tree: right-click the device, "Device datasheet"; then "Insert element" for the editor.
				ToolStripItemCollection treeMenu = _program.Ui(() =>
				{
					// The node is selected and the right click lands 2 px inside its bounds, so
					// the tree's handler sees a click on that device.
					tree.SelectedNode = node;
					Rectangle b = node.Bounds;
					Raise(tree, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, b.X + 2, b.Y + 2, 0));
					// The menu the click built is read from the tree manager's private
					// _contextMenu.
					return ((ContextMenuStrip)typeof(ctlTreeViewManager).GetField("_contextMenu", Private).GetValue(clsGlobals.TreeViewManager)).Items;
				});
				Assert.Equal(DatasheetError(key), ClickForMessage(treeMenu, "Device datasheet"));
				// Inserting the selected device gives the editor a placed device to right-click.
				_program.Ui(() => treeMenu.Cast<ToolStripItem>().First(i => i.Text == "Insert element").PerformClick());

				// Editor: right-click the placed device, "Device datasheet".
				ToolStripItemCollection editorMenu = _program.Ui(() =>
				{
					Control editor = doc.EditorView.SegmentEditor;
					object device = ((System.Collections.IEnumerable)editor.GetType().GetField("_visibleObjects", Private).GetValue(editor))
						.Cast<object>().First(o => o.GetType().Name == "clsVODevice");
					// DrawingRect is in drawing coordinates; DrawPoint2View maps its centre to
					// control coordinates, e.g. a rect (100, 40, 60, 30) gives the centre (130,
					// 55) before mapping.
					Rectangle r = (Rectangle)device.GetType().GetProperty("DrawingRect").GetValue(device);
					Point p = (Point)editor.GetType().GetMethod("DrawPoint2View", Private, null, new[] { typeof(Point) }, null)
						.Invoke(editor, new object[] { new Point(r.X + r.Width / 2, r.Y + r.Height / 2) });
					// Mirrors a real right click: the pointer moves onto the device, then the
					// button goes down and up.
					Raise(editor, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, 0));
					Raise(editor, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, p.X, p.Y, 0));
					Raise(editor, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, p.X, p.Y, 0));
					// PopupMenu keeps the menu last shown in its static field shown, hence
					// GetValue(null).
					return ((ContextMenuStrip)typeof(BelveRex.Menus.PopupMenu).GetField("shown", Private).GetValue(null)).Items;
				});
				Assert.Equal(DatasheetError(key), ClickForMessage(editorMenu, "Device datasheet"));
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void ViewShowsThePanelsAndTogglesTheToolbarsWithTheirCheckMarks()
		{
			// Each dock panel is hidden, then its View item, named by the panel's title, must
			// bring it back.
			foreach (string field in new[] { "_treeView", "_propertyView", "_errorLog" })
			{
				var panel = _program.Ui(() => (Xceed.DockingWindows.ToolWindow)typeof(FrmMain).GetField(field, Private).GetValue(_program.Main));
				_program.Ui(() => panel.ToolWindowVisible = false);
				_program.ClickMenu(true, "View", _program.Ui(() => panel.Text));
				Assert.True(_program.Ui(() => panel.Visible));
			}
			// Maps each View menu text to the name of its toolbar control.
			var toolbars = new Dictionary<string, string> { { "File bar", "FileTB" }, { "Editing bar", "EditTB" },
				{ "View bar", "ViewTB" }, { "Window bar", "WindowTB" }, { "Help bar", "HelpTB" } };
			foreach (var toolbar in toolbars)
			{
				Control strip = _program.Ui(() => _program.Main.Controls.Find(toolbar.Value, true)[0]);
				// Expects every toolbar to start visible: the first click hides it, the second
				// shows it again, and the check mark must follow each time.
				foreach (bool visible in new[] { false, true })
				{
					_program.ClickMenu(true, "View", toolbar.Key);
					Assert.Equal(visible, _program.Ui(() => strip.Visible));
					Assert.Equal(visible, ViewMenuChecked(toolbar.Key));
				}
			}
		}

		[Fact]
		public void WindowCascadesTilesAndActivatesFromItsList()
		{
			FrmDocument first = NewNormalDocument();
			FrmDocument second = NewNormalDocument();
			try
			{
				_program.ClickMenu(true, "Window", "Cascade");
				// Cascade offsets the later window right and down at the same size.
				Assert.True(_program.Ui(() => second.Left > first.Left && second.Top > first.Top && second.Size == first.Size));
				_program.ClickMenu(true, "Window", "Tile horizontally");
				Assert.True(_program.Ui(() => second.Left == first.Left && second.Top != first.Top && second.Width == first.Width));
				_program.ClickMenu(true, "Window", "Tile vertically");
				Assert.True(_program.Ui(() => second.Top == first.Top && second.Left != first.Left && second.Height == first.Height));

				Assert.Same(second, _program.Ui(() => _program.Main.ActiveMdiChild));
				// Window > Select lists items as an index and the window title; the first document
				// is expected at index 0.
				_program.ClickMenu(true, "Window", "Select", "0 " + _program.Ui(() => first.Text));
				Assert.Same(first, _program.Ui(() => _program.Main.ActiveMdiChild));
			}
			finally
			{
				// Closed in reverse order of opening.
				_program.CloseWithoutSaving(second);
				_program.CloseWithoutSaving(first);
			}
		}

		/// <summary>
		/// A new document in a normal window: a maximized one puts its untitled window items in
		/// the menu strip, where ClickMenu reads their null texts.
		/// </summary>
		private FrmDocument NewNormalDocument()
		{
			FrmDocument doc = _program.NewDocument();
			_program.Ui(() => doc.WindowState = FormWindowState.Normal);
			return doc;
		}

		/// <summary>
		/// View > Measures system: picks the two units in the dialog and clicks OK.
		/// </summary>
		private void ChooseUnits(string measures, string temperature)
		{
			_program.ClickMenu(false, "View", "Measures system");
			frmSettings dialog = _program.WaitForForm<frmSettings>();
			_program.Ui(() =>
			{
				// Controls walks nested controls too; each radio whose text names either unit gets
				// checked, and AcceptButton confirms.
				foreach (RadioButton radio in Controls(dialog).OfType<RadioButton>())
					if (radio.Text == measures || radio.Text == temperature)
						radio.Checked = true;
				((Button)dialog.AcceptButton).PerformClick();
			});
			// SetMeasuresSystem, after the settings are written, maps metres to feet for English.
			Assert.True(WaitFor(() => !dialog.Visible && clsGlobals.DictConversionUnit.ContainsKey("m") == (measures == "English")));
		}

		/// <summary>
		/// Flushes the key and, recursively, every subkey beneath it.
		/// </summary>
		private static void Flush(RegistryKey key)
		{
			key.Flush();
			foreach (string name in key.GetSubKeyNames())
				Flush(key.OpenSubKey(name));
		}

		/// <summary>
		/// Opens the View drop-down around the read, as ClickMenu does for each level, then closes
		/// it again.
		/// </summary>
		private bool ViewMenuChecked(string text)
		{
			return _program.Ui(() =>
			{
				var view = _program.Main.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == "View");
				view.ShowDropDown();
				bool isChecked = view.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == text).Checked;
				view.HideDropDown();
				return isChecked;
			});
		}

		private string DatasheetError(string key)
		{
			// The "\n" between the two sentences must match the message text exactly.
			return "An error has occurred while trying to open the datasheet " + key + ".\nCannot find the specified file";
		}

		/// <summary>
		/// Clicks a context-menu item that ends in a message box, and returns the box's text after
		/// closing it.
		/// </summary>
		private string ClickForMessage(ToolStripItemCollection menu, string text)
		{
			// Posted without waiting, since the message box is modal and would block Ui.
			_program.UiAsync(() => menu.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick());
			Form box = null;
			// If no box appears within WaitFor's 30 s, box stays null and the next line fails.
			WaitFor(() => (box = OpenMessageBox()) != null);
			// The message text is read from the box form's private field msgbox_text.
			string message = _program.Ui(() => (string)box.GetType().GetField("msgbox_text", Private).GetValue(box));
			// Closing the box ends its modal loop, so the posted click can return.
			_program.Ui(() => box.Close());
			return message;
		}

		private Form OpenMessageBox()
		{
			// Matched by type name, since the box's form type is only known by name here.
			return _program.Ui(() => Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm" && f.Visible));
		}

		private bool WaitFor(Func<bool> condition)
		{
			// 300 tries 100 ms apart give about 30 s; on timeout it returns false and leaves the
			// failure to the caller's assert.
			for (int i = 0; i < 300; i++)
			{
				if (_program.Ui(condition))
					return true;
				Thread.Sleep(100);
			}
			return false;
		}

		private static void Raise(Control control, string handler, MouseEventArgs e)
		{
			// Invokes Control's protected handler, so the control's own overrides and events run
			// as for real input.
			typeof(Control).GetMethod(handler, Private).Invoke(control, new object[] { e });
		}

		private static Data.clsStdDevice Device(TreeNode node)
		{
			// Builds a new device from the node's XmlNode Tag on each call.
			return Data.clsXmlMainCatalog.Instance().CreateDevice((XmlNode)node.Tag);
		}

		private static IEnumerable<TreeNode> Leaves(TreeNodeCollection nodes)
		{
			// Depth-first: a childless node is yielded itself, at any level, including the top
			// one.
			foreach (TreeNode n in nodes)
				foreach (TreeNode leaf in n.Nodes.Count == 0 ? new[] { n } : Leaves(n.Nodes))
					yield return leaf;
		}

		private static IEnumerable<Control> Controls(Control parent)
		{
			// Pre-order: each child comes before its own descendants.
			foreach (Control c in parent.Controls)
				foreach (Control d in new[] { c }.Concat(Controls(c)))
					yield return d;
		}

		private static List<string> Labels(Control parent)
		{
			// Only visible labels count, so hidden unit labels don't match.
			return Controls(parent).OfType<Label>().Where(l => l.Visible).Select(l => l.Text).ToList();
		}
	}
}
