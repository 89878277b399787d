using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace BelveRex.Common
{
    // loads bitmaps embedded in an assembly
    public class ResourceHelper
    {
        // Cuts a bitmap strip into images of imageSize; the colour at transparentPixel is shown
        // as transparent.
        public static ImageList LoadBitmapStrip(Type assemblyType, string imageName, Size imageSize, Point transparentPixel)
        {
            // The colour is made transparent in a 32-bit copy of the bitmap rather than through
            // ImageList.TransparentColor: Mono paints it white there and in a 24-bit bitmap.
            Bitmap strip = new Bitmap(LoadBitmap(assemblyType, imageName));
            strip.MakeTransparent(strip.GetPixel(transparentPixel.X, transparentPixel.Y));
            ImageList images = new ImageList();
            images.ColorDepth = ColorDepth.Depth24Bit;
            images.ImageSize = imageSize;
            images.Images.AddStrip(strip);
            return images;
        }

        public static Bitmap LoadBitmap(Type assemblyType, string imageName)
        {
            // The stream stays open, as a Bitmap reads from its stream for as long as it lives.
            Stream stream = assemblyType.Assembly.GetManifestResourceStream(imageName);
            return new Bitmap(stream);
        }
    }
}
