/*
 * Represents a power supply device built on the shared device base. The XML constructor reads only
 * the redundantMaster flag from DeviceData/PowerSupplyData; every other value is looked up by name
 * in the base parameter set on each access. Each ...Value property turns an absent parameter into
 * 0 instead of null. Quadripole models the supply as a two-port from its AC resistance and
 * inductivity, chained with a terminator when the Terminator parameter is true.
 */
using System;
using System.Xml;
using LORVINOR;

namespace SegPlan.Data
{
	/// <summary>
	/// clsDevPowerSupply class
	///   represents a power supply device
	/// </summary>
	public class clsDevPowerSupply : clsStdDevice
	{
		#region private member variables

		private readonly bool _redundantMaster;
        #endregion

		#region constructors

		/// <summary>
		/// Reached only through GetCopy, so the cast always sees a clsDevPowerSupply.
		/// </summary>
		private clsDevPowerSupply(clsStdDevice srcObj) : base(srcObj)
		{
			_redundantMaster = ((clsDevPowerSupply)srcObj)._redundantMaster;
		}

		/// <summary>
		/// A missing DeviceData, PowerSupplyData or redundantMaster leaves dataNode null, and the
		/// next access throws a NullReferenceException. XmlConvert.ToBoolean accepts true, false, 1
		/// or 0.
		/// </summary>
		public clsDevPowerSupply(XmlNode node) : base(node)
		{
			XmlNode dataNode = _deviceXmlNode.SelectSingleNode("DeviceData");
			dataNode = dataNode.SelectSingleNode("PowerSupplyData");
			dataNode = dataNode.Attributes.GetNamedItem("redundantMaster");
			_redundantMaster = XmlConvert.ToBoolean(dataNode.Value);
		}

		#endregion

		#region public members

		public override enumDeviceType Type
		{
			get
			{
				return enumDeviceType.dtPowerSupply;
			}
		}

		public clsParamDouble MinOuputVoltage
		{
			get
			{
				return GetParameterDouble("MinOuputVoltage");
			}
		}

		/// <summary>
		/// The parameter lookup runs twice here, once for the null test and once for the value; the
		/// other ...Value properties do the same.
		/// </summary>
		public double MinOuputVoltageValue
		{
			get
			{
				if (MinOuputVoltage != null)
					return MinOuputVoltage.ValueScaled;
				return 0d;
			}
		}

		public clsParamDouble MinOuputCurrent
		{
			get
			{
				return GetParameterDouble("MinOuputCurrent");
			}
		}

		public double MinOuputCurrentValue
		{
			get
			{
				if (MinOuputCurrent != null)
					return MinOuputCurrent.ValueScaled;
				return 0d;
			}
		}

		public clsParamBool Terminator
		{
			get
			{
				return GetParameterBool("Terminator");
			}
		}

		public clsParamBool IntegratedMaster
		{
			get
			{
				return GetParameterBool("IntegratedMaster");
			}
		}

		public clsParamDouble SeriesResistance
		{
			get
			{
				return GetParameterDouble("SeriesResistance");
			}
		}

		public double SeriesResistanceValue
		{
			get
			{
				if (SeriesResistance != null)
					return SeriesResistance.ValueScaled;
				return 0d;
			}
		}

		public clsParamDouble VoltageDrop
		{
			get
			{
				return GetParameterDouble("VoltageDrop");
			}
		}

		public double VoltageDropValue
		{
			get
			{
				if (VoltageDrop != null)
					return VoltageDrop.ValueScaled;
				return 0d;
			}
		}

		public bool RedundantMaster
		{
			get
			{
				return _redundantMaster;
			}
		}

		public clsParamDouble HostOutputCurrent
		{
			get
			{
				return GetParameterDouble("HostOutputCurrent");
			}
		}

		public double HostOutputCurrentValue
		{
			get
			{
				if (HostOutputCurrent != null)
					return HostOutputCurrent.ValueScaled;
				return 0d;
			}
		}

		public clsParamDouble HostOutputVoltage
		{
			get
			{
				return GetParameterDouble("HostOutputVoltage");
			}
		}

		public double HostOutputVoltageValue
		{
			get
			{
				if (HostOutputVoltage != null)
					return HostOutputVoltage.ValueScaled;
				return 0d;
			}
		}

		public clsParamDouble HostSeriesResistance
		{
			get
			{
				return GetParameterDouble("HostSeriesResistance");
			}
		}

		public double HostSeriesResistanceValue
		{
			get
			{
				if (HostSeriesResistance != null)
					return HostSeriesResistance.ValueScaled;
				return 0d;
			}
		}

		public override clsStdDevice GetCopy()
		{
			return new clsDevPowerSupply(this);
		}

		/// <summary>
		/// A null or false Terminator returns the supply matrix alone. Otherwise the supply matrix
		/// is multiplied by a terminator matrix built from fixed arguments, with the supply on the
		/// left, since the order of the product matters. AC_Resistance and AC_Inductivity have no
		/// null fallback.
		/// </summary>
		public override CQuadripole Quadripole(ref CFreqParam f, double Temperature)
		{
			LORVINOR.PFMath.CComplexMatrix_2x2 supplyMatrix = CQuadripole.QuadPowerSupply(ref f, GetParameterDouble("AC_Resistance").ValueScaled, GetParameterDouble("AC_Inductivity").ValueScaled).A;
			if (Terminator == null)
				return new CQuadripole(ref f, supplyMatrix);
			if (! Terminator.Value)
				return new CQuadripole(ref f, supplyMatrix);
			LORVINOR.PFMath.CComplexMatrix_2x2 terminatorMatrix = CQuadripole.QuadTerminator(ref f, 100d, 1e-06).A;
			return new CQuadripole(ref f, supplyMatrix * terminatorMatrix);
		}

		#endregion
    }
}
