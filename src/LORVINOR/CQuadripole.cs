/*
 * Models two-port networks as 2x2 complex chain matrices, each tied to a shared CFreqParam. The
 * static factories turn component values into shunt-element or cable-section matrices using Omega
 * at the time of the call, so a later frequency change requires rebuilding them. Pow cascades
 * identical sections in place. The calc_ methods use the convention u1 = A11·u2 − A12·i2 and i1 =
 * A21·u2 − A22·i2, with i2 counted into port 2, so a load gives u2 = −ZL·i2.
 */
using LORVINOR.PFMath;
using System;

namespace LORVINOR
{
    public class CQuadripole : CComplexMatrix_2x2
    {
        protected CFreqParam _freq = null;


        public CQuadripole(ref CFreqParam freq, CComplexMatrix_2x2 mat)
        {
            // The CFreqParam object is shared by reference, so every quadripole built from it sees
            // the same frequency.
            this._freq = freq;
            A = mat;
        }

        // Property and variable access

        public CFreqParam Freq
        {
            get { return _freq; }
            set { _freq = value; }
        }

        public double omega
        {
            get { return 2.0 * System.Math.PI * _freq.Freq; }
            // Setting omega changes the shared frequency and fires its change event for every
            // subscriber, not just this object.
            set { _freq.Freq = value / (2.0 * System.Math.PI); }
        }

        /// <summary>
        /// Operates on this object
        /// </summary>
        public CQuadripole Pow(int i)
        {
            // Replaces this object's matrix and returns this, so calls can be chained.
            A = CComplexMatrix_2x2.Pow(A, i);
            return this;
        }

        /// <summary>
        /// Input impedance. Assumes that the next stage does not load the circuit.
        /// </summary>
        public CComplex calc_zin()
        {
            // Use the A-matrix of the system. 
            return A11 / A21;
        }

        /// <summary>
        /// Input impedance with given A-matrix and ZL
        /// </summary>
        public CComplex calc_zin_given_ZL(CComplex ZL)
        {
            // Derived from u2 = −ZL·i2: u1 = −(A11·ZL + A12)·i2 and i1 = −(A21·ZL + A22)·i2, and
            // their ratio gives this result; calc_zin above is its limit as ZL grows without
            // bound.
            return ((A11 * ZL) + A12) / ((A21 * ZL) + A22);
        }

        /// <summary>
        ///  Given A, ZL and u1 calculate u2
        /// </summary>
        public CComplex calc_u2_given_u1_ZL(CComplex u1, CComplex ZL)
        {
            // The same relations give u2/u1 = ZL / (A11·ZL + A12); calc_u1_given_u2_ZL is its
            // inverse.
            return u1 * ZL / (A12 + (A11 * ZL));
        }

        /// <summary>
        /// Given A, ZL and u2 calculate u1
        /// </summary>
        public CComplex calc_u1_given_u2_ZL(CComplex u2, CComplex ZL)
        {
            return u2 * (A12 + (A11 * ZL)) / ZL;
        }

        /// <summary>
        /// Given A, ZL and i2 calculate i1
        /// </summary>
        public CComplex calc_i1_given_i2_ZL(CComplex i2, CComplex ZL)
        {
            // The leading −1 follows from i2 being counted into port 2, while the load current
            // flows out of it.
            return ((new CComplex(-1.0, 0.0)) * ((A21 * ZL) + A22) * i2);
        }

        /// <summary>
        /// Given A, ZL and i1 calculate i2
        /// </summary>
        public CComplex calc_i2_given_i1_ZL(CComplex i1, CComplex ZL)
        {
            return ((CComplex)(-1.0) * i1 / ((A21 * ZL) + A22));
        }

        /// <summary>
        /// Given two-port parameters and u2 and i2, calculate u1
        /// </summary>
        public CComplex calc_u1_given_u2_i2(CComplex u2, CComplex i2)
        {
            return ((A11 * u2) - (A12 * i2));
        }

        /// <summary>
        /// Given two-port parameters and u2 and i2, calculate i1
        /// </summary>
        public CComplex calc_i1_given_u2_i2(CComplex u2, CComplex i2)
        {
            return ((A21 * u2) - (A22 * i2));
        }

        // Quadrupoles

