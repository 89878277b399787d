using System.Windows.Forms;

namespace SegPlan.Document
{
	/// <summary>
	/// The document's Report tab: shows the checkers' RTF report, read only.
	/// </summary>
	public class ctlProjectReport : UserControl
	{
		private readonly RichTextBox _rtfBox = new RichTextBox();

		public ctlProjectReport()
		{
			_rtfBox.Dock = DockStyle.Fill;
			_rtfBox.ReadOnly = true;
			_rtfBox.BackColor = System.Drawing.SystemColors.Window;
			Controls.Add(_rtfBox);
		}

		public string RTFReport
		{
			get { return _rtfBox.Rtf; }
			set { _rtfBox.Rtf = value; }
		}
	}
}
