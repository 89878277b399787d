/*
 * Hosts several device trees in one docking tool window, one ctlTreeView for each second-level
 * node of a catalog tree, and shows only the tree whose Tag matches the object passed to
 * ActivateTree. ActivateTree sets _currentTree, which every handler and menu action works on, and
 * all trees share the same handler delegates. A leaf node reaches the current edit document by
 * double-click, Return or the context menu, or it starts a drag that carries a clsDragCmd.
 * _mouseDownAt and _inDragDrop carry state from a mouse-down to the following moves and
 * double-click.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using SegPlan.Data;
using SegPlan.Document;
using SegPlan.Resources;

namespace SegPlan.Controls
{
	public sealed class ctlTreeViewManager : Xceed.DockingWindows.ToolWindow
	{
		/// <summary>
		/// Device tree of the visible ctlTreeView; null until ActivateTree finds a matching Tag.
		/// </summary>
		private TreeView _currentTree;
		/// <summary>
		/// True once a drag has started from the current press, so further moves start no second
		/// drag; cleared on mouse-down and on tree switch.
		/// </summary>
		private bool _inDragDrop = false;
		/// <summary>
		/// Last mouse-down position in tree client coordinates; it serves as the drag origin and as
		/// the double-click hit point.
		/// </summary>
		private Point _mouseDownAt;

		private readonly KeyEventHandler _eventKeyDown;
		private readonly MouseEventHandler _eventMouseDown;
		private readonly MouseEventHandler _eventMouseUp;
		private readonly KeyPressEventHandler _eventKeyPress;
		private readonly EventHandler _eventDoubleClick;
		private readonly MouseEventHandler _eventMouseMove;
		private System.Windows.Forms.HelpProvider _helpProvider;
		private System.Windows.Forms.ContextMenuStrip _contextMenu;
		private System.ComponentModel.IContainer components;

    #region constructor/destructor
    public ctlTreeViewManager() : base("TreeViewManager")
		{
			Xceed.DockingWindows.Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// assigning event-handler-objects as class fields will save us
			// from creating new objects for unregistering event-handling functions.
			_eventKeyDown = new KeyEventHandler(tree_KeyDown);
			_eventMouseDown = new MouseEventHandler(tree_MouseDown);
			_eventMouseUp = new MouseEventHandler(tree_MouseUp);
			_eventKeyPress = new KeyPressEventHandler(tree_KeyPress);
			_eventDoubleClick = new EventHandler(tree_DoubleClick);
			_eventMouseMove = new MouseEventHandler(tree_MouseMove);
		}
		#endregion

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }


    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
		private void InitializeComponent()
		{
      this.components = new System.ComponentModel.Container();
      this._helpProvider = new System.Windows.Forms.HelpProvider();
      this._contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.SuspendLayout();
      // 
      // _contextMenu
      // 
      this._contextMenu.Name = "_contextMenu";
      this._contextMenu.Size = new System.Drawing.Size(153, 26);
      // 
      // _helpProvider
      // 
      this._helpProvider.SetHelpKeyword(this, "Device_Catalog_Main.htm");
      this._helpProvider.SetHelpNavigator(this, System.Windows.Forms.HelpNavigator.Topic);
      this._helpProvider.SetHelpString(this, "No help available yet!");
      // 
      // ctlTreeViewManager
      // 
      this.Name = "ctlTreeViewManager";
      this._helpProvider.SetShowHelp(this, true);
      this.Size = new System.Drawing.Size(160, 280);
      this.ResumeLayout(false);

		}
		#endregion


		public TreeView Tree
		{
			get	{ return _currentTree; }
		}

		public void ActivateTree(object nodeTag)
		{
			foreach (object obj in this.Controls)
			{
				ctlTreeView ctlTree = obj as ctlTreeView;
				if (ctlTree != null)
				{
					// Tags are compared by reference, so nodeTag must be the same object stored
					// from the catalog subnode in InitializeTreeViews; if none matches, every tree
					// is hidden and _currentTree keeps its old value.
					if (ctlTree.Tag == nodeTag)
					{
						ctlTree.Visible = true;
						_currentTree = ctlTree.DeviceTree;
						_inDragDrop = false;
					}
					else
					{
						ctlTree.Visible = false;
					}
				}
			}
		}

		public void InitializeTreeViews(TreeNode treeRoot, ImageList deviceTreeIconList)
		{
			Controls.Clear();

			// Only the second level becomes trees: with 2 groups of 3 subnodes each, 6 hidden
			// trees are built, each filled with its subnode's children.
			foreach (TreeNode node in treeRoot.Nodes)
			{
				foreach (TreeNode subnode in node.Nodes)
				{
					ctlTreeView ctlTree = new ctlTreeView();
					ctlTree.Visible = false;
					ctlTree.Dock = DockStyle.Fill;

					TreeView tree = ctlTree.DeviceTree;
					tree.ImageList = deviceTreeIconList;
					ctlTree.Tag = subnode.Tag;

					foreach (TreeNode n in subnode.Nodes)
						tree.Nodes.Add(n);

					Controls.Add(ctlTree);
					
					// The shared delegate fields are attached here, so the same instances can
					// later be detached.
					ctlTree.DeviceTree.KeyDown += _eventKeyDown;
					ctlTree.DeviceTree.MouseDown += _eventMouseDown;
					ctlTree.DeviceTree.MouseUp += _eventMouseUp;
					ctlTree.DeviceTree.KeyPress += _eventKeyPress;
					ctlTree.DeviceTree.DoubleClick += _eventDoubleClick;
					ctlTree.DeviceTree.MouseMove += _eventMouseMove;
				}
			}
		}

		private void addDeviceFromCurrentNode()
		{
			if (_currentTree.SelectedNode == null)
				return;

			// Only leaf nodes stand for devices; group nodes with children are ignored.
			if (_currentTree.SelectedNode.Nodes.Count != 0)
				return;

			FrmDocument editDocument = clsGlobals.CurrentEditDocument;

			if (editDocument == null)
				return;

			// The node's Tag is expected to hold the catalog XmlNode; any other Tag is passed as
			// null by the as-cast.
			editDocument.AddNewDevice(_currentTree.SelectedNode.Tag as XmlNode);
		}



		#region Tree events
		private void tree_DoubleClick(object sender, System.EventArgs e)
		{
			if (_currentTree != null)
			{
				// DoubleClick carries no coordinates, so the hit test uses the point stored at
				// mouse-down.
				TreeNode n = _currentTree.GetNodeAt(_mouseDownAt);
				if (n != null)
				{
					// this works around a bug in the tree-view control,
					//	where double-clicking the blank space to the right
					//	of a long node will erroniously add the node.
					if (n.Bounds.Contains(_mouseDownAt))
						addDeviceFromCurrentNode();
				}
			}
		}

		private void tree_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Marks the carriage return character as handled so it goes no further; tree_KeyDown
			// does the actual insert.
			if (e.KeyChar == '\x000D')
				e.Handled = true;
		}

		private void tree_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				addDeviceFromCurrentNode();
				e.Handled = true;
			}
		}

		private void tree_MouseDown(object sender, MouseEventArgs e)
		{
			_inDragDrop = false;
			_mouseDownAt = new Point(e.X, e.Y);
		}

		private void tree_MouseMove(object sender, MouseEventArgs e)
		{
			if (_inDragDrop)
				return;
			
			if (e.Button != MouseButtons.Left)
				return;

			// A drag begins only once the pointer is at least 4 pixels from the press point; a
			// move from (10,10) to (12,13) gives d of about 3.6 and is ignored, and one to (13,14)
			// gives 5 and continues.
			double d = Math.Sqrt(Math.Pow((_mouseDownAt.X - e.X),2) + Math.Pow((_mouseDownAt.Y-e.Y),2));
			if (d < 4)
				return;

			TreeNode n = _currentTree.GetNodeAt(_mouseDownAt);
			if (n == null)
				return;

			if (n.Nodes.Count != 0)
				return;

			// The node is selected and the flag set before the document check, so with no edit
			// document the press still selects the node, but no drag starts until the next
			// mouse-down.
			_currentTree.SelectedNode = n;
			_inDragDrop = true;

			FrmDocument editDoc = clsGlobals.CurrentEditDocument;
			if (editDoc == null)
				return;
			
			// The drag data holds only the tree drag identifier and a fresh Guid; the dragged
			// device is the tree's selected node, set above.
			clsDragCmd cmd = new clsDragCmd();
			cmd.Command = clsGlobals.GetTreeDragIdentifier();
			cmd.Id = Guid.NewGuid().ToString();

			_currentTree.DoDragDrop(cmd, DragDropEffects.Copy);
		}

		private void tree_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				TreeNode node = _currentTree.GetNodeAt(e.X, e.Y);

				// A right click on a leaf selects it first, so the menu acts on that node; a click
				// on a group node or on empty space keeps the old selection.
				if (node != null && node.Nodes.Count == 0)
				{
					if (!(_currentTree.SelectedNode == node))
						_currentTree.SelectedNode = node;
				}

				// ContextMenuStrip.Show(Point) takes screen coordinates, so the tree-relative
				// click point is converted.
				doShowPopup(_currentTree.PointToScreen(new Point(e.X, e.Y)));
			}
		}
		#endregion


		#region Menureactions
		private void mcInsert_Click(object sender, System.EventArgs e)
		{
			addDeviceFromCurrentNode();
		}

		private void mcHelp_Click(object sender, System.EventArgs e)
		{
			FrmMain.OpenHelpFile(this, _helpProvider.HelpNamespace);
		}

		private void mcDatasheet_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Any exception, such as one from a null selected node, is swallowed, so the click
				// then does nothing.
				clsStdDevice obj= clsXmlMainCatalog.Instance().CreateDevice(_currentTree.SelectedNode.Tag as XmlNode);
				string link= obj.DatasheetLink;
				clsGlobals.OpenDatasheet(link);
			}
			catch{}
		}
		#endregion

		#region Menu
		private void doShowPopup(System.Drawing.Point pos)
		{
			// The menu is rebuilt on each popup so that it reflects the current selection.
			_contextMenu.Items.Clear();

			var m = new ToolStripMenuItem(Strings.cmiTree_InsertElement_text, null, new EventHandler(this.mcInsert_Click));
			if (_currentTree.SelectedNode == null)
				m.Enabled = false;
			else
				m.Enabled = (_currentTree.SelectedNode.Nodes.Count == 0);
			_contextMenu.Items.Add(m);

			// datasheetlink-item
			try
			{
				// The datasheet entry appears only for a leaf whose device has a non-empty
				// DatasheetLink; an exception while creating the device just leaves the entry out.
				if ((_currentTree.SelectedNode != null) && (_currentTree.SelectedNode.Nodes.Count == 0))
				{
					clsStdDevice dev= clsXmlMainCatalog.Instance().CreateDevice(_currentTree.SelectedNode.Tag as XmlNode);
				
					if (dev.DatasheetLink.Length > 0)
					{
						_contextMenu.Items.Add(new ToolStripSeparator());
						m = new ToolStripMenuItem(Strings.cmiEditor_DatasheetLink_text, clsGlobals.ImagesHelp.Images[0], this.mcDatasheet_Click);
						_contextMenu.Items.Add(m);
					}
				}
			}
			catch
			{}

			_contextMenu.Items.Add(new ToolStripSeparator());

			m = new ToolStripMenuItem(Strings.cmiTree_Help_text, clsGlobals.ImagesHelp.Images[2], this.mcHelp_Click);
			_contextMenu.Items.Add(m);

			_contextMenu.Show(pos);
		}
		#endregion
	}
}
