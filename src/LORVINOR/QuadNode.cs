/*
 * Builds a tree of quadripoles and computes impedances and voltages on it. Impedances flow upward:
 * Z_ers of a node loads its quadripole with Z_sub, the parallel combination of its children's
 * Z_ers. Voltages flow downward: U_in reads the parent's U_out, which the root feeds. AddChild and
 * Remove keep parent, root, path and the root's flat member list in step, and cable nodes stay out
 * of that list.
 */
using System;

using SegPlan.Data;
using LORVINOR.PFMath;
using SegPlan.Document;
using SegPlan.Checker;

namespace LORVINOR
{
	public class CQuadNode 
	{
		#region frame member

		// child List
		protected CTreeList _children;

		// parent
		protected CQuadNode _parent;

		// root
		protected CQuadRoot _root;

		// quadripole
		protected CQuadripole _quad;

		// node name
		protected string _name;

		// node path
		protected string _path;
		
		// check node
		protected clsCheckObj _chkObj;

		#endregion frame member

		#region constructor
		
		public CQuadNode()
		{
			_children = new CTreeList();
			_parent = null;
			_root = null;
			_quad = null;
			_name = "";
            _chkObj = null;
		}

		/// <summary>
		/// Only quadripole, check object and name are copied; parent, root, children and path start
		/// empty, so the copy must be linked with AddChild.
		/// </summary>
		public CQuadNode( CQuadNode src )
		{
			_children = new CTreeList();
			_quad = src._quad;
			_parent = null;
			_root = null;
			_chkObj = src._chkObj;
			_name = src._name;
		}

		public CQuadNode( clsCheckObj chkObj,
			CQuadripole quad)
		{
			_children = new CTreeList();
			_quad = quad;
			_parent = null;
			_root = null;
			_quad = quad;
			_name = chkObj.Key;
            _chkObj = chkObj;
        }
		
		#endregion

		#region properties

		public virtual bool IsRoot
		{
			get { return _root == this; }
		}

		public CTreeList Children
		{
			get { return _children; }
		}
		
		/// <summary>
		/// Any node without children counts as an end device, whatever it models.
		/// </summary>
		public virtual bool IsEndDevice
		{
			get { return _children.Count == 0; }
		}

		public virtual bool IsCable
		{
		  get { return this is CQuadCable; }
		}

		public virtual string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public virtual string Path
        {
            get { return _path; }
        }

		public virtual CQuadNode Parent
        {
            get { return _parent; }
        }

		public virtual CQuadRoot Root
        {
            get { return _root; }
        }
		
		public virtual clsCheckObj ChkObj
        {
            get { return _chkObj; }
            set { _chkObj = value; }
        }

		/// <summary>
        /// calc subtree impedances
        /// </summary>
        public virtual CComplex Z_sub
        {
            get
            {
                if (IsEndDevice)
                    return null;
                
                CComplex z_in = CComplex.NaN;
                CComplex z_sum = CComplex.NaN;
                
                // Parallel combination that skips NaN children: two children of 10 and 10 give
                // 10·10/20 = 5. If every child is NaN, the result stays NaN.
                foreach (CQuadNode node in _children)
                {
                    z_in = node.Z_ers;

                    if (!CComplex.IsNaN(z_in))
                    {
                        if (!CComplex.IsNaN(z_sum))
                            z_sum = (z_in * z_sum) / (z_in + z_sum);
                        else
                            z_sum = z_in;
                    }
                }

                return z_sum;
            }
        }

		/// <summary>
        /// calc equvivalent resistance seen from substation
        /// </summary>
        public virtual CComplex Z_ers
        {
            get
            {
                // End devices have no load, so the quadripole's calc_zin result is used.
                if (IsEndDevice)
                    return _quad.calc_zin();

                CComplex z_sub = Z_sub;

                if (z_sub == null)
                    return _quad.calc_zin();

                return _quad.calc_zin_given_ZL(z_sub);
            }
        }

		public virtual CComplex U_out
        {
            get
            {
                if (IsEndDevice)
                    return U_in;

                // From U_in = A11·U_out + A12·I_out with I_out = U_out/Z_sub.
                return (Z_sub / (_quad.A12 + _quad.A11 * Z_sub)) * U_in;
            }
            set
            { }
        }

		public virtual CComplex U_in
        {
            get
            {
                // Requires a parent; CQuadRoot overrides this.
                return _parent.U_out;
            }
        }

		#endregion

		#region method

		public virtual int AddChild( CQuadNode child )
        {
            // A duplicate is not added again; its existing index is returned.
            if (_children.Contains(child))
            {
                return _children.IndexOf(child);
            }
            
            // _root must already be set on this node, because the child inherits it and
            // AddFlatChild is called on it.
            child._parent = this;
            child._root = _root;
            child._path = _path + "." + child._name;
            
            int i = _children.Add(child);

            if (!child.IsCable)
                _root.AddFlatChild(child);

            return i;
        }

        public virtual void Remove(CQuadNode node)
        {
            // Nodes that are not direct children are ignored. The subtree is cleared first, and
            // the later RemoveFlat does nothing when RemoveAllChildren has already dropped the
            // node, because ArrayList.Remove ignores absent items.
            if (_children.Contains(node))
            {
                node.RemoveAllChildren();
                _children.Remove(node);
                if (!node.IsCable)
                    _root.RemoveFlat(node);
            }
        }

		public virtual void RemoveAllChildren()
        {
            foreach ( CQuadNode child in _children)
            {
                // Inner nodes recurse and drop themselves at the end of their own call, while end
                // devices are dropped here.
                if (!child.IsEndDevice )
                {
                    child.RemoveAllChildren(); 
                }
                else
                {
                    _root.RemoveFlat(child);
                }
            }

            _children.Clear();
            _root.RemoveFlat(this);
        }

		#endregion

		#region Hilfsmethoden

		protected void AddParentAndAllBrothers(CQuadNode dest, CQuadNode src)
        {}
		#endregion
	}

	#region CQuadCable

	public class CQuadCable : CQuadNode
	{

		public CQuadCable()
		{	}

		public CQuadCable( clsCheckObj chkObj,
			CQuadripole quad):base(chkObj,quad)
		{
			// The C prefix keeps a cable's name apart from the key of the same check object, and
			// IsCable keeps the cable out of the flat list.
			_name = "C" + chkObj.Key;
		}
	}
	#endregion
}
