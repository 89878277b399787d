using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace SegPlan.Printing
{
	/// <summary>
	/// A drawing that a print document prints beside or instead of its text (the segment editor).
	/// </summary>
	public interface IExternalDrawing
	{
		Rectangle DrawForPrint(Graphics gr, Point offset, Rectangle printableArea, bool bFitRegion);
		bool NoMoreItems(Graphics gr, Point offset);
		Rectangle GetDrawArea();
	}

	/// <summary>
	/// A rich text box that prints a range of its text into a rectangle of a page, line by line
	/// with word wrap, in the font and colour of each line's first character.
	/// </summary>
	public class ctlRichTextBoxPrint : RichTextBox
	{
		/// <summary>
		/// Draws the characters from charFrom up to charTo into printBounds and returns the index
		/// of the first character that did not fit.
		/// </summary>
		public int Print(int charFrom, int charTo, Graphics g, Rectangle printBounds, Rectangle pageBounds)
		{
			string text = Text;
			charTo = Math.Min(charTo, text.Length);
			int pos = charFrom;
			float y = printBounds.Top;
			StringFormat format = new StringFormat(StringFormat.GenericTypographic);
			format.FormatFlags |= StringFormatFlags.LineLimit;
			while (pos < charTo)
			{
				int lineEnd = text.IndexOf('\n', pos, charTo - pos);
				if (lineEnd < 0)
					lineEnd = charTo;
				Select(pos, 0);
				Font font = SelectionFont ?? Font;
				float height = font.GetHeight(g);
				if (y + height > printBounds.Bottom)
					break;
				int count = 0;
				if (lineEnd > pos)
				{
					string line = text.Substring(pos, lineEnd - pos);
					int linesFilled;
					g.MeasureString(line, font, new SizeF(printBounds.Width, height), format, out count, out linesFilled);
					count = Math.Max(1, Math.Min(count, line.Length));
					using (Brush brush = new SolidBrush(SelectionColor))
						g.DrawString(line.Substring(0, count), font, brush, new RectangleF(printBounds.Left, y, printBounds.Width, height), format);
				}
				y += height;
				pos += count;
				if (pos == lineEnd && lineEnd < charTo)
					pos++;
			}
			return pos;
		}
	}

	/// <summary>
	/// The printable area of a page: the margin bounds net of the printer's hard margins.
	/// </summary>
	public class PrinterBounds
	{
		public readonly Rectangle Bounds;

		public PrinterBounds(PrintPageEventArgs e)
		{
			Bounds = e.MarginBounds;
			Bounds.Offset(-(int)e.PageSettings.HardMarginX, -(int)e.PageSettings.HardMarginY);
		}

		public PrinterBounds(Rectangle marginBounds, Graphics g)
		{
			Bounds = marginBounds;
		}
	}
}
