/*
 * Tests that drive the running program through the shared ProgramFixture: each test opens the
 * device catalog editor from the View menu, clicks its buttons by control name, answers message
 * boxes and file dialogs by finding their forms, and then checks both the trees on screen and the
 * user catalog's XML document. Every touch of a control goes through _program.Ui. Actions that
 * open a window the test must then answer go through UiAsync or ClickButton. Dispose puts the
 * catalog back after each test, and the waiting helpers poll up to 100 times at 100 ms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SegPlan.Data;
using SegPlan.DeviceCatalogEditor;
using SegPlan.Document;
using Xunit;

namespace SegPlan.Tests
{
	/// <summary>
	/// xUnit runs the classes of one collection one after another. These tests need that, because
	/// they share one main window and one user catalog.
	/// </summary>
	[Collection("Program")]
	public class CatalogEditorTests : IDisposable
	{
		private readonly ProgramFixture _program;

		public CatalogEditorTests(ProgramFixture program)
		{
			_program = program;
		}

		/// <summary>
		/// Leaves no user catalog file behind and gives the main window the shipped catalog again.
		/// </summary>
		public void Dispose()
		{
			// The user file is deleted before the catalog is loaded again and before the main
			// window's private LoadCfgData is invoked by reflection, so devices saved by one test
			// do not reach the next.
			_program.Ui(() =>
			{
				clsGlobals.Resources.XmlCfgUserFileName.Delete();
				UserCatalogLoader.Instance().LoadUserCatalog(false);
				typeof(FrmMain).GetMethod("LoadCfgData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_program.Main, null);
			});
		}

		[Fact]
		public void TheEditorOpensWithoutProjectAndMakesCopiesAndDeletesDevicesAndCables()
		{
			FrmDocument doc = _program.NewDocument();
			// With a document open, the editor's menu item must be disabled. Its Enabled state is
			// read while the View menu is dropped down, and '&' is stripped from the texts so
			// mnemonics do not break the match.
			Assert.False(_program.Ui(() =>
			{
				ToolStripMenuItem view = _program.Main.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text?.Replace("&", "") == "View");
				view.ShowDropDown();
				bool enabled = view.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text.Replace("&", "") == "Device Catalog Editor").Enabled;
				view.HideDropDown();
				return enabled;
			}));
			_program.CloseWithoutSaving(doc);

			CatalogEditor editor = OpenEditor();
			// Save and Close stand within their panel (Mono scales them after placing them).
			Assert.True(_program.Ui(() => Find<Button>(editor, "_btnClose").Right <= Find<Panel>(editor, "_pnlControlButtons").Width));
			TreeView devices = Tree(editor, "_ctlTreeDevices");
			// New and then Copy on the same device gives the copy the suffix " (1)"; Delete then
			// removes the selected copy.
			Click(editor, "_btnNew");
			Click(editor, "_btnCopy");
			Assert.Equal(new[] { "User field device", "User field device (1)" }, Texts(devices));
			Click(editor, "_btnDelete");
			Assert.Equal(new[] { "User field device" }, Texts(devices));

			_program.Ui(() => Find<TabControl>(editor, "_tabControl").SelectedIndex = 1);
			Click(editor, "_btnNew");
			Assert.Equal(new[] { "User cable" }, Texts(Tree(editor, "_ctlTreeCables")));
			// The device and the cable each add one DeviceID node under DeviceTreeRoot of the user
			// catalog document, even before anything is saved.
			Assert.Equal(2, _program.Ui(() => UserCatalogLoader.Instance().Document.SelectNodes("*/DeviceTreeRoot/DeviceID").Count));

			// Closing asks whether to save; No gives back the catalog as it was.
			CloseEditor(editor, "No");
			// Answering No to the save question takes the catalog back to zero user devices.
			Assert.Equal(0, _program.Ui(() => UserCatalogLoader.Instance().Document.SelectNodes("*/DeviceTreeRoot/DeviceID").Count));
		}

		[Fact]
		public void RenamingAndThePropertyViewWriteTheCatalogAndANameIsUniqueInItsOwnTree()
		{
			CatalogEditor editor = OpenEditor();
			TreeView devices = Tree(editor, "_ctlTreeDevices");
			Click(editor, "_btnNew");
			Rename(_program.Ui(() => devices.Nodes[0]), "Valve");
			SetParameter(editor, "manufacturer", "ACME");
			SetParameter(editor, "InputCurrent", "35");
			// The values are read back from the catalog XML, not from the editor, to prove that
			// renaming and the property view write through to it.
			XmlNode device = _program.Ui(() => clsXmlLoader.GetDeviceByDeviceID((XmlNode)devices.Nodes[0].Tag));
			XmlNode description = _program.Ui(() => clsXmlLoader.GetDescriptionByDevice(device));
			Assert.Equal("Valve", _program.Ui(() => description.Attributes["text"].Value));
			Assert.Equal("ACME", _program.Ui(() => description.Attributes["manufacturer"].Value));
			// The value is parsed with the invariant culture, so the check does not depend on the
			// machine's decimal separator.
			Assert.Equal(35, _program.Ui(() => double.Parse(device.SelectSingleNode("DeviceData/EndDeviceData/InputCurrent/@value").Value, System.Globalization.CultureInfo.InvariantCulture)));

			// Setting the text parameter also renames the tree node, so the name and the label
			// stay in step.
			SetParameter(editor, "text", "Valve 2");
			Assert.Equal(new[] { "Valve 2" }, Texts(devices));
			Assert.Equal("Valve 2", _program.Ui(() => description.Attributes["text"].Value));

			// A cable may not take the name of another cable.
			_program.Ui(() => Find<TabControl>(editor, "_tabControl").SelectedIndex = 1);
			TreeView cables = Tree(editor, "_ctlTreeCables");
			Click(editor, "_btnNew");
			Click(editor, "_btnNew");
			// Giving the second cable the first's name brings a warning, answered with OK, and the
			// cable keeps "User cable (1)".
			Rename(_program.Ui(() => cables.Nodes[1]), "User cable", "OK");
			Assert.Equal(new[] { "User cable", "User cable (1)" }, Texts(cables));
			// A copy is numbered after its own name, not after a shorter name it starts with.
			TreeNode first = _program.Ui(() => cables.Nodes[0]);
			Rename(first, "User cable long");
			_program.Ui(() => cables.SelectedNode = first);
			Click(editor, "_btnCopy");
			// After the first cable is renamed "User cable long", its copy becomes "User cable
			// long (1)" and not "User cable (2)". The texts are sorted, so the check does not
			// depend on the tree's order.
			Assert.Equal(new[] { "User cable (1)", "User cable long", "User cable long (1)" }, Texts(cables).OrderBy(t => t));
			CloseEditor(editor, "No");
		}

		[Fact]
		public void TheIconAndTheDrawingComeFromABitmapFile()
		{
			// Short names: the file dialog's name box must not scroll (Mono hangs in ScrollWindow then).
			string file = Path.Combine(Path.GetTempPath(), "i10.bmp");
			// The source is 40 by 30 and not square, so the 16x16 icon and the 26x26 drawing
			// checked below come from scaling, and the red centre pixels show the content came
			// along.
			using (var bmp = new Bitmap(40, 30))
			{
				using (Graphics g = Graphics.FromImage(bmp))
					g.Clear(Color.Red);
				bmp.Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
			}
			try
			{
				CatalogEditor editor = OpenEditor();
				Click(editor, "_btnNew");
				XmlNode deviceID = _program.Ui(() => (XmlNode)Tree(editor, "_ctlTreeDevices").Nodes[0].Tag);
				_program.ClickButton(editor, "_btnSetIcon");
				AnswerFileDialog(file);
				_program.ClickButton(editor, "_btnBitmap");
				AnswerFileDialog(file);
				// Both images are decoded again from the catalog XML through clsXmlBitmap, not
				// taken from the editor's controls.
				Bitmap icon = _program.Ui(() => new clsXmlBitmap(clsXmlLoader.GetImglistBitmapByDeviceID(deviceID)).Bmp);
				Bitmap drawing = _program.Ui(() => new clsXmlBitmap(clsXmlLoader.GetBitmapNodeByDevice(clsXmlLoader.GetDeviceByDeviceID(deviceID))).Bmp);
				Assert.Equal(new Size(16, 16), icon.Size);
				Assert.Equal(new Size(26, 26), drawing.Size);
				Assert.Equal(Color.Red.ToArgb(), icon.GetPixel(8, 8).ToArgb());
				Assert.Equal(Color.Red.ToArgb(), drawing.GetPixel(13, 13).ToArgb());
				Assert.Equal(new Size(26, 26), _program.Ui(() => Find<PictureBox>(editor, "_imgBigImage").Image.Size));
				CloseEditor(editor, "No");
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void TheSegmentTypesChosenForADeviceDecideWhereTheSavedDeviceStandsInTheMainWindow()
		{
			CatalogEditor editor = OpenEditor();
			Click(editor, "_btnNew");
			TreeView segments = Tree(editor, "_ctlTreeSegmentType");
			// The segment-type tree's first node has the areas as its children, and its second
			// child is the one the comment below names.
			TreeNode hazardous = _program.Ui(() => segments.Nodes[0].Nodes[1]);
			// A click on the check box of "Hazardous area".
			_program.Ui(() =>
			{
				segments.Nodes[0].Expand();
				Rectangle bounds = hazardous.Bounds;
				// The point lies 10 pixels left of the label, where the check box is drawn, and 5
				// pixels down into the row. After the click, the box is expected to be clear.
				Raise(segments, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, bounds.X - 10, bounds.Y + 5, 0));
			});
			Assert.False(_program.Ui(() => hazardous.Checked));

			// Showing a cable sets the check boxes to the cable's segment types; the device keeps its own.
			_program.Ui(() => Find<TabControl>(editor, "_tabControl").SelectedIndex = 1);
			Click(editor, "_btnNew");
			_program.Ui(() => Find<TabControl>(editor, "_tabControl").SelectedIndex = 0);
			// Showing a new cable switches the check boxes to the cable's segment types. Back on
			// the device tab, the device's own cleared box must come back.
			Assert.False(_program.Ui(() => hazardous.Checked));

			// After Save no question is asked on closing, so CloseEditor gets null.
			Click(editor, "_btnSave");
			Assert.True(clsGlobals.Resources.XmlCfgUserFileName.Exists);
			CloseEditor(editor, null);

			TreeNode fieldbus = _program.Ui(() => clsXmlMainCatalog.Instance().DeviceTreeNode.Nodes[0]);
			// The saved device appears under the first segment type of the first fieldbus node and
			// not under the second, following the boxes set in the editor.
			Assert.NotNull(FindNode(fieldbus.Nodes[0].Nodes, "User field device"));
			Assert.Null(FindNode(fieldbus.Nodes[1].Nodes, "User field device"));
		}

		[Fact]
		public void AnExportedCatalogComesBackByImportAfterClearing()
		{
			string file = Path.Combine(Path.GetTempPath(), "i10.DeviceCatalog.xml");
			try
			{
				CatalogEditor editor = OpenEditor();
				TreeView devices = Tree(editor, "_ctlTreeDevices");
				Click(editor, "_btnNew");
				_program.ClickButton(editor, "_btnExportCatalog");
				AnswerFileDialog(file);
				// The export may finish after the dialog has closed. WaitUntil does not fail on
				// its own, so a missing file shows up in a later assertion.
				WaitUntil(() => File.Exists(file));

				_program.ClickButton(editor, "_btnDeleteCatalog");
				Answer("Yes");
				WaitUntil(() => _program.Ui(() => devices.Nodes.Count == 0));

				// The import window lists the devices the catalog lacks; the import shows its progress.
				string progress = null;
				// The handler records the open progress windows' texts at the first node
				// insertion, that is, while the import runs. The ?? keeps that first value, even
				// an empty one, for all later insertions.
				XmlNodeChangedEventHandler watch = (s, e) => progress = progress ?? ProgressTexts();
				_program.Ui(() => UserCatalogLoader.Instance().Document.NodeInserted += watch);
				_program.ClickButton(editor, "_btnImportCatalog");
				AnswerFileDialog(file);
				frmImport import = _program.WaitForForm<frmImport>();
				Assert.Equal(new[] { "User field device" }, Texts(_program.Ui(() => import.TreeImportNew)));
				_program.ClickButton(import, "_btnOK");
				WaitUntil(() => _program.Ui(() => devices.Nodes.Count == 1));
				// The handler is removed so that it does not outlive the test on the shared
				// document.
				_program.Ui(() => UserCatalogLoader.Instance().Document.NodeInserted -= watch);
				Assert.Equal(new[] { "User field device" }, Texts(devices));
				Assert.Contains(DeviceCatalogEditor_Strings.Progress_Import, progress);

				// A file that is not well-formed catalog data is refused with a message.
				File.WriteAllText(file, "<UserCatalog>");
				_program.ClickButton(editor, "_btnImportCatalog");
				AnswerFileDialog(file);
				Answer("OK");
				Assert.Equal(new[] { "User field device" }, Texts(devices));
				CloseEditor(editor, "No");
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void AProjectCarriesItsUserDevicesToWhereTheCatalogLacksThem()
		{
			// The Guid gives each run its own project file name.
			string file = Path.Combine(Path.GetTempPath(), "i10_" + Guid.NewGuid() + ".xml");
			try
			{
				CatalogEditor editor = OpenEditor();
				Click(editor, "_btnNew");
				// Answering Yes saves the new device into the user file.
				CloseEditor(editor, "Yes");

				FrmDocument doc = _program.NewDocument();
				Place(doc, "User field device");
				Assert.True(_program.Ui(() => doc.ProjectData.SaveDocument(file)));
				_program.CloseWithoutSaving(doc);

				editor = OpenEditor();
				// The catalog is emptied and saved, so the device is gone from the main window's
				// tree before the project is loaded again.
				_program.ClickButton(editor, "_btnDeleteCatalog");
				Answer("Yes");
				WaitUntil(() => _program.Ui(() => Tree(editor, "_ctlTreeDevices").Nodes.Count == 0));
				Click(editor, "_btnSave");
				CloseEditor(editor, null);
				Assert.Null(FindNode(_program.Ui(() => clsXmlMainCatalog.Instance().DeviceTreeNode).Nodes, "User field device"));

				MethodInfo load = typeof(FrmMain).GetMethod("doLoadDoc", BindingFlags.NonPublic | BindingFlags.Instance);
				// doLoadDoc is private and opens the import window modally, so it runs through
				// UiAsync while the test answers that window.
				_program.UiAsync(() => load.Invoke(_program.Main, new object[] { file }));
				frmImport import = _program.WaitForForm<frmImport>();
				Assert.Equal(new[] { "User field device" }, Texts(_program.Ui(() => import.TreeImportNew)));
				_program.ClickButton(import, "_btnOK");
				WaitUntil(() => _program.Ui(() => _program.Main.MdiChildren.Length == 1));
				doc = _program.Ui(() => (FrmDocument)_program.Main.MdiChildren[0]);

				Assert.NotNull(FindNode(_program.Ui(() => clsXmlMainCatalog.Instance().DeviceTreeNode).Nodes, "User field device"));
				// The loaded segment must hold at least one element whose device is user-defined.
				Assert.True(_program.Ui(() =>
				{
					foreach (clsSegElement element in doc.ProjectData.Segment)
						if (element.Device.DeviceCategory == enumDeviceCategory.dcUserDefined)
							return true;
					return false;
				}));
				// Exactly one DeviceID in the user catalog shows that the project's device was
				// carried back into it.
				Assert.Equal(1, _program.Ui(() => UserCatalogLoader.Instance().Document.SelectNodes("*/DeviceTreeRoot/DeviceID").Count));
				_program.CloseWithoutSaving(doc);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void TheProgressWindowsOfTheUserCatalogSayWhatIsGoingOn()
		{
			string saving = null, loading = null;
			// Probe is an iterator, so its action runs only when the serializer starts walking the
			// list. The progress texts are therefore recorded while saving is under way.
			_program.Ui(() => UserCatalogLoader.Instance().SerializeProjectCatalog(Probe(() => saving = ProgressTexts())));
			// ProbeDocument records the texts when the loader reads its InnerXml, which happens
			// during loading.
			_program.Ui(() => UserCatalogLoader.Instance().DeserializeProjectCatalog(new ProbeDocument(UserCatalogLoader.Instance().Document.OuterXml, () => loading = ProgressTexts())));
			Assert.Contains(DeviceCatalogEditor_Strings.Progress_Save, saving);
			Assert.Contains(DeviceCatalogEditor_Strings.Progress_Load, loading);
		}

		private static IEnumerable<XmlNode> Probe(Action action)
		{
			action();
			yield break;
		}

		/// <summary>
		/// A document that runs an action when its text is read.
		/// </summary>
		private sealed class ProbeDocument : XmlDocument
		{
			private readonly Action _action;

			public ProbeDocument(string xml, Action action)
			{
				// LoadXml runs before _action is assigned. If loading reads InnerXml, the ?. in
				// the getter finds _action null and skips it.
				LoadXml(xml);
				_action = action;
			}

			public override string InnerXml
			{
				get { _action?.Invoke(); return base.InnerXml; }
				set { base.InnerXml = value; }
			}
		}

		/// <summary>
		/// The texts of the open progress windows.
		/// </summary>
		private static string ProgressTexts()
		{
			// Each progress window's _lblState text is joined with "|". A window without that
			// label makes the indexer throw.
			return string.Join("|", Application.OpenForms.OfType<frmProgress>().Select(f => f.Controls.Find("_lblState", true)[0].Text));
		}

		private CatalogEditor OpenEditor()
		{
			_program.ClickMenu(false, "View", "Device Catalog Editor");
			return _program.WaitForForm<CatalogEditor>();
		}

		/// <summary>
		/// Clicks Close, answers the save question if one is expected, and waits for the editor to go.
		/// </summary>
		private void CloseEditor(CatalogEditor editor, string answer)
		{
			_program.ClickButton(editor, "_btnClose");
			if (answer != null)
				Answer(answer);
			// The editor counts as gone once it is either disposed or just hidden.
			WaitUntil(() => _program.Ui(() => editor.IsDisposed || !editor.Visible));
		}

		private void Click(Form form, string button)
		{
			// Click waits for the button's handler to finish, so it is used only for buttons that
			// open no window for the test to answer.
			_program.Ui(() => Find<Button>(form, button).PerformClick());
		}

		private static T Find<T>(Control parent, string name) where T : Control
		{
			// The search covers all descendants and takes the first match. A missing name throws
			// instead of returning null.
			return (T)parent.Controls.Find(name, true)[0];
		}

		private TreeView Tree(CatalogEditor editor, string name)
		{
			return _program.Ui(() => Find<ctlEnchancedTreeView>(editor, name).DeviceTree);
		}

		private string[] Texts(TreeView tree)
		{
			return _program.Ui(() => tree.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
		}

		private static TreeNode FindNode(TreeNodeCollection nodes, string text)
		{
			foreach (TreeNode node in nodes)
			{
				// The search is depth-first, checking each node before its children, and returns
				// the first node whose text matches.
				TreeNode found = node.Text == text ? node : FindNode(node.Nodes, text);
				if (found != null)
					return found;
			}
			return null;
		}

		private static void Raise(Control control, string method, EventArgs args)
		{
			// The protected On* method is looked up on Control, and Invoke dispatches it virtually
			// to the control's own override.
			typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { args });
		}

		/// <summary>
		/// Edits a node's label as the user does; a warning that the edit brings is answered.
		/// </summary>
		private void Rename(TreeNode node, string text, string warning = null)
		{
			_program.Ui(() =>
			{
				node.BeginEdit();
				// BeginEdit puts a TextBox into the tree's controls, and it is filled as if typed.
				node.TreeView.Controls.OfType<TextBox>().First().Text = text;
			});
			// Ending the edit runs the pending calls of the UI thread (Application.DoEvents), so
			// the test waits for it without calling in.
			bool done = false;
			// The done flag is set only after EndEdit returns. The loop below waits for it with no
			// time limit.
			_program.UiAsync(() => { node.EndEdit(false); done = true; });
			if (warning != null)
				Answer(warning);
			while (!done)
				Thread.Sleep(50);
		}

		/// <summary>
		/// Types a value into a parameter of the editor's property view and leaves the field.
		/// </summary>
		private void SetParameter(CatalogEditor editor, string name, string value)
		{
			_program.Ui(() =>
			{
				Controls.ctlPropEditorPanel panel = Find<Controls.ctlPropertyView>(editor, "_ctlPropertyView").PropEditorPanel;
				// The element is chosen by its parameter's name. StopUserEntry commits the typed
				// text as leaving the field does.
				Controls.clsPropertyEditorElement element = panel.Controls.OfType<Controls.clsPropertyEditorElement>().First(e => e.GetParameter().Name == name);
				element.Controls.OfType<TextBox>().First().Text = value;
				element.StopUserEntry();
			});
		}

		/// <summary>
		/// Drags a device of the main window's device tree onto the document's drawing.
		/// </summary>
		private void Place(FrmDocument doc, string device)
		{
			_program.Ui(() =>
			{
				clsGlobals.TreeViewManager.Tree.SelectedNode = FindNode(clsGlobals.TreeViewManager.Tree.Nodes, device);
				Control drawing = doc.EditorView.SegmentEditor;
				var data = new DataObject(new clsDragCmd { Command = clsGlobals.GetTreeDragIdentifier(), Id = Guid.NewGuid().ToString() });
				// DragEventArgs carries screen coordinates, so the drop point (100, 100) in the
				// drawing is converted first.
				Point at = drawing.PointToScreen(new Point(100, 100));
				var args = new DragEventArgs(data, 0, at.X, at.Y, DragDropEffects.Copy, DragDropEffects.None);
				// DragEnter is raised before DragDrop, in the same order as a real drag.
				Raise(drawing, "OnDragEnter", args);
				Raise(drawing, "OnDragDrop", args);
			});
		}

		private Form WaitFor(Func<Form, bool> match)
		{
			// A form is looked for up to 100 times, 100 ms apart, which is about ten seconds,
			// before a TimeoutException is thrown.
			for (int i = 0; i < 100; i++)
			{
				Form form = _program.Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f)));
				if (form != null)
					return form;
				Thread.Sleep(100);
			}
			throw new TimeoutException("the dialog did not open");
		}

		private static void WaitUntil(Func<bool> condition)
		{
			// After about ten seconds it returns silently even if the condition never held,
			// leaving the failure to the next assertion.
			for (int i = 0; i < 100 && !condition(); i++)
				Thread.Sleep(100);
		}

		/// <summary>
		/// Clicks a button of the open message box.
		/// </summary>
		private void Answer(string button)
		{
			// The message box is recognised by its form's class name MessageBoxForm, and its
			// button by its text.
			Form box = WaitFor(f => f.GetType().Name == "MessageBoxForm");
			_program.UiAsync(() => box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick());
			WaitUntil(() => _program.Ui(() => !box.Visible));
		}

		/// <summary>
		/// Types a path into the open file dialog and confirms it.
		/// </summary>
		private void AnswerFileDialog(string path)
		{
			Form dialog = WaitFor(f => f.GetType().Name == "DialogForm");
			_program.UiAsync(() =>
			{
				Label label = dialog.Controls.OfType<Label>().First(l => l.Text == "File name:");
				// The name box is the combo box whose Top equals the "File name:" label's. Either
				// "Open" or "Save" serves, so one helper answers both dialogs.
				dialog.Controls.OfType<ComboBox>().First(c => c.Top == label.Top).Text = path;
				dialog.Controls.OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
			});
			WaitUntil(() => _program.Ui(() => !dialog.Visible));
		}
	}
}
