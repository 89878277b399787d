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
    }
}
