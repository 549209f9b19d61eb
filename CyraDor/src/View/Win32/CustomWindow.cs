/*
 * Creates a bare native window of a given class name, whose procedure passes every message on to
 * default handling. The constructor registers the class and then creates a window of zero size
 * with no parent, menu or instance handle, which is not made visible here. Dispose destroys that
 * window.
 */
using System;
using System.Runtime.InteropServices;

namespace CyraDor.View.Win32
{
    class CustomWindow : IDisposable
    {
        /// <summary>
        /// Win32 error meaning the class name is already registered. It is treated as success, so
        /// several instances may share one class name.
        /// </summary>
        const int ERROR_CLASS_ALREADY_EXISTS = 1410;

        #region Win32 API Types
        private delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASS
        {
            public uint style;
            public IntPtr lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszMenuName;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string lpszClassName;
        }
        #endregion

        #region Win32 API Functions
        [DllImport("user32.dll", SetLastError = true)]
        static extern UInt16 RegisterClassW([In]ref WNDCLASS lpWndClass);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr CreateWindowExW(
           UInt32 dwExStyle,
           [MarshalAs(UnmanagedType.LPWStr)]
           string lpClassName,
           [MarshalAs(UnmanagedType.LPWStr)]
           string lpWindowName,
           UInt32 dwStyle,
           Int32 x,
           Int32 y,
           Int32 nWidth,
           Int32 nHeight,
           IntPtr hWndParent,
           IntPtr hMenu,
           IntPtr hInstance,
           IntPtr lpParam);

        [DllImport("user32.dll", SetLastError = true)]
        static extern IntPtr DefWindowProcW(
           IntPtr hWnd,
           UInt32 msg,
           IntPtr wParam,
           IntPtr lParam);

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool DestroyWindow(IntPtr hWnd);
        #endregion

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        bool m_disposed;
        /// <summary>
        /// A zero handle means there is nothing to destroy. Zeroing the handle after DestroyWindow
        /// makes repeated calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (m_hwnd != IntPtr.Zero)
                {
                    DestroyWindow(m_hwnd);
                    m_hwnd = IntPtr.Zero;
                }
            }
        }
        #endregion

        private IntPtr m_hwnd;
        private WndProc m_wnd_proc_delegate;
        // Shared by every instance, so a registered class never outlives its procedure.
        private static readonly WndProc s_wnd_proc_delegate = CustomWndProc;

        public CustomWindow(string class_name)
        {
            #region Parameter Validation
            // Null and empty names are refused before any native call, since registration needs a
            // class name.
            if (class_name == null) { throw new Exception("class_name is null"); }
            if (class_name == string.Empty) { throw new Exception("class_name is empty"); }
            #endregion
            //must be kept alive to avoid getting GCed
            m_wnd_proc_delegate = s_wnd_proc_delegate;
            #region Register Window class
            WNDCLASS wind_class = new WNDCLASS();
            wind_class.lpszClassName = class_name;
            wind_class.lpfnWndProc =
                 Marshal.GetFunctionPointerForDelegate(m_wnd_proc_delegate);
            UInt16 class_atom = RegisterClassW(ref wind_class);
            // The error code must be read right after RegisterClassW, before another call with
            // SetLastError can overwrite it.
            int last_error = Marshal.GetLastWin32Error();
            if (class_atom == 0 && last_error != ERROR_CLASS_ALREADY_EXISTS)
            {
                throw new Exception("Could not register window class");
            }
            #endregion
            #region Create window
            m_hwnd = CreateWindowExW(
                0,
                class_name,
                string.Empty,
                0,
                0,
                0,
                0,
                0,
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero,
                IntPtr.Zero);
            #endregion
        }
        /// <summary>
        /// Forwards every message unchanged, so the window gets only the default Windows behaviour.
        /// </summary>
        private static IntPtr CustomWndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam)
        {
            return DefWindowProcW(hWnd, msg, wParam, lParam);
        }
    }
}
