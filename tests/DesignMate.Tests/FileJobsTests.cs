using System;
using System.Collections;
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
using SegPlan.Data;
using SegPlan.Document;
using SegPlan.SegmentEditor;
using SegPlan.Settings;
using Xunit;

namespace SegPlan.Tests
{
	[Collection("Program")]
	public class FileJobsTests : IDisposable
	{
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		private readonly ProgramFixture _program;
		private readonly string _dir = Path.Combine(Path.GetTempPath(), "FileJobsTests-" + Guid.NewGuid().ToString("N"));
		private readonly string[] _recentDocs;

		public FileJobsTests(ProgramFixture program)
		{
			_program = program;
			Directory.CreateDirectory(_dir);
			_recentDocs = (string[])RecentDocs().Clone();
		}

		public void Dispose()
		{
			// The recent files of the tests are taken off the list again.
			_program.Ui(() => _recentDocs.CopyTo(RecentDocs(), 0));
			Directory.Delete(_dir, true);
		}

		[Fact]
		public void SaveAsAndOpenGiveBackTheSameSegment()
		{
			FrmDocument doc = _program.NewDocument();
			BuildConnectedSegment(doc);
			string file = Path.Combine(_dir, "plan.xml");
			Menu("File", "Save as");
			AnswerFileDialog("_saveFileDialog", file);
			WaitUntil(() => !doc.ProjectData.IsDirty);
			// The title is the file's name alone, not its path.
			Assert.Equal("plan.xml", _program.Ui(() => doc.Text));
			string[] connections = _program.Ui(() => Connections(doc));
			Close(doc);

			FrmDocument back = Open(file)[0];
			Assert.Equal(connections, _program.Ui(() => Connections(back)));
			// Saved again, the reopened project gives the same file but for its name and path.
			string again = Path.Combine(_dir, "again.xml");
			Assert.True(_program.Ui(() => back.ProjectData.SaveDocument(again)));
			Assert.Equal(ProjectXml(file), ProjectXml(again));
			Close(back);
		}

		[Fact]
		public void OpenTakesSeveralFilesAndBringsAnOpenOneToTheFront()
		{
			string[] files = SaveProjects("a.xml", "b.xml");
			FrmDocument[] docs = Open(files);
			Assert.Same(docs[1], _program.Ui(() => _program.Main.ActiveMdiChild));
			// Opened again, the first comes to the front, and no window is added.
			Open(files[0]);
			WaitUntil(() => _program.Main.ActiveMdiChild == docs[0]);
			Assert.Equal(docs, _program.Ui(() => _program.Main.MdiChildren));
			Close(docs);
		}

		[Fact]
		public void SaveAndSaveAllWriteTheChangedDocumentsToTheirFiles()
		{
			string[] files = SaveProjects("a.xml", "b.xml");
			FrmDocument[] docs = Open(files);
			_program.Ui(() => { AddHost(docs[0]); AddHost(docs[1]); });
			Menu("File", "Save");
			WaitUntil(() => !docs[1].ProjectData.IsDirty);
			Assert.Equal(new[] { 1, 2 }, files.Select(Devices));
			Assert.True(_program.Ui(() => docs[0].ProjectData.IsDirty));
			Menu("File", "Save all");
			WaitUntil(() => !docs[0].ProjectData.IsDirty);
			Assert.Equal(new[] { 2, 2 }, files.Select(Devices));
			Close(docs);
		}

		[Fact]
		public void ClosingAChangedDocumentAsksAndSavesThatDocument()
		{
			string[] files = SaveProjects("a.xml", "b.xml");
			FrmDocument[] docs = Open(files);
			_program.Ui(() => AddHost(docs[0]));
			// The changed document is closed while the other one is the active one.
			WaitForChecks();
			_program.UiAsync(() => docs[0].Close());
			Assert.Equal(new[] { "a.xml" }, SaveQuestion("_Cancel"));
			Assert.True(_program.Ui(() => docs[0].ProjectData.IsDirty && _program.Main.MdiChildren.Contains(docs[0])));
			WaitForChecks();
			_program.UiAsync(() => docs[0].Close());
			SaveQuestion("_Ok");
			WaitUntil(() => !_program.Main.MdiChildren.Contains(docs[0]));
			Assert.Equal(new[] { 2, 1 }, files.Select(Devices));
			Menu("File", "Close");
			WaitUntil(() => _program.Main.MdiChildren.Length == 0);
		}

