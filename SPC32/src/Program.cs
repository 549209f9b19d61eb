/*
 * Passes a script path, a path and a parsed stream number from the command line to the native
 * fuSPCScript call, then checks every half second until a file named like the script but with a
 * "ver" extension exists, and exits.
 */
using System;
using System.Threading;

using System.Runtime.InteropServices;
using System.IO;


namespace SPC32
{
    class Program
    {
        [System.Runtime.InteropServices.DllImport("spclib.dll")]
        public static extern void fuSPCScript(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStr)] String szScriptPath, [MarshalAs(UnmanagedType.LPStr)] String szSPCPath, int nStreamNo);

        static void Main(string[] args)
        {
            // Fewer than three arguments throws, and any extra arguments are ignored.
            if (args.Length < 3)
            {
                throw new ArgumentOutOfRangeException();
            }

            //args: scriptPath, SPCPath, subStreamNo
            string scriptFile = args[0];
            string sPCPath = args[1];
            string subStreamNo = args[2];

            int streamNumber = 0;
            if (!int.TryParse(subStreamNo, out streamNumber))
                throw new ArgumentException("subStreamNo");

            fuSPCScript(IntPtr.Zero, scriptFile, sPCPath, streamNumber);

            do
            {
                Thread.Sleep(500);
                // There is no timeout, so for "job.txt" the process waits until "job.ver" appears.
                if (File.Exists(Path.ChangeExtension(scriptFile, "ver")))
                    return ;
            } while (true);
        }
    }
}
