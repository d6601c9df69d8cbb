/*
 * Imports the Windows user32 FlashWindow call, which flashes a window given its handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Tools.Union.Utitls
{
    internal static class Win32
    {
        [DllImport("user32.dll")]
        public static extern bool FlashWindow(IntPtr hwnd, bool bInvert);
    }
}
