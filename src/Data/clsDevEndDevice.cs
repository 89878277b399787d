/*
 * A field-device type built on clsStdDevice. It reports dtEndDevice, exposes its parameters by
 * name as typed properties, and builds its frequency quadripole from the AC_Resistance parameter.
 * Copies are made through GetCopy, which calls the private copy constructor so that the copy keeps
 * this runtime type.
 */
#region using directives

using System;
using global::System.Xml;

using LORVINOR;
using LORVINOR.PFMath;

#endregion

namespace SegPlan.Data
{
	/// <summary>
	/// Field instrument class.
	/// </summary>
	public class clsDevEndDevice : clsStdDevice
	{
        #region c'tors + d'tor

		private clsDevEndDevice(clsStdDevice srcObj) : base(srcObj) {}

		public clsDevEndDevice(XmlNode node) : base(node) {}

        #endregion c'tors + d'tor

        #region public properties

		/// <summary>
		/// Opcode property.<br></br>
		/// </summary>
		/// <returns>The Opcode of the device - in this case 'dtEndDevice'</returns>
		public override enumDeviceType Type
		{
			get { return enumDeviceType.dtEndDevice; }
		}

		public clsParamDouble InputCurrent
		{
			get {return this.GetParameterDouble("InputCurrent");}
		}

		public clsParamDouble MinInputVoltage
		{
			get {return this.GetParameterDouble("MinInputVoltage");}
		}

		public double MinInputVoltageValue
		{
			// Returns 0 when the parameter is absent, so callers cannot tell a missing parameter
			// from a real zero. MinACVoltageValue follows the same rule.
			get {return this.MinInputVoltage != null ? this.MinInputVoltage.ValueScaled : 0;}
		}

		public clsParamDouble MinACVoltage
		{
			get {return this.GetParameterDouble("MinACVoltage");}
		}

        // Get the RMS-Value of the AC input voltage
		public double MinACVoltageValue
		{
			get {return this.MinACVoltage != null ? this.MinACVoltage.ValueScaled : 0;}
		}

		public clsParamBool OwnPowerSupply
		{
			get {return this.GetParameterBool("OwnPowerSupply");}
		}


		#endregion public properties

		#region Public Methoden
		public override clsStdDevice GetCopy()
		{
			return new clsDevEndDevice(this);
		}

		// Quadripol = Widerstandsmatrix
		public override CQuadripole Quadripole(ref CFreqParam f, double Temperature)
		{
			// Requires an AC_Resistance parameter of type clsParamDouble. Unlike the ...Value
			// properties, there is no 0 fallback here.
			return CQuadripole.QuadEndDevice( ref f, 
				(this.GetParameter("AC_Resistance") as clsParamDouble).ValueScaled);
		}
		#endregion

	}
} // end of namespace
