using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using SegPlan.Document;

namespace SegPlan.Printing
{
    /// <summary>
    /// projects print routine.
    /// Prints the project report as RTF. 
    /// If segment editor content is sutup, it is printed at the documents head separate from the report.
    /// </summary>
    public class clsPrintRtfDoc : PrintDocument
    {
        private ctlRichTextBoxPrint	_ctlRTF;			    // Rich Text Box
        private IExternalDrawing	_segmentEditorContent;	// the segment editor drawing content
        /// <summary>
        /// Index of the next character of _ctlRTF to print, as returned by Print. Printing is done
        /// once it reaches TextLength.
        /// </summary>
        private int _checkPrint;                            // characters printed
        /// <summary>
        /// Number of the page to be printed next, starting at 1 in beginPrint.
        /// </summary>
        private int _pageCount;                             // number of pages
        private readonly PrintEventHandler    _hBegin;
        private readonly PrintPageEventHandler _hPrint;
        private readonly Bitmap         _reportLogo;		// image loaded from resources.

        /// <summary>
        /// not that special creator...
        /// </summary>
        public clsPrintRtfDoc()
        {
            _reportLogo = SegPlan.clsGlobals.Resources.ReportLogo;
			_ctlRTF = new ctlRichTextBoxPrint();
            // set up event handling for printing
			_hBegin = new PrintEventHandler(this.beginPrint);
			this.BeginPrint += _hBegin;	
			_hPrint = new PrintPageEventHandler(this.printPage);
			this.PrintPage += _hPrint;	
        }

        /// <summary>
        /// gets/sets the rtf content to print.
        /// </summary>
        public string RTFContent
        {
            get
            {
                return _ctlRTF.Rtf;
            }
            set
            {
                _ctlRTF.Rtf = value;
            }
        }

        /// <summary>
        /// gets/sets the drawing to print at the documents head separate from the report.
        /// </summary>
        public IExternalDrawing SegmentEditorContent
        {
            get
            {
                return _segmentEditorContent;
            }
            set
            {
                _segmentEditorContent = value;
            }
        }

