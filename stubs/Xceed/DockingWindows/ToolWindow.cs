// Stand-in for the Xceed DockingWindows library, written from DesignMate's callers.
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.DockingWindows
{
	/// <summary>
	/// In this stub a window docks only at the left, right or bottom edge of its manager's host and
	/// never floats or auto-hides. State and FloatingWindowBounds are only stored and change
	/// nothing on screen, while the library uses them to float and place windows.
	/// </summary>
	public enum ToolWindowState
	{
		Docked,
		DockableBottom
	}

	public enum DockTargetHost
	{
		DockHost
	}

	public enum DockPosition
	{
		Left,
		Right,
		Bottom
	}

	/// <summary>
	/// A container that a DockLayoutManager docks at one edge of its host, with a splitter and a
	/// caption showing Image and Text. The caption's close glyph hides the window; Show brings it
	/// back. Outside a manager it is a plain container.
	/// </summary>
	public class ToolWindow : UserControl
	{
		private string _key;
		private Image _image;
		private ToolWindowState _state = ToolWindowState.Docked;
		private bool _toolWindowVisible = true;
		private Rectangle _floatingWindowBounds;

		internal DockLayoutManager _manager;
		internal Splitter _splitter;
		internal DockPosition _position;

		public ToolWindow(string key)
		{
			_key = key;
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		public string Key
		{
			get { return _key; }
			set { _key = value; }
		}

		public Image Image
		{
			get { return _image; }
			set { _image = value; Invalidate(); }
		}

		public ToolWindowState State
		{
			get { return _state; }
			set { _state = value; }
		}

		public Rectangle FloatingWindowBounds
		{
			get { return _floatingWindowBounds; }
			set { _floatingWindowBounds = value; }
		}

		public bool ToolWindowVisible
		{
			get { return _toolWindowVisible; }
			set
			{
				_toolWindowVisible = value;
				Visible = value;
				if (_splitter != null)
				{
					_splitter.Visible = value;
				}
			}
		}

		public void DockTo(DockTargetHost target, DockPosition position)
		{
			_manager.Dock(this, position);
		}

		public new void Show()
		{
			ToolWindowVisible = true;
		}

		internal void UpdateCaption()
		{
			Padding = new Padding(0, CaptionHeight, 0, 0);
			Invalidate();
		}

		private int CaptionHeight
		{
			get { return Font.Height + 6; }
		}

		private Rectangle CloseRectangle
		{
			get
			{
				int h = CaptionHeight;
				return new Rectangle(Width - h, 0, h, h);
			}
		}

		protected override void OnFontChanged(System.EventArgs e)
		{
			base.OnFontChanged(e);
			if (_manager != null)
			{
				UpdateCaption();
			}
		}

		protected override void OnTextChanged(System.EventArgs e)
		{
			base.OnTextChanged(e);
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (_manager == null)
			{
				return;
			}
			int h = CaptionHeight;
			Graphics g = e.Graphics;
			using (Brush back = new SolidBrush(_manager.CaptionAppearance.InactiveBackColor))
			{
				g.FillRectangle(back, 0, 0, Width, h);
			}
			int x = 3;
			if (_image != null)
			{
				g.DrawImage(_image, x, (h - 16) / 2, 16, 16);
				x += 20;
			}
			Rectangle close = CloseRectangle;
			TextRenderer.DrawText(g, Text, Font, new Rectangle(x, 0, close.Left - x, h), SystemColors.ControlText,
				TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
			close.Inflate(-h / 3, -h / 3);
			using (Pen pen = new Pen(SystemColors.ControlText, 2))
			{
				g.DrawLine(pen, close.Left, close.Top, close.Right, close.Bottom);
				g.DrawLine(pen, close.Left, close.Bottom, close.Right, close.Top);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (_manager != null && e.Button == MouseButtons.Left && CloseRectangle.Contains(e.Location))
			{
				ToolWindowVisible = false;
			}
		}
	}
}
