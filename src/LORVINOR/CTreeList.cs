using System.Collections;
using SegPlan.Checker;

namespace LORVINOR
{
	/// <summary>
	///  CTreeList is an ArrayList of CQuadNode objects
	/// </summary>
	public class CTreeList : ArrayList
	{
		/// <summary>
		/// Typed Add so only CQuadNode objects go in through this overload.
		/// </summary>
		public new int Add( CQuadNode value )
        {
            return base.Add(value);
        }
    }
}
