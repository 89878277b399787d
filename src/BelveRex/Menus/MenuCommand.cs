/*
 * Describes one entry of a popup menu and builds a fresh WinForms strip item from it each time
 * CreateItem is called, so the item shows the command's state at that moment.
 */
using System;
using System.Windows.Forms;

namespace BelveRex.Menus
{
    // one entry of a PopupMenu; the text "-" makes a separator
    public class MenuCommand
    {
        private string text;
        private ImageList images;
        /// <summary>
        /// At -1 no image is looked up, because the one-argument constructor also leaves images
        /// null.
        /// </summary>
        private int imageIndex = -1;
        private EventHandler click;
        private bool enabled = true;

        public MenuCommand(string Text)
        {
            text = Text;
        }

        public MenuCommand(string Text, ImageList Images, int ImageIndex, EventHandler Click)
        {
            text = Text;
            images = Images;
            imageIndex = ImageIndex;
            click = Click;
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        // Builds the strip item that stands for this command.
        internal ToolStripItem CreateItem()
        {
            // A separator ignores the image, click handler and Enabled.
            if (text == "-")
            {
                return new ToolStripSeparator();
            }
            ToolStripMenuItem item = new ToolStripMenuItem(text);
            if (images != null)
            {
                item.Image = images.Images[imageIndex];
            }
            if (click != null)
            {
                item.Click += click;
            }
            // Enabled is copied here, so a change made after the item was built does not reach
            // that item.
            item.Enabled = enabled;
            return item;
        }
    }
}
