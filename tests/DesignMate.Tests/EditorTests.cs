/*
 * UI tests for the segment editor. Each test opens a fresh document and drives the editor by
 * calling the protected event methods of its controls on the UI thread through the shared program
 * fixture. It then checks the segment's keys and links, the editor's visible objects and
 * positions, parameter values and zoom state, often reading private fields by reflection. Mouse
 * coordinates are given in drawing space and turned into client coordinates by adding the editor's
 * scroll offset. A modal dialog is handled by starting the action that opens it asynchronously,
 * polling until the dialog appears, answering it, and then waiting until the action has returned.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SegPlan.Document;
using SegPlan.SegmentEditor;
using Xunit;

namespace SegPlan.Tests
{
	/// <summary>
	/// xUnit does not run tests of the same collection in parallel, and they share one collection
	/// fixture, so these tests never drive the single program at the same time as the checker
	/// tests.
	/// </summary>
	[Collection("Program")]
	public class EditorTests
	{
		/// <summary>
		/// The running program. Reads and writes of controls go through its Ui or UiAsync calls so
		/// that they run on the UI thread.
		/// </summary>
		private readonly ProgramFixture _program;

		public EditorTests(ProgramFixture program)
		{
			_program = program;
		}

		[Fact]
		public void ANewProjectOpensWithEditorReportDescriptionBoxAndProjectParameters()
		{
			// Segment type 1 is chosen in File > New, which the next line checks as the hazardous
			// area type.
			InNewDocument(doc =>
			{
				Assert.Equal("FOUNDATION fieldbus H1: Hazardous area", _program.Ui(() => doc.ProjectData.SegmentType.StrValue));
				Assert.True(_program.Ui(() => doc.EditorView.Visible && doc.ReportView != null));
				// The description box is the first visible object of a new drawing, even before
				// any device is placed.
				Assert.IsType<clsVODescriptionBox>(Objects(doc)[0]);
				Assert.Contains("Segment type", PanelLabels());
			}, 1);
		}

		[Fact]
		public void DevicesArePlacedByDoubleClickAndEnterInTheTreeEachWithItsCable()
		{
			InNewDocument(doc =>
			{
				TreeNode supply = Node("Power supplies", "Power supply");
				_program.Ui(() =>
				{
					TreeView tree = supply.TreeView;
					supply.EnsureVisible();
					Rectangle r = supply.Bounds;
					// A mouse down inside the node's bounds comes before the selection and the
					// double click, in the order a real double click delivers them to the tree.
					Raise(tree, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, r.X + 5, r.Y + 5, 0));
					tree.SelectedNode = supply;
					Raise(tree, "OnDoubleClick", EventArgs.Empty);
				});
				// The double click placed exactly one element, the supply.
				Assert.Single((IDictionary)doc.ProjectData.Segment);
				PlaceByEnter("Junction boxes", "Junction box");
				// Keys are given in placement order, and each device gets a cable object keyed
				// with its key in brackets.
				Assert.Equal(new[] { "T001", "T002" }, SegmentKeys(doc));
				Assert.NotNull(Object(doc, "(T001)"));
				Assert.NotNull(Object(doc, "(T002)"));
				// The device placed last becomes the editor's selected object.
				Assert.Equal("T002", _program.Ui(() => Selected(doc).Key));
			});
		}

		[Fact]
		public void ADeviceDraggedFromTheTreeNearAFreeConnectorIsConnectedAndOneDraggedOutAgainIsTakenBack()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Power supplies", "Power supply");
				Point output = _program.Ui(() => ((clsVODevice)Object(doc, "T001")).ConnOut.Position);
				// The junction box's input lies 23 left of the point it is carried by.
				DragFromTree(doc, "Junction boxes", "Junction box", true, new Point(300, 250), new Point(output.X + 43, output.Y + 20));
				Assert.Equal("T002", _program.Ui(() => doc.ProjectData.Segment["T001"].OutputKey));
				Assert.Equal("T001", _program.Ui(() => doc.ProjectData.Segment["T002"].InputKey));
				Assert.NotNull(Object(doc, "(T002)"));

				// With no drop the drag only leaves the editor again, so nothing is added: there
				// is still no T003 and no cable for it.
				DragFromTree(doc, "Field devices", "Transmitter", false, new Point(300, 250));
				Assert.Equal(2, _program.Ui(() => doc.ProjectData.Segment.Count));
				Assert.Null(Object(doc, "(T003)"));

				// A file dragged over the drawing and out again leaves the selected device alone.
				Point box = _program.Ui(() => Object(doc, "T002").Position);
				// The point 13, 13 inside the box's position lies on its bitmap, as in MoveDevice.
				Click(doc, new Point(box.X + 13, box.Y + 13));
				Assert.Equal("T002", _program.Ui(() => Selected(doc).Key));
				_program.Ui(() =>
				{
					ctlSegmentEditor editor = doc.EditorView.SegmentEditor;
					Point s = editor.PointToScreen(new Point(300, 250));
					// A file list, unlike the tree's drag command, is not a device, so entering
					// with it must not replace or drop the selection.
					Raise(editor, "OnDragEnter", new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { "/tmp/segment.txt" }), 0, s.X, s.Y, DragDropEffects.Copy, DragDropEffects.None));
					Raise(editor, "OnDragLeave", EventArgs.Empty);
				});
				Assert.Equal(2, _program.Ui(() => doc.ProjectData.Segment.Count));
			});
		}

		[Fact]
		public void MovingADeviceReconnectsItWhileShiftKeepsItsLinksAndCtrlTakesTheChain()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Power supplies", "Power supply");
				PlaceByEnter("Junction boxes", "Junction box");
				clsVODevice supply = (clsVODevice)Object(doc, "T001");
				clsVODevice box = (clsVODevice)Object(doc, "T002");
				MoveDevice(doc, supply, new Point(150, 200), Keys.None);
				Point output = _program.Ui(() => supply.ConnOut.Position);
				// Forty pixels right of the supply's output is near enough for the box's input to
				// be wired to it.
				MoveDevice(doc, box, new Point(output.X + 40, output.Y), Keys.None);
				Assert.Equal("T002", _program.Ui(() => doc.ProjectData.Segment["T001"].OutputKey));

				Point boxAt = _program.Ui(() => box.Position);
				// MoveDevice leaves a device 13, 13 up and left of the mouse, so the supply goes
				// from (137, 187) to (167, 217). Control carries the chain with it, so the box
				// moves by the same (30, 30).
				MoveDevice(doc, supply, new Point(180, 230), Keys.Control);
				Point supplyAt = _program.Ui(() => supply.Position);
				Assert.Equal(new Point(boxAt.X + 30, boxAt.Y + 30), _program.Ui(() => box.Position));

				// With Shift the box moves on its own and keeps its link, and the supply stays
				// where it was.
				MoveDevice(doc, box, new Point(380, 320), Keys.Shift);
				Assert.Equal("T002", _program.Ui(() => doc.ProjectData.Segment["T001"].OutputKey));
				Assert.Equal(supplyAt, _program.Ui(() => supply.Position));

				// A plain move far from the supply's output unwires both ends, leaving empty keys.
				MoveDevice(doc, box, new Point(380, 100), Keys.None);
				Assert.Equal("", _program.Ui(() => doc.ProjectData.Segment["T001"].OutputKey));
				Assert.Equal("", _program.Ui(() => doc.ProjectData.Segment["T002"].InputKey));
			});
		}

		[Fact]
		public void ADeviceIsCarriedByItsBitmapOnlyNotByItsLabel()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Field devices", "Transmitter");
				clsVODevice device = (clsVODevice)Object(doc, "T001");
				MoveDevice(doc, device, new Point(150, 200), Keys.None);
				Point at = _program.Ui(() => device.Position);
				// The tag is written 30 right of the bitmap's left edge, beside the 26 wide bitmap.
				Point label = new Point(at.X + 36, at.Y + 5);
				// The grab point lies on the tag text, right of the bitmap, so the drag finds no
				// device to carry.
				Drag(doc, label, new Point(label.X + 60, label.Y + 40));
				// The earlier move to (150, 200) set the position to (137, 187), 13 less on each
				// axis.
				Assert.Equal(new Point(137, 187), at);
				Assert.Equal(at, _program.Ui(() => device.Position));
			});
		}

		[Fact]
		public void TheDescriptionBoxIsMovedAndResizedAndAfterwardsLetsADeviceOnItBeTaken()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Field devices", "Transmitter");
				clsVisibleObject box = Objects(doc)[0];
				clsVODevice device = (clsVODevice)Object(doc, "T001");
				// The box starts at the origin. Grabbed at (5, 5) and dragged by (20, 10), it ends
				// at (20, 10) and still encloses the device lying on it.
				Drag(doc, new Point(5, 5), new Point(25, 15));
				Rectangle before = _program.Ui(() => box.DrawingRect);
				Assert.Equal(new Point(20, 10), before.Location);
				Assert.True(before.Contains(_program.Ui(() => device.DrawingRect)));

				// Four pixels in from the lower right corner is where the drag resizes the box
				// instead of moving it.
				Point corner = new Point(before.Right - 4, before.Bottom - 4);
				Drag(doc, corner, new Point(corner.X + 20, corner.Y + 20));
				Rectangle resized = _program.Ui(() => box.DrawingRect);
				Assert.Equal(before.Location, resized.Location);
				Assert.True(resized.Width > before.Width && resized.Height > before.Height);

				// From the box onto the device lying on it: the device takes the mouse.
				Point at = _program.Ui(() => device.Position);
				// Hovering over the box first makes the box the last object under the mouse before
				// the device is grabbed.
				Mouse(doc, "Move", new Point(25, resized.Bottom - 5), MouseButtons.None);
				MoveDevice(doc, device, new Point(at.X + 13, at.Y + 60), Keys.Shift);
				// The mouse ends at at + (13, 60), so the device ends at at + (0, 47). The box
				// under it does not move.
				Assert.Equal(new Point(at.X, at.Y + 47), _program.Ui(() => device.Position));
				Assert.Equal(before.Location, _program.Ui(() => box.Position));
			});
		}

		[Fact]
		public void AtTheEditorsEdgeTheMouseIsTakenInClientCoordinates()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Junction boxes", "Junction box");
				PlaceByEnter("Field devices", "Transmitter");
				clsVODevice box = (clsVODevice)Object(doc, "T001");
				clsVODevice device = (clsVODevice)Object(doc, "T002");
				ctlSegmentEditor editor = doc.EditorView.SegmentEditor;
				MoveDevice(doc, box, new Point(100, 200), Keys.None);
				Point spur = _program.Ui(() => box.ConnSpurs[0].Position);
				MoveDevice(doc, device, new Point(spur.X + 40, spur.Y + 20), Keys.None);
				Assert.Equal("T001", _program.Ui(() => doc.ProjectData.Segment["T002"].InputKey));

				// Carried with Shift so that its tag passes the view's right edge, then pressed again:
				// the auto-scroll tick carries it on, but the mouse stays in its starting area, so it
				// is not rewired, and it goes back there when released.
				Point start = Point.Empty;
				_program.Ui(() =>
				{
					// The x value puts the device's right edge 19 past the client width, so its
					// tag lies beyond the view.
					Point at = new Point(editor.ClientSize.Width + 19 - device.DrawingRect.Width, 200);
					MoveDevice(doc, device, at, Keys.Shift);
					start = device.Position;
					Mouse(doc, "Move", at, MouseButtons.None);
					at.Offset(4, 0);
					Mouse(doc, "Down", at);
					Mouse(doc, "Move", at);
					// The editor's private tmrMoving timer is ticked by hand, as auto scroll would
					// tick it while the mouse is held near the edge.
					typeof(Timer).GetMethod("OnTick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field(editor, "tmrMoving"), new object[] { EventArgs.Empty });
					Mouse(doc, "Up", at);
				});
				// The release put the device back where it was before the press, and its link to
				// the box stayed.
				Assert.Equal(start, _program.Ui(() => device.Position));
				Assert.Equal("T001", _program.Ui(() => doc.ProjectData.Segment["T002"].InputKey));

				// Carried out over the left edge, it stays where it was last carried to, even where
				// the mouse's screen position lies in its starting area.
				Point screen = _program.Ui(() => editor.PointToScreen(new Point(-3, 100)));
				MoveDevice(doc, device, screen, Keys.Shift);
				Mouse(doc, "Down", screen);
				Mouse(doc, "Move", new Point(100, 100));
				Mouse(doc, "Move", new Point(-3, 100));
				Mouse(doc, "Up", new Point(-3, 100));
				// The last move inside the view was to (100, 100), giving position (87, 87). The
				// release at x = -3, outside the left edge, does not carry the device further.
				Assert.Equal(new Point(87, 87), _program.Ui(() => device.Position));
			});
		}

		[Fact]
		public void ACableLabelIsMovedWithTheMouse()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Power supplies", "Power supply");
				PlaceByEnter("Junction boxes", "Junction box");
				clsVODevice supply = (clsVODevice)Object(doc, "T001");
				MoveDevice(doc, supply, new Point(60, 200), Keys.None);
				Point output = _program.Ui(() => supply.ConnOut.Position);
				MoveDevice(doc, (clsVODevice)Object(doc, "T002"), new Point(output.X + 80, output.Y), Keys.None);
				// A cable object is keyed with its device's key in brackets.
				clsVOConnector cable = (clsVOConnector)Object(doc, "(T002)");
				Rectangle label = _program.Ui(() => cable.TextRect);
				Point grab = new Point(label.X + label.Width / 2, label.Y + label.Height / 2);
				Mouse(doc, "Move", grab, MouseButtons.None);
				Mouse(doc, "Down", grab);
				// The label is carried in two moves, 10 and then 50 pixels below the grab point,
				// before the release.
				Mouse(doc, "Move", new Point(grab.X, grab.Y + 10));
				Mouse(doc, "Move", new Point(grab.X, grab.Y + 50));
				Mouse(doc, "Up", new Point(grab.X, grab.Y + 50));
				// From above the cable to below it, straight down.
				Rectangle moved = _program.Ui(() => cable.TextRect);
				Assert.True(label.Bottom < output.Y && moved.Top > output.Y);
				Assert.Equal(label.X, moved.X);
			});
		}

		[Fact]
		public void DevicesAreDeletedByTheDelKeyTheContextMenuAndEditDelete()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Power supplies", "Power supply");
				PlaceByEnter("Junction boxes", "Junction box");
				PlaceByEnter("Field devices", "Transmitter");
				// Delete removes the selected, last placed transmitter together with its cable.
				Key(doc.EditorView.SegmentEditor, true, Keys.Delete);
				Assert.Equal(new[] { "T001", "T002" }, SegmentKeys(doc));
				Assert.Null(Object(doc, "(T003)"));

				MoveDevice(doc, (clsVODevice)Object(doc, "T001"), new Point(100, 220), Keys.None);
				MoveDevice(doc, (clsVODevice)Object(doc, "T002"), new Point(250, 220), Keys.None);

				Point at = new Point(250, 220);
				Mouse(doc, "Move", at, MouseButtons.None);
				Mouse(doc, "Down", at, MouseButtons.Right);
				Mouse(doc, "Up", at, MouseButtons.Right);
				_program.Ui(() =>
				{
					// The popup menu's open strip is read from PopupMenu's private static shown
					// field.
					ContextMenuStrip menu = (ContextMenuStrip)typeof(BelveRex.Menus.PopupMenu).GetField("shown", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
					menu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == "Delete").PerformClick();
					// The strip is closed after the click so it does not stay open over the next
					// steps.
					menu.Close();
				});
				Assert.Equal(new[] { "T001" }, SegmentKeys(doc));

				at = new Point(100, 220);
				Click(doc, at);
				ClickMenu(doc, "Edit", "Delete");
				Assert.Empty(SegmentKeys(doc));
				// The only object left is the description box.
				Assert.Single(Objects(doc));
			});
		}

		[Fact]
		public void ANoteIsAddedFromTheToolbarAndGetsItsTextFontAndColour()
		{
			InNewDocument(doc =>
			{
				// The toolbar button stays checked while the editor waits for the click that
				// places the note.
				ToolStripButton add = _program.Ui(() => (ToolStripButton)Field(doc.EditorView, "_tbbAddNote"));
				_program.Ui(() => add.PerformClick());
				Assert.True(_program.Ui(() => add.Checked));
				Point at = new Point(60, 220);
				Click(doc, at);
				Assert.False(_program.Ui(() => add.Checked));
				clsVONote note = Objects(doc).OfType<clsVONote>().Single();
				// The note is placed exactly at the clicked point.
				Assert.Equal(at, _program.Ui(() => note.Position));

				Point inside = new Point(at.X + 5, at.Y + 5);
				// A click inside the note selects it, which puts its formatted text editor into
				// the property panel.
				Click(doc, inside);
				Controls.ctlFormatedTextParam editor = _program.Ui(() => clsGlobals.PropertyEditor.Controls.OfType<Controls.ctlFormatedTextParam>().Single());
				Data.clsParamFormatedText text = _program.Ui(() => note.Parameters.OfType<Data.clsParamFormatedText>().Single());
				_program.Ui(() =>
				{
					TextBox box = (TextBox)Field(editor, "_textBox");
					box.Text = "Pump station";
					Raise(box, "OnKeyDown", new KeyEventArgs(Keys.Return));
				});
				Assert.Equal("Pump station", _program.Ui(() => text.StrValue));

				Choose(_program.Ui(() => (ColorDialog)Field(editor, "_colorDialog")), () => ((Button)Field(editor, "_btnColor")).PerformClick(), form =>
				{
					// The lime swatch is found by the colour it holds, through the swatch
					// control's InternalColor property, since swatches have no text.
					Control lime = Descendants(form).First(c => c.GetType().Name == "SmallColorControl" && ((Color)c.GetType().GetProperty("InternalColor").GetValue(c)).ToArgb() == Color.Lime.ToArgb());
					Raise(lime, "OnClick", EventArgs.Empty);
					Descendants(form).OfType<Button>().First(b => b.Text == "OK").PerformClick();
				});
				Assert.Equal(Color.Lime.ToArgb(), _program.Ui(() => text.BackColor.ToArgb()));
				Choose(_program.Ui(() => (FontDialog)Field(editor, "_fontDialog")), () => ((Button)Field(editor, "_btnFont")).PerformClick(), form =>
				{
					// The size list is the list box that offers "14".
					ListBox sizes = Descendants(form).OfType<ListBox>().First(l => l.Items.Cast<object>().Any(i => i.ToString() == "14"));
					sizes.SelectedIndex = sizes.Items.Cast<object>().Select(i => i.ToString()).ToList().IndexOf("14");
					Descendants(form).OfType<Button>().First(b => b.Text == "OK").PerformClick();
				});
				Assert.Equal(14, _program.Ui(() => text.FontSize));
				// Changing the font keeps the background colour chosen before.
				Assert.Equal(Color.Lime.ToArgb(), _program.Ui(() => text.BackColor.ToArgb()));
			});
		}

		[Fact]
		public void ADevicesAndACablesValuesAreEditedAndWrongValuesAreRefused()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Junction boxes", "Junction box");
				PlaceByEnter("Field devices", "Generic");
				MoveDevice(doc, (clsVODevice)Object(doc, "T001"), new Point(100, 200), Keys.None);
				Point spur = _program.Ui(() => ((clsVODevice)Object(doc, "T001")).ConnSpurs[0].Position);
				MoveDevice(doc, (clsVODevice)Object(doc, "T002"), new Point(spur.X + 40, spur.Y + 20), Keys.None);
				Document.clsSegElement element = _program.Ui(() => doc.ProjectData.Segment["T002"]);

				Assert.Equal("Generic field device", _program.Ui(() => clsGlobals.PropertyEditorHeader.Text));
				// Input that is not a number is refused, and the box goes back to the current
				// 20.0.
				Assert.Equal("20.0", Edit("Input current", "abc"));
				// 5000 is refused as well and the value stays unchanged. 30 is taken and shown
				// with one decimal.
				Assert.Equal("20.0", Edit("Input current", "5000"));
				Assert.Equal("30.0", Edit("Input current", "30"));
				Assert.Equal("FT-101", Edit("Tag", "FT-101"));
				Assert.Equal("FT-101", _program.Ui(() => element.Device.Tag.StrValue));

				Rectangle label = _program.Ui(() => ((clsVOConnector)Object(doc, "(T002)")).TextRect);
				Point at = new Point(label.X + label.Width / 2, label.Y + label.Height / 2);
				Click(doc, at);
				// A negative length is refused and the length stays 50.
				Assert.Equal("50", Edit("Length", "-5"));
				Assert.Equal("120", Edit("Length", "120"));
				Assert.Equal("120", _program.Ui(() => element.Cable.Length.StrValue));

				Click(doc, new Point(100, 200));
				_program.Ui(() => Descendants(clsGlobals.PropertyEditor).OfType<CheckBox>().Single(c => c.Text == "Terminator").Checked = true);
				// Ticking the box's Terminator check box sets the device parameter to "On".
				Assert.Equal("On", _program.Ui(() => doc.ProjectData.Segment["T001"].Device.DeviceData["Terminator"].StrValue));
			});
		}

		[Fact]
		public void TheProjectsValuesAreEditedWithTheirQuestions()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Field devices", "Generic");
				Document.clsSegElement element = _program.Ui(() => doc.ProjectData.Segment["T001"]);
				Point empty = new Point(380, 250);
				Click(doc, empty);

				// Yes applies the new default current to the devices already placed, so the
				// generic device takes 30.0.
				Answer(() => Edit("Default device current", "30"), "Yes");
				Assert.Equal("30.0", _program.Ui(() => ((Data.clsDevEndDevice)element.Device).InputCurrent.StrValue));
				// No changes only the project value StdSpurLength, and the cable already placed
				// keeps 50.
				Answer(() => Edit("Default cable length", "80"), "No");
				Assert.Equal("50", _program.Ui(() => element.Cable.Length.StrValue));
				Assert.Equal("80", _program.Ui(() => doc.ProjectData.DataParams["StdSpurLength"].StrValue));
				Answer(() =>
				{
					ComboBox box = Descendants(clsGlobals.PropertyEditor).OfType<ComboBox>().Single();
					box.SelectedItem = box.Items.Cast<object>().First(i => i.ToString() == "Generic cable");
				}, "Yes");
				Assert.Equal("Generic cable", _program.Ui(() => element.Cable.CableType.StrValue));

				Modal(() => Descendants(clsGlobals.PropertyEditor).OfType<Button>().Single(b => b.Visible).PerformClick(),
					() => Application.OpenForms.OfType<CustomControls.frmSelectFBType>().FirstOrDefault(f => f.Visible), dialog =>
					{
						TreeView tree = dialog.Controls.OfType<TreeView>().First();
						// The second child of the dialog tree's first node is the segment type
						// checked below.
						tree.SelectedNode = tree.Nodes[0].Nodes[1];
						dialog.DialogResult = DialogResult.OK;
					});
				Assert.Equal("FOUNDATION fieldbus H1: Hazardous area", _program.Ui(() => doc.ProjectData.SegmentType.StrValue));
				// A device placed afterwards gets its cable from the new segment type too.
				PlaceByEnter("Field devices", "Generic");
				Document.clsSegElement placed = _program.Ui(() => doc.ProjectData.Segment["T002"]);
				// The new device's cable uses the same segment XPath as the device itself.
				Assert.Equal(_program.Ui(() => placed.Device.SegmentXPath), _program.Ui(() => placed.Cable.SegmentXPath));
			});
		}

		[Fact]
		public void TheDrawingIsZoomedByMenuToolbarAndKeys()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Field devices", "Transmitter");
				ctlSegmentEditor editor = doc.EditorView.SegmentEditor;
				// Reads the editor's private _scale on the UI thread.
				Func<float> scale = () => _program.Ui(() => (float)Field(editor, "_scale"));
				ClickMenu(doc, "Zoom", "Zoom In");
				// Zoom In divides the scale by 0.9 and Zoom Out multiplies it by 0.9. Checks
				// compare to four decimal places.
				Assert.Equal(1 / 0.9f, scale(), 4);
				ClickMenu(doc, "Zoom", "Normal");
				Assert.Equal(1f, scale());
				_program.Ui(() => ((ToolStripButton)Field(doc.EditorView, "_tbbZoomMinus")).PerformClick());
				Assert.Equal(0.9f, scale(), 4);
				Key(editor, true, Keys.Control | Keys.D0);
				Assert.Equal(1f, scale());
				Key(editor, true, Keys.Control | Keys.Add);
				Assert.Equal(1 / 0.9f, scale(), 4);
				Key(editor, true, Keys.Control | Keys.Subtract);
				// From 1 / 0.9, one zoom-out step brings the scale back to 1.
				Assert.Equal(1f, scale(), 4);

				float all = _program.Ui(() =>
				{
					Rectangle bounds = (Rectangle)Field(editor, "_drawingBounds");
					// The fit scale is the smaller of the two ratios of editor size to drawing
					// bounds plus a 20 pixel margin. For example, with a 600 × 400 editor and 280
					// × 180 bounds it is min(2, 2) = 2.
					return Math.Min(editor.Width / (float)(bounds.Width + 20), editor.Height / (float)(bounds.Height + 20));
				});
				Key(editor, true, Keys.Control | Keys.Shift | Keys.D0);
				Assert.Equal(all, scale(), 4);
				ClickMenu(doc, "Zoom", "Fit to page");
				Assert.Equal(all, scale(), 4);

				// The description box moved off the corner: optimizing moves the drawing back there.
				_program.Ui(() => ((ToolStripButton)Field(doc.EditorView, "_tbbZoomNormal")).PerformClick());
				// Moving the description box off the origin moves the drawing bounds' location
				// away from (0, 0).
				Drag(doc, new Point(5, 5), new Point(25, 40));
				Assert.NotEqual(Point.Empty, _program.Ui(() => ((Rectangle)Field(editor, "_drawingBounds")).Location));
				ClickMenu(doc, "Zoom", "Percentage");
				// Percentage zoom brings the drawing bounds back to the origin.
				Assert.Equal(Point.Empty, _program.Ui(() => ((Rectangle)Field(editor, "_drawingBounds")).Location));
			});
		}

		[Fact]
		public void TheDrawingIsExportedAsBmpAndJpeg()
		{
			InNewDocument(doc =>
			{
				PlaceByEnter("Field devices", "Transmitter");
				// The bounds are read before exporting; each image is expected to be bounds.Right
				// by bounds.Bottom, measured from the drawing's origin.
				Rectangle bounds = _program.Ui(() => (Rectangle)Field(doc.EditorView.SegmentEditor, "_drawingBounds"));
				string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
				System.IO.Directory.CreateDirectory(dir);
				foreach (var format in new[] { System.Drawing.Imaging.ImageFormat.Bmp, System.Drawing.Imaging.ImageFormat.Jpeg })
				{
					// The file's extension picks the format that the exported image must have.
					string file = System.IO.Path.Combine(dir, "drawing." + (format == System.Drawing.Imaging.ImageFormat.Bmp ? "bmp" : "jpg"));
					Export(doc, file);
					using (Image image = Image.FromFile(file))
					{
						Assert.Equal(format, image.RawFormat);
						Assert.Equal(new Size(bounds.Right, bounds.Bottom), image.Size);
					}
				}
				System.IO.Directory.Delete(dir, true);
			});
		}

		#region helpers

		/// <summary>
		/// File > New (0 safe area, 1 hazardous area), runs the job on the new document and closes
		/// it without saving.
		/// </summary>
		private void InNewDocument(Action<FrmDocument> job, int segmentType = 0)
		{
			// Segment type 0 is the safe area and 1 the hazardous area.
			FrmDocument doc = _program.NewDocument(segmentType);
			try
			{
				job(doc);
			}
			finally
			{
				// The document is closed even when the job fails, so a failing test does not leave
				// it open for the next.
				_program.CloseWithoutSaving(doc);
			}
		}

		private void Click(FrmDocument doc, Point at)
		{
			// A move with no button comes first, so the editor knows what lies under the mouse
			// before the press.
			Mouse(doc, "Move", at, MouseButtons.None);
			Mouse(doc, "Down", at);
			Mouse(doc, "Up", at);
		}

		private void Drag(FrmDocument doc, Point from, Point to)
		{
			Mouse(doc, "Move", from, MouseButtons.None);
			Mouse(doc, "Down", from);
			Mouse(doc, "Move", to);
			Mouse(doc, "Up", to);
		}

		/// <summary>
		/// Starts an action that opens a modal dialog, waits for the dialog that find returns,
		/// answers it on the UI thread and waits until the action has run to its end.
		/// </summary>
		private void Modal(Action open, Func<Form> find, Action<Form> answer)
		{
			var done = new System.Threading.ManualResetEventSlim();
			// The done event is set in finally, so it is signalled even when the opening action
			// throws.
			_program.UiAsync(() => { try { open(); } finally { done.Set(); } });
			Form form = null;
			// The dialog is polled for up to 100 × 100 ms, about ten seconds. If it never appears,
			// answer receives null.
			for (int i = 0; i < 100 && (form = _program.Ui(() => find())) == null; i++)
				System.Threading.Thread.Sleep(100);
			_program.UiAsync(() => answer(form));
			// The action returns only after its dialog has closed, so this wait shows that the
			// answer took effect.
			Assert.True(done.Wait(10000));
		}

		/// <summary>
		/// Answers the message box that the action opens with the button of the given text.
		/// </summary>
		private void Answer(Action open, string button)
		{
			// Message boxes are found by their type name, and the button text is compared with its
			// mnemonic ampersand removed.
			Modal(open, () => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().Name == "MessageBoxForm"),
				box => Descendants(box).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick());
		}

		/// <summary>
		/// Answers a common dialog that the action opens: makes the choice and confirms it.
		/// </summary>
		private void Choose(CommonDialog dialog, Action open, Action<Form> choose)
		{
			// CommonDialog's private form field holds the form that shows the dialog, and that
			// form is visible only while the dialog is open.
			FieldInfo form = typeof(CommonDialog).GetField("form", BindingFlags.Instance | BindingFlags.NonPublic);
			Modal(open, () => form.GetValue(dialog) is Form f && f.Visible ? f : null, choose);
		}

		/// <summary>
		/// File > Export > Export editor view, answering the save dialog with the file name.
		/// </summary>
		private void Export(FrmDocument doc, string file)
		{
			SaveFileDialog dialog = _program.Ui(() => (SaveFileDialog)Field(_program.Main, "_exportFileDialog"));
			// Reads the file dialog's private controls by name, so the name box and the Save
			// button can be used directly.
			Func<string, object> part = name => typeof(FileDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
			Choose(dialog, () => ClickMenu(doc, "File", "Export", "Export editor view"), form =>
			{
				((ComboBox)part("fileNameComboBox")).Text = file;
				((Button)part("openSaveButton")).PerformClick();
			});
		}

		/// <summary>
		/// Types a value into the property panel's box of the given label and presses Return;
		/// returns what the box shows then.
		/// </summary>
		private string Edit(string label, string value)
		{
			return _program.Ui(() =>
			{
				// Single fails when no box, or more than one, has the given label.
				Controls.ctlTxtBoxParam editor = clsGlobals.PropertyEditor.Controls.OfType<Controls.ctlTxtBoxParam>()
					.Single(c => ((Label)Field(c, "_label")).Text == label);
				editor.TextBox.Text = value;
				Raise(editor.TextBox, "OnKeyDown", new KeyEventArgs(Keys.Return));
				// Returns the text after Return, so a refused value shows the value that was kept.
				return editor.TextBox.Text;
			});
		}

		private static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
		{
			// Depth first: each control comes before its own children.
			return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
		}

		/// <summary>
		/// Clicks a menu item with the document window restored: the menu of a maximized document
		/// window holds the window's own items, which have no text.
		/// </summary>
		private void ClickMenu(FrmDocument doc, params string[] path)
		{
			// Restores the window first, since a maximized document window's menu holds its own
			// items, which have no text.
			_program.Ui(() => doc.WindowState = FormWindowState.Normal);
			_program.ClickMenu(true, path);
		}

		private string[] SegmentKeys(FrmDocument doc)
		{
			// Keys are sorted, so the dictionary's own order does not matter to the checks.
			return _program.Ui(() => ((IDictionary)doc.ProjectData.Segment).Keys.Cast<string>().OrderBy(k => k).ToArray());
		}

		private static void Raise(Control control, string method, EventArgs e)
		{
			// GetMethod needs the exact argument type, such as MouseEventArgs for OnMouseDown.
			// Invoking on the control calls its own override of the method.
			typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null)
				.Invoke(control, new object[] { e });
		}

		private static object Field(object target, string name)
		{
			// GetField finds only fields declared on the object's own runtime type, not private
			// fields of a base class.
			return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
		}

		private clsVisibleObject[] Objects(FrmDocument doc)
		{
			// Takes a copy of the editor's private _visibleObjects, so later edits do not change
			// the returned array.
			return _program.Ui(() => ((IEnumerable)Field(doc.EditorView.SegmentEditor, "_visibleObjects")).Cast<clsVisibleObject>().ToArray());
		}

		private clsVisibleObject Object(FrmDocument doc, string key)
		{
			// Returns null when no object has the key. Device keys look like "T001" and cable keys
			// like "(T001)".
			return Objects(doc).FirstOrDefault(o => o.Key == key);
		}

		private static clsVisibleObject Selected(FrmDocument doc)
		{
			// Not marshalled to the UI thread, so callers call it inside Ui.
			return (clsVisibleObject)Field(doc.EditorView.SegmentEditor, "_selectedObject");
		}

		private string[] PanelLabels()
		{
			// Collects the labels one level down, inside each control of the property panel.
			return _program.Ui(() => clsGlobals.PropertyEditor.Controls.Cast<Control>()
				.SelectMany(c => c.Controls.OfType<Label>()).Select(l => l.Text).ToArray());
		}

		private TreeNode Node(string group, string device)
		{
			// The group must match exactly, and the device only needs to match the start of the
			// node text; the first match is taken.
			return _program.Ui(() => clsGlobals.TreeViewManager.Tree.Nodes.Cast<TreeNode>().First(n => n.Text == group)
				.Nodes.Cast<TreeNode>().First(n => n.Text.StartsWith(device)));
		}

		private void PlaceByEnter(string group, string device)
		{
			TreeNode node = Node(group, device);
			_program.Ui(() =>
			{
				node.TreeView.SelectedNode = node;
				// Return pressed on a selected device node places that device, as a double click
				// does.
				Raise(node.TreeView, "OnKeyDown", new KeyEventArgs(Keys.Return));
			});
		}

		private void Mouse(FrmDocument doc, string what, Point draw, MouseButtons button = MouseButtons.Left)
		{
			_program.Ui(() =>
			{
				ctlSegmentEditor editor = doc.EditorView.SegmentEditor;
				// Adding AutoScrollPosition, which is zero or negative, turns a drawing point into
				// a client point. For example, (300, 250) scrolled by (-40, 0) becomes (260, 250).
				Point client = new Point(draw.X + editor.AutoScrollPosition.X, draw.Y + editor.AutoScrollPosition.Y);
				// The real cursor is moved to the same point, so code that reads Cursor.Position
				// agrees with the event's arguments.
				Cursor.Position = editor.PointToScreen(client);
				Raise(editor, "OnMouse" + what, new MouseEventArgs(button, 1, client.X, client.Y, 0));
			});
		}

		private void Key(Control control, bool down, Keys key)
		{
			_program.Ui(() => Raise(control, down ? "OnKeyDown" : "OnKeyUp", new KeyEventArgs(key)));
		}

		/// <summary>
		/// Carries a device by the centre of its bitmap to the given point, holding the modifier.
		/// </summary>
		private void MoveDevice(FrmDocument doc, clsVODevice device, Point to, Keys modifier)
		{
			ctlSegmentEditor editor = doc.EditorView.SegmentEditor;
			Point from = _program.Ui(() => device.Position);
			// The point 13, 13 from the device's position is the centre of its 26 pixel bitmap, so
			// a device carried to "to" ends at to − (13, 13).
			from.Offset(13, 13);
			Mouse(doc, "Move", from, MouseButtons.None);
			Mouse(doc, "Down", from);
			if (modifier != Keys.None)
				Key(editor, true, modifier | (modifier == Keys.Control ? Keys.ControlKey : Keys.ShiftKey));
			for (int i = 1; i <= 4; i++)
				Mouse(doc, "Move", new Point(from.X + (to.X - from.X) * i / 4, from.Y + (to.Y - from.Y) * i / 4));
			Mouse(doc, "Up", to);
			if (modifier != Keys.None)
				Key(editor, false, modifier == Keys.Control ? Keys.ControlKey : Keys.ShiftKey);
		}

		/// <summary>
		/// Drags a device from the tree over the editor along the path and drops it at the last
		/// point, or leaves the editor again.
		/// </summary>
		private void DragFromTree(FrmDocument doc, string group, string device, bool drop, params Point[] path)
		{
			TreeNode node = Node(group, device);
			_program.Ui(() =>
			{
				ctlSegmentEditor editor = doc.EditorView.SegmentEditor;
				node.TreeView.SelectedNode = node;
				// The data holds a drag command with the tree's drag identifier and a fresh id,
				// which is what marks it as a device from the tree.
				DataObject data = new DataObject(new clsDragCmd { Command = clsGlobals.GetTreeDragIdentifier(), Id = Guid.NewGuid().ToString() });
				Func<Point, DragEventArgs> at = p =>
				{
					Point s = editor.PointToScreen(p);
					Cursor.Position = s;
					// Each event also moves the real cursor to its point, and allows only Copy.
					return new DragEventArgs(data, 1, s.X, s.Y, DragDropEffects.Copy, DragDropEffects.Copy);
				};
				// Enter happens at the first point, and every point, the first included, then gets
				// its own drag over.
				Raise(editor, "OnDragEnter", at(path[0]));
				foreach (Point p in path)
					Raise(editor, "OnDragOver", at(p));
				if (drop)
					Raise(editor, "OnDragDrop", at(path[path.Length - 1]));
				else
					Raise(editor, "OnDragLeave", EventArgs.Empty);
			});
		}

		#endregion
	}
}
