/*
 * Declares user32 calls for reading the cursor position and reading or setting a window value by
 * index. It also holds the constants for the extended-style index and the layered and transparent
 * style flags. POINT receives screen coordinates in device pixels.
 */
using System;
using System.Runtime.InteropServices;

namespace VideoVBOXSetup
{
    public static class Win32
    {
        [DllImport("user32.dll", EntryPoint = "GetCursorPos", CharSet = CharSet.Auto)]
        public static extern bool GetCursorPos(out POINT pt);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int newVal);

        public static int GWL_EXSTYLE = -20;
        public static int WS_EX_LAYERED = 0x80000;
        public static int WS_EX_TRANSPARENT = 0x20;

        /// <summary>
        /// Two 32-bit ints, X then Y, the order the native POINT uses when GetCursorPos fills it.
        /// </summary>
        public struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }
    }
}
