/*
 * Builds the settings dialog in code: one group of radio buttons for each enum, labelled with its
 * member names, with the button of the current global value checked. OK writes the positions of
 * the checked buttons back to the globals and closes the dialog; Cancel closes it and leaves them
 * unchanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SegPlan.Settings
{
	/// <summary>
	/// The settings dialog: the system of measures and the temperature unit. On OK it has set
	/// clsGlobals.Measures and clsGlobals.TemperatureUnit.
	/// </summary>
	public class frmSettings : Form
	{
		private readonly RadioButton[] _measures;
		private readonly RadioButton[] _temperatures;

		public frmSettings()
		{
			// Removes the menu's mnemonic marker so the menu text can serve as the title.
			Text = SegPlan.Resources.Strings.mniViewSettings_text.Replace("&", "");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(300, 170);

			// The button index is used as the enum value, which matches only while the members are
			// numbered 0, 1, 2 and so on. The second group starts at 154, which is 8 + 138 + 8.
			_measures = addGroup(Enum.GetNames(typeof(clsGlobals.enumMeasures)), (int)clsGlobals.Measures, 8);
			_temperatures = addGroup(Enum.GetNames(typeof(clsGlobals.enumTemperatureUnits)), (int)clsGlobals.TemperatureUnit, 154);

			Button btnOK = new Button();
			btnOK.Text = "OK";
			btnOK.SetBounds(138, 138, 75, 25);
			// OK has no DialogResult of its own, so the globals are written first and the dialog
			// closes only when DialogResult is set here.
			btnOK.Click += delegate
			{
				// If no button is checked, FindIndex gives -1 and that -1 is cast to the enum.
				clsGlobals.Measures = (clsGlobals.enumMeasures)Array.FindIndex(_measures, r => r.Checked);
				clsGlobals.TemperatureUnit = (clsGlobals.enumTemperatureUnits)Array.FindIndex(_temperatures, r => r.Checked);
				DialogResult = DialogResult.OK;
			};
			Button btnCancel = new Button();
			btnCancel.Text = "Cancel";
			btnCancel.DialogResult = DialogResult.Cancel;
			btnCancel.SetBounds(219, 138, 75, 25);
			Controls.AddRange(new Control[] { btnOK, btnCancel });
			AcceptButton = btnOK;
			CancelButton = btnCancel;
		}

		private RadioButton[] addGroup(string[] names, int selected, int left)
		{
			GroupBox group = new GroupBox();
			group.SetBounds(left, 8, 138, 122);
			RadioButton[] buttons = new RadioButton[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				buttons[i] = new RadioButton();
				buttons[i].Text = names[i];
				// Button i's top is 20 + 30 × i, so the third button sits at 80.
				buttons[i].SetBounds(10, 20 + i * 30, 120, 24);
				buttons[i].Checked = i == selected;
				group.Controls.Add(buttons[i]);
			}
			Controls.Add(group);
			return buttons;
		}
	}
}
