/*
 * Prints a drawing supplied through IExternalDrawing as a grid of sheets, walking it row by row
 * from the top-left corner of its draw area. The constructor wires the BeginPrint, PrintPage and
 * EndPrint events to private handlers. BeginPrint resets the shared offset and the column and row
 * counters. Each PrintPage call draws one sheet at that offset and then advances it. Every sheet
 * gets the same margins from getPrintBounds, corner marks from drawBorder and a column/row label
 * from drawPages. ExternalDrawing has to be set before printing starts, since the handlers call it
 * without checks.
 */
using System;
using System.Text;
using System.Drawing.Printing;
using System.Drawing;

namespace SegPlan.Printing
{
    public class clsPrintGraphDoc : PrintDocument
    {
        private const int c_iDefaultMargin = 1000; // 1000 hundredths of a millimeter = 1 cm
        /// <summary>
        /// Length of each arm of the corner marks drawn by drawBorder, in the graphics' current
        /// page units.
        /// </summary>
        private const int c_iBorderLineSize = 100;
        /// <summary>
        /// Distance of the page label's left edge from the right edge of the print bounds.
        /// </summary>
        private const int c_iPagesNumHorOffset = 100;
        /// <summary>
        /// Distance of the page label's top from the bottom edge of the print bounds.
        /// </summary>
        private const int c_iPagesNumVertOffset = 50;
        /// <summary>
        /// Source of the content: it is queried for its draw area and for emptiness at an offset,
        /// and asked to draw each sheet.
        /// </summary>
        private IExternalDrawing _extDraw;

        /// <summary>
        /// Top-left of the drawing region for the next sheet, in the drawing's own coordinates;
        /// carried from one PrintPage call to the next.
        /// </summary>
        private Point _printOffset;
        /// <summary>
        /// 1-based column of the current sheet within its row; reset to 1 at the start of each row.
        /// </summary>
        private int _iPageH;
        /// <summary>
        /// 1-based row of the current sheet; grows by one each time the walk drops to the next row.
        /// </summary>
        private int _iPageV;

        private void doInit()
        {
            // Subscribing to its own events makes the base PrintDocument's print loop call the
            // handlers below for each job.
            this.BeginPrint += new PrintEventHandler(clsPrintGraphDoc_BeginPrint);
            this.PrintPage += new PrintPageEventHandler(clsPrintGraphDoc_PrintPage);
            this.EndPrint += new PrintEventHandler(clsPrintGraphDoc_EndPrint);

            // Counters start at 1 so the first sheet's label reads "H 1 / 1".
            _iPageH = 1;
            _iPageV = 1;
        }

        private void doClear()
        {
        }

        public clsPrintGraphDoc()
        {
            doInit();
        }

        private clsPrintGraphDoc(clsPrintGraphDoc src)
        {

        }

        ~clsPrintGraphDoc()
        {
            doClear();
        }

        public IExternalDrawing ExternalDrawing
        {
            get { return _extDraw; }
            set { _extDraw = value; }
        }

        private void clsPrintGraphDoc_BeginPrint(object sender, PrintEventArgs e)
        {
            doBeginPrint();
        }

        private void clsPrintGraphDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            doPrintPage(e);
        }

        private void clsPrintGraphDoc_EndPrint(object sender, PrintEventArgs e)
        {
            doEndPrint();
        }

        private void doBeginPrint()
        {
            // Each job restarts from the draw area's top-left, so printing the same document again
            // begins at the first sheet.
            _printOffset.X = _extDraw.GetDrawArea().X;
            _printOffset.Y = _extDraw.GetDrawArea().Y;
            // The counters are reset here as well as in doInit so a second job numbers its sheets
            // from 1.
            _iPageH = 1;
            _iPageV = 1;
        }

        private void doEndPrint()
        {
        }

