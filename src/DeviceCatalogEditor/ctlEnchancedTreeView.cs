/*
 * Wraps a tree view that can show its own three-state check icons (empty, checked, gray) as node
 * images and keeps checks consistent through the tree. A click on the icon area or the space key
 * toggles a node when user check boxes are on. Checking spreads down to all descendants and up to
 * every ancestor. Unchecking clears the descendants and clears a parent only when none of its
 * children is still checked. OnSelectionChanged is raised before a toggle, and OnChecked for each
 * node set on the way down. GetRepeatName makes unique numbered names among the top-level nodes.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using SegPlan.Controls;

namespace SegPlan.DeviceCatalogEditor
{
	public class ctlEnchancedTreeView : ctlTreeView
	{
		// !!! Keep the order of the bitmaps equal in the designer !!!
		private const int c_idxEmpty   = 0;
		private const int c_idxChecked = 1;
		private const int c_idxGray    = 2;

		/// <summary>
		/// Pixels by which the click x is shifted right before the icon hit test.
		/// </summary>
		private const int c_iIconOffset = 4;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList _imgListCheckBoxes;

		/// <summary>
		/// Set while a spread is running. Each Checked assignment raises AfterCheck, which calls
		/// checkNodes again, and the flag stops those nested calls from starting their own spreads.
		/// </summary>
		private bool _bChecking;
		private bool _bUserCheckBoxes;
		public delegate void delOnChecked( TreeNode node, bool bChecked);
		public event delOnChecked OnChecked;

		public delegate void delOnSelectionChanged();
		public event delOnSelectionChanged OnSelectionChanged;

		public ctlEnchancedTreeView()
		{
			InitializeComponent();
			DeviceTree.AfterCheck += new TreeViewEventHandler( DeviceTree_AfterCheck );
			DeviceTree.MouseDown += new MouseEventHandler( DeviceTree_MouseDown );
			DeviceTree.KeyPress += new KeyPressEventHandler(DeviceTree_KeyPress);
			DeviceTree.ImageList = _imgListCheckBoxes;
			_bChecking = false;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof( ctlEnchancedTreeView ) );
			this._imgListCheckBoxes = new System.Windows.Forms.ImageList( this.components );

			// 
			// _imgListCheckBoxes
			// 
			this._imgListCheckBoxes.ImageSize = ( ( System.Drawing.Size )( resources.GetObject( "_imgListCheckBoxes.ImageSize" ) ) );
			this._imgListCheckBoxes.ImageStream = ( ( System.Windows.Forms.ImageListStreamer )( resources.GetObject( "_imgListCheckBoxes.ImageStream" ) ) );
			this._imgListCheckBoxes.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// ctlEnchancedTreeView
			// 
			this.AccessibleDescription = resources.GetString( "$this.AccessibleDescription" );
			this.AccessibleName = resources.GetString( "$this.AccessibleName" );
			this.AutoScroll = ( ( bool )( resources.GetObject( "$this.AutoScroll" ) ) );
			this.AutoScrollMargin = ( ( System.Drawing.Size )( resources.GetObject( "$this.AutoScrollMargin" ) ) );
			this.AutoScrollMinSize = ( ( System.Drawing.Size )( resources.GetObject( "$this.AutoScrollMinSize" ) ) );
			this.BackgroundImage = ( ( System.Drawing.Image )( resources.GetObject( "$this.BackgroundImage" ) ) );
			this.Enabled = ( ( bool )( resources.GetObject( "$this.Enabled" ) ) );
			this.Font = ( ( System.Drawing.Font )( resources.GetObject( "$this.Font" ) ) );
			this.ImeMode = ( ( System.Windows.Forms.ImeMode )( resources.GetObject( "$this.ImeMode" ) ) );
			this.Location = ( ( System.Drawing.Point )( resources.GetObject( "$this.Location" ) ) );
			this.Name = "ctlEnchancedTreeView";
			this.RightToLeft = ( ( System.Windows.Forms.RightToLeft )( resources.GetObject( "$this.RightToLeft" ) ) );
			this.Size = ( ( System.Drawing.Size )( resources.GetObject( "$this.Size" ) ) );
		}

		/// <summary>
		/// Turning the mode on or off resets every node, at any depth, to the empty icon. There is
		/// no getter.
		/// </summary>
		public bool UserCheckBoxes
		{
			set
			{
				_bUserCheckBoxes = value;
				clearImages(DeviceTree.Nodes);
			}
		}

		/// <summary>
		/// The spread runs first, so the icon update can read the children's icons as they are
		/// after it.
		/// </summary>
		private void DeviceTree_AfterCheck( object sender, TreeViewEventArgs e )
		{
			checkNodes( e.Node );
			if( _bUserCheckBoxes )
				updateIcons( e.Node );
		}

		private void DeviceTree_MouseDown( object sender, MouseEventArgs e )
		{
			if( _bUserCheckBoxes )
			{
				// First get the node that was clicked on.
				TreeNode node = DeviceTree.GetNodeAt( e.X, e.Y );

				if( ( node != null )  && isIconClicked( e.X, e.Y, node ) )
				{
					if( OnSelectionChanged != null )
						OnSelectionChanged();

					if( node.Checked )
						node.Checked = false;
					else
						node.Checked = true;

					checkNodes( node );
				}
			}
		}

		//user used a key and space-bar to change 
		//the device checkbox state
		private void DeviceTree_KeyPress( object sender, System.Windows.Forms.KeyPressEventArgs e )
		{
			// First get the selected node.
			if( _bUserCheckBoxes && e.KeyChar == ' ' )
			{
				TreeNode node = DeviceTree.SelectedNode;
				if( node != null )
				{
					if( OnSelectionChanged != null )
						OnSelectionChanged();

					if(node.Checked)
						node.Checked = false;
					else
						node.Checked = true;

					checkNodes( node );
				}
			}
		}

		/// <summary>
		/// Tests whether the shifted click lies in a strip one icon wide just left of the node
		/// text, and vertically within an icon size below the node's top. Example: with Bounds.X 40
		/// and an icon 16 wide, a click at x 30 becomes 34, and 24 &lt; 34 &lt; 40 counts as a hit.
		/// </summary>
		private bool isIconClicked( int x, int y, TreeNode node )
		{
			bool bRet = false;

			x += c_iIconOffset;
			if( ( node.Bounds.X > x ) 
				&& (node.Bounds.X - _imgListCheckBoxes.ImageSize.Width < x ) 
				&& ( node.Bounds.Y < y ) 
				&& ( node.Bounds.Y + _imgListCheckBoxes.ImageSize.Width > y ) )
				bRet = true;

			return bRet;
		}

		private void checkNodes(TreeNode node)
		{
			if(!_bChecking)
			{
				_bChecking = true;

				checkChilds( node, node.Checked );
				checkParents( node, node.Checked );

				_bChecking = false;
			}
		}

		/// <summary>
		/// Updates only this node, never its parents. A leaf shows its own Checked state. An inner
		/// node shows checked if every child shows checked, empty if every child shows empty, and
		/// gray otherwise. Example: three children, two checked and one empty, gives gray.
		/// </summary>
		private void updateIcons( TreeNode node )
		{
			// End node?
			if( node.Nodes.Count == 0 )
			{
				if( !node.Checked )
				{
					node.ImageIndex = c_idxEmpty;
					node.SelectedImageIndex = c_idxEmpty;
				}
				else
				{
					node.ImageIndex = c_idxChecked;
					node.SelectedImageIndex = c_idxChecked;
				}
			}
			else	// Inner node
			{
				int emptyCount = 0;
				int checkedCount = 0;
				// Gray children count toward neither, so a parent with any gray child stays gray.
				foreach( TreeNode child in node.Nodes )
				{
					if( child.ImageIndex == c_idxEmpty )
						emptyCount++;
					if( child.ImageIndex == c_idxChecked )
						checkedCount++;
				}

				node.ImageIndex = c_idxGray;
				node.SelectedImageIndex = c_idxGray;
				if( checkedCount == node.Nodes.Count )
				{
					node.ImageIndex = c_idxChecked;
					node.SelectedImageIndex = c_idxChecked;
				}
				if( emptyCount == node.Nodes.Count )
				{
					node.ImageIndex = c_idxEmpty;
					node.SelectedImageIndex = c_idxEmpty;
				}
			}
		}

		/// <summary>
		/// When unchecking, the walk continues upward as a check if any sibling is still checked,
		/// and as an uncheck otherwise.
		/// </summary>
		private void checkParents( TreeNode nodeRoot, bool bChecked )
		{
			bool bCheckParent = false;

			// Checking walks up to the root and sets each node's Checked on the way.
			if( bChecked )
			{
				nodeRoot.Checked = bChecked;
				if( nodeRoot.Parent != null ) 
					checkParents( nodeRoot.Parent, bChecked );
			}
			else	// Uncheck
			{
				TreeNode nodeParent = nodeRoot.Parent;
				if( nodeParent != null )
				{
					foreach( TreeNode child in nodeParent.Nodes )
					{
						// If any child is checked then don't uncheck the parent.
						if( child.Checked )
							bCheckParent = true;
					}

					if( bCheckParent )
					{
						nodeParent.Checked = true;
						checkParents( nodeParent, true );
					}
					else
					{
						nodeParent.Checked = false;
						checkParents( nodeParent, false );
					}
				}
			}
		}

		/// <summary>
		/// Works post-order: all children are set before the node itself. OnChecked is raised once
		/// for every node in the subtree, including the start node.
		/// </summary>
		private void checkChilds(TreeNode nodeRoot, bool bChecked)
		{
			if( nodeRoot.Nodes.Count > 0 )
			{
				foreach( TreeNode nodeChild in nodeRoot.Nodes )
				{
					checkChilds( nodeChild, bChecked );
				}
			}
			nodeRoot.Checked = bChecked;
			if( OnChecked != null )
					OnChecked(nodeRoot, bChecked);
		}

		private void clearImages( TreeNodeCollection node )
		{
			if( node.Count > 0 )
			{
				foreach( TreeNode nodeChild in node )
				{
					nodeChild.ImageIndex = c_idxEmpty;
					nodeChild.SelectedImageIndex = c_idxEmpty;
					clearImages( nodeChild.Nodes );
				}
			}
		}
		/// <summary>
		/// Looks only at top-level nodes. If none has exactly the given text, the name is returned
		/// unchanged. Otherwise it collects the n from names of the form "base (n)" whose base is
		/// the given name, or a prefix of it followed by " (". It returns that base with the
		/// largest n plus one, or appends " (1)" if there are none. Example: Valve, Valve (1) and
		/// Valve (3) give Valve (4); gaps are not filled.
		/// </summary>
		public string GetRepeatName(string strName)
		{
			int i=0;
			ArrayList suffixNumbers = new ArrayList();
			string strPattern="(.+) \\((\\d+)\\)";
			bool bRepeteadName=false;
			string strNameTmp = strName;
			foreach(TreeNode curNode in DeviceTree.Nodes)
			{
				System.Text.RegularExpressions.Regex objRegExp =
					new System.Text.RegularExpressions.Regex( strPattern );

				System.Text.RegularExpressions.Match objMatch= objRegExp.Match( curNode.Text );							
				if(objMatch.Groups.Count>=3)
				{
					i = Convert.ToInt32(objMatch.Groups[2].Value);
					string baseName=objMatch.Groups[1].Value;
					// Matches the base itself or a numbered name built on that base, so only
					// suffixes of the requested name's base are collected.
					if((strName == baseName || strName.StartsWith(baseName + " (")) &&!(suffixNumbers.Contains(i)))
					{
						suffixNumbers.Add(i);
						strNameTmp = baseName;
					}						
				}
				if(curNode.Text == strName)
					bRepeteadName = true;
			}
			if(!bRepeteadName) return strName;
			suffixNumbers.Sort();
			if(suffixNumbers.Count>0)
				strName = strNameTmp + " ("  + Convert.ToString(Convert.ToInt32(suffixNumbers[suffixNumbers.Count-1])+1) + ")";
			else
				strName += " (1)";
			suffixNumbers.Clear();

			return strName;
		}
	}
}
