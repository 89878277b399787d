#region using directives

using System;
using global::System.Xml;

using LORVINOR;
using LORVINOR.PFMath;

#endregion

namespace SegPlan.Data
{
	/// <summary>
	/// Summary description for clsDevFieldBusBarrier.
	/// </summary>
	public class clsDevFieldBusBarrier : clsStdDevice
	{
        #region c'tors + d'tor

		/// <summary>
		/// Used only by GetCopy; the copy is made by the clsStdDevice base constructor.
		/// </summary>
		private clsDevFieldBusBarrier(clsStdDevice srcObj) : base(srcObj) {}

		public clsDevFieldBusBarrier(XmlNode node) : base(node) {}

        #endregion c'tors + d'tor

        #region public properties

		/// <summary>
		/// Opcode property.<br></br>
		/// </summary>
		/// <returns>The Opcode of the device - in this case 'dtFieldBusBarrier'</returns>
		public override enumDeviceType Type
		{
			get { return enumDeviceType.dtFieldBusBarrier; }
		}

		public clsParamLong NumberOfSpurs
		{
			get {return this.GetParameterLong("NumberOfSpurs");}
		}

		public clsParamDouble MinInputVoltage
		{
			get {return this.GetParameterDouble("MinInputVoltage");}
		}

		public double MinInputVoltageValue
		{
			// A missing parameter gives 0, not an error; the other Value properties below follow
			// the same rule.
			get {return (this.MinInputVoltage != null ? this.MinInputVoltage.ValueScaled : 0);}
		}

        /// <summary>
        /// Get the mininmum input current as function with one parameter - the input voltage
        /// at the primary input of the block
        /// </summary>
		public clsParamFktCoeff MinInputCurrentFkt
		{
			// Null when the parameter is missing or is not a coefficient function.
			get {return(this.GetParameter("MinInputCurrentFkt") as clsParamFktCoeff);}
		}

		public clsParamBool Terminator
		{
            get {return this.GetParameterBool("Terminator");}
		}

		public clsParamDouble MaxSpurCurrent
		{
			get {return this.GetParameterDouble("MaxSpurCurrent");}
		}

		public double MaxSpurCurrentValue
		{
			get {return(this.MaxSpurCurrent != null ? this.MaxSpurCurrent.ValueScaled : 0);}
		}

		public clsParamDouble MaxSpurVoltage
		{
			get {return this.GetParameterDouble("MaxSpurVoltage");}
		}

        /// <summary>
        /// Get the max spur output voltage (Uausg . Spur: 'A')
        /// </summary>
		public double MaxSpurVoltageValue
		{
			get {return(this.MaxSpurVoltage != null ? this.MaxSpurVoltage.ValueScaled : 0);}
		}

		public clsParamDouble SpurSeriesResistance
        {
            get { return this.GetParameterDouble("SpurSeriesResistance"); }
		}

        /// <summary>
        /// Get the spur series resistance ( Rlspur [Ohm] )
        /// </summary>
		public double SpurSeriesResistanceValue
		{
			get {return(this.SpurSeriesResistance != null ? this.SpurSeriesResistance.ValueScaled : 0);}
		}

		#endregion public properties

		#region public methods

   		public override clsStdDevice GetCopy()
		{
			return new clsDevFieldBusBarrier(this);
		}
            
		public override CQuadripole Quadripole(ref CFreqParam f, double Temperature)
		{
            // compute the simple branch
            // e.g. lenght of spur * resistance, capacity and inductivity of cable

            // einfuegen eines Einganslines mit RLC-Werten des
            // Kabels

            // init quadripol branch
			CComplexMatrix_2x2 quadBranch = CQuadripole.QuadFiba(
                ref f, 
                this.GetParameterDouble("AC_Resistance").ValueScaled, 
                this.GetParameterDouble("AC_Inductivity").ValueScaled, 
                this.GetParameterDouble("AC_Capacity").ValueScaled).A;

            // plus -> if the barrier has a terminator
            if (this.Terminator != null && this.Terminator.Value)
            {
                // a Terminator with 100 Ohm and 1uF (see PA_Profile) 
                CComplexMatrix_2x2 terminator = 
                    CQuadripole.QuadTerminator(ref f, 100, 0.000001).A;

                // compute the matrix here
                return new CQuadripole(ref f, quadBranch * terminator);
            }
            else
                return new CQuadripole(ref f, quadBranch);
		}

		#endregion public methods
	}
} // end of namespace