		[Fact]
		public void ExitAsksForTheChangedDocumentsSavesTheTickedOnesAndKeepsTheSettings()
		{
			string[] files = SaveProjects("a.xml", "b.xml");
			FrmDocument[] docs = Open(files);
			_program.Ui(() => { AddHost(docs[0]); AddHost(docs[1]); });
			// Application.Exit asks the open forms in turn; the main window, the first, stays.
			bool exited = false;
			FormClosingEventHandler stay = (sender, e) => exited = e.Cancel = e.CloseReason == CloseReason.ApplicationExitCall;
			Assert.Same(_program.Main, _program.Ui(() => Application.OpenForms[0]));
			_program.Ui(() => _program.Main.FormClosing += stay);
			MemoryStream settings = ReadSettings();
			try
			{
				Menu("File", "Exit");
				Assert.Equal(new[] { "1) a.xml", "2) b.xml" }, SaveQuestion("_Cancel"));
				Assert.Equal(docs, _program.Ui(() => _program.Main.MdiChildren));
				Assert.False(exited);

				Menu("File", "Exit");
				SaveQuestion("_Ok", 0);
				WaitUntil(() => exited);
				Assert.Empty(_program.Ui(() => _program.Main.MdiChildren));
				Assert.Equal(new[] { 1, 2 }, files.Select(Devices));
				// The settings, written on the way out, hold the recent files.
				Assert.Contains(files[1], new StreamReader(ReadSettings()).ReadToEnd());
			}
			finally
			{
				_program.Ui(() => _program.Main.FormClosing -= stay);
				WriteSettings(settings);
			}
		}

		[Fact]
		public void WindowLayoutRecentFilesAndUnitsComeBackAtTheNextStart()
		{
			string[] files = SaveProjects(Enumerable.Range(1, 8).Select(i => "p" + i + ".xml").ToArray());
			Close(Open(files));
			string[] recent = (string[])_program.Ui(() => RecentDocs()).Clone();
			Rectangle bounds = _program.Ui(() => _program.Main.Bounds);
			clsGlobals.enumMeasures measures = clsGlobals.Measures;
			clsGlobals.enumTemperatureUnits temperature = clsGlobals.TemperatureUnit;
			MemoryStream settings = ReadSettings();
			try
			{
				_program.Ui(() =>
				{
					_program.Main.Bounds = new Rectangle(30, 40, 900, 650);
					clsGlobals.ErrorLog.ToolWindowVisible = false;
				});
				// View > Measures system: English and Fahrenheit, OK keeps the settings.
				Menu("View", "Measures system");
				frmSettings units = _program.WaitForForm<frmSettings>();
				_program.Ui(() =>
				{
					foreach (RadioButton unit in All(units).OfType<RadioButton>().Where(r => r.Text == "English" || r.Text == "Fahrenheit"))
						unit.Checked = true;
					units.AcceptButton.PerformClick();
				});
				WaitUntil(() => !units.Visible);

				_program.Ui(() =>
				{
					_program.Main.Bounds = bounds;
					clsGlobals.ErrorLog.ToolWindowVisible = true;
					clsGlobals.Measures = clsGlobals.enumMeasures.Metric;
					clsGlobals.TemperatureUnit = clsGlobals.enumTemperatureUnits.Celsius;
					// The next start reads them back as frmMain_Load does.
					foreach (string step in new[] { "doReadApplicationSettings", "doDeserializeSettings", "SetMeasuresSystem" })
						typeof(FrmMain).GetMethod(step, Private).Invoke(_program.Main, null);
				});
				Assert.Equal(recent, _program.Ui(() => RecentDocs()));
				Assert.Equal(new Rectangle(30, 40, 900, 650), _program.Ui(() => _program.Main.Bounds));
				Assert.False(_program.Ui(() => clsGlobals.ErrorLog.ToolWindowVisible));
				Assert.Equal("ft", clsGlobals.DictConversionUnit["m"]);
				Assert.Equal("F", clsGlobals.DictConversionUnit["°C"]);
			}
			finally
			{
				_program.Ui(() =>
				{
					_program.Main.Bounds = bounds;
					clsGlobals.ErrorLog.ToolWindowVisible = true;
					clsGlobals.Measures = measures;
					clsGlobals.TemperatureUnit = temperature;
					typeof(FrmMain).GetMethod("SetMeasuresSystem", Private).Invoke(null, null);
				});
				WriteSettings(settings);
			}
		}

