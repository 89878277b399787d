// Stand-in for the Xceed SmartUI library, written from DesignMate's callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.TabStrip
{
	/// <summary>
	/// Draws tabs left to right, each as wide as its measured text plus 12 pixels, and 20 more when
	/// ItemsImageList has an image at its ImageIndex. Painting and left-click hit-testing recompute
	/// these rectangles. Setting SelectedItem to a different item repaints and raises
	/// SelectedItemChanged. The callback handed to the item collection selects the item it receives
	/// while none is selected.
	/// </summary>
	public class Tab : SmartItem
	{
		public Tab(string text)
		{
			Text = text;
		}
	}

	/// <summary>
	/// A row of tabs, each drawn with its image from ItemsImageList and its text. The first item
	/// added is selected; clicking a tab selects it and raises SelectedItemChanged.
	/// </summary>
	public class SmartTabStrip : Control, ISupportInitialize
	{
		private readonly SmartItemCollection _items;
		private ImageList _itemsImageList;
		private SmartItem _selectedItem;

		public event EventHandler SelectedItemChanged;

		public SmartTabStrip(IContainer container)
		{
			container.Add(this);
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
				| ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
			_items = new SmartItemCollection(this, ItemAdded);
		}

		protected override Size DefaultSize
		{
			get { return new Size(200, 24); }
		}

		public SmartItemCollection Items
		{
			get { return _items; }
		}

		public ImageList ItemsImageList
		{
			get { return _itemsImageList; }
			set { _itemsImageList = value; Invalidate(); }
		}

		public SmartItem SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				if (_selectedItem == value)
				{
					return;
				}
				_selectedItem = value;
				Invalidate();
				SelectedItemChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public void BeginInit()
		{
			SuspendLayout();
		}

		public void EndInit()
		{
			ResumeLayout();
			Invalidate();
		}

		private void ItemAdded(SmartItem item)
		{
			if (_selectedItem == null)
			{
				SelectedItem = item;
			}
		}

		private Image ItemImage(SmartItem item)
		{
			if (_itemsImageList != null && item.ImageIndex >= 0 && item.ImageIndex < _itemsImageList.Images.Count)
			{
				return _itemsImageList.Images[item.ImageIndex];
			}
			return null;
		}

		private Rectangle[] TabRectangles()
		{
			Rectangle[] rects = new Rectangle[_items.Count];
			int x = 2;
			for (int i = 0; i < _items.Count; i++)
			{
				int width = TextRenderer.MeasureText(_items[i].Text, Font).Width + 12;
				if (ItemImage(_items[i]) != null)
				{
					width += 20;
				}
				rects[i] = new Rectangle(x, 2, width, Height - 4);
				x += width + 2;
			}
			return rects;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(SystemColors.Control);
			Rectangle[] rects = TabRectangles();
			for (int i = 0; i < rects.Length; i++)
			{
				SmartItem item = _items[i];
				Rectangle r = rects[i];
				if (item == _selectedItem)
				{
					g.FillRectangle(SystemBrushes.Window, r);
					g.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
				}
				int x = r.X + 6;
				Image image = ItemImage(item);
				if (image != null)
				{
					g.DrawImage(image, x, r.Y + (r.Height - 16) / 2, 16, 16);
					x += 20;
				}
				TextRenderer.DrawText(g, item.Text, Font, new Rectangle(x, r.Y, r.Right - x, r.Height), SystemColors.ControlText,
					TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button != MouseButtons.Left)
			{
				return;
			}
			Rectangle[] rects = TabRectangles();
			for (int i = 0; i < rects.Length; i++)
			{
				if (rects[i].Contains(e.Location))
				{
					SelectedItem = _items[i];
				}
			}
		}
	}
}
