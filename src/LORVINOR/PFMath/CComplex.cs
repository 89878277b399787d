/*
 * Represents a complex number as a mutable pair of doubles, with arithmetic operators, integer
 * powers, inversion, magnitude, angle and a NaN value. Every operator builds a new instance from
 * the Real and Img properties and leaves its operands unchanged. The implicit conversion from
 * double lets real numbers mix with complex ones in expressions. Equality compares both parts
 * exactly, and two nulls count as equal.
 */
using System;

namespace LORVINOR.PFMath
{
    #region Operators and Functions 

            public class CComplex
                {
                        protected double m_real;
                        protected double m_img;

                        public CComplex()
                                {
                                        m_real = 0;
                                        m_img  = 0;
                                }

                        public CComplex(double real, double img)
                                {
                                        m_real = real;
                                        m_img  = img;
                                }

                        /// <summary>
                        /// Copies both parts, so later changes through Real or Img on either
                        /// instance do not reach the other.
                        /// </summary>
                        public CComplex(CComplex a)
                                {
                                        m_real = a.m_real;
                                        m_img  = a.m_img;
                                }

                        public CComplex(double a)
                                {
                                        m_real = a;
                                        m_img = 0;
                                }
        
                        // simple operators + , - ,  , / all with Complex types
                        public static implicit operator CComplex( double a )
                                {
                                        return new CComplex(a,0);
                                }

                        public static CComplex operator+(CComplex a, CComplex b)
                                {
                                        double r = a.Real + b.Real;
                                        double i = a.Img + b.Img;
                                        return new CComplex(r,i);
                                }

                        public static CComplex operator-(CComplex a, CComplex b)
                                {
                                        double r = a.Real - b.Real;
                                        double i = a.Img - b.Img;
                                        return new CComplex(r,i);
                                }

                        /// <summary>
                        /// (a+bi)(c+di) = (ac-bd) + (ad+bc)i; for example, (1+2i)(3+4i) gives
                        /// -5+10i.
                        /// </summary>
                        public static CComplex operator*(CComplex a, CComplex b)
                                {
                                        double r = a.Real*b.Real - a.Img*b.Img;
                                        double i = a.Real*b.Img  + b.Real*a.Img;
                                        return new CComplex(r,i);
                                }

                        /// <summary>
                        /// Repeated multiplication: pow 3 multiplies the copy of a by a twice, and
                        /// pow 0 returns 1 without reading a.
                        /// </summary>
                        public static CComplex Pow( CComplex a, int pow)
                                {
                                        if( pow == 0 )
                                                return new CComplex(1,0);
                                        CComplex res = new CComplex(a);
                                        for( int i = 1; i < pow; i++)
                                                res *= a;
                                        return res;
                                }
                                                        
                        /// <summary>
                        /// Multiplies by the conjugate of b and divides by |b|²: (1+2i)/(3+4i)
                        /// gives (3+8)/25 + (6-4)/25 i, that is 0.44+0.08i. When b is zero, double
                        /// division gives infinite or NaN parts instead of throwing.
                        /// </summary>
                        public static CComplex operator/(CComplex a, CComplex b)
                                {
                                        double r = (a.Real*b.Real + a.Img*b.Img)/(b.Real*b.Real+b.Img*b.Img);
                                        double i = (b.Real*a.Img - a.Real*b.Img)/(b.Real*b.Real+b.Img*b.Img);
                                        return new CComplex(r,i);
                                }

                        
                        public static bool operator==(CComplex a, CComplex b)
                                {
                                        // Casts to object so the null checks compare references
                                        // rather than calling this operator again.
                                        if( (object)a == null && (object)b == null)
                                                return true;
                                        if( (object)a == null || (object)b == null )
                                                return false;
                                        // Compares the doubles exactly, so values that differ only
                                        // by rounding are unequal, and any NaN part makes the
                                        // result false.
                                        return (a.Img == b.Img && a.Real == b.Real);
                                }

                        public override bool Equals(object o)
                                {
                                        return base.Equals(o);
                                }

                        public override int GetHashCode()
                                {
                                        return base.GetHashCode();
                                }

                        public static bool operator!=(CComplex a, CComplex b) 
                                {
                                        return !(a == b);
                                }
                        
                        /// <summary>
                        /// For example, 1/(3+4i) gives 3/25 - 4/25 i, that is 0.12-0.16i.
                        /// </summary>
                        public static CComplex Inv( CComplex a)
                                {
                                        return new CComplex( 1, 0 ) / a ;
                                }

                        public static double Abs(CComplex a)
                                {
                                        return Math.Sqrt(a.Real*a.Real + a.Img*a.Img);
                                }

                        /// <summary>
                        /// Math.Atan2 gives radians from -π to π and handles every quadrant and a
                        /// zero real part: i gives π/2 and -1 gives π.
                        /// </summary>
                        public static double Arg(CComplex a)
                                {
                                        return  Math.Atan2( a.Img, a.Real );
                                }
                
                       public double Img
                                {
                                        get { return m_img;}  
                                        set { m_img = value;}
                                }

                        public double Real
                                {
                                        get{ return m_real;}  
                                        set{ m_real = value;}
                                }

                        /// <summary>
                        /// Gives the same results as the static Abs and Arg, as instance
                        /// properties.
                        /// </summary>
                        public double Modul
                                {
                                        get { return Math.Sqrt(m_real*m_real + m_img*m_img); }
                                }

                        public double Phase
                                {
                                        get { return Math.Atan2( m_img , m_real ); }
                                }

						/// <summary>
						/// Builds a new instance on each access; because == is false whenever a
						/// part is NaN, test with IsNaN instead of comparing to this value.
						/// </summary>
						public static CComplex NaN
						{
							get { return new CComplex( double.NaN , double.NaN ); }
						}

                        public static bool IsNaN( CComplex a )
						{
							return double.IsNaN( a.Real ) || double.IsNaN( a.Img );
						}


                };


    #endregion   
}
