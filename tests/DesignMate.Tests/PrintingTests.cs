using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using SegPlan.Data;
using SegPlan.Document;
using SegPlan.Printing;
using Xunit;

namespace SegPlan.Tests
{
	/// <summary>
	/// Page setup, print preview and printing of a project (File menu) and of the drawing alone
	/// (the editor's context menu), on the default printer that .ci/run sets up: cups-pdf, which
	/// writes each job as a PDF into ~/PDF (or /var/spool/cups-pdf/ANONYMOUS).
	/// </summary>
	[Collection("Program")]
	public class PrintingTests
	{
		private readonly ProgramFixture _program;

		public PrintingTests(ProgramFixture program)
		{
			_program = program;
		}

		[Fact]
		public void PageSetupChoicesStayWithTheDocumentThatIsPreviewed()
		{
			FrmDocument doc = _program.NewDocument();
			try
			{
				_program.ClickMenu(false, "File", "Page Setup");
				Form setup = WaitForDialog("Page Setup");
				_program.Ui(() =>
				{
					((RadioButton)setup.Controls.Find("radio_landscape", true)[0]).Checked = true;
					((Button)setup.Controls.Find("button_ok", true)[0]).PerformClick();
				});
				PrintPreviewDialog preview = Preview();
				Assert.True(_program.Ui(() => preview.Document.DefaultPageSettings.Landscape));
				ClosePreview(preview);
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void FilePrintPreviewShowsTheDrawingAndTheReportUnderHeaderAndFooter()
		{
			FrmDocument doc = _program.NewDocument();
			try
			{
				PrintPreviewDialog preview = Preview();
				PrintDocument printDoc = _program.Ui(() => preview.Document);
				ClosePreview(preview);
				PreviewPageInfo[] pages = _program.Ui(() => Render(printDoc));
				Assert.Equal(_program.Ui(() => printDoc.PrinterSettings.MaximumPage), pages.Length);
				// A4 portrait in hundredths of an inch, margins 100: the product name above the
				// margin, the drawing's table at its top, the report below it, the footer below.
				Bitmap page = (Bitmap)pages[0].Image;
				Assert.True(Ink(page, new Rectangle(100, 70, 300, 30)));
				Assert.True(Ink(page, new Rectangle(100, 125, 300, 100)));
				Assert.True(Ink(page, new Rectangle(100, 500, 627, 400)));
				Assert.True(Ink(page, new Rectangle(100, 1080, 627, 50)));
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void FilePrintWritesAllPagesOrThePagesChosenInThePrintDialog()
		{
			FrmDocument doc = _program.NewDocument();
			try
			{
				// One device of each group, unconnected: the report ends near the foot of page 1.
				_program.Ui(() =>
				{
					foreach (TreeNode group in clsXmlMainCatalog.Instance().DeviceTreeNode.Nodes[0].Nodes[0].Nodes)
						doc.AddNewDevice((XmlNode)group.Nodes[0].Tag);
				});
				// A preview before must not keep the print from the printer.
				PrintPreviewDialog preview = Preview();
				PrintDocument printDoc = _program.Ui(() => preview.Document);
				ClosePreview(preview);

				string[] before = Pdfs();
				_program.ClickMenu(false, "File", "Print");
				Form dialog = WaitForDialog("Print");
				int maximum = _program.Ui(() => printDoc.PrinterSettings.MaximumPage);
				_program.Ui(() => All(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick());
				Assert.Equal(maximum, PdfPages(before, out _));

				// Wide top and bottom margins spread the report over more pages.
				_program.Ui(() => printDoc.DefaultPageSettings.Margins = new Margins(100, 100, 480, 480));
				before = Pdfs();
				_program.ClickMenu(false, "File", "Print");
				dialog = WaitForDialog("Print");
				Assert.True(_program.Ui(() => printDoc.PrinterSettings.MaximumPage) >= 4);
				_program.Ui(() =>
				{
					All(dialog).OfType<RadioButton>().Single(r => r.Text == "Pa&ges").Checked = true;
					TextBox[] range = All(dialog).OfType<TextBox>().Where(t => t.Parent is GroupBox).ToArray();
					range[0].Text = "2";
					range[1].Text = "3";
					All(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
				});
				Assert.Equal(2, PdfPages(before, out _));
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void TheEditorsContextMenuPreviewsTheDrawingOnLandscapeSheets()
		{
			FrmDocument doc = WideDrawing();
			try
			{
				ContextMenu(doc, "Print Preview");
				PrintPreviewDialog preview = _program.WaitForForm<PrintPreviewDialog>();
				PrintDocument printDoc = _program.Ui(() => preview.Document);
				ClosePreview(preview);
				Assert.IsType<clsPrintGraphDoc>(printDoc);
				Assert.True(printDoc.DefaultPageSettings.Landscape);
				PreviewPageInfo[] pages = _program.Ui(() => Render(printDoc));
				Assert.True(pages.Length >= 2);
				// Every sheet has its corner marks 1 cm in.
				Assert.All(pages, p => Assert.True(Ink((Bitmap)p.Image, new Rectangle(39, 39, 60, 2))));
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		[Fact]
		public void TheEditorsContextMenuPrintsTheDrawingOnLandscapeSheets()
		{
			FrmDocument doc = WideDrawing();
			try
			{
				string[] before = Pdfs();
				ContextMenu(doc, "Print");
				Form dialog = WaitForDialog("Print");
				_program.Ui(() => All(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick());
				string pdf;
				Assert.True(PdfPages(before, out pdf) >= 2);
				Match box = Regex.Match(pdf, @"/MediaBox \[\s*0 0 ([\d.]+) ([\d.]+)");
				Assert.True(double.Parse(box.Groups[1].Value) > double.Parse(box.Groups[2].Value));
			}
			finally
			{
				_program.CloseWithoutSaving(doc);
			}
		}

		/// <summary>
		/// A new document, zoomed out, with field devices placed from the catalog tree until the
		/// drawing is wider and taller than a sheet.
		/// </summary>
		private FrmDocument WideDrawing()
		{
			FrmDocument doc = _program.NewDocument();
			for (int i = 0; i < 12; i++)
				_program.ClickMenu(true, "Zoom", "Zoom Out");
			_program.Ui(() =>
			{
				TreeNode devices = clsXmlMainCatalog.Instance().DeviceTreeNode.Nodes[0].Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Field devices");
				for (int i = 0; i < 40; i++)
					doc.AddNewDevice((XmlNode)devices.Nodes[0].Tag);
			});
			return doc;
		}

		/// <summary>
		/// Opens the editor's context menu with a right click and clicks an item, without waiting.
		/// </summary>
		private void ContextMenu(FrmDocument doc, string item)
		{
			_program.Ui(() => typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(doc.EditorView.SegmentEditor, new object[] { new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0) }));
			ContextMenuStrip menu = (ContextMenuStrip)typeof(BelveRex.Menus.PopupMenu).GetField("shown", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			_program.UiAsync(() => menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == item).PerformClick());
		}

		/// <summary>
		/// File > Print Preview: the preview opens once the checker is done and pages are counted;
		/// it is given a second to render its pages.
		/// </summary>
		private PrintPreviewDialog Preview()
		{
			_program.ClickMenu(false, "File", "Print Preview");
			PrintPreviewDialog preview = _program.WaitForForm<PrintPreviewDialog>();
			Thread.Sleep(1000);
			return preview;
		}

		/// <summary>
		/// Closes a preview and waits until its ShowDialog has returned. A step started before
		/// that can still run inside the preview's modal loop, ahead of the code after ShowDialog
		/// (File > Print then prints into the preview's controller). Mono enables the main window
		/// again at the close already; the preview stays Modal until its loop has ended.
		/// </summary>
		private void ClosePreview(PrintPreviewDialog preview)
		{
			_program.Ui(() => preview.Close());
			for (int i = 0; i < 100; i++, Thread.Sleep(100))
				if (!_program.Ui(() => preview.Modal))
					return;
			throw new TimeoutException("the preview's ShowDialog did not return");
		}

		/// <summary>
		/// Waits for Mono's own print or page setup dialog, which has no type of its own.
		/// </summary>
		private Form WaitForDialog(string text)
		{
			for (int i = 0; i < 600; i++, Thread.Sleep(100))
			{
				Form form = _program.Ui(() => Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Visible && f.Text == text && f.GetType().Name == "DialogForm"));
				if (form != null)
					return form;
			}
			throw new TimeoutException(text + " did not open");
		}

		private static Control[] All(Control parent)
		{
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();
		}

		/// <summary>
		/// Renders a print document's pages as the preview does.
		/// </summary>
		private static PreviewPageInfo[] Render(PrintDocument document)
		{
			PrintController controller = document.PrintController;
			PreviewPrintController preview = new PreviewPrintController();
			document.PrintController = preview;
			document.Print();
			document.PrintController = controller;
			return preview.GetPreviewPageInfo();
		}

		private static bool Ink(Bitmap page, Rectangle area)
		{
			for (int x = area.Left; x < area.Right; x++)
				for (int y = area.Top; y < area.Bottom; y++)
					if (page.GetPixel(x, y).GetBrightness() < 0.8f)
						return true;
			return false;
		}

		/// <summary>
		/// The PDFs that cups-pdf has written for this user.
		/// </summary>
		private static string[] Pdfs()
		{
			string[] folders = { Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF"), "/var/spool/cups-pdf/ANONYMOUS" };
			return folders.Where(Directory.Exists).SelectMany(f => Directory.GetFiles(f, "*.pdf")).ToArray();
		}

		/// <summary>
		/// Waits for the PDF of a new print job, counts its pages and removes it.
		/// </summary>
		private static int PdfPages(string[] before, out string pdf)
		{
			for (int i = 0; i < 600; i++, Thread.Sleep(100))
			{
				string file = Pdfs().Except(before).FirstOrDefault();
				if (file == null)
					continue;
				pdf = File.ReadAllText(file, Encoding.GetEncoding(28591));
				if (pdf.TrimEnd().EndsWith("%%EOF"))
				{
					File.Delete(file);
					return Regex.Matches(pdf, @"/Type\s*/Page\b").Count;
				}
			}
			throw new TimeoutException("no PDF from the printer");
		}
	}
}
