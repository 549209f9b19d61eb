/*
 * Finds the repository root by walking up from the test assembly's folder to the one holding
 * TORBENIX.sln, with the built programs in bin below it. NewTempDir gives each test a unique empty
 * folder. RunProgram starts a built program directly on Windows and through mono elsewhere, in a
 * given working folder. It collects standard output and standard error and returns the exit code.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace TORBENIX.Tests
{
    /// <summary>Finds the output folder of the build and runs its programs the way the README starts them.</summary>
    public static class TestUtil
    {
        public static readonly string Root = FindRoot();
        public static readonly string Bin = Path.Combine(Root, "bin");

        static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "TORBENIX.sln")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }

        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "torbenix-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Runs a program of the output folder (under Mono where there is no Windows) and waits for it.</summary>
        public static int RunProgram(string exe, string workDir, out string output, params string[] args)
        {
            string path = Path.Combine(Bin, exe);
            // Each argument is wrapped in quotes so paths with spaces stay one argument.
            string quoted = string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\""));
            bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            var info = new ProcessStartInfo(windows ? path : "mono", windows ? quoted : "\"" + path + "\" " + quoted)
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process p = Process.Start(info))
            {
                // Both streams are read asynchronously before waiting, so neither full pipe can
                // block the child.
                var err = p.StandardError.ReadToEndAsync();
                var outText = p.StandardOutput.ReadToEndAsync();
                // After 60 seconds the program is killed and the test fails with a
                // TimeoutException naming it.
                if (!p.WaitForExit(60000)) { p.Kill(); throw new TimeoutException(exe); }
                // Standard output comes before standard error in the returned text; tests search
                // this text for exception names.
                output = outText.Result + err.Result;
                return p.ExitCode;
            }
        }
    }
}
