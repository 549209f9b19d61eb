/*
 * Wraps user32's EnableWindow, which enables or disables a window by its handle; a disabled window
 * receives no mouse or keyboard input.
 */
using System;
using System.Runtime.InteropServices;

namespace CyraDor.Utility
{
    /// <summary>
    /// user32 calls for WindowProperties.PreventBlock.
    /// </summary>
    internal static class Native
    {
        public enum WM
        {
            ENABLE = 0x000A
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool EnableWindow(IntPtr hWnd, [MarshalAs(UnmanagedType.Bool)] bool bEnable);

        public static void SetNativeEnabled(IntPtr hwnd, bool enabled)
        {
            // EnableWindow's return value only says whether the window was disabled before the
            // call, and it is discarded.
            EnableWindow(hwnd, enabled);
        }
    }
}