		[Fact]
		public void RecentFilesMenuShowsTheLastEightShortenedAndOpensTheChosenOne()
		{
			string[] files = SaveProjects(Enumerable.Range(1, 9).Select(i => Path.Combine("a folder with a rather long name", "p" + i + ".xml")).ToArray());
			Close(Open(files));
			string[] texts = _program.Ui(() =>
			{
				ToolStripMenuItem file = _program.Main.MainMenuStrip.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "&File");
				file.ShowDropDown();
				ToolStripMenuItem recent = file.DropDownItems.OfType<ToolStripMenuItem>().First(i => i.Text == "Recent");
				string[] result = recent.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
				file.HideDropDown();
				return result;
			});
			// Newest first; the long paths are cut to 60 characters before the file's name.
			Assert.Equal(Enumerable.Reverse(files).Take(8).Select((f, i) => "&" + (i + 1) + " " + f.Substring(0, 50) + "..." + f.Substring(f.Length - 7)), texts);
			Menu("File", "Recent", texts[2].Replace("&", ""));
			Close(WaitForDocument(files[6]));
		}

		[Fact]
		public void StartDialogOpensTheChosenRecentFile()
		{
			string[] files = SaveProjects("first.xml", "second.xml");
			Close(Open(files));
			// The start with no file named on the command line shows the start dialog.
			_program.UiAsync(() => _program.Main.CreateDocument(new[] { typeof(FrmMain).Assembly.Location }));
			frmStart start = _program.WaitForForm<frmStart>();
			ListBox list = (ListBox)start.Controls.Find("_listBox", true)[0];
			// A path too long for the list keeps its start and the file's name.
			Assert.EndsWith("..." + Path.DirectorySeparatorChar + "second.xml", _program.Ui(() => (string)list.Items[1]));
			_program.Ui(() => list.SelectedIndex = 2);
			_program.ClickButton(start, "_Ok");
			Close(WaitForDocument(files[0]));
		}

		[Fact]
		public void ASecondStartHandsItsFilesToTheRunningProgram()
		{
			string file = SaveProjects("handed.xml")[0];
			using (Process second = Process.Start(new ProcessStartInfo("mono", "\"" + typeof(FrmMain).Assembly.Location + "\" \"" + file + "\"") { UseShellExecute = false }))
			{
				try
				{
					Assert.True(second.WaitForExit(60000));
				}
				finally
				{
					if (!second.HasExited)
						second.Kill();
				}
			}
			Close(WaitForDocument(file));
		}

		private void BuildConnectedSegment(FrmDocument doc)
		{
			_program.Ui(() =>
			{
				TreeNode safeArea = clsXmlMainCatalog.Instance().DeviceTreeNode.Nodes[0].Nodes[0];
				// A host, a power supply and a junction box, the first of each catalog group.
				for (int group = 0; group < 3; group++)
					doc.AddNewDevice((XmlNode)safeArea.Nodes[group].Nodes[0].Tag);
				ctlSegmentEditor editor = doc.EditorView.SegmentEditor;
				clsVODevice host = Device(editor, "T001"), supply = Device(editor, "T002"), box = Device(editor, "T003");
				Drag(editor, supply, d => d.ConnSpurs[0], host.ConnIn);
				Drag(editor, box, d => d.ConnIn, supply.ConnOut);
				editor.AddNote();
				Mouse(editor, "Down", new Point(300, 40), MouseButtons.Left);
				Mouse(editor, "Up", new Point(300, 40), MouseButtons.Left);
			});
			Assert.Equal(new[] { ">T002>T003", "T002>T001>", "T002>T003>" }, _program.Ui(() => Connections(doc)));
		}

