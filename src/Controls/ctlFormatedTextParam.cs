/*
 * A property-editor element for a formatted-text parameter, made up of a multiline text box, font
 * and color buttons, and a thin panel that resizes the control in height. Text is checked on every
 * change and shown red while ValidateUserEntry rejects it; it is written to StrValue on Return, on
 * StopUserEntry or on focus loss, and Escape restores it. Both dialogs push the font, the font
 * dialog's color and the color dialog's color together through SetFontAndColor.
 * doUpdateFromParameter loads the text and font back from the parameter.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SegPlan.Controls
{
	/// <summary>
	/// Überblick für ctlFormatedTextParam.
	/// </summary>
	public sealed class ctlFormatedTextParam : clsPropertyEditorElement
	{
		private const int c_TxtBoxMinWidth = 60;

		private Data.clsParamFormatedText _parameter;
		private TextBox _textBox;

		private System.ComponentModel.IContainer components;
		private Panel _panelSplit;
		private ImageList _imgList;
		private FontDialog _fontDialog;
		private ColorDialog _colorDialog;
		private Button _btnFont;
		private Button _btnColor;
		private ToolTip _toolTip;

		/// <summary>
		/// Leaves _parameter null and hooks no LostFocus handler, so the text handlers skip
		/// validation.
		/// </summary>
		public ctlFormatedTextParam()
		{
			InternalCreate();
		}

		/// <summary>
		/// nParam must be a clsParamFormatedText, because the cast gives null otherwise and
		/// doUpdateFromParameter reads the parameter's members; LostFocus is hooked only after the
		/// first load.
		/// </summary>
		public ctlFormatedTextParam(Data.clsStdParameter nParam)
		{
			InternalCreate();
			SetParameter(nParam);
			_textBox.LostFocus += _textBox_LostFocus;
		}

		private void InternalCreate()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Vom Komponenten-Designer generierter Code

		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlFormatedTextParam));
			_textBox = new System.Windows.Forms.TextBox();
			_panelSplit = new System.Windows.Forms.Panel();
			_imgList = new System.Windows.Forms.ImageList(components);
			_fontDialog = new System.Windows.Forms.FontDialog();
			_toolTip = new System.Windows.Forms.ToolTip(components);
			_colorDialog = new System.Windows.Forms.ColorDialog();
			_btnFont = new System.Windows.Forms.Button();
			_btnColor = new System.Windows.Forms.Button();
			SuspendLayout();
			// 
			// _textBox
			// 
			_textBox.AcceptsReturn = true;
			_textBox.CausesValidation = false;
			_textBox.Location = new System.Drawing.Point(0, 28);
			_textBox.Multiline = true;
			_textBox.Name = "_textBox";
			_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			_textBox.Size = new System.Drawing.Size(128, 40);
			_textBox.TabIndex = 0;
			_toolTip.SetToolTip(_textBox, "text to be displayed");
			_textBox.TextChanged += _textBox_TextChanged;
			_textBox.GotFocus += _textBox_Enter;
			_textBox.KeyDown += _textBox_KeyDown;
			_textBox.KeyPress += _textBox_KeyPress;
			// 
			// _panelSplit
			// 
			_panelSplit.Cursor = System.Windows.Forms.Cursors.HSplit;
			_panelSplit.Location = new System.Drawing.Point(8, 77);
			_panelSplit.Name = "_panelSplit";
			_panelSplit.Size = new System.Drawing.Size(136, 3);
			_panelSplit.TabIndex = 3;
			_panelSplit.MouseMove += _panelSplit_MouseMove;
			// 
			// _imgList
			// 
			_imgList.ImageStream = ((System.Windows.Forms.ImageListStreamer) (resources.GetObject("_imgList.ImageStream")));
			_imgList.TransparentColor = Color.Magenta;
			_imgList.Images.SetKeyName(0, "SelectColor.png");
			_imgList.Images.SetKeyName(1, "SelectFont.png");
			// 
			// _fontDialog
			// 
			_fontDialog.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
			_fontDialog.ShowApply = true;
			_fontDialog.ShowColor = true;
			_fontDialog.Apply += _fontDialog_Apply;
			// 
			// _colorDialog
			// 
			_colorDialog.Color = Color.Yellow;
			_colorDialog.SolidColorOnly = true;
			// 
			// _btnFont
			// 
			_btnFont.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
			_btnFont.ImageIndex = 1;
			_btnFont.ImageList = _imgList;
			_btnFont.Location = new System.Drawing.Point(0, 0);
			_btnFont.Name = "_btnFont";
			_btnFont.Size = new System.Drawing.Size(24, 24);
			_btnFont.TabIndex = 0;
			_btnFont.UseVisualStyleBackColor = true;
			_btnFont.Click += _btnFont_Click;
			// 
			// _btnColor
			// 
			_btnColor.FlatAppearance.BorderColor = System.Drawing.SystemColors.ControlDarkDark;
			_btnColor.ImageIndex = 0;
			_btnColor.ImageList = _imgList;
			_btnColor.Location = new System.Drawing.Point(26, 0);
			_btnColor.Name = "_btnColor";
			_btnColor.Size = new System.Drawing.Size(24, 24);
			_btnColor.TabIndex = 4;
			_btnColor.UseVisualStyleBackColor = true;
			_btnColor.Click += _btnColor_Click;
			// 
			// ctlFormatedTextParam
			// 
			Controls.Add(_btnColor);
			Controls.Add(_btnFont);
			Controls.Add(_panelSplit);
			Controls.Add(_textBox);
			Name = "ctlFormatedTextParam";
			Size = new System.Drawing.Size(156, 95);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		public override Data.clsStdParameter GetParameter()
		{
			return _parameter;
		}

		private void SetParameter(Data.clsStdParameter nParam)
		{
			_parameter = nParam as Data.clsParamFormatedText;
			doUpdateFromParameter();
		}

		public override int MinLabelWidth
		{
			get { return 0; }
		}

		public override int MinEditWidth
		{
			get { return c_TxtBoxMinWidth; }
		}

		public override int MinUnitWidth
		{
			get { return 0; }
		}

		/// <summary>
		/// Column positions are ignored, matching the zero label and unit widths.
		/// </summary>
		public override void SetLabelLeft(int nLeft)
		{
		}

		public override void SetEditLeft(int nLeft)
		{
		}

		public override void SetUnitLeft(int nLeft)
		{
		}

		/// <summary>
		/// Valid text is written to StrValue, while invalid text is replaced by StrValue; a
		/// read-only box or a missing parameter changes neither.
		/// </summary>
		public override void StopUserEntry()
		{
			if ((_parameter != null) && (!_textBox.ReadOnly))
			{
				if (_parameter.ValidateUserEntry(_textBox.Text))
				{
					_parameter.StrValue = _textBox.Text;
				}
				else
				{
					_textBox.Text = _parameter.StrValue;
				}
			}
			_textBox.ForeColor = SystemColors.WindowText;

			fireSelectedEvents(false);
		}

		/// <summary>
		/// With _parameter null, later text changes and StopUserEntry no longer touch the
		/// parameter.
		/// </summary>
		public override void PrepareDelete()
		{
			_parameter = null;
		}

		protected override bool CanCopy()
		{
			return true;
		}

		protected override bool CanCut()
		{
			return (!_textBox.ReadOnly);
		}

		protected override bool CanPaste()
		{
			return (!_textBox.ReadOnly);
		}

		protected override bool CanDelete()
		{
			return (!_textBox.ReadOnly);
		}

		protected override void Copy()
		{
			_textBox.Copy();
		}

		protected override void Cut()
		{
			_textBox.Cut();
		}

		protected override void Paste()
		{
			_textBox.Paste();
		}

		/// <summary>
		/// With no selection, one character after the caret is selected and removed, like the
		/// Delete key; for a caret at 3 in "abcd", the "d" goes.
		/// </summary>
		protected override void Delete()
		{
			if (_textBox.SelectionLength == 0)
			{
				_textBox.SelectionLength = 1;
			}
			_textBox.SelectedText = "";
		}

		private void _textBox_Enter(object sender, EventArgs e)
		{
			fireSelectedEvents(true);
		}

		private void _textBox_TextChanged(object sender, EventArgs e)
		{
			if ((_parameter != null) && (!_textBox.ReadOnly))
			{
				_textBox.ForeColor = _parameter.ValidateUserEntry(_textBox.Text) ? SystemColors.WindowText : Color.Red;
			}
		}

		private void _textBox_LostFocus(object sender, EventArgs e)
		{
			StopUserEntry();
		}

		/// <summary>
		/// InitializeComponent makes the box multiline, so Return is not marked handled here and
		/// the line break is still typed after the commit.
		/// </summary>
		private void _textBox_KeyDown(object sender, KeyEventArgs e)
		{
			if ((_parameter != null) && (!_textBox.ReadOnly))
			{
				if (e.KeyCode == Keys.Return)
				{
					if (_parameter.ValidateUserEntry(_textBox.Text))
					{
						_parameter.StrValue = _textBox.Text;
					}
					// Reloads from the parameter only where it differs, so an invalid entry is
					// reverted and the caret stays where the line break goes.
					if (_textBox.Text != _parameter.StrValue)
						_textBox.Text = _parameter.StrValue;
					_textBox.ForeColor = SystemColors.WindowText;
					if (!_textBox.Multiline)
					{
						e.Handled = true;
					}
				}
				else if (e.KeyCode == Keys.Escape)
				{
					_textBox.Text = _parameter.StrValue;
					_textBox.ForeColor = SystemColors.WindowText;
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Suppresses the carriage return only for a single-line box, which never happens while
		/// Multiline stays true.
		/// </summary>
		private void _textBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if ((e.KeyChar == '\r') && (!_textBox.Multiline))
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Even if only the font changes, all three values are sent again, so the color dialog's
		/// current color is written too.
		/// </summary>
		private void _btnFont_Click(object sender, EventArgs e)
		{
			if (_fontDialog.ShowDialog() == DialogResult.OK)
			{
				_parameter.SetFontAndColor(_fontDialog.Font, _fontDialog.Color, _colorDialog.Color);
			}
		}

		private void _btnColor_Click(object sender, EventArgs e)
		{
			if (_colorDialog.ShowDialog() == DialogResult.OK)
			{
				_parameter.SetFontAndColor(_fontDialog.Font, _fontDialog.Color, _colorDialog.Color);
			}
		}

		/// <summary>
		/// The Apply button sends the same values while the font dialog stays open.
		/// </summary>
		private void _fontDialog_Apply(object sender, EventArgs e)
		{
			_parameter.SetFontAndColor(_fontDialog.Font, _fontDialog.Color, _colorDialog.Color);
		}

		// sets the controls of the panel to the value of the attached parameter
		public override void doUpdateFromParameter()
		{
			_textBox.AcceptsReturn = true;
			// Setting Text raises TextChanged, which recolors the box by validity.
			_textBox.Text = _parameter.StrValue;
			_fontDialog.Font = new Font(_parameter.FontFamily, _parameter.FontSize, _parameter.FontStyle);
			_fontDialog.Color = _parameter.Color;
		}

		private void _panelSplit_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// e.Y is relative to the 3-pixel panel, so the height changes by the drag offset
				// from its middle; e.Y = 10 gives 10 - 1 = 9 more pixels.
				int y = e.Y - _panelSplit.Height / 2;
				Height += y;
			}
		}
	}
}
