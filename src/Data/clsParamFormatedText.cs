/*
 * Holds note text along with its font family, size, style, text colour and background colour.
 * Instances are created from the main form's note font, copied from another instance or parameter,
 * or read from XML. Value, BackColor, InitializeFromParameter and SetFontAndColor raise change
 * events through fireChangedEvents so that subscribers see the update. XMLSerialize handles both
 * reading and writing through one sequence of attribute calls, passing style and colours through
 * integer locals.
 */
using System;
using System.Xml;
using configFile = System.Configuration.ConfigurationSettings;
using SegPlan.Controls;

namespace SegPlan.Data
{
	/// <summary>
	/// Summary description for clsParamFormatedText.
	/// </summary>
	public sealed class clsParamFormatedText : clsStdParameter
	{
		// version for Serialization
		private const int _serializeVers=0;

		private System.String _value = null;
		private System.String _strFontFamily = null;
		private float _fFontSize = 0.0F;
		private System.Drawing.FontStyle _FontStyle = System.Drawing.FontStyle.Regular;
		private System.Drawing.Color _color = System.Drawing.Color.Black;
		private System.Drawing.Color _backColor = System.Drawing.Color.Transparent;

		/// <summary>
		/// Constructor
		/// </summary>
		public clsParamFormatedText()
		: base()
		{
			// FrmMain.NoteFont must be non-null before the first instance is built, or these reads
			// throw.
			this._strFontFamily = FrmMain.NoteFont.Name;
			this._fFontSize     = FrmMain.NoteFont.Size;
			this._FontStyle     = FrmMain.NoteFont.Style;
			this._color			= System.Drawing.Color.Black;
			this._backColor		= System.Drawing.Color.Transparent;
			this._value			= "????";
			this._isMultiline	= true;
		}

		public clsParamFormatedText(clsParamFormatedText srcObj)
		: base(srcObj)
		{
			// base(srcObj) has already copied the inherited state; these lines copy the six fields
			// this class adds.
			this._strFontFamily = srcObj._strFontFamily;
			this._fFontSize     = srcObj._fFontSize;
			this._FontStyle     = srcObj._FontStyle;
			this._color			= srcObj._color;
			this._value			= srcObj._value;
			this._backColor		= srcObj._backColor;
		}
		/// <summary>
		/// paramter type
		/// </summary>
		protected override enumParameterType Type
		{
			get {return(enumParameterType.ptFormatedText);}
		}

		public System.String FontFamily
		{
			get {return(_strFontFamily);}
		}
		public System.Drawing.FontStyle FontStyle
		{
			get {return(_FontStyle);}
		}
		public float FontSize
		{
			get {return(_fFontSize);}
		}

		public System.Drawing.Color Color
		{
			get {return(_color);}
		}

		public System.Drawing.Color BackColor
		{
			get {return(_backColor);}
			set 
			{
				// Assigning the current colour again is silent, so no change event fires.
				if (value != _backColor)
				{
					_backColor = value;
					this.fireChangedEvents();
				}
			}
		}

		/// <summary>
		/// Access to string of parameter
		/// </summary>
		public System.String Value
		{
			get {return(_value);}
			set 
			{
				// String != compares contents, so assigning equal text raises no event, while null
				// versus "" does count as a change.
				if (value != _value)
				{
					this._value = value;
					this.fireChangedEvents();
				}
			}
		}

		/// <summary>
		/// Returns true, if txtValue incl. unit is valid
		/// </summary>
		/// <param name="txtValue"></param>
		/// <returns></returns>
		public override bool ValidateUserEntry(System.String txtValue)
		{
			// Any text is accepted, since the value is free-form.
			return true;
		}

		/// <summary>
		/// Create a copy of this object.
		/// </summary>
		/// <returns></returns>
		public override clsStdParameter GetCopy()
		{
			return new clsParamFormatedText(this);
		}