		private static void AddHost(FrmDocument doc)
		{
			doc.AddNewDevice((XmlNode)clsXmlMainCatalog.Instance().DeviceTreeNode.Nodes[0].Nodes[0].Nodes[0].Nodes[0].Tag);
		}

		private static string[] Connections(FrmDocument doc)
		{
			List<string> connections = new List<string>();
			foreach (clsSegElement element in doc.ProjectData.Segment)
				connections.Add(element.InputKey + ">" + element.Key + ">" + element.OutputKey);
			return connections.OrderBy(s => s).ToArray();
		}

		private static clsVODevice Device(ctlSegmentEditor editor, string key)
		{
			IEnumerable objects = (IEnumerable)typeof(ctlSegmentEditor).GetField("_visibleObjects", Private).GetValue(editor);
			return objects.OfType<clsVODevice>().Single(d => d.Key == key);
		}

		/// <summary>
		/// Drags a device by its bitmap through the editor's mouse handlers so that its connector
		/// lands beside the target connector.
		/// </summary>
		private static void Drag(ctlSegmentEditor editor, clsVODevice device, Func<clsVODevice, clsConnectorPoint> connector, clsConnectorPoint target)
		{
			Point grab = device.Position + new Size(2, 2);
			Mouse(editor, "Move", grab, MouseButtons.None);
			Mouse(editor, "Down", grab, MouseButtons.Left);
			// A move inside the bitmap centres the device under the mouse without a connection search.
			grab += new Size(1, 1);
			Mouse(editor, "Move", grab, MouseButtons.Left);
			Point mine = connector(device).Position;
			Point drop = grab + new Size(target.Position.X - mine.X + 4, target.Position.Y - mine.Y + 4);
			Mouse(editor, "Move", drop, MouseButtons.Left);
			Mouse(editor, "Up", drop, MouseButtons.Left);
		}

		private static void Mouse(Control control, string action, Point at, MouseButtons button)
		{
			// The editor ends a drag once the pointer itself is outside it.
			Cursor.Position = control.PointToScreen(at);
			typeof(Control).GetMethod("OnMouse" + action, Private).Invoke(control, new object[] { new MouseEventArgs(button, 1, at.X, at.Y, 0) });
		}

		/// <summary>
		/// Projects with a host each, saved under the given names in the test's folder.
		/// </summary>
		private string[] SaveProjects(params string[] names)
		{
			string[] files = names.Select(n => Path.Combine(_dir, n)).ToArray();
			FrmDocument doc = _program.NewDocument();
			_program.Ui(() =>
			{
				AddHost(doc);
				foreach (string file in files)
				{
					Directory.CreateDirectory(Path.GetDirectoryName(file));
					doc.ProjectData.SaveDocument(file);
				}
			});
			Close(doc);
			return files;
		}

		private FrmDocument[] Open(params string[] files)
		{
			Menu("File", "Open");
			AnswerFileDialog("_openFileDialog", files);
			return files.Select(WaitForDocument).ToArray();
		}

		/// <summary>
		/// Closes documents, answering a save question with No.
		/// </summary>
		private void Close(params FrmDocument[] docs)
		{
			foreach (FrmDocument doc in docs)
			{
				WaitForChecks();
				bool dirty = _program.Ui(() => doc.ProjectData.IsDirty);
				_program.UiAsync(() => doc.Close());
				if (dirty)
					SaveQuestion("_No");
				WaitUntil(() => !_program.Main.MdiChildren.Contains(doc));
			}
		}

		/// <summary>
		/// Answers the save question (frmSaveList), after unticking the given entries, and returns
		/// the documents it listed.
		/// </summary>
		private string[] SaveQuestion(string button, params int[] untick)
		{
			frmSaveList question = _program.WaitForForm<frmSaveList>();
			ListBox list = (ListBox)question.Controls.Find("_listBox", true)[0];
			string[] listed = _program.Ui(() =>
			{
				foreach (int i in untick)
					list.SetSelected(i, false);
				return list.Items.Cast<string>().ToArray();
			});
			_program.ClickButton(question, button);
			WaitUntil(() => !question.Visible);
			return listed;
		}

		private FrmDocument WaitForDocument(string file)
		{
			FrmDocument doc = null;
			WaitUntil(() => (doc = _program.Main.MdiChildren.OfType<FrmDocument>().FirstOrDefault(d => d.ProjectData.ProjectFile == file)) != null);
			return doc;
		}

