#region

using System;

#endregion

namespace SegPlan.Data
{
	/////////////////////
	// clsDevCable
	/////////////////////
	/// <summary>
	/// clsDevCable represents data about a cable which connects devices:<br />
	/// length, resistance of wire, type of cable etc.
	/// </summary>
	public sealed class clsDevCable : clsStdDevice
	{
		private const double c_CopperCoeff = 0.0039;
		private const double c_ReferenceTemperature = 20.0;
		private const string c_A = "A";
		private const string c_B = "B";

		private bool _cableTypeInChange;
		private bool _TrunkLine;

		private enumCableMainType _cableMainType;

		/// <summary>
		/// create a copy of the given device
		/// </summary>
		/// <param name="srcObj">the source device which will be copied</param>
		public clsDevCable(clsStdDevice srcObj)
			: base(srcObj)
		{
			// Throws if srcObj is not a clsDevCable, because the cast result is used without a
			// check.
			var srcCable = srcObj as clsDevCable;
			_TrunkLine = srcCable._TrunkLine;
			_cableMainType = srcCable._cableMainType;
		}

		/// <summary>
		/// Creates a new standard device object out of a well-formed xml-script. Best use scripts from <see cref="clsDeviceCatalog.DeviceXmlNodes">clsDeviceCatalog.DeviceXmlNodes[i]</see>.
		/// </summary>
		/// <param name="node">the xml-Type Script</param>
		public clsDevCable(System.Xml.XmlNode node)
			: base(node)
		{
			var nNode = _deviceXmlNode;
			if (nNode != null)
			{
				nNode = nNode.SelectSingleNode("DeviceData/CableData");
				if (nNode != null)
				{
					// A CableData node without a mainType attribute throws here.
					nNode = nNode.Attributes["mainType"];
					string mainType = nNode.Value;
					// Any value other than "A" or "B" leaves the type Undefined.
					_cableMainType = enumCableMainType.Undefined;
					if (mainType == c_A)
					{
						_cableMainType = enumCableMainType.TypeA;
					}
					else if (mainType == c_B)
					{
						_cableMainType = enumCableMainType.TypeB;
					}
				}
			}
		}

		/// <summary>
		/// returns the type of this device as a enum value
		/// </summary>
		public override enumDeviceType Type
		{
			get { return enumDeviceType.dtCable; }
		}

		#region Parameter-Objects

		/// <summary>
		/// this parameter determines manufacturer and type of the cable
		/// </summary>
		public clsParamCableType CableType
		{
			get { return GetParameter("_cableType") as clsParamCableType; }
		}

		/// <summary>
		/// the resistance of the cable per meter
		/// </summary>
		public clsParamDouble LineResistance
		{
			get { return GetParameter("LineResistance") as clsParamDouble; }
		}

		/// <summary>
		/// the length of the cable in meters
		/// </summary>
		public clsParamDouble Length
		{
			get { return GetParameter("Length") as clsParamDouble; }
		}

		/// <summary>
		/// the temperature coefficient of the conductor material
		/// </summary>
		public clsParamDouble TempCoefficient
		{
			get { return GetParameter("TempCoefficient") as clsParamDouble; }
		}

		/// <summary>
		/// the length of the cable, already scaled by the unit
		/// </summary>
		public double LengthValue
		{
			get
			{
				if (Length != null)
				{
					return Length.ValueScaled;
				}
				return 0;
			}
		} // LengthValue

		/// <summary>
		/// returns the cable type as enum value
		/// </summary>
		public enumCableMainType CableMainType
		{
			get { return _cableMainType; }
		}

		/// <summary>
		/// the resistance of the cable per meter, already scaled by the unit
		/// </summary>
		public double LineResistanceValue
		{
			get
			{
				if (LineResistance != null)
				{
					return LineResistance.ValueScaled;
				}
				return 0;
			}
		} // LineResistanceValue

