using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BelveRex.Menus
{
    // a context menu built from MenuCommands
    public class PopupMenu
    {
        // The strip shown last is disposed only when the next one opens, as the click of its
        // item may still be running when it closes.
        private static ContextMenuStrip shown;

        private List<MenuCommand> menuCommands = new List<MenuCommand>();

        public List<MenuCommand> MenuCommands
        {
            get { return menuCommands; }
        }

        // Shows the menu with its top left corner at screenPos (screen coordinates) and returns
        // at once; a chosen command runs its click handler.
        public void TrackPopup(Point screenPos)
        {
            ContextMenuStrip strip = new ContextMenuStrip();
            foreach (MenuCommand command in menuCommands)
            {
                strip.Items.Add(command.CreateItem());
            }
            if (shown != null)
            {
                shown.Dispose();
            }
            shown = strip;
            strip.Show(screenPos);
        }
    }
}