        /// <summary>
        /// calculates the print area.
        /// </summary>
        /// <param name="CalculatePages">true, if the amount of printable pages should be calculated.</param>
		public void Initialize(bool CalculatePages)
		{
            // Without a page count the page range stays at zero. The footer then shows only the
            // current page number, and printPage keeps going while text is left, because ToPage
            // equals MaximumPage.
            if (!CalculatePages)
            {
                this.PrinterSettings.MaximumPage = 0;
                this.PrinterSettings.MinimumPage = 0;
                this.PrinterSettings.FromPage = 0;
                this.PrinterSettings.ToPage = 0;
                return;
            }
			
			Graphics	g;
			try
			{
				g = this.PrinterSettings.CreateMeasurementGraphics();
			}
			catch (NotImplementedException)
			{
				// Mono has no measurement graphics: a bitmap at 100 dpi measures in the printer
				// page's hundredths of an inch.
				Bitmap measureBitmap = new Bitmap(1, 1);
				measureBitmap.SetResolution(100, 100);
				g = Graphics.FromImage(measureBitmap);
			}

			Rectangle	pageBounds;
			Rectangle	printableBounds;
            if (!this.DefaultPageSettings.Landscape)
            {
                pageBounds = new Rectangle(0, 0, DefaultPageSettings.PaperSize.Width, DefaultPageSettings.PaperSize.Height);
			    printableBounds = new Rectangle(	
				    (int)this.DefaultPageSettings.Margins.Left, 
				    (int)this.DefaultPageSettings.Margins.Top, 
				    pageBounds.Width	 - this.DefaultPageSettings.Margins.Left - this.DefaultPageSettings.Margins.Right, 
				    pageBounds.Height	 - this.DefaultPageSettings.Margins.Bottom - this.DefaultPageSettings.Margins.Top);
            }
            else
            {
                // In landscape the paper width and height are swapped.
                pageBounds = new Rectangle(0, 0, DefaultPageSettings.PaperSize.Height, DefaultPageSettings.PaperSize.Width);
                printableBounds = new Rectangle(
                    (int)this.DefaultPageSettings.Margins.Left,
                    (int)this.DefaultPageSettings.Margins.Top,
                    pageBounds.Width - this.DefaultPageSettings.Margins.Left - this.DefaultPageSettings.Margins.Right,
                    pageBounds.Height - this.DefaultPageSettings.Margins.Bottom - this.DefaultPageSettings.Margins.Top);
            }
            PrinterBounds PB=new PrinterBounds(printableBounds,g);
            // Only the left and top edges move in by 20; the right and bottom edges stay where
            // they were. doPrintPage uses the same area for the following pages.
            Rectangle printableBoundsReport = new Rectangle(
                PB.Bounds.X + 20,
                PB.Bounds.Y + 20,
                PB.Bounds.Width-20,
                PB.Bounds.Height - 20);
			
			// This is a dry run on the measurement graphics; beginPrint resets _checkPrint again
			// before the real output.
			_checkPrint = 0;
			int	pageCount = 0;
			// The drawing is rendered into a throwaway bitmap only to learn how far down it
			// reaches, into the same area as doPrintFirstPage draws it.
			Graphics graph = Graphics.FromImage(new Bitmap(10,10));
            Rectangle renderedBounds = _segmentEditorContent.DrawForPrint(graph, new Point(-PB.Bounds.X, -PB.Bounds.Y), new Rectangle(0, 20, PB.Bounds.Width, PB.Bounds.Height), true);
            graph.Dispose();
            // At least one page is always counted, even for empty text.
            do
            {
                if (pageCount == 0)
                {
                    Rectangle printableBoundsFirst = PB.Bounds;
                    // Text goes onto the first page only below the drawing, and only if the space
                    // left is taller than half its width. For a width of 700, a remaining height
                    // of 300 leaves page one with the drawing alone. doPrintFirstPage applies the
                    // same rule, so both must change together.
                    if (printableBoundsFirst.Height > renderedBounds.Bottom)
                    {
                        printableBoundsFirst.Height -= renderedBounds.Bottom;
                        printableBoundsFirst.Y += renderedBounds.Bottom;
                        if (printableBoundsFirst.Height > printableBoundsFirst.Width / 2)
                        {
                            _checkPrint = _ctlRTF.Print(_checkPrint, _ctlRTF.TextLength, g, printableBoundsFirst, pageBounds);
                        }
                    }
                }
                else
                {
                    _checkPrint = _ctlRTF.Print(_checkPrint, _ctlRTF.TextLength, g, printableBoundsReport, pageBounds);
                }
                pageCount++;
            }
            while (_checkPrint < _ctlRTF.TextLength);
			
			// set the amount of pages to print
            PrinterSettings.MaximumPage = pageCount;
            PrinterSettings.MinimumPage = 1;
            PrinterSettings.FromPage = 1;
            PrinterSettings.ToPage = pageCount;
        }

        /// <summary>
        /// prepares the object for delete.
        /// The Page print event handling must be suspended.
        /// </summary>
		public void  PrepareDelete()
		{
            // release the event handling for printing
			this.BeginPrint -= _hBegin;
			// After this _ctlRTF is null, so the object must no longer print or use RTFContent.
			this.PrintPage -= _hPrint;
			_ctlRTF = null;
		}

        /// <summary>
        /// begins printing.
        /// resets the print character count and sets the first page number.
        /// </summary>
        /// <param name="sender">the parameter is not used</param>
        /// <param name="e">the parameter is not used</param>
		private void beginPrint(object sender, PrintEventArgs e)
		{
			// Initialize may have advanced _checkPrint in its dry run, so the real output starts
			// over at the first character and at page 1.
			_checkPrint=0;
			_pageCount = 1;
		}

        /// <summary>
        /// prints the header.
        /// </summary>
        /// <param name="e">A PrintPageEventArgs that contains the event data.</param>
        private void doPrintHeader(PrintPageEventArgs e)
        {
            PrinterBounds prtB = new PrinterBounds(e);
            string TextHeader = clsGlobals.GetProductName();
            Font HeaderFont = new Font("Arial", 15, FontStyle.Bold, GraphicsUnit.Point, 0);
            Size headerSize = e.Graphics.MeasureString(TextHeader, HeaderFont).ToSize();
            Brush HeaderBrush = new SolidBrush(Color.Black);
            PointF textPos;
            // The header sits just above the printable area, in the top margin.
            textPos = new PointF(prtB.Bounds.Left, prtB.Bounds.Top - headerSize.Height);
            e.Graphics.DrawString(TextHeader, HeaderFont, HeaderBrush, textPos);
            Size logotypeSize = new Size(_reportLogo.Width, _reportLogo.Height);
            // The logo is scaled down to a height of 40, keeping its aspect ratio, so a 200 x 80
            // logo is drawn at 100 x 40. Smaller logos keep their size.
            if (logotypeSize.Height > 40)
            {
                double div = (double)logotypeSize.Height / (double)40;
                logotypeSize = new Size((int)((double)_reportLogo.Width / div), (int)((double)_reportLogo.Height / div));
            }//if
            // Right-aligned, with its bottom level with the bottom of the header text.
            e.Graphics.DrawImage(_reportLogo, prtB.Bounds.Right-logotypeSize.Width , 
                (int)textPos.Y + headerSize.Height-logotypeSize.Height, logotypeSize.Width,logotypeSize.Height);
            HeaderFont.Dispose();
            HeaderBrush.Dispose();
        }

