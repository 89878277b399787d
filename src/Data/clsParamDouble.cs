/*
 * Holds one double-valued parameter: a raw value, a scale factor, a display format and optional
 * lower and upper limits, each limit with a flag that tells an unset limit from 0.0. Values come
 * from XML attributes, from a copy of another instance, or from InitializeFromParameter. StrValue
 * and ValidateUserEntry convert between the stored unit and the display Unit through
 * clsGlobals.UnitConversion. The ValuePlain setter clamps to the set limits and fires change
 * events. XMLSerialize stores only a version and the raw value, so scale, format and limits must
 * already be set from another source.
 */
using System;
using System.Xml;

namespace SegPlan.Data
{
	//*****************************************************************************
	//
	public sealed class clsParamDouble : clsStdParameter
	{
		// Attention : major changes in XML-Data format , parameter-data-format or DataClasses 
		// must lead to a increment of the parameter version.
		// The "XMLSerialize" function has to be able to read also older versions.
		// This should assure a downward compatibility.
		// Set consts
		private const int _serializeVers = 0;

		// Properties
		private double _value;
		/// <summary>
		/// Applied only by the Scaled getters; StrValue and ValidateUserEntry ignore it.
		/// </summary>
		private double _scaleFactor;
        private string _format;
        private double _min;     // Type-dependent 
        private double _max;	//	and flag for setting the limit
		/// <summary>
		/// A limit is enforced only while its flag is true, so _min of 0.0 with _bmin false means
		/// no lower limit.
		/// </summary>
		private bool _bmin;	
        private bool _bmax;   //

		// Constructors
		public clsParamDouble() : base()
		{
			// init
			this._value = 0.0;
			this._scaleFactor = 1.0;
			this._format = "";
			this._min = 0.0;
			this._max = 0.0;
			this._bmin = false;
            this._bmax = false;
		}

		public clsParamDouble(clsParamDouble srcObj) : base(srcObj)
		{
			this._value = srcObj._value;
			this._scaleFactor = srcObj._scaleFactor;
			this._format = srcObj._format;
			this._min = srcObj._min;
			this._max = srcObj._max;
			this._bmin = srcObj._bmin;
			this._bmax = srcObj._bmax;
		}

		public clsParamDouble(XmlNode node) : base(node)
		{
			// init
			XmlNode valueNode = node.Attributes.GetNamedItem("value");
			// XmlConvert parses culture-independently and throws on text that is not a valid
			// number.
			this._value = (valueNode != null) ? XmlConvert.ToDouble(valueNode.Value) : 0.0;
			valueNode = node.Attributes.GetNamedItem("scaleFactor");
			this._scaleFactor = (valueNode != null) ? XmlConvert.ToDouble(valueNode.Value) : 1.0;
			valueNode = node.Attributes.GetNamedItem("format");
			this._format = (valueNode != null) ? valueNode.Value : "";
			// min-max values have to be handled carefully. To distinguish between "0.0" and "yet not defined"
			valueNode = node.Attributes.GetNamedItem("min");
			if (valueNode != null)
			{
				this._min = XmlConvert.ToDouble(valueNode.Value);
				this._bmin = true;					
			}
			else
			{
				this._min = 0.0;
                this._bmin = false;
			}			
			valueNode = node.Attributes.GetNamedItem("max");
			if (valueNode != null)
			{
				this._max = XmlConvert.ToDouble(valueNode.Value);
				this._bmax = true;
			}
			else
			{
				this._max = 0.0;
                this._bmax = false;
			}
		}

		//*****************
		// Properties
		//*****************
		//
		protected override enumParameterType Type 
		{
			get 
			{
				return enumParameterType.ptDouble;
			}
		}

		//*****************
		//
		public double ValuePlain 
		{
			get 
			{
				return this._value;
			}
			set
			{
				// Assigning the current value returns early with no clamping and no event. With
				// max 10 and value 10, assigning 15 passes this check, is clamped back to 10 and
				// still fires the event.
				if (value != this._value)
				{
					this._value = value;
					// check borders
					if (this._bmin)
						this._value = Math.Max(this._value, this._min);
					// Max is applied last, so if min exceeds max it wins: min 5, max 3, assigning
					// 4 gives Max(4,5)=5, then Min(5,3)=3.
					if (this._bmax)
						this._value = Math.Min(this._value, this._max);
					this.fireChangedEvents();
				}
			}
		}

		//*****************
		//
		public double ValueScaled 
		{
			get 
			{
				// Example: value 2.5 with scale factor 1000 yields 2500.
				return this.ValuePlain * this._scaleFactor;
			}
		}