		/// <summary>
		/// returns the resistance of the cable at the given temperature
		/// </summary>
		/// <param name="temperature">the temperature in Celsius</param>
		/// <returns></returns>
		public double ResistanceValue(double temperature)
		{
			// Without a TempCoefficient parameter the copper coefficient is used.
			double tempCoeff = TempCoefficient == null ? c_CopperCoeff : TempCoefficient.ValueScaled;

			// Resistance grows linearly from the 20 °C reference, then is multiplied by the
			// length. Example: 0.044 ohm/m at 60 °C with coefficient 0.0039 gives 0.044 * 1.156 =
			// 0.0509 ohm/m, so 100 m give about 5.09 ohm. Throws if LineResistance is missing,
			// unlike LineResistanceValue.
			return LineResistance.ValueScaled * (1 + tempCoeff * (temperature - c_ReferenceTemperature)) * LengthValue;
		}

		public bool TrunkLine
		{
			get { return _TrunkLine; }
			set { _TrunkLine = value; }
		}

		#endregion

		#region overrides

		/// <summary>
		/// Returns a deep copy of this script
		/// </summary>
		/// <returns>a deep copy of this script</returns>
		public override clsStdDevice GetCopy()
		{
			return new clsDevCable(this);
		}

		/// <summary>
		/// returns the associated quadripole, according to the specified frequency and operating temperature
		/// </summary>
		/// <param name="f">the frequency of current and/or signal</param>
		/// <param name="Temperature">the operating temperature of the cable in Celsius</param>
		/// <returns>the associated quadripole</returns>
		public override LORVINOR.CQuadripole Quadripole(ref LORVINOR.CFreqParam f, double Temperature)
		{
			// The total resistance is turned back into a per-length value times 1000, i.e. per
			// kilometre when the length is in metres. A zero length divides by zero here.
			return LORVINOR.CQuadripole.QuadCable(ref f, LengthValue, (ResistanceValue(Temperature) * 1000) / LengthValue,
											((GetParameter("AC_Inductivity") as clsParamDouble).ValueScaled),
											(GetParameter("AC_Capacity") as clsParamDouble).ValueScaled);
		}

		private void onCableTypeChanged(clsStdParameter param)
		{
			// Re-entrancy guard: updating the parameters below can raise OnParameterChange again
			// on the cable type parameter.
			if (_cableTypeInChange)
			{
				return;
			}
			_cableTypeInChange = true;
			// set cable data
			var aCable = new clsDevCable(CableType.CableDeviceNode);
			_description = aCable._description;
			_deviceID = aCable._deviceID;
			_deviceXPath = aCable._deviceXPath;
			_cableMainType = aCable._cableMainType;
			setDeviceCategory(aCable.DeviceCategory);
			// update parameter
			foreach (clsStdParameter instanceParam in _instanceDescription)
			{
				if (aCable._instanceDescription.Contains(instanceParam.Name))
				{
					var aValue = aCable._instanceDescription[instanceParam.Name];
					// The user's text is kept and restored after re-initialisation, so only
					// constant parameters take the template value.
					string aText = instanceParam.StrValue;
					instanceParam.InitializeFromParameter(aValue);
					if (!instanceParam.IsConst)
					{
						instanceParam.StrValue = aText;
					}
				}
			}
			foreach (clsStdParameter dataParam in _deviceData)
			{
				if (aCable._deviceData.Contains(dataParam.Name))
				{
					var aValue = aCable._deviceData[dataParam.Name];
					string aText = dataParam.StrValue;
					dataParam.InitializeFromParameter(aValue);
					if (!dataParam.IsConst)
					{
						dataParam.StrValue = aText;
					}
				}
			}
			_cableTypeInChange = false;
		}

		protected override void readDataParams(System.Xml.XmlNode attrNode, System.Xml.XmlNode mainNode)
		{
			// The cable type parameter is added before the base reads the other parameters, so it
			// is first in _deviceData.
			var par = new clsParamCableType(mainNode);
			_deviceData.Add(par);
			base.readDataParams(attrNode, mainNode);
		} // readDataParams

		protected override void AddCustomActions()
		{
			// Paired with RemoveCustomActions; both expect the cable type parameter to exist.
			CableType.OnParameterChange += onCableTypeChanged;
		}

		protected override void RemoveCustomActions()
		{
			CableType.OnParameterChange -= onCableTypeChanged;
		}

		#endregion
	}
}