        /// <summary>
        /// prints the first page of the document.
        /// prints the drawing content in the head area and moves to the next page if filled.
        /// </summary>
        /// <param name="e">A PrintPageEventArgs that contains the event data.</param>
        private void doPrintFirstPage(PrintPageEventArgs e)
        {
            PrinterBounds prtB = new PrinterBounds(e); // calculate page boundaries

            // print the drawn content segment editor at the content header first
            Rectangle printableBoundsFirst = prtB.Bounds; // calculate page boundaries
            Rectangle tmpbounds = new Rectangle(0, 20, printableBoundsFirst.Width, printableBoundsFirst.Height);
            Rectangle renderedBounds = _segmentEditorContent.DrawForPrint(e.Graphics, new Point(-printableBoundsFirst.X, -printableBoundsFirst.Y), tmpbounds, true);
            // If the drawing leaves too little room, _checkPrint is unchanged and the text starts
            // on the next page.
            if (printableBoundsFirst.Height > renderedBounds.Bottom)
            {
                printableBoundsFirst.Height -= renderedBounds.Bottom;
                printableBoundsFirst.Y += renderedBounds.Bottom;
                if (printableBoundsFirst.Height > printableBoundsFirst.Width / 2)
                {
                    _checkPrint = _ctlRTF.Print(_checkPrint, _ctlRTF.TextLength, e.Graphics, printableBoundsFirst, e.PageBounds);
                }
            }
        }

        /// <summary>
        /// prints the footer with document name, page number, total pages and tme. 
        /// The document name is clipped to avoid overlapping with the page number.
        /// </summary>
        /// <param name="e">A PrintPageEventArgs that contains the event data.</param>
        private void doPrintFooter(PrintPageEventArgs e)
        {
            PrinterBounds prtB = new PrinterBounds(e);
            Font            FooterFont = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
            Brush           FooterBrush = new SolidBrush(Color.Black);
            DateTime        Now = DateTime.Now;
            string footerTimeDate = Now.ToString();
            string info;

            // MaximumPage is above zero only after Initialize(true), giving for example "< 3 / 7
            // >"; otherwise the footer shows "< 3 >".
            if (PrinterSettings.MaximumPage > 0)
            {
                info = "< " + this._pageCount.ToString().Trim() + " / " + PrinterSettings.MaximumPage.ToString().Trim()+ " >";
            }//if
            else
            {
                info = "< " + this._pageCount.ToString().Trim() + " >";
            }//es
            
            SizeF footerSize = e.Graphics.MeasureString(footerTimeDate, FooterFont).ToSize();
            SizeF textSize = e.Graphics.MeasureString(info, FooterFont).ToSize();
            PointF footerTimePosition;
            // The footer line is centred in the bottom margin. With a printable bottom of 1050, a
            // page bottom of 1169 and a text height of 19, it is drawn at 1100. The date goes on
            // the right, the page number in the centre and the name on the left.
            footerTimePosition = new PointF(prtB.Bounds.Right - footerSize.Width, ((prtB.Bounds.Bottom + e.PageBounds.Bottom) - footerSize.Height) / 2);
            PointF textPosition;
            textPosition = new PointF(((prtB.Bounds.Right + prtB.Bounds.Left) - textSize.Width) / 2, footerTimePosition.Y);
            PointF docPosition;
            docPosition = new PointF(prtB.Bounds.Left, footerTimePosition.Y);

            // The name may use only the width up to the page number.
            string txt = ClipText(textPosition.X - docPosition.X, DocumentName, FooterFont, e.Graphics);

            e.Graphics.DrawString(footerTimeDate, FooterFont, FooterBrush, footerTimePosition);
            e.Graphics.DrawString(info, FooterFont, FooterBrush, textPosition);
            e.Graphics.DrawString(txt, FooterFont, FooterBrush, docPosition);
            FooterFont.Dispose();
            FooterBrush.Dispose();
        }

