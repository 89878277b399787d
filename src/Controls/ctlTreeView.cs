/*
 * Stacks a framed device tree and a description panel with a splitter between them, and shows the
 * text and help of whichever tree node the mouse is over. _splitterPos holds the space not given
 * to the tree; it is updated when the user drags the splitter and applied again on every resize.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using SegPlan.Data;

namespace SegPlan.Controls
{
	/// <summary>
	/// Zusammenfassung für Tree.
	/// </summary>
	public class ctlTreeView : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Distance in pixels from the splitter's top to the bottom of the client area.
		/// </summary>
		private int			_splitterPos = 66;
		private TreeNode	_hoverNode;
		private System.Windows.Forms.Splitter _splitter;
		private SegPlan.Controls.ctlDescription _info;
		private SegPlan.Controls.ctlFramedTree _treeView;
		private System.Windows.Forms.HelpProvider _helpProvider;
		private System.Windows.Forms.ToolTip _toolTip;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components;

        /// <summary>
        /// Constructor
        /// </summary>
		public ctlTreeView()
		{
			// Erforderlich für die Windows Form-Designerunterstützung
			InitializeComponent();

			// Copies the tooltip of the framed control onto its inner tree, where the mouse
			// actually moves.
			_toolTip.SetToolTip(_treeView.Tree, _toolTip.GetToolTip(_treeView));
			// Descriptions
			_treeView.Tree.MouseMove += new MouseEventHandler(tree_MouseMove);
			_treeView.Tree.MouseDown += new MouseEventHandler(tree_MouseDown);
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null ) components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ctlTreeView));
			this._splitter = new System.Windows.Forms.Splitter();
			this._helpProvider = new System.Windows.Forms.HelpProvider();
			this._info = new SegPlan.Controls.ctlDescription();
			this._treeView = new SegPlan.Controls.ctlFramedTree();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.SuspendLayout();
			// 
			// _splitter
			// 
			this._splitter.AccessibleDescription = resources.GetString("_splitter.AccessibleDescription");
			this._splitter.AccessibleName = resources.GetString("_splitter.AccessibleName");
			this._splitter.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_splitter.Anchor")));
			this._splitter.BackColor = System.Drawing.SystemColors.Control;
			this._splitter.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_splitter.BackgroundImage")));
			this._splitter.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_splitter.Dock")));
			this._splitter.Enabled = ((bool)(resources.GetObject("_splitter.Enabled")));
			this._splitter.Font = ((System.Drawing.Font)(resources.GetObject("_splitter.Font")));
			this._helpProvider.SetHelpKeyword(this._splitter, resources.GetString("_splitter.HelpKeyword"));
			this._helpProvider.SetHelpNavigator(this._splitter, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_splitter.HelpNavigator"))));
			this._helpProvider.SetHelpString(this._splitter, resources.GetString("_splitter.HelpString"));
			this._splitter.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_splitter.ImeMode")));
			this._splitter.Location = ((System.Drawing.Point)(resources.GetObject("_splitter.Location")));
			this._splitter.MinExtra = ((int)(resources.GetObject("_splitter.MinExtra")));
			this._splitter.MinSize = ((int)(resources.GetObject("_splitter.MinSize")));
			this._splitter.Name = "_splitter";
			this._splitter.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_splitter.RightToLeft")));
			this._helpProvider.SetShowHelp(this._splitter, ((bool)(resources.GetObject("_splitter.ShowHelp"))));
			this._splitter.Size = ((System.Drawing.Size)(resources.GetObject("_splitter.Size")));
			this._splitter.TabIndex = ((int)(resources.GetObject("_splitter.TabIndex")));
			this._splitter.TabStop = false;
			this._toolTip.SetToolTip(this._splitter, resources.GetString("_splitter.ToolTip"));
			this._splitter.Visible = ((bool)(resources.GetObject("_splitter.Visible")));
			this._splitter.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(OnSplitterMoved);
			// 
			// _info
			// 
			this._info.AccessibleDescription = resources.GetString("_info.AccessibleDescription");
			this._info.AccessibleName = resources.GetString("_info.AccessibleName");
			this._info.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_info.Anchor")));
			this._info.AutoScroll = ((bool)(resources.GetObject("_info.AutoScroll")));
			this._info.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("_info.AutoScrollMargin")));
			this._info.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("_info.AutoScrollMinSize")));
			this._info.BackColor = System.Drawing.SystemColors.ControlDark;
			this._info.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_info.BackgroundImage")));
			this._info.Description = "";
			this._info.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_info.Dock")));
			this._info.DockPadding.All = 1;
			this._info.Enabled = ((bool)(resources.GetObject("_info.Enabled")));
			this._info.Font = ((System.Drawing.Font)(resources.GetObject("_info.Font")));
			this._helpProvider.SetHelpKeyword(this._info, resources.GetString("_info.HelpKeyword"));
			this._helpProvider.SetHelpNavigator(this._info, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_info.HelpNavigator"))));
			this._helpProvider.SetHelpString(this._info, resources.GetString("_info.HelpString"));
			this._info.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_info.ImeMode")));
			this._info.Location = ((System.Drawing.Point)(resources.GetObject("_info.Location")));
			this._info.Name = "_info";
			this._info.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_info.RightToLeft")));
			this._helpProvider.SetShowHelp(this._info, ((bool)(resources.GetObject("_info.ShowHelp"))));
			this._info.Size = ((System.Drawing.Size)(resources.GetObject("_info.Size")));
			this._info.TabIndex = ((int)(resources.GetObject("_info.TabIndex")));
			this._info.TabStop = false;
			this._info.Title = "";
			this._toolTip.SetToolTip(this._info, resources.GetString("_info.ToolTip"));
			this._info.Visible = ((bool)(resources.GetObject("_info.Visible")));
			// 
			// _treeView
			// 
			this._treeView.AccessibleDescription = resources.GetString("_treeView.AccessibleDescription");
			this._treeView.AccessibleName = resources.GetString("_treeView.AccessibleName");
			this._treeView.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("_treeView.Anchor")));
			this._treeView.AutoScroll = ((bool)(resources.GetObject("_treeView.AutoScroll")));
			this._treeView.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("_treeView.AutoScrollMargin")));
			this._treeView.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("_treeView.AutoScrollMinSize")));
			this._treeView.BackColor = System.Drawing.SystemColors.ControlDark;
			this._treeView.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("_treeView.BackgroundImage")));
			this._treeView.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("_treeView.Dock")));
			this._treeView.DockPadding.All = 1;
			this._treeView.Enabled = ((bool)(resources.GetObject("_treeView.Enabled")));
			this._treeView.Font = ((System.Drawing.Font)(resources.GetObject("_treeView.Font")));
			this._helpProvider.SetHelpKeyword(this._treeView, resources.GetString("_treeView.HelpKeyword"));
			this._helpProvider.SetHelpNavigator(this._treeView, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("_treeView.HelpNavigator"))));
			this._helpProvider.SetHelpString(this._treeView, resources.GetString("_treeView.HelpString"));
			this._treeView.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("_treeView.ImeMode")));
			this._treeView.Location = ((System.Drawing.Point)(resources.GetObject("_treeView.Location")));
			this._treeView.Name = "_treeView";
			this._treeView.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("_treeView.RightToLeft")));
			this._helpProvider.SetShowHelp(this._treeView, ((bool)(resources.GetObject("_treeView.ShowHelp"))));
			this._treeView.Size = ((System.Drawing.Size)(resources.GetObject("_treeView.Size")));
			this._treeView.TabIndex = ((int)(resources.GetObject("_treeView.TabIndex")));
			this._toolTip.SetToolTip(this._treeView, resources.GetString("_treeView.ToolTip"));
			this._treeView.Visible = ((bool)(resources.GetObject("_treeView.Visible")));
			// 
			// _helpProvider
			// 
			this._helpProvider.HelpNamespace = resources.GetString("_helpProvider.HelpNamespace");
			// 
			// _toolTip
			// 
			this._toolTip.AutomaticDelay = 5000;
			this._toolTip.AutoPopDelay = 50000;
			this._toolTip.InitialDelay = 5000;
			this._toolTip.ReshowDelay = 100;
			// 
			// ctlTreeView
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this._info);
			this.Controls.Add(this._splitter);
			this.Controls.Add(this._treeView);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this._helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this._helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this._helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "ctlTreeView";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			this._toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.Resize += new System.EventHandler(OnResize);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// NodeView 
		/// </summary>
		public TreeView DeviceTree
		{
			get
			{
				return _treeView.Tree;
			}
		}

		/// <summary>
		/// Get and Set Splitterposition
		/// </summary>
		public int SplitterPos
		{
			get
			{
				return _splitterPos;
			}
			set
			{
				_splitterPos = value;
				// Setting the position applies the layout at once.
				OnResize(this, EventArgs.Empty);
			}
		}

		private void OnResize(object obj, EventArgs eArg)
		{
			// Does nothing when the control has no height. A tree taller than the client height
			// minus the splitter is shrunk to fit. Otherwise, when the stored position is below
			// the client height, the tree gets the rest: a height of 400 with a position of 66
			// gives a tree of 334.
			if (Height > 0)
			{
				Rectangle r = ClientRectangle;
				if (_treeView.Height > (r.Height - _splitter.Height))
				{
					_treeView.Height = (r.Height - _splitter.Height);
				}
				else if (_splitterPos < r.Height)
				{
					_treeView.Height = r.Height - _splitterPos;
				}
			}
		}

		private void OnSplitterMoved(object sender, SplitterEventArgs e)
		{
			if (Height > 0)
			{
				Rectangle r = ClientRectangle;
				_splitterPos = r.Height - _splitter.Top;
			}
		}

		private void tree_MouseMove(object sender, MouseEventArgs e)
		{
			TreeNode node = _treeView.Tree.GetNodeAt(e.X, e.Y);
			// Acts only when the hovered node changes, so the description is not rebuilt on every
			// move.
			if (node == _hoverNode)
			{
				return;
			}
			_hoverNode = node;
			// Only nodes whose Tag holds an XmlNode get a title and help text, with the
			// manufacturer, if there is one, on a line above the help. Any other node, or empty
			// space, clears the panel.
			if (_hoverNode != null && _hoverNode.Tag is XmlNode)
			{
				clsXmlDescription description = new clsXmlDescription(_hoverNode.Tag as XmlNode);
				_info.Title = description.Text;
				_info.Description = description.Help;
				if (!string.IsNullOrEmpty(description.Manufacturer))
				{
					_info.Description = description.Manufacturer + Environment.NewLine + _info.Description;
				}
			}
			else
			{
				_info.Title = "";
				_info.Description = "";
			}
		}

		private void tree_MouseDown(object sender, MouseEventArgs e)
		{
			// A right click selects the node last hovered, so the selection matches the node under
			// the pointer.
			if (e.Button == MouseButtons.Right && _hoverNode != null)
			{
				_treeView.Tree.SelectedNode = _hoverNode;
			}
		}
	}
}
