using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SegPlan.Checker;
using SegPlan.Data;
using SegPlan.Document;
using SegPlan.SegmentEditor;
using Xunit;

namespace SegPlan.Tests
{
	[Collection("Program")]
	public class CheckerTests
	{
		private readonly ProgramFixture _program;

		public CheckerTests(ProgramFixture program)
		{
			_program = program;
		}

		[Fact]
		public void TheTimerChecksACorrectSegmentCleanAndItsReportIsShownAndExported()
		{
			FrmDocument doc = _program.NewDocument();
			string file = Path.Combine(Path.GetTempPath(), "i7report" + Guid.NewGuid().ToString("N") + ".rtf");
			try
			{
				clsSegElement[] seg = BuildSegment(doc);
				// A changed segment starts a check on the next tick, and the icon shows progress.
				string icon = _program.Ui(() => { seg[4].Device.Tag.StrValue = "FT{1}"; doc.ProjectData.TriggerChecker(); return CheckIcon(); });
				Assert.True(int.Parse(icon) >= 2);
				Assert.Equal("0", WaitForCheck(doc));
				Assert.Empty(LogRows());
				Assert.True(_program.Ui(() => seg[5].Device.CheckerData["CalculatedVoltage"].IsVisible));
				Assert.Equal("27.8", _program.Ui(() => seg[5].Device.CheckerData["CalculatedVoltage"].StrValue));

				_program.Ui(() => { var tabs = doc.Controls.OfType<Xceed.SmartUI.Controls.TabStrip.SmartTabStrip>().Single(); tabs.SelectedItem = tabs.Items[1]; });
				Assert.Equal(0, _program.Ui(() => doc.Controls.GetChildIndex(doc.ReportView.Parent)));
				string report = ReportText(doc);
				Assert.Contains("Topology Check\tSuccess", report);
				Assert.Contains("Power Distribution Check\tSuccess", report);
				// RtfFilter writes the brace as \'7b, which the report shows as a brace again.
				Assert.Contains("FT{1} - Transmitter", report);
				Assert.Contains("40°C", report);

				_program.ClickMenu(false, "File", "Export", "Export report view");
				Form dialog = null;
				for (int i = 0; i < 100 && dialog == null; i++, Thread.Sleep(100))
					dialog = _program.Ui(() => Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Visible && f.Text == "Save As"));
				_program.Ui(() =>
				{
					All(dialog).OfType<ComboBox>().Single(c => c.Text == doc.ProjectData.ProjectName.Replace(".xml", "")).Text = file;
					All(dialog).OfType<Button>().Single(b => b.Text == "Save").PerformClick();
				});
				for (int i = 0; i < 100 && !File.Exists(file); i++)
					Thread.Sleep(100);
				_program.Ui(() => { });
				string rtf = File.ReadAllText(file);
				Assert.StartsWith("{\\rtf", rtf);
				Assert.Contains("Power Distribution Check", rtf);
			}
			finally
			{
				File.Delete(file);
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void TopologyFaultsAreLoggedWithTheirTextAndARowSelectsItsElement()
		{
			FrmDocument doc = _program.NewDocument();
			try
			{
				clsSegElement[] seg = BuildSegment(doc);
				Relink(doc, () => { seg[2].OutputKey = ""; seg[3].InputKey = ""; seg[2].FireSegElementChange(enumElementChangeType.ecConnectionChange); });
				Assert.Equal("1", WaitForCheck(doc));
				Assert.Contains("T002|E|No terminator at the end of the trunk", LogRows());
				Relink(doc, () => Link(seg[2], 2, seg[3], 1));

				_program.Ui(() => seg[4].Cable.Length.ValuePlain = 200);
				Assert.Equal("1", WaitForCheck(doc));
				Assert.Equal(new[] { "(T005)|E|Spur too long" }, LogRows());
				// Clicking the row selects the cable it names.
				_program.Ui(() => ((DataGrid)clsGlobals.ErrorLog.Controls.Find("_dataGrid", true)[0]).CurrentCell = new DataGridCell(0, 2));
				Assert.Equal("(T005)", _program.Ui(() => ((clsVisibleObject)clsGlobals.PropertyEditor.Tag).Key));
				_program.Ui(() => seg[4].Cable.Length.ValuePlain = 50);

				_program.Ui(() => seg[2].Cable.Length.ValuePlain = 1900);
				Assert.Equal("1", WaitForCheck(doc));
				Assert.Contains("(T003)|E|Segment cable too long", LogRows());
				_program.Ui(() => seg[2].Cable.Length.ValuePlain = 50);

				// More junction boxes on the trunk, with four field devices each. With 12
				// communicating devices a spur may be 120 m long, but 90 m with the handheld the
				// communication check adds; with 33 there are too many.
				clsSegElement box = seg[2];
				for (int members = 3, spur = 2; members < 33; members++, spur++)
				{
					if (spur == 4)
					{
						clsSegElement next = Place(doc, "JunctionBox4");
						Relink(doc, () => { Link(box, 2, next, 1); Link(next, 2, seg[3], 1); });
						box = next;
						spur = 0;
					}
					clsSegElement device = Place(doc, "Transmitter");
					Relink(doc, () => Link(box, -1, device, 1, spur));
					if (members == 11)
					{
						_program.Ui(() => { seg[4].Cable.Length.ValuePlain = 100; ((clsParamBool)doc.ProjectData.DataParams["HandheldCheckerField"]).Value = true; });
						Assert.Equal("1", WaitForCheck(doc));
						Assert.Equal(new[] { "(T005)|E|" + Resources.Report.HandheldCommErrorExtension + "Spur too long" }, LogRows());
						Assert.Contains("Handheld Communication Availability\tFailed", ReportText(doc));
						_program.Ui(() => { seg[4].Cable.Length.ValuePlain = 50; ((clsParamBool)doc.ProjectData.DataParams["HandheldCheckerField"]).Value = false; });
					}
				}
				Assert.Equal("1", WaitForCheck(doc));
				Assert.Equal(33, LogRows().Count(r => r.EndsWith("|E|Too many devices")));
				// Sorted by the tag column, the first row shown still selects the element it names.
				string first = _program.Ui(() =>
				{
					DataGrid grid = (DataGrid)clsGlobals.ErrorLog.Controls.Find("_dataGrid", true)[0];
					DataView view = (DataView)((CurrencyManager)grid.BindingContext[grid.DataSource, grid.DataMember]).List;
					view.Sort = view.Table.Columns[0].ColumnName + " DESC";
					grid.CurrentCell = new DataGridCell(1, 0);
					grid.CurrentCell = new DataGridCell(0, 1);
					return view[0][0].ToString();
				});
				Assert.Equal(first, _program.Ui(() => ((clsVisibleObject)clsGlobals.PropertyEditor.Tag).Key));
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void PowerDistributionReportsAnOverloadedSupplyAndTooLowAVoltage()
		{
			FrmDocument doc = _program.NewDocument();
			try
			{
				clsSegElement[] seg = BuildSegment(doc);
				clsSegElement generic = Place(doc, "GenericEndDevice");
				Relink(doc, () =>
				{
					Link(seg[2], -1, generic, 1, 2);
					((clsDevMaster)seg[0].Device).InputCurrent.ValuePlain = 400;
					((clsDevEndDevice)generic.Device).MinInputVoltage.ValuePlain = 30;
				});
				Assert.Equal("1", WaitForCheck(doc));
				// Every device up to the supply needs the 30 V too.
				Assert.Equal(new[] { "T002|E|Current too high", "T002|E|Voltage too low", "T003|E|Voltage too low", "T007|E|Voltage too low" }, LogRows().OrderBy(r => r));
				Assert.Contains("Power Distribution Check\tFailed", ReportText(doc));
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void TheShortCircuitCheckShortsTheWorstSpurOfASegmentProtectorWhenSwitchedOn()
		{
			FrmDocument doc = _program.NewDocument();
			try
			{
				// 250 mA host, 84 mA field devices and 5 mA inside the protector: 339 mA, and 369 mA
				// with the worst spur shorted at 50 mA instead of 20 mA.
				clsSegElement[] seg = BuildSegment(doc, "SegmentProtector4");
				for (int spur = 2; spur < 4; spur++)
				{
					clsSegElement device = Place(doc, "Transmitter");
					Relink(doc, () => Link(seg[2], -1, device, 1, spur));
				}
				_program.Ui(() => ((clsDevMaster)seg[0].Device).InputCurrent.ValuePlain = 250);
				Assert.Equal("1", WaitForCheck(doc));
				Assert.Equal("T002|E|" + Resources.Report.ShortCircuitErrorExtension + "Current too high", LogRows().Single());
				Assert.Contains("Power Distribution Check\tSuccess", ReportText(doc));
				Assert.Contains("Short Circuit Check at Device \tFailed", ReportText(doc));

				_program.Ui(() => ((clsParamBool)doc.ProjectData.DataParams["ShortCircuitChecker"]).Value = false);
				Assert.Equal("0", WaitForCheck(doc));
				Assert.Contains("Short Circuit Check at Device \tSkipped because of configuration", ReportText(doc));
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void TheHandheldChecksAddTheHandheldCurrentAtTheHostTheFieldAndTheTrunk()
		{
			FrmDocument doc = _program.NewDocument();
			try
			{
				// Host, supply, and a junction box ending the trunk with its own terminator and one
				// field device, the last node the field check calculates: 355 mA pass, and the
				// handheld's 10 mA overload the supply.
				clsSegElement[] seg = new[] { "HostH1", "PowerSupply28V", "JunctionBox4", "Transmitter" }.Select(id => Place(doc, id)).ToArray();
				Relink(doc, () =>
				{
					Link(seg[1], -1, seg[0], 1);
					Link(seg[1], 2, seg[2], 1);
					Link(seg[2], -1, seg[3], 1);
					((clsParamBool)seg[2].Device.DeviceData["Terminator"]).Value = true;
					((clsDevMaster)seg[0].Device).InputCurrent.ValuePlain = 335;
					foreach (string where in new[] { "HandheldCheckerHost", "HandheldCheckerField", "HandheldCheckerTrunk" })
						((clsParamBool)doc.ProjectData.DataParams[where]).Value = true;
				});
				Assert.Equal("1", WaitForCheck(doc));
				Assert.Equal("T002|E|" + Resources.Report.HandheldHostErrorExtension + "Current too high", LogRows().Single());
				string report = ReportText(doc);
				Assert.Contains("Power Distribution Check\tSuccess", report);
				Assert.Contains("Handheld Communication Availability\tSuccess", report);
				Assert.Contains("Handheld Check at Host/Linking device\tFailed", report);
				Assert.Contains("Handheld Check at Field device\tFailed", report);
				Assert.Contains("Handheld Check at Trunk/Termination device\tFailed", report);
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void ThePowerIterationThroughAFieldbusBarrierRunsUntilTheCurrentSettles()
		{
			FrmDocument doc = _program.NewDocument();
			try
			{
				// The barrier's input current follows its input voltage, not its spurs' 44 mA, so the
				// first pass changes it by more than the 1 mA the iteration stops at.
				BuildSegment(doc, "FieldbusBarrier4");
				Assert.Equal("0", WaitForCheck(doc));
				string report = ReportText(doc);
				string rest = report.Substring(report.IndexOf("remaining current difference: ") + 30);
				Assert.True(double.Parse(rest.Substring(0, rest.IndexOf(' ')), System.Globalization.CultureInfo.InvariantCulture) <= 1.0, report);
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void TheChecksLeaveTheSharedErrorDescriptionsAsTheCatalogGivesThem()
		{
			FrmDocument doc = _program.NewDocument();
			try
			{
				// A third terminator, and a junction box on a spur of the barrier.
				clsSegElement[] seg = BuildSegment(doc, "FieldbusBarrier4", "JunctionBox4");
				clsSegElement term = Place(doc, "BusTerminator");
				Relink(doc, () => Link(seg[4], 2, term, 1));
				Assert.Equal("1", WaitForCheck(doc));
				Assert.Contains("T007|E|More than 2 terminators", LogRows());

				// The handheld communication check prefixes its errors; it reaches this segment
				// only after the topology check, so it is run here on the checked segment.
				_program.Ui(() =>
				{
					var data = new clsCheckerData(new clsXmlErrorDescs(), new clsCheckObj(seg[1], doc.ProjectData.Segment.Shadow),
						doc.ProjectData.DescParams, doc.ProjectData.DataParams, doc.ProjectData.CheckerConfigData, doc.ProjectData);
					var check = new clsCableLengthCheck();
					check.Initialize(data);
					check.CheckItWithHandheldConnected("Handheld: ");
				});
				Assert.Equal("More than {0} terminators", _program.Ui(() => clsGlobals.ErrorDescs["errTooManyTerminators"].Description.Text));
				Assert.Equal("Junction box on a protected spur", _program.Ui(() => clsGlobals.ErrorDescs["errJBAtProtSpur"].Description.Text));
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void ADocumentClosedWhileItsCheckRunsClosesWithoutAnErrorBox()
		{
			FrmDocument doc = _program.NewDocument();
			clsSegElement[] seg = BuildSegment(doc);
			Assert.Equal("0", WaitForCheck(doc));
			// The check of an edit is held where it writes the host's calculated current, before
			// the power distribution check looks up the wired connectors, until the close has begun.
			Thread check = null;
			var reached = new ManualResetEventSlim();
			var release = new ManualResetEventSlim();
			try
			{
				_program.Ui(() =>
				{
					((clsDevMaster)seg[0].Device).InputCurrent.ValuePlain = 30;
					doc.ProjectData.Segment.Shadow[seg[0].Key].Device.CheckerData["CalculatedCurrent"].OnParameterChange += p =>
					{
						check = Thread.CurrentThread;
						reached.Set();
						release.Wait();
					};
				});
				Assert.True(reached.Wait(TimeSpan.FromSeconds(30)));
				_program.UiAsync(() => doc.Close());
				_program.ClickButton(_program.WaitForForm<frmSaveList>(), "_No");
				for (int i = 0; i < 300 && clsGlobals.CurrentEditDocument == doc; i++)
					Thread.Sleep(100);
			}
			finally
			{
				release.Set();
			}
			// A failing check would stop its thread in the error box.
			Assert.True(check.Join(TimeSpan.FromSeconds(30)));
			Assert.True(_program.Ui(() => doc.IsDisposed));
		}

		/// <summary>
		/// Host on the supply's host port, the trunk from the supply (its terminator on) to the
		/// box, a terminator at the box's output, and two field devices on the box's spurs:
		/// host, supply, box, terminator, first and second field device.
		/// </summary>
		private clsSegElement[] BuildSegment(FrmDocument doc, string box = "JunctionBox4", string first = "Transmitter")
		{
			string[] ids = { "HostH1", "PowerSupply28V", box, "BusTerminator", first, "ValvePositioner" };
			clsSegElement[] seg = ids.Select(id => Place(doc, id)).ToArray();
			Relink(doc, () =>
			{
				Link(seg[1], -1, seg[0], 1);
				Link(seg[1], 2, seg[2], 1);
				Link(seg[2], 2, seg[3], 1);
				Link(seg[2], -1, seg[4], 1, 0);
				Link(seg[2], -1, seg[5], 1, 1);
			});
			return seg;
		}

		/// <summary>
		/// Connects two elements as clsConnectionSearch does, writing each one's key into the
		/// other: 1 the input, 2 the output, -1 the given spur.
		/// </summary>
		private static void Link(clsSegElement a, int whereA, clsSegElement b, int whereB, int spur = 0)
		{
			foreach (var (e, where, key) in new[] { (a, whereA, b.Key), (b, whereB, a.Key) })
			{
				if (where == 1)
					e.InputKey = key;
				else if (where == 2)
					e.OutputKey = key;
				else
					e.SetSpurKey(spur, key);
			}
			a.FireSegElementChange(enumElementChangeType.ecConnectionChange);
			b.FireSegElementChange(enumElementChangeType.ecConnectionChange);
		}

		/// <summary>
		/// Runs links or unlinks on the UI thread once no check of the document is running. A
		/// check started by a tick reads the elements while they change, and a link written one
		/// element after the other would reach it half done.
		/// </summary>
		private void Relink(FrmDocument doc, Action links)
		{
			WaitForCheck(doc);
			_program.Ui(links);
		}

		/// <summary>
		/// Adds a device as a double click on its catalog tree entry does.
		/// </summary>
		private clsSegElement Place(FrmDocument doc, string deviceID)
		{
			return _program.Ui(() =>
			{
				TreeNode type = clsXmlMainCatalog.Instance().DeviceTreeNode.Nodes[0].Nodes[0];
				TreeNode node = type.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>())
					.First(n => ((XmlNode)n.Tag).Attributes["deviceIDRef"].Value == deviceID);
				var before = doc.ProjectData.Segment.Shadow.GetKeys().Cast<string>().ToList();
				doc.AddNewDevice((XmlNode)node.Tag);
				return doc.ProjectData.Segment[doc.ProjectData.Segment.Shadow.GetKeys().Cast<string>().Except(before).Single()];
			});
		}

		/// <summary>
		/// Waits until the document's timer has taken over the results of a check of the latest
		/// change, and returns the check icon then: 0 OK, 1 errors.
		/// </summary>
		private string WaitForCheck(FrmDocument doc)
		{
			for (int i = 0; i < 300; i++)
			{
				string icon = _program.Ui(() => doc.ProjectData.Segment.Shadow.Changed ? null : CheckIcon());
				if (icon == "0" || icon == "1")
					return icon;
				Thread.Sleep(100);
			}
			throw new TimeoutException("The check did not finish");
		}

		private string CheckIcon()
		{
			return ((StatusBarPanel)typeof(FrmMain).GetField("_checkerStatus", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_program.Main)).Text;
		}

		/// <summary>
		/// The error log's rows as "tag|level|description".
		/// </summary>
		private List<string> LogRows()
		{
			return _program.Ui(() =>
			{
				DataSet data = (DataSet)((DataGrid)clsGlobals.ErrorLog.Controls.Find("_dataGrid", true)[0]).DataSource;
				return data.Tables[0].Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1] + "|" + r[2]).ToList();
			});
		}

		private string ReportText(FrmDocument doc)
		{
			return _program.Ui(() => doc.ReportView.Controls.OfType<RichTextBox>().Single().Text);
		}

		private static IEnumerable<Control> All(Control parent)
		{
			foreach (Control child in parent.Controls)
			{
				yield return child;
				foreach (Control grandChild in All(child))
					yield return grandChild;
			}
		}
	}
}
