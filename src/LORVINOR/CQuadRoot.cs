/*
 * Root of a quadripole tree, holding the feed values and a flat register of its non-cable members.
 * The root turns a stored output voltage or input current into its own voltages, and each child's
 * U_in reads its parent's U_out, so voltages cascade down the tree. AddChild on any node below
 * calls AddFlatChild here, which keeps Members in step with the tree. Sort builds a separate copy
 * of the tree re-rooted at an end device.
 */
using LORVINOR.PFMath;

namespace LORVINOR
{
	public class CQuadRoot : CQuadNode
	{
		#region frame member

        protected CComplex _i_in;
        /// <summary>
        /// A set _u_out wins over _i_in in both voltage properties.
        /// </summary>
        protected CComplex _u_out;

        protected CTreeList _flatChild;
        
		#endregion

		#region constructor
		public CQuadRoot()
        {
            _root = this;
            _quad = null;
            _flatChild = new CTreeList();
            _flatChild.Add(this);
        }

        public CQuadRoot( CQuadNode src):base(src)
        {
            _root = this;
            _flatChild = new CTreeList();
            _flatChild.Add(this);
        }

        public CQuadRoot( SegPlan.Checker.clsCheckObj chkObj,
                    CQuadripole  quad) : base(chkObj, quad)
        {
            _root = this;
            _flatChild = new CTreeList();
        }

		#endregion

		#region properties

		public CComplex I_in 
		{
            get { return _i_in; }
            set { _i_in = value; }
		}

		/// <summary>
		/// I_in times the input impedance of the quadripole loaded with Z_sub, so this needs _quad
		/// to be set.
		/// </summary>
		public override CComplex U_in
        {
            get
            {
                if (_u_out != null)
                    return _u_out;
                if (_i_in != null)
                    return ((_quad.A11 * Z_sub + _quad.A12) /
                        (_quad.A21 * Z_sub + _quad.A22)) * _i_in;
                
                return null;
            }
        }

		public override CComplex U_out
        {
            get 
            {
                if (_u_out != null)
                    return _u_out;
                // From I_in = A21·U_out + A22·I_out with I_out = U_out/Z_sub; without a quadripole
                // this is U_out = I_in·Z_sub.
                if (_i_in != null)
                    return _quad == null ? _i_in * Z_sub
                        : _i_in * Z_sub / (_quad.A21 * Z_sub + _quad.A22);
                
                return null;
            }
            set { _u_out = value; }
        }

		#endregion

		#region method

		/// <summary>
		/// Paths start at the root's own name: root R, child A and grandchild B give R.A and R.A.B.
		/// </summary>
		public override int AddChild( CQuadNode child )
        {
            _root = this;
            _path = _name;
            return base.AddChild(child);
        }

        public void AddFlatChild(CQuadNode child)
        {
            _flatChild.Add(child);
        }

		public void RemoveFlat( CQuadNode child )
        {
            _flatChild.Remove(child);
        }

		public CTreeList Members
        {
            get { return _flatChild; }
        }

		/// <summary>
		/// Returns null for nodes with children; sortObj also needs a parent, because
		/// Sort_AddParents copies obj.Parent at once.
		/// </summary>
		public CQuadRoot Sort( CQuadNode sortObj )
        {
            if (!sortObj.IsEndDevice)
                return null;

            CQuadRoot newRoot = new CQuadRoot(sortObj);
            Sort_AddParents(newRoot, sortObj);

            return newRoot;
        }
		
		#endregion

		#region Hilfsmethoden

		/// <summary>
		/// Each ancestor's copy hangs under the copy one level nearer sortObj, and that ancestor's
		/// other children go under dest. Recursion stops after the top node has been copied.
		/// </summary>
		private void Sort_AddParents(CQuadNode dest, CQuadNode obj )
        {
            CQuadNode parent = new CQuadNode(obj.Parent);
            dest.AddChild(parent);
            Sort_AddChildren(dest, obj.Parent, obj);
            if (obj.Parent.Parent != null)
                Sort_AddParents(parent, obj.Parent);
        }

        private void Sort_AddChildren( CQuadNode dest, CQuadNode parent, CQuadNode obj)
        {
            foreach (CQuadNode child in parent.Children)
            {
                if (obj != child)
                {
                    // Copies are plain CQuadNode sharing _quad and _chkObj, so a copied cable
                    // reports IsCable false and enters the new flat list.
                    CQuadNode indirectChild = new CQuadNode(child);
                    dest.AddChild((indirectChild));
                    Sort_AddChildren(indirectChild, child, null);
                }
            }
        }

		#endregion
	}
}