        /// <summary>
        /// Prints one sheet per call and moves the offset one sheet width to the right. When the
        /// drawing reports no items at the new offset, it starts the next row at the draw area's X
        /// and bumps the row counter. When the next row is empty as well, printing stops. Example:
        /// with bounds 700 wide, sheets are printed at X = 0, 700, 1400 until NoMoreItems holds.
        /// </summary>
        private void doPrintPage(PrintPageEventArgs e)
        {
            // Passing false selects the fixed 1 cm margins rather than the page's own margins.
            Rectangle printBounds = getPrintBounds(e.PageSettings, false);
            Point drawingOffset = _printOffset;
            // Only a sheet that has content at the current offset is drawn and flagged as having
            // more pages.
            if (!_extDraw.NoMoreItems(e.Graphics, drawingOffset))
            {
                e.HasMorePages = true;

                Rectangle offsetedPrintBounds = new Rectangle(printBounds.Left, printBounds.Top, printBounds.Width, printBounds.Height);
                // Clipping to the bounds keeps whatever DrawForPrint paints beyond them off the
                // margins; the clip stays in force for the border and label drawn next.
                e.Graphics.Clip = new System.Drawing.Region(printBounds);
                _extDraw.DrawForPrint(e.Graphics, drawingOffset, offsetedPrintBounds, false);

                drawBorder(e.Graphics, printBounds);
                drawPages(e.Graphics, printBounds);

            }

            // The step equals the printable width, so neighbouring sheets tile the drawing with no
            // overlap or gap.
            drawingOffset.X += printBounds.Width;
            _iPageH++;

            if (_extDraw.NoMoreItems(e.Graphics, drawingOffset))
            {
                // Example: with bounds 772 by 1022, a row that ends at offset (draw X + 2316, Y0)
                // continues at (draw X, Y0 + 1022).
                drawingOffset.Y += printBounds.Height;
                // The row restarts at the draw area's X, as BeginPrint does for the first row, so
                // every row shares the same horizontal origin.
                drawingOffset.X = _extDraw.GetDrawArea().X;

                _iPageH = 1;
                _iPageV++;

                // A row with no items even at its first sheet ends the job; otherwise HasMorePages
                // keeps whatever was set above.
                if (_extDraw.NoMoreItems(e.Graphics, drawingOffset))
                {
                    e.HasMorePages = false;
                }
            }

            // Point is a struct, so drawingOffset is a copy; writing it back is what carries the
            // advance into the next PrintPage call.
            _printOffset = drawingOffset;
        }

        // On convertit les longueuer en hundredths of a millimeter (cf la doc) avant de convertir en pixel
        // Remarque : une conversation unitaire sans arrondi (donc pixel -> hundredths...) conduit a des
        // imprécisions et a des proliférations de zéros ou de 9 (99999999). Il semble donc préférablve de 
        // les appeler cote a cote...

        private Rectangle getPrintBounds(PageSettings page, bool bReturnDefault)
        {
            // With bReturnDefault true the area comes from the page's margins and paper size; with
            // false it is page.Bounds shrunk by c_iDefaultMargin on every side.
            Rectangle printableArea = new Rectangle();

            if (bReturnDefault)
            {
                // In landscape the paper's height supplies the width and vice versa, and X and Y
                // come from the top and right margins.
                if (!page.Landscape) // Portrait mode
                {
                    printableArea.X = page.Margins.Left;
                    printableArea.Y = page.Margins.Top;
                    printableArea.Height = page.PaperSize.Height - printableArea.Y - page.Margins.Bottom;
                    printableArea.Width = page.PaperSize.Width - printableArea.X - page.Margins.Right;
                }
                else //Landscape mode
                {
                    printableArea.X = page.Margins.Top;
                    printableArea.Y = page.Margins.Right;
                    printableArea.Height = page.PaperSize.Width - printableArea.Y - page.Margins.Left;
                    printableArea.Width = page.PaperSize.Height - printableArea.X - page.Margins.Bottom;
                }
            }
            else
            {
                // Example: 1000 hundredths of a millimetre is 10 mm, which Convert turns into 39
                // display units (hundredths of an inch), so X and Y are 39.
                printableArea.X = PrinterUnitConvert.Convert(c_iDefaultMargin, PrinterUnit.HundredthsOfAMillimeter, PrinterUnit.Display); // en "hundredths of a millimeter"
                printableArea.Y = PrinterUnitConvert.Convert(c_iDefaultMargin, PrinterUnit.HundredthsOfAMillimeter, PrinterUnit.Display);
                Rectangle page_bounds = page.Bounds;

                // Both margins are subtracted; on a portrait Letter page with bounds 850 by 1100
                // this gives a height of 1100 - 78 = 1022 and a width of 850 - 78 = 772.
                printableArea.Height = page_bounds.Height - 2 * PrinterUnitConvert.Convert(c_iDefaultMargin, PrinterUnit.HundredthsOfAMillimeter, PrinterUnit.Display);
                printableArea.Width = page.Bounds.Width - 2 * PrinterUnitConvert.Convert(c_iDefaultMargin, PrinterUnit.HundredthsOfAMillimeter, PrinterUnit.Display);
            }

            return (printableArea);
        }

