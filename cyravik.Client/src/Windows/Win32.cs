using System;
using System.Runtime.InteropServices;

namespace cyravik.Client.Windows
{
    /// <summary>The user32 calls that place the browser overlay window in screen pixels.</summary>
    public static class Win32
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(System.Windows.Point point)
            {
                X = (int)Math.Round(point.X);
                Y = (int)Math.Round(point.Y);
            }
        }

        [DllImport("user32.dll")]
        public static extern bool ClientToScreen(IntPtr hWnd, ref POINT lpPoint);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
    }
}