		//*****************
		//
		public double ScaleFactor 
		{
			get 
			{
				return this._scaleFactor;
			}
		}
		//*****************
		//
		public string Format 
		{
			get 
			{
				return this._format;
			}
		}
		//*****************
		//
		public double MinPlain 
		{
			get 
			{
				return this._min;
			}
		}
		//*****************
		//
		public double MinScaled 
		{
			get 
			{
				return this._min * this._scaleFactor;
			}
		}

		//*****************
		//
		public double MaxPlain 
		{
			get 
			{
				return this._max;
			}
		}

		//*****************
		//
		public double MaxScaled 
		{
			get 
			{
				return this._max * this._scaleFactor;
			}
		}

        //*****************
        //
        public override string XmlValue 
		{
			get 
			{
				// Raw stored value in invariant form, without unit conversion or the display
				// format, unlike StrValue.
				return XmlConvert.ToString(this._value);
			}
		}

		//*****************
		//
		public override string StrValue 
		{
			get 
			{

				double scaleValue = this._value;
				// Converted from the stored unit to the display Unit before formatting; ToString
				// uses the current culture.
				scaleValue = clsGlobals.UnitConversion.Convert(_unit, Unit, scaleValue);
				if (this._format.Length > 0)
					return scaleValue.ToString(this._format);
				else
					return scaleValue.ToString();
			}
			set
			{
                try
                {
                    double newValue;
                    // Unparsable text leaves the value unchanged, and any exception from the
                    // conversion is swallowed, so the setter never reports failure.
                    if (double.TryParse(value, out newValue))
                    {
                        // Converted back from the display unit to the stored unit, then clamped
                        // and announced by the ValuePlain setter.
                        ValuePlain = clsGlobals.UnitConversion.Convert(Unit, _unit, newValue);
                    }
                }
                catch { }
			}
		}

		//*****************
		//
		public override string Unit 
		{
			get 
			{
				// The display unit is the mapped name when the stored unit is a key in
				// DictConversionUnit, otherwise the base unit.
				if(clsGlobals.DictConversionUnit.ContainsKey(_unit))
					return clsGlobals.DictConversionUnit[_unit] as string;
				return base.Unit;
			}
		}

		//*****************
		//*****************
		//
		public override bool ValidateUserEntry(string txtValue) 
		{
			double tmp;
			try 
			{
				if (double.TryParse(txtValue,out tmp))
				{
				tmp = clsGlobals.UnitConversion.Convert(Unit, _unit, tmp);
			}
			else
				return false;
			}
			catch 
			{
				return false;
			}

			// Limits are compared in the stored unit after conversion; an out-of-range entry is
			// rejected here, while the setter would clamp it.
			if (this._bmin && tmp < this._min)
				return false;
			if (this._bmax && tmp > this._max)
				return false;
			return true;
		}

		//*****************
		//
		public void setScaleFactor(double dblScaleFactor)
		{
			this._scaleFactor = dblScaleFactor;
		}

		//*****************
		//
		public void setFormat(string strFormat)
		{
			this._format = strFormat;
		}

		//*****************
		//
		public void setMin(double lValue)
		{
			// Does not re-clamp the current value; the limit takes effect on the next ValuePlain
			// assignment.
			this._min = lValue;
			this._bmin = true;
		}

		//*****************
		//
		public void setMax(double lValue)
		{
			this._max = lValue;
			this._bmax = true;
		}

		//*****************
		//
		public override clsStdParameter GetCopy()
		{
			return new clsParamDouble(this);
		}

		public override bool InitializeFromParameter(clsStdParameter param)
		{
			// Both the base check and the type check must pass; fields are then copied directly,
			// bypassing clamping, and change events fire once.
			if (!base.InitializeFromParameter(param))
				return false;
			clsParamDouble dblParam = param as clsParamDouble;
			if (dblParam == null)
				return false;
			// do initialize
			this._value = dblParam._value;
			this._scaleFactor = dblParam._scaleFactor;
			this._format = dblParam._format;
			this._min = dblParam._min;
			this._max = dblParam._max;
			this._bmin = dblParam._bmin;
			this._bmax = dblParam._bmax;
			this.fireChangedEvents();
			return true;
		}

		//*****************
		//
		public override bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
		{
			// Check version first
			// Attention : major changes in XML-Data format , parameter-data-format or DataClasses 
			// must lead to a increment of the parameter version.
			// The "XMLSerialize" function has to be able to read also older versions.
			// This should assure a downward compatibility.
			int curSerVers = _serializeVers;
			// The version attribute is handled before the value, and only these two attributes are
			// serialized.
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref curSerVers);
			clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Value", ref this._value);
			if (!bWrite)
			{
				// correctly initialize after reading data
				ValuePlain = this._value;
			}
			return true;
		}
	}
}
