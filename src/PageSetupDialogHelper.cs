using System.Windows.Forms;

namespace SegPlan
{
	/// <summary>
	/// Shows the page setup dialog over the main window; its settings go to the dialog's document.
	/// </summary>
	public static class PageSetupDialogHelper
	{
		public static DialogResult ShowDialog(PageSetupDialog dlg, FrmMain owner)
		{
			return dlg.ShowDialog(owner);
		}
	}
}
