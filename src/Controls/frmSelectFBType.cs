using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using SegPlan.Data;

namespace CustomControls
{
	/// <summary>
	/// Dialog in which a new project picks its segment type: the catalog's fieldbus types with
	/// their protection groups; SelectedTag is the chosen protection group's catalog node.
	/// </summary>
	public class frmSelectFBType : Form
	{
		private readonly TreeView _tree = new TreeView();
		private readonly Button _btnOK = new Button();
		private readonly Button _btnCancel = new Button();
		private XmlNode _selectedTag;

		public frmSelectFBType()
		{
			TreeNode root = clsXmlMainCatalog.Instance().GetFieldbusSelectionTree();
			Text = root != null ? root.Text : SegPlan.clsGlobals.GetProductName();
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(320, 300);

			_tree.SetBounds(8, 8, 304, 248);
			_tree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_tree.HideSelection = false;
			_tree.ImageList = clsXmlMainCatalog.Instance().DeviceTreeIconList;
			if (root != null)
			{
				foreach (TreeNode node in root.Nodes)
					_tree.Nodes.Add(node);
				_tree.ExpandAll();
			}
			// The selection is kept apart from the tree, which may drop it once the dialog closes.
			_tree.AfterSelect += delegate(object sender, TreeViewEventArgs e)
			{
				_selectedTag = e.Node.Parent != null ? e.Node.Tag as XmlNode : null;
				_btnOK.Enabled = _selectedTag != null;
			};
			_tree.DoubleClick += delegate { if (SelectedTag != null) { DialogResult = DialogResult.OK; } };

			_btnOK.Text = "OK";
			_btnOK.DialogResult = DialogResult.OK;
			_btnOK.Enabled = false;
			_btnOK.SetBounds(156, 264, 75, 25);
			_btnCancel.Text = "Cancel";
			_btnCancel.DialogResult = DialogResult.Cancel;
			_btnCancel.SetBounds(237, 264, 75, 25);
			_btnOK.Anchor = _btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Controls.AddRange(new Control[] { _tree, _btnOK, _btnCancel });
			AcceptButton = _btnOK;
			CancelButton = _btnCancel;
		}

		/// <summary>
		/// The selected protection group's node, or null while a fieldbus type is selected.
		/// </summary>
		public XmlNode SelectedTag
		{
			get { return _selectedTag; }
		}
	}
}
