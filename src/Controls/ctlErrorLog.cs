/*
 * A dockable tool window that lists errors in a read-only grid and links each row to the editor.
 * The constructor builds the grid, binds an empty table from GetStdDataSet and stores itself in
 * clsGlobals.ErrorLog so other code can reach it. Callers fill a data set shaped by GetStdDataSet
 * and pass it to SetBinding. Clicking or moving to a row asks the current edit document's segment
 * editor to activate that row's tag. Hovering over a row shows a tooltip built from its
 * description and help text.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using BelveRex.Controls;
using DesignMate;
using Xceed.DockingWindows;

namespace SegPlan.Controls
{
	#region ctlErrorLog
	/// <summary>
	/// Tool window that lists validation errors.
	/// </summary>
	public class ctlErrorLog : ToolWindow
	{
		#region Member Constants
		//Columns to store ErrorLog information
		public const int C_colTag = 0;
		/// <summary>
		/// These indexes follow the column order in GetStdDataSet, so dr[C_colHelpText] reads index
		/// 3. Reordering the columns there breaks every indexer that uses these constants.
		/// </summary>
		public const int C_colLevel = 1;
		public const int C_colDescription = 2;
		public const int C_colHelpText = 3;
		public const int C_colNull = 4;
		public const int C_colSysTag = 5;
		public const int C_colHelpDoc = 6;
		public const int C_colHelpKey = 7;

		//Grid Icon definitions
		private const int c_IconError = 2;
		private const int c_IconOk = 3;

		//private constants
		private const string c_SysTag = "SysTag";
		private const string c_HelpDoc = "HelpDoc";
		private const string c_HelpKey = "HelpKey";
		#endregion
		#region Private Members
		private System.Windows.Forms.HelpProvider _helpProvider;
		private System.Windows.Forms.ToolTip _toolTip;
		private BelveRex.Controls.ctlDataGrid _dataGrid;
		private System.Windows.Forms.DataGridTableStyle _mainTable;
		private System.Windows.Forms.DataGridTextBoxColumn _colTag;
		private System.Windows.Forms.DataGridTextBoxColumn _colLevel;
		private System.Windows.Forms.DataGridTextBoxColumn _colDescription;
		private System.Windows.Forms.DataGridTextBoxColumn _colNull;
		private System.ComponentModel.IContainer components;
		private string _stdGridToolTip;
		private System.Windows.Forms.DataGridTextBoxColumn _colHelpText;
		private System.Data.DataSet _currentDataSet;
		/// <summary>
		/// The row whose text the tooltip shows now. OnMouseMove compares against it so the tooltip
		/// is rebuilt only when the pointer enters a different row.
		/// </summary>
		private System.Data.DataRow _lastselectedrow;
		#endregion

		#region Constructors and Dispose
		public ctlErrorLog():base("ErrorLog")
		{
			Xceed.DockingWindows.Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";
			
			InitializeComponent();                           
			_stdGridToolTip = this._toolTip.GetToolTip(_dataGrid);
			InitializeDefault();

			// A later construction replaces the instance stored here.
			clsGlobals.ErrorLog = this;
		}

		/// <summary>
		/// Clean up resources.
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

		#endregion
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ctlErrorLog));
			this._dataGrid = new BelveRex.Controls.ctlDataGrid();
			this._mainTable = new System.Windows.Forms.DataGridTableStyle();
			this._colTag = new System.Windows.Forms.DataGridTextBoxColumn();
			this._colLevel = new System.Windows.Forms.DataGridTextBoxColumn();
			this._colDescription = new System.Windows.Forms.DataGridTextBoxColumn();
			this._colHelpText = new System.Windows.Forms.DataGridTextBoxColumn();
			this._colNull = new System.Windows.Forms.DataGridTextBoxColumn();
			this._helpProvider = new System.Windows.Forms.HelpProvider();
			this._toolTip = new System.Windows.Forms.ToolTip(this.components);
			((System.ComponentModel.ISupportInitialize)(this._dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// _dataGrid
			// 
			this._dataGrid.BackgroundColor = System.Drawing.SystemColors.Window;
			this._dataGrid.CaptionVisible = false;
			this._dataGrid.DataMember = "";
			resources.ApplyResources(this._dataGrid, "_dataGrid");
			this._dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this._helpProvider.SetHelpKeyword(this._dataGrid, resources.GetString("_dataGrid.HelpKeyword"));
			this._helpProvider.SetHelpString(this._dataGrid, resources.GetString("_dataGrid.HelpString"));
			this._dataGrid.Name = "_dataGrid";
			this._dataGrid.ReadOnly = true;
			this._dataGrid.RowHeadersVisible = false;
			this._helpProvider.SetShowHelp(this._dataGrid, ((bool)(resources.GetObject("_dataGrid.ShowHelp"))));
			this._dataGrid.TableStyles.AddRange(new System.Windows.Forms.DataGridTableStyle[] {
																								   this._mainTable});
			this._toolTip.SetToolTip(this._dataGrid, resources.GetString("_dataGrid.ToolTip"));
			this._dataGrid.Resize += new System.EventHandler(this.OnResize);
			this._dataGrid.Leave += new System.EventHandler(this._dataGrid_Leave);
			this._dataGrid.CurrentCellChanged += new System.EventHandler(this.OnCurrentCellChanged);
			this._dataGrid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.OnMouseMove);
			this._dataGrid.Click += new System.EventHandler(this._dataGrid_Click);
			// 
			// _mainTable
			// 
			this._mainTable.DataGrid = this._dataGrid;
			this._mainTable.GridColumnStyles.AddRange(new System.Windows.Forms.DataGridColumnStyle[] {
																										 this._colTag,
																										 this._colLevel,
																										 this._colDescription,
																										 this._colHelpText,
																										 this._colNull});
			this._mainTable.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this._mainTable.MappingName = "Error Table";
			this._mainTable.ReadOnly = true;
			this._mainTable.RowHeadersVisible = false;
			// 
			// _colTag
			// 
			this._colTag.Format = "";
			this._colTag.FormatInfo = null;
			resources.ApplyResources(this._colTag, "_colTag");
			this._colTag.ReadOnly = true;
			// 
			// _colLevel
			// 
			resources.ApplyResources(this._colLevel, "_colLevel");
			this._colLevel.Format = "";
			this._colLevel.FormatInfo = null;
			this._colLevel.ReadOnly = true;
			// 
			// _colDescription
			// 
			this._colDescription.Format = "";
			this._colDescription.FormatInfo = null;
			resources.ApplyResources(this._colDescription, "_colDescription");
			this._colDescription.ReadOnly = true;
			// 
			// _colHelpText
			// 
			this._colHelpText.Format = "";
			this._colHelpText.FormatInfo = null;
			resources.ApplyResources(this._colHelpText, "_colHelpText");
			this._colHelpText.ReadOnly = true;
			// 
			// _colNull
			// 
			this._colNull.Format = "";
			this._colNull.FormatInfo = null;
			resources.ApplyResources(this._colNull, "_colNull");
			this._colNull.ReadOnly = true;
			// 
			// _helpProvider
			// 
			resources.ApplyResources(this._helpProvider, "_helpProvider");
			// 
			// _toolTip
			// 
			this._toolTip.ShowAlways = true;
			// 
			// ctlErrorLog
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this._dataGrid);
			this._helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this._helpProvider.SetHelpString(this, resources.GetString("$this.HelpString"));
			this.Name = "ctlErrorLog";
			this._helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this._toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			((System.ComponentModel.ISupportInitialize)(this._dataGrid)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#region Grid/Dataset Methods
		/// <summary>
		/// Builds a new, empty set with one table named after the table style's mapping name, so
		/// the style applies to it. The first five columns take the grid columns' mapping names and
		/// are shown. SysTag, HelpDoc and HelpKey have no column style, so they are stored but not
		/// displayed.
		/// </summary>
		public DataSet GetStdDataSet()
		{
			DataSet retval = new DataSet();
			DataTable dt = new DataTable(_mainTable.MappingName);
			DataColumn dc;

			dc = new DataColumn(_colTag.MappingName, typeof(string));
			dt.Columns.Add(dc);

			dc = new DataColumn(_colLevel.MappingName, typeof(string));
			dt.Columns.Add(dc);

			dc = new DataColumn(_colDescription.MappingName, typeof(string));
			dt.Columns.Add(dc);

			dc = new DataColumn(_colHelpText.MappingName, typeof(string));
			dt.Columns.Add(dc);

			dc = new DataColumn(_colNull.MappingName, typeof(string));
			dt.Columns.Add(dc);

			dc = new DataColumn(c_SysTag, typeof(string));
			dt.Columns.Add(dc);

			dc = new DataColumn(c_HelpDoc, typeof(string));
			dt.Columns.Add(dc);

			dc = new DataColumn(c_HelpKey, typeof(string));
			dt.Columns.Add(dc);

			retval.Tables.Add(dt);

			return retval;
		}
		#endregion
		/// <summary>
		/// The binding goes by the table style's mapping name, so a passed set needs a table of
		/// that name. A null set leaves _currentDataSet null, which turns off hover tooltips.
		/// </summary>
		public void SetBinding(DataSet NewSet)
		{
			// Kept so the mouse handler knows whether a log is bound.
			_currentDataSet = NewSet;
			// Mono's DataGrid ends the current edit on its list manager when it loses the focus,
			// which fails without a data source: an unbound log shows an empty table instead.
			_dataGrid.SetDataBinding(NewSet ?? GetStdDataSet(), _mainTable.MappingName);
		}
		public void InitializeDefault()
		{
			DataSet set = GetStdDataSet();
			SetBinding(set);
		}
		/// <summary>
		/// Gives the blank last column whatever width the four visible columns leave, minus a
		/// 4-pixel margin. At Width 600 with columns of 100, 60, 300 and 80, _colNull gets 600 -
		/// 540 - 4 = 56. When the columns already fill the window it is set to 0 instead of a
		/// negative width.
		/// </summary>
		private void OnResize(object sender, System.EventArgs e)
		{
			if (this.Width > _colTag.Width + _colLevel.Width + _colDescription.Width + _colHelpText.Width + 4)
			{
				_colNull.Width = (this.Width - _colTag.Width - _colLevel.Width - _colDescription.Width - _colHelpText.Width - 4);
			}
			else
			{
				_colNull.Width = 0;
			}
			_dataGrid.HScrollBar.Width = this.Width - 4;
		}
		/// <summary>
		/// Handles the event where the current cell on the grid has changed, we then 
		/// trigger the ability to scroll the main editor window to the associated
		/// tag.
		/// </summary>
		private void OnCurrentCellChanged(object sender, System.EventArgs e)
		{
			// With no open edit document there is no editor to send the tag to, so the handler
			// returns before the refocus at its end.
			if(clsGlobals.CurrentEditDocument == null)
				return;

			if (_dataGrid.CurrentRowIndex >= 0)
			{
				//If rowIndex = CurrentRowIndex then we want to select and scroll grid to see entire entry
				this._dataGrid.Select(this._dataGrid.CurrentRowIndex);
				// The tag column of the row holds the tag passed to the editor.
				clsGlobals.CurrentEditDocument.EditorView.SegmentEditor.ActivateTag(((DataRowView)this._dataGrid.BindingContext[this._dataGrid.DataSource, this._dataGrid.DataMember].Current)[C_colTag].ToString());
			}
			this.Focus();

		}
		private void OnMouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point pt = new Point(e.X,e.Y);
			DataGrid.HitTestInfo ht = this._dataGrid.HitTest(pt);
			// A hit outside the data cells clears the tooltip and forgets the row, so re-entering
			// the same row shows its tip again.
			if((ht.Column < 0) || (ht.Row < 0))
			{
				this._toolTip.RemoveAll();

				//Reset our last selected row
				this._lastselectedrow = null;
				return;
			}
			if (_currentDataSet != null)
			{
				// ht.Row indexes the currency manager's list, which follows the grid's displayed
				// order, so this is the row under the pointer.
				System.Data.DataRow dr = ((DataRowView)((CurrencyManager)this._dataGrid.BindingContext[this._dataGrid.DataSource, this._dataGrid.DataMember]).List[ht.Row]).Row;
				if (dr != null)
				{
					if (dr != _lastselectedrow)
					{
						this._lastselectedrow = dr;
						// Puts the help text on a second line only when it is non-empty:
						// description "Too long" with help "Max 10" gives "Too long\r\nMax 10".
						string ToolTipMessage = dr[C_colHelpText].ToString();
						if(ToolTipMessage.Length > 0)
						{
							ToolTipMessage = "\r\n" + ToolTipMessage;
						}
						ToolTipMessage = dr[C_colDescription] + ToolTipMessage;
						this._toolTip.SetToolTip(this._dataGrid, ToolTipMessage);
					}
					else
					{
						this._lastselectedrow = dr;
					}
				}
			}
		}

		/// <summary>
		/// Clicking the row that is already current raises no CurrentCellChanged, so the click is
		/// forwarded to send the tag to the editor again.
		/// </summary>
		private void _dataGrid_Click(object sender, System.EventArgs e)
		{
			OnCurrentCellChanged(sender, e);
		}

		private void _dataGrid_Leave(object sender, System.EventArgs e)
		{
			this._colDescription.TextBox.Hide();
			this._colTag.TextBox.Hide();
			this._colNull.TextBox.Hide();
			this._colLevel.TextBox.Hide();
			this._colHelpText.TextBox.Hide();
		}
	}
	#endregion
}
