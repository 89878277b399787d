using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace SegPlan.SegmentEditor
{
	/// <summary>
	/// Kind of a visible object; stored as its number in project files.
	/// </summary>
	public enum enumVisibleObjectType
	{
		votNote, votCable, votDevice, votDescriptionBox
	}

	public delegate void EventVisibleObjectChange(clsVisibleObject vo, bool bDataChange);
	public delegate void EventConnectSearcheRequest(clsVisibleObject vo);

	/// <summary>
	/// Puts a metafile on the clipboard, as the metafile and as a bitmap of it.
	/// </summary>
	public static class ClipboardMetafileHelper
	{
		public static void PutEnhMetafileOnClipboard(Metafile metafile)
		{
			var data = new DataObject();
			data.SetData(DataFormats.EnhancedMetafile, false, metafile.Clone());
			data.SetData(DataFormats.Bitmap, true, new System.Drawing.Bitmap(metafile));
			Clipboard.SetDataObject(data, true);
		}
	}
}