        /// <summary>
        /// Treats the input as hundredths of an inch and scales it by dots per inch: at 300 dpi, X
        /// = 850 becomes 850 * 300 / 100 = 2550 pixels, with Convert.ToInt32 rounding halves to
        /// even.
        /// </summary>
        private Rectangle doConvertInches2Pixels(Rectangle rect, float DpiX, float DpiY)
        {
            Rectangle returnRectangle = new Rectangle();

            returnRectangle.X = Convert.ToInt32((float)(rect.X) * DpiX / 100f);
            returnRectangle.Y = Convert.ToInt32((float)(rect.Y) * DpiY / 100f);
            returnRectangle.Height = Convert.ToInt32((float)(rect.Height) * DpiY / 100f);
            returnRectangle.Width = Convert.ToInt32((float)(rect.Width) * DpiX / 100f);

            return returnRectangle;
        }

        private void drawBorder(Graphics gr, Rectangle printBounds)
        {
            // top left border corner
            Point point1 = new Point(printBounds.X, printBounds.Y);
            // Each corner gets two strokes of c_iBorderLineSize that run inward along the two
            // edges meeting there.
            Point point2 = new Point(printBounds.X, printBounds.Y + c_iBorderLineSize);
            gr.DrawLine(new Pen(Color.Black, 1f), point1, point2);
            point1 = new Point(printBounds.X, printBounds.Y);
            point2 = new Point(printBounds.X + c_iBorderLineSize, printBounds.Y);
            gr.DrawLine(new Pen(Color.Black, 1f), point1, point2);

            // top right border corner
            point1 = new Point(printBounds.X + printBounds.Width, printBounds.Y);
            // The right edge sits at X + Width, so the horizontal stroke here runs left by
            // subtracting c_iBorderLineSize.
            point2 = new Point(printBounds.X + printBounds.Width, printBounds.Y + c_iBorderLineSize);
            gr.DrawLine(new Pen(Color.Black, 1f), point1, point2);
            point1 = new Point(printBounds.X + printBounds.Width, printBounds.Y);
            point2 = new Point(printBounds.X + printBounds.Width - c_iBorderLineSize, printBounds.Y);
            gr.DrawLine(new Pen(Color.Black, 1f), point1, point2);

            // bottom left border corner
            point1 = new Point(printBounds.X, printBounds.Y + printBounds.Height);
            // The bottom edge sits at Y + Height, so the vertical strokes at the bottom run upward
            // by subtracting c_iBorderLineSize.
            point2 = new Point(printBounds.X, printBounds.Y + printBounds.Height - c_iBorderLineSize);
            gr.DrawLine(new Pen(Color.Black, 1f), point1, point2);
            point1 = new Point(printBounds.X, printBounds.Y + printBounds.Height);
            point2 = new Point(printBounds.X + c_iBorderLineSize, printBounds.Y + printBounds.Height);
            gr.DrawLine(new Pen(Color.Black, 1f), point1, point2);

            // bottom right border corner
            point1 = new Point(printBounds.X + printBounds.Width, printBounds.Y + printBounds.Height);
            point2 = new Point(printBounds.X + printBounds.Width, printBounds.Y + printBounds.Height - c_iBorderLineSize);
            gr.DrawLine(new Pen(Color.Black, 1f), point1, point2);
            point1 = new Point(printBounds.X + printBounds.Width, printBounds.Y + printBounds.Height);
            point2 = new Point(printBounds.X + printBounds.Width - c_iBorderLineSize, printBounds.Y + printBounds.Height);
            gr.DrawLine(new Pen(Color.Black, 1f), point1, point2);
        }

        private void drawPages(Graphics gr, Rectangle printBounds)
        {
            // The label gives the column, then the row: the third sheet of the second row prints
            // "H 3 / 2".
            string texte = "H " + _iPageH.ToString() + " / " + _iPageV.ToString();
            // The label is anchored 100 units left of and 50 units above the bottom-right corner,
            // so it starts inside the bounds next to that corner's mark.
            gr.DrawString(texte, FrmMain.StdFont, SegPlan.SegmentEditor.GUIObjs.StdBlackBrush,
                printBounds.X + printBounds.Width - c_iPagesNumHorOffset, printBounds.Y + printBounds.Height - c_iPagesNumVertOffset);
        }
    }
}
