/*
 * Declares kernel32 functions that load a native library at run time, find an exported function in
 * it by name, and unload it.
 */
using System;
using System.Runtime.InteropServices;

namespace TORBENIX.Function
{
    internal static class NativeMethods
    {
        [DllImport("kernel32.dll")]
        public static extern IntPtr LoadLibrary(string dllToLoad);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GetProcAddress(IntPtr hModule,string procedureName);

        [DllImport("kernel32.dll")]
        public static extern bool FreeLibrary(IntPtr hModule);

    }
}
