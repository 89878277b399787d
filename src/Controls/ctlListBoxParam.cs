using System;
using System.Windows.Forms;
using System.Drawing;

namespace SegPlan.Controls
{
	/// <summary>
	/// Summary description for ctlListBoxParam.
	/// </summary>
	public sealed class ctlListBoxParam : clsPropertyEditorElement
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.Container components = null;

		// DEFINES
		private const int c_LabelYOffset = 3;
		private const int c_ListBoxMinWidth = 100;

		// Class Members
		private Rectangle _rectClient;
		private Rectangle _rectLabel;   // rectangle of text label
		private Rectangle _rectListBox;   // rectangle of combo box
		
		/// <summary>
		/// -1 means no prealigned position was given, and CalculateBounds then places the element
		/// itself.
		/// </summary>
		private int _labelLeft;	// coordinates relative to full blow objectframe
		private int _editLeft;

		private SegPlan.Data.clsStdParameter _parameter;

        //WinForms
		private System.Windows.Forms.Label _label;
		private System.Windows.Forms.ComboBox _cmbBox;
		// e. WinForms

		public ctlListBoxParam():base()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InternalCreate();
		}

		public ctlListBoxParam(SegPlan.Data.clsStdParameter nParam)
			: base()
		{
			InternalCreate();
			SetParameter(nParam);
		}

		private void InternalCreate()
		{
			// Must run before the LostFocus hookup, because _cmbBox is created here.
			InitializeComponent();
			// Class members
			this._labelLeft = -1;
			this._editLeft = -1;
			// event handling
			this._cmbBox.LostFocus += new System.EventHandler(this.elementLostFocus);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._label = new System.Windows.Forms.Label();
            this._cmbBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // _label
            // 
            this._label.AutoSize = true;
            this._label.Name = "_label";
            this._label.Size = new System.Drawing.Size(51, 13);
            this._label.TabIndex = 0;
            this._label.Text = "Test Text";
            // 
            // _cmbBox
            // 
            this._cmbBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._cmbBox.Location = new System.Drawing.Point(24, 24);
            this._cmbBox.Name = "_cmbBox";
            this._cmbBox.Size = new System.Drawing.Size(121, 23);
            this._cmbBox.TabIndex = 1;
            this._cmbBox.Click += new System.EventHandler(this._cmbBox_Click);
            this._cmbBox.SelectedIndexChanged += new System.EventHandler(this._cmbBox_SelectedIndexChanged);
            this._cmbBox.Enter += new System.EventHandler(this._cmbBox_Enter);
            // 
            // ctlListBoxParam
            // 
            this.Controls.Add(this._cmbBox);
            this.Controls.Add(this._label);
            this.Name = "ctlListBoxParam";
            this.Size = new System.Drawing.Size(152, 88);
            this.Click += new System.EventHandler(this.ctlListBoxParam_Click);
            this.SizeChanged += new System.EventHandler(this.ctlListBoxParam_SizeChanged);
            this.ResumeLayout(false);

		}

		#endregion

		// Calculate the bounds rect of this control and all subcontrols inside
		private void CalculateBounds(int nWidth, int nHeight)
		{
			// Calc client extends
			this._rectClient = new Rectangle(0, 0, nWidth, nHeight); // client bounds

			// Calc initial bounds of contained objects
			this._rectLabel = this._label.Bounds;	// Label postion
			this._rectListBox = this._cmbBox.Bounds;	// Listbox position

			// Calc bounds
			this._rectLabel.Y = c_LabelYOffset;	// overall Y - Offset is const
			this._rectLabel.X = (this._labelLeft < 0) ? 0 : this._labelLeft;
			// A prealigned box that starts left of the label's right edge would overlap it, so it
			// moves to the row below the label.
			if (this._editLeft >= 0)		// use prealigned position for edit box
			{
				this._rectListBox.X = this._editLeft;
				// Check if edit box is underneith the label
				if (this._editLeft < this._rectLabel.Right) // edit is underneith label
					this._rectListBox.Y = this._rectLabel.Bottom + c_LabelYOffset;
				else
					this._rectListBox.Y = 0;

				// adjust width
				this._rectListBox.Width = Math.Max(0, this._rectClient.Width - this._rectListBox.Left);
			}
			else	// find best position, beginning by label
			{
				// The box first goes right of the label. If less than 100 px remain, it moves
				// below the label at X = width - 100. For example, width 150 with label right 70
				// leaves 80, so X becomes 50.
				this._rectListBox.X = this._rectLabel.Right;
				this._rectListBox.Y = 0;
				// Does the edit plus unit no fit next to label ?
				this._rectListBox.Width = Math.Max(0, this._rectClient.Width - this._rectListBox.Left);
				if (this._rectListBox.Width < c_ListBoxMinWidth)
				{
					this._rectListBox.Y = this._rectLabel.Bottom + c_LabelYOffset;
					this._rectListBox.X = this._rectClient.Width - c_ListBoxMinWidth;
					this._rectListBox.Width = c_ListBoxMinWidth;
				}
			}
			// adjust height
			this._rectClient.Height = this._rectListBox.Bottom;	//l_ClientRect.Height must at least be
																//l_CBX_Rect.Y + l_CBX_Rect.Height
		}

		private void doSizeChanged()
		{
			Rectangle rect = this.ClientRectangle;
			this.CalculateBounds(rect.Width, rect.Height);
			// Setting Height raises SizeChanged and re-enters here. On that pass the heights match
			// and the children are positioned.
			if (rect.Height != this._rectClient.Height)
				this.Height = this._rectClient.Height; // Calls again "doSizeChanged"
			else // calc element bounds
			{
				this._label.SetBounds(this._rectLabel.X, this._rectLabel.Y, this._rectLabel.Width, this._rectLabel.Height);
				this._cmbBox.SetBounds(this._rectListBox.X, this._rectListBox.Y, this._rectListBox.Width, this._rectListBox.Height);
			}
		}

		private void ctlListBoxParam_SizeChanged(object sender, EventArgs e)
		{
			this.doSizeChanged();
		}

		// ***********************
		// implementierung abstrakter Methoden der Basisklasse 'clsPropertyEditorElement'

		public override SegPlan.Data.clsStdParameter GetParameter()
		{
			return this._parameter;
		}

		private void SetParameter(SegPlan.Data.clsStdParameter nParam)
		{
			this._parameter = nParam;
			doUpdateFromParameter();
		}

		// Geometrie
		public override int MinLabelWidth
		{
			get
			{
				return this._label.Width;
			}
		}

		public override int MinEditWidth
		{
			get
			{
				// This is the same width the layout uses as its threshold for moving the box below
				// the label.
				return ctlListBoxParam.c_ListBoxMinWidth;
			}
		}

		public override int MinUnitWidth
		{
			get
			{
				return 0; // no unit
			}
		}

		public override void SetLabelLeft(int nLeft)
		{
			this._labelLeft = nLeft;
		}

		public override void SetEditLeft(int nLeft)
		{
			this._editLeft = nLeft;
		}

		public override void SetUnitLeft(int nLeft)
		{
			// no unit supported
		}

		//
		public override void StopUserEntry()
		{
			this.fireSelectedEvents(false);
		}

		/// <summary>
		/// With the parameter null, SelectedIndexChanged returns early. doUpdateFromParameter must
		/// not be called after this.
		/// </summary>
		public override void PrepareDelete()
		{
			// prevent access after free parameter
			this._parameter = null;
		}
		// *** public properties
		public System.Windows.Forms.ComboBox ListBox
		{
			get
			{
				return this._cmbBox;
			}
		}
		// *******************
		// * Implementierung der Event Handler der DotNet Objekte
		// *******************
		private void ctlListBoxParam_Click(object sender, EventArgs e)
		{
			this.fireSelectedEvents(true);
		}

		private void _cmbBox_Click(object sender, EventArgs e)
		{
			this.fireSelectedEvents(true);
		}

		private void _cmbBox_Enter(object sender, EventArgs e)
		{
			this.fireSelectedEvents(true);
		}

		private void _cmbBox_SelectedIndexChanged(object sender, EventArgs e)
		{			
			if (this._parameter == null)
				return;
			if (this._cmbBox.SelectedItem == null)
				return;
			// A valid selection is written to the parameter. Either way the text is reset from
			// StrValue, so the display shows what was actually stored.
			if (this._cmbBox.Enabled)
			{
				// Plausibilitätsprüfung
				if (this._parameter.ValidateUserEntry(_cmbBox.SelectedItem.ToString()))
				{
					this._parameter.StrValue = _cmbBox.SelectedItem.ToString();
				}
				// set value to original
				this._cmbBox.Text = _parameter.StrValue;
			}
		}

		private void elementLostFocus(object sender, EventArgs e)
		{
			this.StopUserEntry();
		}

		//*********************
		//
		public override void doUpdateFromParameter()
		{
			// Needs a parameter, which the parameterless constructor does not set.
			this._label.Text = this._parameter.Description.Text;
			this._cmbBox.Enabled = !_parameter.IsConst;
            this._cmbBox.ForeColor = SystemColors.WindowText;
            this._cmbBox.Text = _parameter.StrValue;
		}
	}
}