		/// <summary>
		/// Answers the main window's open or save dialog (under Mono a form of its own) like a
		/// user: types the file names, quoted when several, and presses its Open or Save button.
		/// </summary>
		private void AnswerFileDialog(string dialogField, params string[] files)
		{
			Form dialog = null;
			WaitUntil(() =>
			{
				object fileDialog = typeof(FrmMain).GetField(dialogField, Private).GetValue(_program.Main);
				dialog = (Form)typeof(CommonDialog).GetField("form", Private).GetValue(fileDialog);
				return dialog.Visible;
			});
			_program.Ui(() =>
			{
				ComboBox name = All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown);
				name.Text = files.Length == 1 ? files[0] : string.Join(" ", files.Select(f => "\"" + f + "\""));
				dialog.AcceptButton.PerformClick();
			});
		}

		/// <summary>
		/// Clicks a menu item without waiting, once the running checks are done.
		/// </summary>
		private void Menu(params string[] path)
		{
			WaitForChecks();
			_program.ClickMenu(false, path);
		}

		private string[] RecentDocs()
		{
			return (string[])typeof(FrmMain).GetField("_recentDocs", Private).GetValue(_program.Main);
		}

		/// <summary>
		/// The settings kept in the registry, as the program reads them (null when there are none).
		/// </summary>
		private MemoryStream ReadSettings()
		{
			return _program.Ui(() => (MemoryStream)typeof(FrmMain).GetMethod("doReadSettingsFromRegistry", Private, null, Type.EmptyTypes, null).Invoke(null, null));
		}

		private void WriteSettings(MemoryStream settings)
		{
			_program.Ui(() =>
			{
				if (settings != null)
					typeof(FrmMain).GetMethod("doWriteSettingsToRegistry", Private, null, new[] { typeof(MemoryStream) }, null).Invoke(null, new object[] { settings });
				else
					Registry.CurrentUser.DeleteSubKeyTree(clsGlobals.Resources.RegistrySettingsKey + @"\Configuration", false);
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(clsGlobals.Resources.RegistrySettingsKey))
					if (key != null)
						Flush(key);
			});
		}

		/// <summary>
		/// Mono's registry writes a key's values to its file only seconds later, by when the test
		/// host may be gone: a key left without them breaks the program's next start.
		/// </summary>
		private static void Flush(RegistryKey key)
		{
			key.Flush();
			foreach (string name in key.GetSubKeyNames())
				using (RegistryKey subKey = key.OpenSubKey(name))
					Flush(subKey);
		}

		private static int Devices(string file)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(file);
			return xml.SelectNodes("/PojectData/Segment/*").Count;
		}

		/// <summary>
		/// The project file's XML without the project's name and path.
		/// </summary>
		private static string ProjectXml(string file)
		{
			XmlDocument xml = new XmlDocument();
			xml.Load(file);
			xml.DocumentElement.RemoveAttribute("ProjectName");
			xml.DocumentElement.RemoveAttribute("ProjectFile");
			return xml.OuterXml;
		}

		private static IEnumerable<Control> All(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
		}

		/// <summary>
		/// Waits, as a user who waits for the check's icon, until no document's check runs: a
		/// document closed while its check runs leaves the check to fail on the closed segment.
		/// </summary>
		private void WaitForChecks()
		{
			FieldInfo checker = typeof(clsProjectData).GetField("_checker", Private);
			WaitUntil(() => _program.Main.MdiChildren.OfType<FrmDocument>().All(doc =>
				(((clsCheckerManager)checker.GetValue(doc.ProjectData))?.Status ?? enumCheckerStatus.csFinished) >= enumCheckerStatus.csFinished
				&& (clsGlobals.CurrentEditDocument != doc || !doc.ProjectData.Segment.Shadow.Changed)));
		}

		/// <summary>
		/// Waits until the condition, checked on the UI thread, holds.
		/// </summary>
		private void WaitUntil(Func<bool> condition)
		{
			for (int i = 0; i < 300; i++)
			{
				if (_program.Ui(condition))
					return;
				Thread.Sleep(100);
			}
			throw new TimeoutException();
		}
	}
}