		/// <summary>
		/// Copies all elements from the passed parameter; returns false if it is not a formatted text parameter.
		/// </summary>
		/// <param name="param"></param>
		/// <returns></returns>
		public override bool InitializeFromParameter(clsStdParameter param)
		{
			// If the base rejects the parameter, nothing here changes and no event fires.
			if (!base.InitializeFromParameter(param))
			{
				return false;
			}

			clsParamFormatedText srcParam = param as clsParamFormatedText;

			if (null == srcParam)
			{
				return false;
			}

			_strFontFamily	= srcParam._strFontFamily;
			_fFontSize		= srcParam._fFontSize;
			_FontStyle		= srcParam._FontStyle;
			_color			= srcParam._color;
			_backColor		= srcParam._backColor;
			_value			= srcParam._value;

			// A single event fires after all six fields are copied, so subscribers never see a
			// half-updated state.
			fireChangedEvents();
			return true;
		}

		/// <summary>
		/// Create PropertyEditor Element
		/// </summary>
		/// <returns></returns>
		public override clsPropertyEditorElement CreatePropertyEditor()
		{
			clsPropertyEditorElement myEditor = new ctlFormatedTextParam(this);
			// Each call registers one more editor in _assignedControls.
			_assignedControls.Add(myEditor);
			return myEditor;
		}

		public void SetFontAndColor(System.Drawing.Font newFont, System.Drawing.Color newColor ,System.Drawing.Color newBackColor)
		{
			// Only the name, size and style are taken from newFont, so a null newFont throws
			// before any field changes.
			this._strFontFamily = newFont.Name;
			this._fFontSize     = newFont.Size;
			this._FontStyle     = newFont.Style;
			this._color			= newColor;
			this._backColor     = newBackColor;

			this.fireChangedEvents();
		}

		public override string XmlValue
		{
			get {return StrValue;}
		}
		public override string StrValue
		{
			get{return Value;}
			set{Value = value;}
		}

		#region ISerializable Members

		public override bool XMLSerialize(bool bWrite,XmlDocument xDoc,XmlElement XElement)
		{
			int iVersion = _serializeVers;
			// On a write these locals carry the current values out. On a read, whatever the calls
			// leave in them is converted back into the fields below.
			ulong ulFont = (ulong) this._FontStyle;
			int iColor, iBackColor;

			clsSerialize.SerializeAttribute(bWrite,xDoc,XElement,"Ver",ref iVersion);
			clsSerialize.SerializeAttribute(bWrite,xDoc,XElement,"FontFamily",ref this._strFontFamily);
			clsSerialize.SerializeAttribute(bWrite,xDoc,XElement,"FontSize",  ref this._fFontSize);

			clsSerialize.SerializeAttribute(bWrite,xDoc,XElement,"FontStyle", ref ulFont);

			// ToWin32 keeps only red, green and blue, packed as 0x00BBGGRR, so the alpha channel
			// is not written; pure red becomes 255 and black becomes 0.
			iColor = System.Drawing.ColorTranslator.ToWin32(_color);
			clsSerialize.SerializeAttribute(bWrite,xDoc,XElement,"Color", ref iColor);

			iBackColor = System.Drawing.ColorTranslator.ToWin32(_backColor);
			clsSerialize.SerializeAttribute(bWrite,xDoc,XElement,"BackColor", ref iBackColor);

			clsSerialize.SerializeAttribute(bWrite,xDoc,XElement,"Value",ref this._value);

			// These run on read only, so after saving the fields keep their full colours.
			if (!bWrite)
			{
				// FontStyle is a flags enum, so combinations survive the round trip; for example,
				// Bold|Italic is written as 3 and cast back to both flags.
				this._FontStyle = (System.Drawing.FontStyle) ulFont;
				this._color     = System.Drawing.ColorTranslator.FromWin32(iColor);
				this._backColor = System.Drawing.ColorTranslator.FromWin32(iBackColor);
			}

			return true;
		}
		#endregion
	}

}
