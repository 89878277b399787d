using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using BelveRex.Win32;

namespace SegPlan.Controls {
  /// <summary>
  /// Form class that allows per pixel transparent and anti aliased borders, using layered windows.
  /// </summary>
  public class FullTransparentForm : Form {
    /// <summary>
    /// Create an perpixel alpha blended transparent form.
    /// </summary>
    public FullTransparentForm() {
    }

    /// <summary>
    /// Update the graphics object with a bitmap with alpha channel, fully opaque.
    /// </summary>
    /// <param name="bitmap">Bitmap, must be 32bppArgb.</param>
    public void SetBitmap(Bitmap bitmap) {
      SetBitmap(bitmap, 255);
    }


    /// <summary>
    /// Update the graphics object with a bitmap with alpha channel.
    /// </summary>
    /// <param name="bitmap">The bitmap to draw, must be 32bppArgb.</param>
    /// <param name="opacity">The opacity of the bitmap, 0 to 255.</param>
    public void SetBitmap(Bitmap bitmap, byte opacity) {
      // UpdateLayeredWindow with AC_SRC_ALPHA reads the per-pixel alpha, so any format without an
      // alpha channel is rejected here before any device context is taken.
      if (bitmap.PixelFormat != PixelFormat.Format32bppArgb) {
        throw new ApplicationException("The bitmap must be 32bpp with alpha-channel.");
      }

      IntPtr screenDc = WindowsAPI.GetDC(IntPtr.Zero);
      IntPtr memDc = WindowsAPI.CreateCompatibleDC(screenDc);
      IntPtr hBitmap = IntPtr.Zero;
      IntPtr oldBitmap = IntPtr.Zero;

      try {
        // The background colour only matters for formats without alpha; zero keeps the alpha bytes
        // of the ARGB bitmap as they are.
        hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
        // The old object is kept so it can be selected back before the bitmap is deleted.
        oldBitmap = WindowsAPI.SelectObject(memDc, hBitmap);

        SIZE size = new SIZE();
        size.cx = bitmap.Width;
        size.cy = bitmap.Height;
        POINT pointSource = new POINT();
        pointSource.x = 0;
        pointSource.y = 0;
        POINT topPos = new POINT();
        // The window is placed at its current screen position, so calling this does not move the
        // form.
        topPos.x = Left;
        topPos.y = Top;
        BLENDFUNCTION blend = new BLENDFUNCTION();
        blend.BlendOp = WindowsAPI.AC_SRC_OVER;
        blend.BlendFlags = 0;
        // Applied on top of the per-pixel alpha: 255 shows the bitmap as drawn, 128 shows it at
        // about half strength.
        blend.SourceConstantAlpha = opacity;
        blend.AlphaFormat = WindowsAPI.AC_SRC_ALPHA;

        WindowsAPI.UpdateLayeredWindow(Handle, screenDc, ref topPos, ref size, memDc, ref pointSource, 0, ref blend, WindowsAPI.ULW_ALPHA);
      }
      finally {
        // Cleanup runs even if a step above throws; the bitmap is only deselected and deleted when
        // GetHbitmap succeeded.
        WindowsAPI.ReleaseDC(IntPtr.Zero, screenDc);
        if (hBitmap != IntPtr.Zero) {
          WindowsAPI.SelectObject(memDc, oldBitmap);
          WindowsAPI.DeleteObject(hBitmap);
        }
        WindowsAPI.DeleteDC(memDc);
      }
    }
    
    protected override CreateParams CreateParams {
      get {
        CreateParams cp = base.CreateParams;
        // Without WS_EX_LAYERED the window has no layered style and the UpdateLayeredWindow call
        // has no effect.
        cp.ExStyle |= (int)ExtendedWindowStyles.WS_EX_LAYERED;
        return cp;
      }
    }
  }
}
