/*
 * Reads paths and a size from the command line, passes the size and log file name to ct3.dll's
 * Setup, then calls its Shrink on the source and destination.
 */
using System.Runtime.InteropServices;
using System;

namespace Compress32
{
    class Program
    {
		[DllImport("ct3.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void Shrink([MarshalAs(UnmanagedType.LPStr)]string szSrc, [MarshalAs(UnmanagedType.LPStr)]string szDst);

		[DllImport("ct3.dll", CallingConvention = CallingConvention.Cdecl)]
		private static extern void Setup(int Size, [MarshalAs(UnmanagedType.LPStr)]string logFilename);

		[DllImport("ct3.dll")]
		private static extern void SetVtsSize(int nVTS, int nPercent);

		[DllImport("ct3.dll")]
		private static extern int GetProgress();

		[DllImport("ct3.dll")]
		private static extern void CancelShrink();

        static void Main(string[] args)
        {
			// Fewer than four arguments throw before any native call is made.
			if (args.Length < 4)
			{
				throw new ArgumentOutOfRangeException();
			}
			string src = args[0];
			string dst = args[1];
			// int.Parse throws a FormatException if the third argument isn't an integer.
			int size = int.Parse(args[2]);
			string logFilename = args[3];

			Setup(size, logFilename);
			Shrink(src, dst);
        }
    }
}
