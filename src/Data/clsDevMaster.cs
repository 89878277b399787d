/*
 * Represents a master power-supply device built from its catalog XML node. The constructor reads
 * the boolean "redundant" attribute from DeviceData/MasterData. Parameters are looked up by name
 * through the base class, and the value properties fall back to 0.0 or false when a parameter is
 * absent. GetCopy clones through the private constructor, which also carries the redundant flag.
 */
using System;
using System.Xml;
using LORVINOR;

namespace SegPlan.Data
{
	public class clsDevMaster : clsStdDevice
	{
		bool _redundant;
		#region constructor/destructor
		private clsDevMaster(clsStdDevice srcObj) : base(srcObj)
		{
			// The cast holds because this constructor is only reached from GetCopy, which passes
			// the instance itself.
			_redundant = ((clsDevMaster)srcObj)._redundant;
		}
		#endregion
		#region constructor/destructor
		public clsDevMaster(XmlNode node) : base(node)
		{
			// attribut "redundant" für diese Spannungsversorgung auslesen.
			XmlNode devData  = _deviceXmlNode.SelectSingleNode("DeviceData");
			// A missing DeviceData, MasterData or "redundant" entry makes the following lines
			// throw. XmlConvert.ToBoolean accepts only "true", "false", "1" or "0".
			XmlNode _nodeMstrData = devData.SelectSingleNode("MasterData");
			XmlNode nodeRed = _nodeMstrData.Attributes.GetNamedItem("redundant");
			_redundant = System.Xml.XmlConvert.ToBoolean(nodeRed.Value);
		}
		#endregion
		#region properties
		public override enumDeviceType Type
		{
			get { return enumDeviceType.dtMaster; }
		}
		public clsParamDouble MinInputVoltage
		{
			get
			{
				return GetParameterDouble("MinInputVoltage");
			}
		}
		public double MinInputVoltageValue
		{
			get
			{
				if (MinInputVoltage != null)	
					return MinInputVoltage.ValueScaled;
				return 0.0;
			}
		}
		public clsParamDouble InputCurrent
		{
			get
			{
				return GetParameterDouble("InputCurrent");
			}
		}
		public double InputCurrentValue
		{
			get
			{
				if (InputCurrent != null)	
					return InputCurrent.ValueScaled;
				return 0.0;
			}
		}
		public double InputCurrentMax
		{
			get
			{
				if (InputCurrent != null)	
					return InputCurrent.MaxScaled;
				return 0.0;
			}
		}
		public clsParamBool RedundantConnection
		{
			get
			{
				return GetParameterBool("RedundantConnection");
			}
		}
		public bool RedundantConnectionFlag
		{
			get
			{
				// Short-circuit evaluation keeps a missing parameter from being dereferenced and
				// reports it as false.
				return ((RedundantConnection != null) && RedundantConnection.Value);
			}
		}
		/// <summary>
		/// Comes from the XML attribute read at construction, independent of the
		/// RedundantConnection parameter.
		/// </summary>
		public bool Redundant
		{
			get { return _redundant; }
		}
		#endregion
		#region public Methods
		public override clsStdDevice GetCopy()
		{
			return new clsDevMaster(this);
		}

		public override LORVINOR.CQuadripole Quadripole( ref LORVINOR.CFreqParam f, double Temperature )
		{
			// Temperature is not used. The model depends only on the scaled AC_Resistance
			// parameter.
			return CQuadripole.QuadMaster( ref f, GetParameterDouble("AC_Resistance").ValueScaled );
		}

		#endregion
	}
}
