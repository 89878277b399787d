/*
 * Device kind reported as dtLPBarrier. Its series resistance and voltage drop come from its
 * DeviceData parameters, and its quadripole is built as a surge protector from the AC_Resistance
 * and AC_Capacity parameters; copies are made through the base copy constructor.
 */
using System;
using System.Xml;

namespace SegPlan.Data
{
    public class clsDevLPBarrier : clsStdDevice
    {
        private clsDevLPBarrier(clsStdDevice srcObj)
            : base(srcObj)
        {
        }

        public clsDevLPBarrier(XmlNode node) : base(node)
        {
        }


        #region Overrides of clsStdDevice

        public override enumDeviceType Type
        {
            get { return enumDeviceType.dtLPBarrier; }
        }
        /// <summary>
        /// Последовательное сопротивление для схемы замещения устройства
        /// </summary>
        public clsParamDouble SeriesResistance
        {
            get { return GetParameterDouble("SeriesResistance"); }
        }

        public double SeriesResistanceValue
        {
            // Falls back to 0 when DeviceData has no parameter named SeriesResistance or that
            // parameter is not a clsParamDouble; VoltageDropValue below does the same.
            get { return SeriesResistance != null ? SeriesResistance.ValueScaled : 0; }
        }

        public clsParamDouble VoltageDrop
        {
            get { return GetParameterDouble("VoltageDrop"); }
        }

        public double VoltageDropValue
        {
            get { return VoltageDrop != null ? VoltageDrop.ValueScaled : 0; }
        }

        public override clsStdDevice GetCopy()
        {
            // Goes through the private constructor so that the base copy constructor rebuilds the
            // parameter collections and event hooks for the new instance.
            return new clsDevLPBarrier(this);
        }

        public override LORVINOR.CQuadripole Quadripole(ref LORVINOR.CFreqParam f, double Temperature)
        {
            return LORVINOR.CQuadripole.QuadSurgeProtector(ref f, GetParameterDouble("AC_Resistance").ValueScaled,
                                                     GetParameterDouble("AC_Capacity").ValueScaled);
        }
        #endregion

    }
}