        /// <summary>
        /// cut the text to fit in the rect length
        /// </summary>
        /// <param name="maxWidth">the available width</param>
        /// <param name="text">the text to fit</param>
        /// <param name="f">the font used for measuring</param>
        /// <param name="gr">the graphics used for measuring</param>
        /// <returns>the text, shortened and ended with "..." if it does not fit</returns>
        private string ClipText(float maxWidth, string text, Font f, Graphics gr)
        {
            string txt = text;
            int len = text.Length;

            SizeF tmpSize = gr.MeasureString(text, f).ToSize();

            // Each pass drops one more character. The shortest result is the first character
            // followed by "...", and it is returned even if it is still too wide.
            while (((SizeF)tmpSize).Width > maxWidth && len > 0)
            {
                txt = DocumentName.Substring(0, len--) + "...";
                tmpSize = gr.MeasureString(txt, f).ToSize();
            }//while
            return txt;
        }

        /// <summary>
        /// prints a single page.
        /// 
        /// The content printed can vary between the first page and the rest.
        /// The first page is optionally used to print the segment editor content.
        /// If the page is the first and the contents html tags are very long on top
        /// nothing may be printed at all on this page, also the first page will not have
        /// any printed content at all.
        /// More even if tags before the target text start at the first page
        /// and the text start at another page printing the text may be the result with
        /// heading html tags missing.
        /// A workaround can be the usage of more numerous single side text boxes.
        /// </summary>
        /// <param name="e">A PrintPageEventArgs that contains the event data.</param>
        private void doPrintPage(PrintPageEventArgs e)
        {
            PrinterBounds prtB = new PrinterBounds(e);

            doPrintHeader(e);
            doPrintFooter(e);
            
            // Header and footer are drawn on every page; the drawing appears only on page 1, and
            // only when one is set.
            if (_segmentEditorContent != null && _pageCount == 1)
            {
                doPrintFirstPage(e);
            }//if
            else
            {
                Rectangle printableBounds;
                Rectangle pBounds = prtB.Bounds;
                printableBounds = new Rectangle(
                    pBounds.X + 20,
                    prtB.Bounds.Y + 20,
                    prtB.Bounds.Width - 20,
                    prtB.Bounds.Height - 20);
                _checkPrint = _ctlRTF.Print(_checkPrint, _ctlRTF.TextLength, e.Graphics, printableBounds, e.PageBounds);
            }//es
            // next page
            _pageCount++;
        }//doPrintPage

        /// <summary>
        /// prints the pages.
        /// ignores pages till the first one to print is reached
        /// </summary>
        /// <param name="sender">this parameter is not used.</param>
        /// <param name="e">A PrintPageEventArgs that contains the event data.</param>
		private void printPage(object sender, PrintPageEventArgs e)
		{
            // if pages are to be ignored infront print them and clear the graphics afterwards
            if (_pageCount < PrinterSettings.FromPage)
            {
                // Pages before FromPage are rendered onto the same graphics only to advance
                // _checkPrint and _pageCount. They are then wiped before the requested page is
                // drawn.
                while (_pageCount < PrinterSettings.FromPage && _checkPrint < _ctlRTF.TextLength)
                {
                    doPrintPage(e);
                }// while
                e.Graphics.Clear(Color.White);
            }//if

			doPrintPage(e);

            // check if the end of document is reached or if there are more pages
            if (PrinterSettings.ToPage != PrinterSettings.MaximumPage)
            {
                // A range that ends before the last page stops after ToPage; _pageCount already
                // names the next page.
                e.HasMorePages = (_pageCount <= PrinterSettings.ToPage);
            }//if
            else
            {
				// When the range reaches the last page, printing continues while text is left, so
				// the count from Initialize does not cut it short.
				if (_checkPrint < _ctlRTF.TextLength)
				{
					e.HasMorePages = true;
				}//if
				else
				{
					e.HasMorePages = false;
				}//es
			}//es
		}//printPage        
    }//class clsPrintRtfDoc
}//namespace SegPlan.Printing
