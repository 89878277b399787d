/*
 * A 2x2 matrix of CComplex values kept in a two-dimensional array and exposed as A11 to A22. It
 * offers element-wise addition and subtraction, matrix and scalar products, non-negative integer
 * powers, and element comparison through == and !=.
 */
using System;

namespace LORVINOR.PFMath
{
	#region Class CComplexMatrix_2x2
	/// <summary>
	/// 2x2 matrix containing complex number.
	/// </summary>
	public class CComplexMatrix_2x2
	{
		private readonly CComplex[,] _A = new CComplex[2, 2];

		#region Construction
		/// <summary>
		/// Constructor
		/// </summary>
		public CComplexMatrix_2x2()
		{
			// Assigning 0.0 depends on a conversion from double to CComplex, so every element
			// starts at zero.
			A11= 0.0;
			A12= 0.0;
			A21= 0.0;
			A22= 0.0;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="o">Is copied.</param>
		public CComplexMatrix_2x2(CComplexMatrix_2x2 o)
		{
			// Elements are assigned into this instance's own array, so later assignments to o's
			// elements do not reach this matrix.
			A11= o.A11;
			A21= o.A21;
			A12= o.A12;
			A22= o.A22;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="c11">Matrix element a11</param>
		/// <param name="c12">Matrix element a12</param>
		/// <param name="c21">Matrix element a21</param>
		/// <param name="c22">Matrix element a22</param>
		public CComplexMatrix_2x2(CComplex c11, CComplex c12, CComplex c21, CComplex c22)
		{
			A11= c11;
			A12= c12;
			A21= c21;
			A22= c22;
		}
		#endregion

		#region Static methods and properties
		#region Properties
		public static CComplexMatrix_2x2 UnitMatrix
		{
			get
			{
				// A new instance is built on each get, so callers may modify the result.
				return new CComplexMatrix_2x2(new CComplex(1,0),new CComplex(0,0),new CComplex(0,0),new CComplex(1,0));
			}
		}

		public static CComplexMatrix_2x2 ZeroMatrix
		{
			get
			{
				return new CComplexMatrix_2x2(new CComplex(0,0),new CComplex(0,0),new CComplex(0,0),new CComplex(0,0));
			}
		}
		#endregion

		#region Operators
		public static CComplexMatrix_2x2 operator + (CComplexMatrix_2x2 a, CComplexMatrix_2x2 b)
		{
			CComplexMatrix_2x2 ret= new CComplexMatrix_2x2();
			ret.A11= a.A11 + b.A11;
			ret.A12= a.A12 + b.A12;
			ret.A21= a.A21 + b.A21;
			ret.A22= a.A22 + b.A22;
			return ret;
		}

		public static CComplexMatrix_2x2 operator - (CComplexMatrix_2x2 a, CComplexMatrix_2x2 b)
		{
			CComplexMatrix_2x2 ret= new CComplexMatrix_2x2();
			ret.A11= a.A11 - b.A11;
			ret.A12= a.A12 - b.A12;
			ret.A21= a.A21 - b.A21;
			ret.A22= a.A22 - b.A22;
			return ret;
		}

		public static CComplexMatrix_2x2 operator * (CComplexMatrix_2x2 a, CComplexMatrix_2x2 b)
		{
			CComplexMatrix_2x2 ret= new CComplexMatrix_2x2();
			// Row-by-column product: a = [[1,2],[3,4]] and b = [[5,6],[7,8]] give A11 = 1·5+2·7 =
			// 19, A12 = 22, A21 = 43 and A22 = 50.
			ret.A11= a.A11 * b.A11 + a.A12 * b.A21;
			ret.A12= a.A11 * b.A12 + a.A12 * b.A22;
			ret.A21= a.A21 * b.A11 + a.A22 * b.A21;
			ret.A22= a.A21 * b.A12 + a.A22 * b.A22;
			return ret;
		}
		
		public static CComplexMatrix_2x2 operator * (double a, CComplexMatrix_2x2 b)
		{
			CComplexMatrix_2x2 ret= new CComplexMatrix_2x2();
			ret.A11= a * b.A11;
			ret.A12= a * b.A12;
			ret.A21= a * b.A21;
			ret.A22= a * b.A22;
			return ret;
		}
		
		public static bool operator == (CComplexMatrix_2x2 a, CComplexMatrix_2x2 b)
		{
			// Two nulls compare equal and a single null compares unequal; the casts to object keep
			// this from calling the operator recursively.
			if ((object)a == null || (object)b == null) return (object)a == (object)b;
			return ( (a.A11 == b.A11) && (a.A12 == b.A12) && (a.A21 == b.A21) && (a.A22 == b.A22) );
		}

		public static bool operator != (CComplexMatrix_2x2 a, CComplexMatrix_2x2 b)
		{
			if ((object)a == null || (object)b == null) return (object)a != (object)b;
			return ( (a.A11 != b.A11) | (a.A12 != b.A12) | (a.A21 != b.A21) | (a.A22 != b.A22) );
		}

		/// <summary>
		/// Equals and GetHashCode keep the base object behaviour, while == compares elements.
		/// </summary>
		public override bool Equals(object o)
		{
			return base.Equals (o);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
		
		public static CComplexMatrix_2x2 Pow(CComplexMatrix_2x2 a, int pow)
		{
			// A power of 0 yields the identity matrix, even for a zero matrix; negative powers
			// throw.
			if (pow == 0)
				return CComplexMatrix_2x2.UnitMatrix;
			else if (pow < 0)
				throw new System.ArgumentException("Pow must be a positive number.");
			else
			{
				CComplexMatrix_2x2 p = new CComplexMatrix_2x2(a);
				// Uses pow-1 multiplications: pow 3 computes a·a·a in two steps, and p starts as a
				// copy so that a is not changed.
				for (int i = 1;i < pow;i++)
					p *= a;
				return p;
			}
		}
		#endregion
		#endregion

		#region Instance variables and properties
		/// <summary>
		/// Get returns this same instance; set copies the four elements of value into this matrix,
		/// so after m.A = n the two matrices stay separate.
		/// </summary>
		public CComplexMatrix_2x2 A
		{
			get
			{
				return this;
			}
			set
			{
                _A[0, 0] = value.A11;
                _A[0, 1] = value.A12;
                _A[1, 0] = value.A21;
                _A[1, 1] = value.A22;
			}
		}

		public CComplex A11
		{
			get
			{
				return _A[0,0];
			}
			set
			{
				_A[0,0]= value;
			}
		}
		
		public CComplex A12
		{
			get
			{
				return _A[0,1];
			}
			set
			{
				_A[0,1]= value;
			}
		}

		public CComplex A21
		{
			get
			{
				return _A[1,0];
			}
			set
			{
				_A[1,0]= value;
			}
		}
		
		public CComplex A22
		{
			get
			{
				return _A[1,1];
			}
			set
			{
				_A[1,1]= value;
			}
		}

		#endregion

	}
	#endregion
}
