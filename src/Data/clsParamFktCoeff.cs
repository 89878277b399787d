using System;
using System.Xml;
using SegPlan.Data;

namespace SegPlan.Data
{
	/// <summary>
	/// parameter holding a table of polynomial coefficients.
	/// </summary>
	public sealed class clsParamFktCoeff : clsStdParameter
	{
		private const int _serializeVers = 0;
		double[]	_x;
		double[]	_a;
		double[]	_b;
		double[]	_c;
		double[]	_d;
		int			_maxCoeff;

		#region ctor

		private clsParamFktCoeff(clsParamFktCoeff srcObj)
			:base(srcObj)
		{
			_maxCoeff = srcObj._maxCoeff;
			// The arrays are shared with the source rather than copied; this class fills them only
			// in the constructor.
			_x = srcObj._x;
			_a = srcObj._a;
			_b = srcObj._b;
			_c = srcObj._c;
			_d = srcObj._d;
		}//copy ctor

		/// <summary>
		/// ctor
		/// </summary>
		public clsParamFktCoeff(XmlNode node)
			:base(node)
		{
			// Rows are kept in document order. CalculateValue needs at least two rows, with x
			// strictly ascending, so that the search works and no interval has zero width.
			XmlNodeList theNodes = node.SelectNodes("Coefficients");	// Select all nodes and Put them into a List
			_maxCoeff = theNodes.Count;	// and get the number of nodes

			_x = new double[_maxCoeff];
			_a = new double[_maxCoeff];
			_b = new double[_maxCoeff];
			_c = new double[_maxCoeff];
			_d = new double[_maxCoeff];

			int i = 0;	// Loop through the list of nodes.
			foreach (XmlNode oneNode in theNodes)
			{
				// x is divided by 1000 while reading, so an attribute of 250 is held as 0.25, and
				// cSpur must be given in that scale. Every row needs x, a, b, c and d.
				XmlNode tmpNode = oneNode.Attributes.GetNamedItem("x");	// X' value as strength (mm)
				_x[i] = XmlConvert.ToDouble(tmpNode.Value)/1000;

				tmpNode = oneNode.Attributes.GetNamedItem("a");
				_a[i] = XmlConvert.ToDouble(tmpNode.Value);

				tmpNode = oneNode.Attributes.GetNamedItem("b");
				_b[i] = XmlConvert.ToDouble(tmpNode.Value);

				tmpNode = oneNode.Attributes.GetNamedItem("c");
				_c[i] = XmlConvert.ToDouble(tmpNode.Value);

				tmpNode = oneNode.Attributes.GetNamedItem("d");
				_d[i] = XmlConvert.ToDouble(tmpNode.Value);
                i++;
			}//foreach
		}//ctor
		#endregion ctor

		#region overrides
		/// <summary>
		/// gets the type of the parameter.
		/// </summary>
		protected override enumParameterType Type
		{
            get
            {
			    return enumParameterType.ptFktCoeff;
            }
		}

        /// <summary>
        /// check whether the passed string is valid for the parameters type.
        /// </summary>
        /// <param name="txtValue">The string to check</param>
        /// <returns>true, if the string could be interprete as the parameters type</returns>
        public override bool ValidateUserEntry(string txtValue)
        {
            return true;    // no user entry in this case
        }

        /// <summary>
        /// creates a copy of this instance.
        /// </summary>
        /// <returns>the new object of the same type as this instance</returns>
        public override clsStdParameter GetCopy()
        {
            return new clsParamFktCoeff(this);
        }

		public override string XmlValue
		{
			get{ return this.StrValue;}
		}

		/// <summary>
		/// gets or sets the parameters value as a string.
		/// </summary>
		public override string StrValue
		{
			get
			{
				// The table has no string form, and assignments are ignored.
				return string.Empty;
			}
			set
			{
			}
		}

        /// <summary>
        /// initialize from another parameter
        /// </summary>
        /// <param name="param">an other parameter</param>
        /// <returns>true, if the initialization has succeded</returns>
        public override bool InitializeFromParameter(clsStdParameter param)
        {
            if (!base.InitializeFromParameter(param))
                return false;
            clsParamFktCoeff par = param as clsParamFktCoeff;
            if (par == null)
            {
                return false;
            }
            _maxCoeff = par._maxCoeff;
            _x = par._x;
            _a = par._a;
            _b = par._b;
            _c = par._c;
            _d = par._d;
            fireChangedEvents();
            return true;
        }
        #endregion overrides

        /// <summary>
        /// calculates the actual value.
        /// The coefficients are interpolated linearly between the table entries enclosing cSpur.
        /// </summary>
        /// <param name="cSpur">the value the coefficients are interpolated for</param>
        /// <param name="uTrunk">the polynomial variable</param>
        /// <returns>the polynomial result divided by 1000</returns>
        public double CalculateValue(double cSpur, double uTrunk)
		{
            // The search stops at the first x from index 1 that is at least cSpur. Past the table
            // end it uses the last two rows, and below the first x the first two, so values
            // outside the range are extrapolated.
            int last = _maxCoeff - 1;
            int i = 1;
            for (; i < last; i++)
            {
                if (cSpur <= _x[i])
                {
                    break;
                }//if
            }//for i
            int iP = i - 1;
            // For example, x = 0, 0.1, 0.2 and cSpur = 0.15 give i = 2 and iP = 1, and each
            // coefficient is taken halfway between rows 1 and 2.
            double dx = cSpur - _x[iP];
            double a = _a[iP] + ((dx * (_a[i] - _a[iP])) / (_x[i] - _x[iP]));
            double b = _b[iP] + ((dx * (_b[i] - _b[iP])) / (_x[i] - _x[iP]));
            double c = _c[iP] + ((dx * (_c[i] - _c[iP])) / (_x[i] - _x[iP]));
            double d = _d[iP] + ((dx * (_d[i] - _d[iP])) / (_x[i] - _x[iP]));
            // Horner form of a*u^3 + b*u^2 + c*u + d. With a = 1, b = c = d = 0 and uTrunk = 2 it
            // yields 8, which is returned as 0.008.
            double m = ((((a * uTrunk) + b) * uTrunk) + c) * uTrunk + d;
            return m / 1000;
		}

        #region ISerialize members
        /// <summary>
        /// use other serialization.
        /// Only the version is written or read.
        /// </summary>
        /// <param name="bWrite">true to write, false to read</param>
        /// <param name="xDoc">the xml document</param>
        /// <param name="XElement">the element holding the attributes</param>
        /// <returns>always true</returns>
        public override bool XMLSerialize(bool bWrite, XmlDocument xDoc, XmlElement XElement)
        {
            // Only the version is stored; the coefficients come from the XML node the parameter is
            // built from.
            int version = _serializeVers;
            clsSerialize.SerializeAttribute(bWrite, xDoc, XElement, "Ver", ref version);
            return true;
        }//clsParamFktCoeff::Serialize
        #endregion ISerialize members
    }//class clsParamFktCoeff
}//namespace SegPlan.Data
