/*
 * Terminator device built from a catalog XmlNode or copied through the private constructor. Its
 * quadripole is a terminator model built at the given frequency from the scaled AC_Resistance and
 * AC_Capacity parameters.
 */
using System.Xml;
using System;


namespace SegPlan.Data
{
	/// <summary>
	/// Summary description for clsDevTerminator.
	/// </summary>
	public class clsDevTerminator : clsStdDevice
	{
		private clsDevTerminator(clsStdDevice srcObj):base(srcObj)
		{
		}

		public clsDevTerminator(XmlNode node):base(node)
		{
		}

		
		
		public override enumDeviceType Type
		{
			get { return enumDeviceType.dtTerminator; }
		}


		public override clsStdDevice GetCopy()
		{
			return new clsDevTerminator(this);
		}


		public override LORVINOR.CQuadripole Quadripole(ref LORVINOR.CFreqParam f, double Temperature)
		{
			return LORVINOR.CQuadripole.QuadTerminator(ref f,
				GetParameterDouble("AC_Resistance").ValueScaled,
				GetParameterDouble("AC_Capacity").ValueScaled);
		}
	}
}
