using System;
using System.Windows.Forms;

namespace BelveRex.Controls
{
    // a DataGrid that gives access to its horizontal scroll bar
    public class ctlDataGrid : DataGrid
    {
        public ScrollBar HScrollBar
        {
            get { return HorizScrollBar; }
        }

        // Mono's DataGrid starts editing the current cell on Enter and throws when a read-only
        // grid has no rows, so a grid without rows or data skips it.
        protected override void OnEnter(EventArgs e)
        {
            if (ListManager != null && ListManager.Count > 0)
            {
                base.OnEnter(e);
            }
        }
    }
}
