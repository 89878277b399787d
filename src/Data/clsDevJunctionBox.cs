/*
 * Models a junction-box device on top of clsStdDevice: each electrical setting is read by name
 * from the device's parameter set, and Quadripole builds the two-port used in network
 * calculations. Parameter properties return the raw parameter object, which may be null, while
 * each companion Value property turns a missing parameter into 0. Instances come either from an
 * XML node or, through GetCopy, from an existing device.
 */
using System;
using System.Xml;

using SegPlan.Data;
using LORVINOR;

namespace SegPlan.Data
{
    public class clsDevJunctionBox : clsStdDevice
    {
        /// <summary>
        /// Used only by GetCopy; the copying is left entirely to the base constructor, since this
        /// class adds no fields of its own.
        /// </summary>
        private clsDevJunctionBox(clsStdDevice srcObj) : base(srcObj) { }

        public clsDevJunctionBox(XmlNode node) : base(node) { }

        /// <summary>
        /// Fixed to dtJunctionBox, so any code that dispatches on enumDeviceType treats every
        /// instance as a junction box.
        /// </summary>
        public override enumDeviceType Type
        {
            get { return enumDeviceType.dtJunctionBox; }
        }

        public clsParamLong NumberOfSpurs
        {
            get
            {
                return GetParameterLong("NumberOfSpurs");
            }
        }
        public clsParamDouble MinInputVoltage
        {
            get
            {
                return GetParameterDouble("MinInputVoltage");
            }
        }
        /// <summary>
        /// Returns the scaled value, or 0 when no MinInputVoltage parameter exists, so a missing
        /// parameter and a genuine zero look the same here; the other Value properties below follow
        /// the same pattern.
        /// </summary>
        public double MinInputVoltageValue
        {
            get
            {
                if (MinInputVoltage != null)
                    return MinInputVoltage.ValueScaled;
                else
                    return 0;
            }
        }

        public clsParamDouble MaxSpurCurrent
        {
            get
            {
                return GetParameterDouble("MaxSpurCurrent");
            }
        }
        public double MaxSpurCurrentValue
        {
            get
            {
                if (MaxSpurCurrent != null)
                    return MaxSpurCurrent.ValueScaled;
                else
                    return 0;
            }
        }

        public clsParamDouble SpurSeriesResistance
        {
            get
            {
                return GetParameterDouble("SpurSeriesResistance");
            }
        }
        public double SpurSeriesResistanceValue
        {
            get
            {
                if (SpurSeriesResistance != null)
                    return SpurSeriesResistance.ValueScaled;
                else
                    return 0;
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
                else
                    return 0;
            }
        }

        public clsParamDouble SpurSumSeriesResistance
        {
            get
            {
                return GetParameterDouble("SpurSumSeriesResistance");
            }
        }
        public double SpurSumSeriesResistanceValue
        {
            get
            {
                if (SpurSumSeriesResistance != null)
                    return SpurSumSeriesResistance.ValueScaled;
                else
                    return 0;
            }
        }

        public clsParamDouble SpurSumVoltageDrop
        {
            get
            {
                return GetParameterDouble("SpurSumVoltageDrop");
            }
        }
        public double SpurSumVoltageDropValue
        {
            get
            {
                if (SpurSumVoltageDrop != null)
                    return SpurSumVoltageDrop.ValueScaled;
                else
                    return 0;
            }
        }

        public clsParamDouble CurrentInternal
        {
            get
            {
                return GetParameterDouble("CurrentInternal");
            }
        }
        public double CurrentInternalValue
        {
            get
            {
                if (CurrentInternal != null)
                    return CurrentInternal.ValueScaled;
                else
                    return 0;
            }
        }

        /// <summary>
        /// Unlike the double parameters this one has no Value wrapper, so callers such as
        /// Quadripole must check for null themselves.
        /// </summary>
        public clsParamBool Terminator
        {
            get { return GetParameterBool("Terminator"); }
        }

        public clsParamBool ProtectWithSAA
        {
            get
            {
                return GetParameterBool("ProtectWithSAA");
            }
        }

        public override clsStdDevice GetCopy()
        {
            return new clsDevJunctionBox(this);
        }

        /// <summary>
        /// Starts from the simple two-port for frequency f; Temperature is not used here. When the
        /// box is flagged as a terminator, a terminator section is chained after the simple one.
        /// </summary>
        public override CQuadripole Quadripole(ref CFreqParam f, double Temperature)
        {
            LORVINOR.PFMath.CComplexMatrix_2x2 A = CQuadripole.QuadSimple(ref f).A;
            // A missing Terminator parameter counts as false and gives the plain section.
            if (Terminator != null && Terminator.Value == true)
            {
                LORVINOR.PFMath.CComplexMatrix_2x2 B = CQuadripole.QuadTerminator(ref f, 100, 1e-6).A;
                // Operand order matters because matrix products do not commute: A * B puts the
                // simple section before the terminator.
                return new CQuadripole(ref f, A * B );
            }
            else
                return new CQuadripole(ref f, A);
        }
    }
}
