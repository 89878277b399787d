// Stand-in for the Xceed SmartUI library, written from DesignMate's callers.
using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;

namespace Xceed.SmartUI
{
	/// <summary>
	/// The real library's licensing is not rebuilt; the key is only kept.
	/// </summary>
	public static class Licenser
	{
		public static string LicenseKey { get; set; }
	}

	/// <summary>
	/// An item shown by a SmartUI control; changing it repaints the owning control.
	/// </summary>
	public class SmartItem
	{
		private string _text = "";
		private int _imageIndex = -1;

		internal Control _owner;

		public string Name { get; set; }

		public string Text
		{
			get { return _text; }
			set { _text = value; _owner?.Invalidate(); }
		}

		public int ImageIndex
		{
			get { return _imageIndex; }
			set { _imageIndex = value; _owner?.Invalidate(); }
		}
	}

	public class SmartItemCollection : Collection<SmartItem>
	{
		private readonly Control _owner;
		private readonly Action<SmartItem> _added;

		internal SmartItemCollection(Control owner, Action<SmartItem> added)
		{
			_owner = owner;
			_added = added;
		}

		public void AddRange(SmartItem[] items)
		{
			foreach (SmartItem item in items)
			{
				Add(item);
			}
		}

		protected override void InsertItem(int index, SmartItem item)
		{
			base.InsertItem(index, item);
			item._owner = _owner;
			_added(item);
			_owner.Invalidate();
		}
	}
}