        public static CQuadripole QuadFiba(ref CFreqParam f, double R, double L, double C)
        {
            CComplex ZR = (CComplex)R;
            // Each factory of the form [[1,0],[Y,1]] places a shunt admittance Y across the line;
            // here Y is 1/R + 1/(jωL) + jωC.
            CComplex ZL = new CComplex(0.0, f.Omega * L);
            CComplex ZC = new CComplex(0.0, f.Omega * C);

            CComplex Y = ((CComplex)1.0 / ZR + (CComplex)1.0 / ZL + ZC);

            return new CQuadripole(ref f, new CComplexMatrix_2x2((CComplex)1.0, (CComplex)0.0,
                Y, (CComplex)1.0));
        }

        public static CQuadripole QuadCable(ref CFreqParam f, double len, double R, double L, double C)
        {
            CComplex ZR = (CComplex)(R / 1000.0);
            CComplex ZL = new CComplex(0.0, f.Omega * L / 1000.0);
            // YC is 1/(jω·C/2000), the impedance of a capacitance C/2000; the matrix below is a
            // symmetric pi section with series impedance z between two shunt branches of impedance
            // y.
            CComplex YC = (CComplex)1.0 / new CComplex(0.0, f.Omega * C / 2000.0);

            CComplex z = ZR + ZL;
            CComplex y = YC;

            CQuadripole quad = new CQuadripole(ref f,
                new CComplexMatrix_2x2((y + z) / y, z,
                (y + y + z) / (y * y), (y + z) / y));

            // Cascades one section per whole unit of len; the fraction is truncated, so 250.7
            // gives 250 sections.
            quad.Pow((int)(len));

            return quad;
        }

        public static CQuadripole QuadEndDevice(ref CFreqParam f, double R)
        {
            // Shunt conductance 1/R; R = 0 makes the division give infinity.
            CComplex YR = (CComplex)(1.0 / R);
            return new CQuadripole(ref f, new CComplexMatrix_2x2(
                (CComplex)1.0, (CComplex)0.0,
                YR, (CComplex)1.0));
        }

        public static CQuadripole QuadMaster(ref CFreqParam f, double R)
        {
            return new CQuadripole(ref f,
                    new CComplexMatrix_2x2((CComplex)1.0, (CComplex)0.0,
                    (CComplex)(1.0 / R), (CComplex)1.0));
        }

        public static CQuadripole QuadPowerSupply(ref CFreqParam f,
            double R, double L)
        {
            // Shunt branch of R in series with jωL, entered as its admittance 1/Z.
            CComplex ZL = new CComplex(0.0, f.Omega * L);

            CComplex Z = (CComplex)R + ZL;

            return new CQuadripole(ref f,
                new CComplexMatrix_2x2((CComplex)1.0, (CComplex)0.0,
                (CComplex)1.0 / Z, (CComplex)1.0));
        }

        public static CQuadripole QuadSegmentProtector(ref CFreqParam f,
            double R, double C)
        {
            CComplex ZC = new CComplex(0.0, f.Omega * C);
            // Despite its name, Z here is the admittance 1/R + jωC and is placed directly in the
            // shunt position.
            CComplex Z = (CComplex)(1.0 / R) + ZC;

            return new CQuadripole(ref f,
                new CComplexMatrix_2x2((CComplex)1.0, (CComplex)0.0,
                Z, (CComplex)1.0));
        }

        public static CQuadripole QuadSurgeProtector(ref CFreqParam f,
            double R, double C)
        {
            CComplex ZC = new CComplex(0.0, f.Omega * C);
            // Series R and capacitor, with 1/ZC = 1/(jωC), inverted below to give the shunt
            // admittance.
            CComplex Z = (CComplex)R + (CComplex)1.0 / ZC;

            return new CQuadripole(ref f,
                new CComplexMatrix_2x2((CComplex)1.0, (CComplex)0.0,
                (CComplex)1.0 / Z, (CComplex)1.0));
        }

        public static CQuadripole QuadTerminator(ref CFreqParam f,
            double R, double C)
        {
            // ZC = −j/(ωC) is the capacitor's impedance 1/(jωC), so Y matches the series R–C
            // admittance.
            CComplex ZC = new CComplex(0.0, -1.0 / (f.Omega * C));
            CComplex Y = (CComplex)1.0 / ((CComplex)R + ZC);

            return new CQuadripole(ref f,
                new CComplexMatrix_2x2((CComplex)1.0, (CComplex)0.0,
                Y, (CComplex)1.0));
        }

        public static CQuadripole QuadSimple(ref CFreqParam f)
        {
            // A shunt admittance of 1e-100 keeps A21 non-zero, so calc_zin returns 1e100 instead
            // of dividing by zero.
            return new CQuadripole(ref f,
                new CComplexMatrix_2x2((CComplex)1.0, (CComplex)0.0, (CComplex)1e-100, (CComplex)1.0));
        }
    }
}
