/*
 * A Label that draws a rectangular outline just inside its edges. Constructors given a hover color
 * also redraw that outline in the hover pen on every mouse move, and in the normal pen when the
 * mouse leaves. OnPaint and both mouse handlers share the pens and the gap.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace BelveRex.WinControls
{
    // a label with a border outline
    public class BorderLabel : Label
    {
        private Pen pen;
        private Pen hoverPen;
        private bool highlight = false;
        /// <summary>
        /// 1 when the pen is one pixel wide, otherwise 0; it is subtracted from the outline's width
        /// and height.
        /// </summary>
        private int gap = 0;

        public BorderLabel(Color BorderColor, Color HoverColor)
            : this(BorderColor, HoverColor, 1)
        {
        }

        private int width = -1;

        public BorderLabel(Color BorderColor, Color HoverColor, int Width)
        {
            // Only constructors that take a hover color turn on the hover redraw.
            highlight = true;
            width = Width;
            pen = new Pen(BorderColor, Width);
            hoverPen = new Pen(HoverColor, Width);
            pen.Alignment = PenAlignment.Inset;
            hoverPen.Alignment = PenAlignment.Inset;
            // A one-pixel DrawRectangle of width w covers w+1 pixels, so a 100x20 label is
            // outlined as 0,0,99,19 to keep the right and bottom edges visible.
            if (Width == 1)
            {
                gap = 1;
            }
        }

        public BorderLabel(Color BorderColor)
            : this(BorderColor, 1)
        {
        }

        public BorderLabel(Color BorderColor, int Width)
        {
            // Keeps the mouse handlers from using hoverPen, which this constructor never creates.
            highlight = false;

            width = Width;
            pen = new Pen(BorderColor, Width);
            pen.Alignment = PenAlignment.Inset;
            if (Width == 1)
            {
                gap = 1;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle b = Bounds;
            // Bounds supplies only the size; the outline starts at client origin 0,0.
            e.Graphics.DrawRectangle(pen, 0, 0, b.Width - gap, b.Height - gap);

        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (highlight)
            {
                Graphics g = CreateGraphics();
                Rectangle b = Bounds;
                // Drawn outside the paint cycle, so any repaint puts the normal outline back until
                // the next mouse move.
                g.DrawRectangle(hoverPen, 0, 0, b.Width - gap, b.Height - gap);
                g.Dispose();

            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (highlight)
            {
                Graphics g = CreateGraphics();
                Rectangle b = Bounds;
                g.DrawRectangle(pen, 0, 0, b.Width - gap, b.Height - gap);
                g.Dispose();

            }
        }
    }
}
