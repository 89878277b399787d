/*
 * Shows one parameter as a row: a description label, a text box holding the parameter's string
 * value, and either a unit label or a "..." button for action parameters. An outer editor aligns
 * rows by reading the Min*Width properties and pushing column positions through SetLabelLeft,
 * SetEditLeft and SetUnitLeft. Each size change runs CalculateBounds and then doSizeChanged. Typed
 * text is checked against the parameter on every change and shown red while invalid. It is
 * committed on Return, on focus loss or through StopUserEntry, and Escape restores it. Multiline
 * parameters also get a splitter strip at the bottom, and dragging it resizes the row.
 */
namespace SegPlan.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using SegPlan.Data;

	/// <summary>
	/// Summary description for ctlTxtBoxParam.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class ctlTxtBoxParam : clsPropertyEditorElement
	{
		/// <summary>
		/// This offset has three uses: it is the label's top, the gap when the box drops below the
		/// label, and the unit label's drop below the text box top.
		/// </summary>
		private const int c_LabelYOffset	= 3;
		private const int c_TxtBoxMinWidth	= 60;
		private const int c_MultilineTBMinHeight= 48;

		#region Member Variables
		private Rectangle _rectClient;
		private Rectangle _rectLabel;
		private Rectangle _rectTxtBox;
		private Rectangle _rectUnit;

		/// <summary>
		/// A value of -1 means no column was set from outside, and CalculateBounds then uses its
		/// default placement.
		/// </summary>
		private int _labelLeft;
		private int _editLeft;
		private int _unitLeft;

		private clsStdParameter _parameter;
		private bool _isAction;

		private System.Windows.Forms.Label _label;
		private System.Windows.Forms.TextBox _textBox;
		private System.Windows.Forms.Label _unit;
		private System.Windows.Forms.Button _btnAction;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		private System.Windows.Forms.Panel _panelSplit;
		#endregion Member Variables


		public ctlTxtBoxParam()
		{
			// This call is required by the Windows Form Designer.
			InternalCreate();
		}


		/// <summary>
		/// LostFocus is hooked only here, so only an editor bound to a parameter commits its text
		/// when focus leaves.
		/// </summary>
		public ctlTxtBoxParam(clsStdParameter nParam) :
			base()
		{
			InternalCreate();
			this.SetParameter(nParam);
			_textBox.LostFocus += new EventHandler(_textBox_LostFocus);
		}

		private void InternalCreate()
		{
			InitializeComponent();
			_labelLeft = -1;
			_editLeft = -1;
			_unitLeft = -1;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._label = new System.Windows.Forms.Label();
			this._textBox = new System.Windows.Forms.TextBox();
			this._unit = new System.Windows.Forms.Label();
			this._btnAction = new System.Windows.Forms.Button();
			this._panelSplit = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// _label
			// 
			this._label.AutoSize = true;
			this._label.Location = new System.Drawing.Point(0, 0);
			this._label.Name = "_label";
			this._label.Size = new System.Drawing.Size(51, 16);
			this._label.TabIndex = 0;
			this._label.Text = "Test Text";
			// 
			// _textBox
			// 
			this._textBox.CausesValidation = false;
			this._textBox.Location = new System.Drawing.Point(16, 16);
			this._textBox.Name = "_textBox";
			this._textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this._textBox.Size = new System.Drawing.Size(88, 20);
			this._textBox.TabIndex = 1;
			this._textBox.Text = "";
			this._textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this._textBox_KeyDown);
			this._textBox.GotFocus += new System.EventHandler(this._textBox_Enter);
			this._textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this._textBox_KeyPress);
			this._textBox.TextChanged += new System.EventHandler(this._textBox_TextChanged);
			// 
			// _unit
			// 
			this._unit.AutoSize = true;
			this._unit.Location = new System.Drawing.Point(64, 48);
			this._unit.Name = "_unit";
			this._unit.Size = new System.Drawing.Size(21, 16);
			this._unit.TabIndex = 2;
			this._unit.Text = "mA";
			// 
			// _btnAction
			// 
			this._btnAction.Location = new System.Drawing.Point(112, 16);
			this._btnAction.Name = "_btnAction";
			this._btnAction.Size = new System.Drawing.Size(24, 20);
			this._btnAction.TabIndex = 3;
			this._btnAction.Text = "...";
			this._btnAction.Visible = false;
			this._btnAction.Click += new System.EventHandler(this._btnAction_Click);
			// 
			// _panelSplit
			// 
			this._panelSplit.Cursor = System.Windows.Forms.Cursors.HSplit;
			this._panelSplit.Location = new System.Drawing.Point(8, 72);
			this._panelSplit.Name = "_panelSplit";
			this._panelSplit.Size = new System.Drawing.Size(136, 3);
			this._panelSplit.TabIndex = 4;
			this._panelSplit.Visible = false;
			this._panelSplit.MouseMove += new System.Windows.Forms.MouseEventHandler(this._panelSplit_MouseMove);
			// 
			// ctlTxtBoxParam
			// 
			this.Controls.Add(this._panelSplit);
			this.Controls.Add(this._btnAction);
			this.Controls.Add(this._unit);
			this.Controls.Add(this._textBox);
			this.Controls.Add(this._label);
			this.Name = "ctlTxtBoxParam";
			this.Size = new System.Drawing.Size(152, 88);
			this.Click += new System.EventHandler(this.ctlTxtBoxParam_Click);
			this.SizeChanged += new System.EventHandler(this.ctlTxtBoxParam_SizeChanged);
			this.ResumeLayout(false);

		}
		#endregion

		public TextBox TextBox
		{
			get
			{
				return _textBox;
			}
		}

		public override clsStdParameter GetParameter()
		{
			return _parameter;
		}

		private void SetParameter(clsStdParameter nParam)
		{
			_parameter = nParam;
			doUpdateFromParameter();
		}

		/// <summary>
		/// A multiline box sits below its label, so the label claims no width in the shared label
		/// column.
		/// </summary>
		public override int MinLabelWidth
		{
			get
			{
				if (!_textBox.Multiline)
					return _label.Width;
				return 0;
			}
		}

		public override int MinEditWidth
		{
			get
			{
				return c_TxtBoxMinWidth;
			}
		}

		public override int MinUnitWidth
		{
			get
			{
				if (!_isAction)
					return _unit.Width;
				return _btnAction.Width;
			}
		}

		public override void SetLabelLeft(int nLeft)
		{
			_labelLeft = nLeft;
		}

		public override void SetEditLeft(int nLeft)
		{
			_editLeft = nLeft;
		}

		public override void SetUnitLeft(int nLeft)
		{
			_unitLeft = nLeft;
		}

		/// <summary>
		/// Valid text is written to the parameter and invalid text is replaced by the stored value.
		/// A read-only box is left as it is. The colour reset and fireSelectedEvents(false) run
		/// even when no parameter is set.
		/// </summary>
		public override void StopUserEntry()
		{
			if (_parameter != null)
			{
				if (!_textBox.ReadOnly)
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
			}
			_textBox.ForeColor = SystemColors.WindowText;
			fireSelectedEvents(false);
		}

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
		/// With nothing selected, one character after the caret is selected first, so Delete
		/// removes that character the way the Delete key would.
		/// </summary>
		protected override void Delete()
		{
			if (_textBox.SelectionLength == 0)
				_textBox.SelectionLength = 1;
			_textBox.SelectedText = "";
		}


		/// <summary>
		/// The setter reads _parameter.IsConst, so the editor must already be bound to a parameter.
		/// The box turns read-only for actions, whose value is edited through the button. Constant
		/// parameters never show the button.
		/// </summary>
		public bool IsAction
		{
			get
			{
				return _isAction;
			}
			set
			{
				_isAction = value;
				_unit.Visible = !_isAction;
				_btnAction.Visible = _isAction && !_parameter.IsConst;
				_textBox.ReadOnly = _isAction || _parameter.IsConst;
				doSizeChanged();
			}
		}

		private void ctlTxtBoxParam_SizeChanged(object sender, System.EventArgs e)
		{
			doSizeChanged();
		}

		private void ctlTxtBoxParam_Click(object sender, System.EventArgs e)
		{
			this.fireSelectedEvents(true);
		}

		private void _textBox_Enter(object sender, System.EventArgs e)
		{
			fireSelectedEvents(true);
		}

		/// <summary>
		/// Only the colour changes here. The parameter is not written until the text is committed.
		/// </summary>
		private void _textBox_TextChanged(object sender, System.EventArgs e)
		{
			if (_parameter != null)
			{
				if (!_textBox.ReadOnly)
				{
					_textBox.ForeColor = (_parameter.ValidateUserEntry(_textBox.Text)) ?
						SystemColors.WindowText : Color.Red;
				}
			}
		}


		private void _textBox_LostFocus(object sender, EventArgs e)
		{
			StopUserEntry();
		}

		/// <summary>
		/// Return commits and reloads the text. For a single-line box it also marks the key
		/// handled; a multiline box lets the key through, so AcceptsReturn inserts the line break.
		/// </summary>
		private void _textBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (_parameter != null)
			{
				if (!_textBox.ReadOnly)
				{
					if (e.KeyCode == Keys.Return)
					{
						if (_parameter.ValidateUserEntry(_textBox.Text))
						{
							_parameter.StrValue = _textBox.Text;
						}
						// The box is reloaded from the parameter where it differs, so invalid text
						// reverts, valid text shows the stored form and the caret of a multiline
						// box stays where the line break goes.
						if (_textBox.Text != _parameter.StrValue)
							_textBox.Text = _parameter.StrValue;
						_textBox.ForeColor = SystemColors.WindowText;
						if (!_textBox.Multiline)
							e.Handled = true;
					}
					else if (e.KeyCode == Keys.Escape)
					{
						_textBox.Text = _parameter.StrValue;
						_textBox.ForeColor = SystemColors.WindowText;
						e.Handled = true;
					}
				}
			}
		}

		/// <summary>
		/// Marking KeyDown handled does not stop the KeyPress for the same key, so the carriage
		/// return is also suppressed here for single-line boxes.
		/// </summary>
		private void _textBox_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)13)
				if (!_textBox.Multiline)
					e.Handled = true;
		}

		/// <summary>
		/// The parameter runs its own edit action, and the box then shows whatever value that
		/// action left.
		/// </summary>
		private void _btnAction_Click(object sender, EventArgs e)
		{
			_parameter.StartEditAction();
			_textBox.Text = _parameter.StrValue;
		}

		/// <summary>
		/// Example for a single-line box with label width 51, height 16 and unit width 21 at nWidth
		/// 152: unit X = 131, box X = 51, width 80, Y = 0. At nWidth 120: unit X = 99 and width 48
		/// &lt; 60, so the box moves below the label to Y = 19 + 3 = 22, X = 39, width 60.
		/// </summary>
		private void CalculateBounds(int nWidth, int nHeight)
		{
			_rectClient = new Rectangle(0, 0, nWidth, nHeight);
			_rectLabel = _label.Bounds;
			_rectTxtBox = _textBox.Bounds;
			_rectUnit = (_btnAction.Visible) ? _btnAction.Bounds : _unit.Bounds;
			_rectLabel.Y = c_LabelYOffset;
			_rectLabel.X = (_labelLeft < 0) ? 0 : _labelLeft;
			// A zero-width unit is pushed to the right edge, so the text box can reach the full
			// width.
			if (_rectUnit.Width > 0)
				_rectUnit.X = (_unitLeft < 0) ? nWidth - _rectUnit.Width : _unitLeft;
			else
				_rectUnit.X = nWidth;
			// A multiline box sits under the label and fills the rest of the height above the
			// splitter, but is never shorter than 48. The needed client height is then taken from
			// the box.
			if (_textBox.Multiline)
			{
				_rectTxtBox.X = _rectLabel.Left;
				_rectTxtBox.Y = _rectLabel.Bottom + c_LabelYOffset;
				_rectTxtBox.Width = _rectUnit.Left - _rectTxtBox.Left;
				_rectTxtBox.Height = Math.Max(c_MultilineTBMinHeight, _rectClient.Height - _rectTxtBox.Y - _panelSplit.Height);
				_rectUnit.Y = _rectTxtBox.Top + ((!_isAction) ? c_LabelYOffset : 0);
				_rectClient.Height = _rectTxtBox.Bottom + _panelSplit.Height;
			}
			else
			{
				if (_editLeft >= 0)
				{
					// coordinates set from the outside
					_rectTxtBox.X = _editLeft;
					// An outside edit column that overlaps the label pushes the box onto the next
					// line.
					if (_editLeft < _rectLabel.Right)
						_rectTxtBox.Y = _rectLabel.Bottom + c_LabelYOffset;
					else
						_rectTxtBox.Y = 0;
					_rectTxtBox.Width = Math.Max(0, _rectUnit.Left - _rectTxtBox.Left);
				}
				else
				{
					// default: Edit field comes after label.
					_rectTxtBox.X = _rectLabel.Right;
					_rectTxtBox.Y = 0;
					_rectTxtBox.Width = Math.Max(0, _rectUnit.Left - _rectTxtBox.Left);
					if (_rectTxtBox.Width < c_TxtBoxMinWidth)
					{
						_rectTxtBox.Y = _rectLabel.Bottom + c_LabelYOffset;
						_rectTxtBox.X = _rectUnit.Left - c_TxtBoxMinWidth;
						_rectTxtBox.Width = c_TxtBoxMinWidth;
					}
				}
				_rectUnit.Y = _rectTxtBox.Top + ((!_isAction) ? c_LabelYOffset : 0);
				_rectClient.Height = _rectTxtBox.Bottom;
			}
		}

		/// <summary>
		/// When the needed height differs from the current one, only Height is set and the method
		/// returns. The SizeChanged event it raises runs this method again with a matching height,
		/// and that pass places the child controls.
		/// </summary>
		private void doSizeChanged()
		{
			Rectangle curBounds = this.ClientRectangle;
			CalculateBounds(curBounds.Width, curBounds.Height);
			if (curBounds.Height != _rectClient.Height)
			{
				this.Height = _rectClient.Height;
				return;
			}
			_label.SetBounds(_rectLabel.X, _rectLabel.Y, _rectLabel.Width, _rectLabel.Height);
			_textBox.SetBounds(_rectTxtBox.X, _rectTxtBox.Y, _rectTxtBox.Width, _rectTxtBox.Height);
			if (_isAction)
				_btnAction.SetBounds(_rectUnit.X, _rectUnit.Y, _rectUnit.Width, _rectUnit.Height);
			else
				_unit.SetBounds(_rectUnit.X, _rectUnit.Y, _rectUnit.Width, _rectUnit.Height);
			// The splitter always spans the full width along the bottom edge.
			_panelSplit.SetBounds(0, curBounds.Height - _panelSplit.Height, curBounds.Width, _panelSplit.Height);
		}


		/// <summary>
		/// AcceptsReturn is always on. The key handlers keep Return from reaching a single-line
		/// box.
		/// </summary>
		public override void doUpdateFromParameter()
		{
			_label.Text = _parameter.Description.Text;
			_unit.Text = _parameter.Unit;
			_textBox.ReadOnly = _parameter.IsConst;
			_textBox.Multiline = _parameter.IsMultiline;
			_textBox.AcceptsReturn = true;
			_textBox.Text = _parameter.StrValue;
			_textBox.ForeColor = (_parameter.ValidateUserEntry(_textBox.Text)) ?
						SystemColors.WindowText : Color.Red;
			_panelSplit.Visible = _textBox.Multiline;
		}

		/// <summary>
		/// e.Y is relative to the splitter strip, and half its height is taken off so the strip's
		/// middle follows the pointer. With height 3 and e.Y 10 the row grows by 9.
		/// </summary>
		private void _panelSplit_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				int diffY = e.Y - (_panelSplit.Height/2);
				Height += diffY;
			}
		}
	}
}
