/*
 * Declares the Win32 structs, constants and user32/gdi32 imports for drawing a bitmap with
 * per-pixel alpha onto a layered window, plus the WM_COPYDATA block; each struct keeps the native
 * field order.
 */
using System;
using System.Runtime.InteropServices;

namespace BelveRex.Win32
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SIZE
    {
        public int cx;
        public int cy;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct BLENDFUNCTION
    {
        public byte BlendOp;
        public byte BlendFlags;
        public byte SourceConstantAlpha;
        public byte AlphaFormat;
    }

    // The data block of a WM_COPYDATA message. dwData is pointer sized (ULONG_PTR); nint keeps that
    // layout and still compares with an int.
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        public nint dwData;
        public int cbData;
        public IntPtr lpData;
    }

    public enum ExtendedWindowStyles : int
    {
        /// <summary>
        /// UpdateLayeredWindow works only on a window whose extended style includes this flag.
        /// </summary>
        WS_EX_LAYERED = 0x80000
    }

    // user32 and gdi32 calls used to draw a layered window
    public class WindowsAPI
    {
        public const byte AC_SRC_OVER = 0x00;
        /// <summary>
        /// Marks the source bitmap as having per-pixel alpha, which Windows expects premultiplied.
        /// </summary>
        public const byte AC_SRC_ALPHA = 0x01;
        /// <summary>
        /// Tells UpdateLayeredWindow to blend with pblend; crKey is then not used.
        /// </summary>
        public const int ULW_ALPHA = 0x02;

        /// <summary>
        /// With IntPtr.Zero this gives the screen's DC; every DC from GetDC is given back with
        /// ReleaseDC.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("user32.dll")]
        public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref POINT pptDst, ref SIZE psize,
            IntPtr hdcSrc, ref POINT pptSrc, int crKey, ref BLENDFUNCTION pblend, int dwFlags);

        /// <summary>
        /// A memory DC from here is freed with DeleteDC, not ReleaseDC.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

        /// <summary>
        /// Returns the object that was selected before; GDI objects are selected back out of a DC
        /// before DeleteObject frees them.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(IntPtr hDC);
    }
}
