/*
 * Runs the built Compress32 and SPC32 programs through TestUtil.RunProgram in a fresh temporary
 * folder and checks their exit codes, output text and written files. Compress32 with four
 * arguments must produce a destination as long as its 5000-byte input and a log line naming
 * source, destination and target. With three arguments it must fail with
 * ArgumentOutOfRangeException before writing any file. SPC32 must write the script after a stream
 * header line plus a .ver file, and must refuse a non-numeric stream number with an
 * ArgumentException that names subStreamNo.
 */
using System.IO;
using Xunit;

namespace TORBENIX.Tests
{
    public class Compress32Tests
    {
        [Fact]
        public void ShrinkWritesDestinationAndLog()
        {
            string dir = TestUtil.NewTempDir();
            File.WriteAllBytes(Path.Combine(dir, "VTS_01_1.VOB"), new byte[5000]);
            string output;
            int rc = TestUtil.RunProgram("Compress32.exe", dir, out output, "VTS_01_1.VOB", "out.VOB", "4300", "shrink.log");
            // The captured output is the assertion message, so a failure shows what the program
            // printed on standard output and standard error.
            Assert.True(rc == 0, output);
            Assert.Equal(5000, new FileInfo(Path.Combine(dir, "out.VOB")).Length);
            Assert.Contains("VTS_01_1.VOB -> out.VOB (target 4300 MB)", File.ReadAllText(Path.Combine(dir, "shrink.log")));
        }

        [Fact]
        public void FewerThanFourArgumentsEndBeforeTheLibrary()
        {
            string dir = TestUtil.NewTempDir();
            string output;
            int rc = TestUtil.RunProgram("Compress32.exe", dir, out output, "a", "b", "4300");
            Assert.NotEqual(0, rc);
            Assert.Contains("ArgumentOutOfRangeException", output);
            // An empty folder shows that not even the log file was created before the failure.
            Assert.Empty(Directory.GetFiles(dir));
        }
    }

    public class Spc32Tests
    {
        [Fact]
        public void ScriptIsCompiledAndMarkerWritten()
        {
            string dir = TestUtil.NewTempDir();
            File.WriteAllText(Path.Combine(dir, "menu.sst"), "st_format\tSP\n");
            string output;
            int rc = TestUtil.RunProgram("SPC32.exe", dir, out output, Path.Combine(dir, "menu.sst"), Path.Combine(dir, "menu.spc"), "1");
            Assert.True(rc == 0, output);
            Assert.Equal("SPC stream 1\nst_format\tSP\n", File.ReadAllText(Path.Combine(dir, "menu.spc")));
            Assert.True(File.Exists(Path.Combine(dir, "menu.ver")));
        }

        [Fact]
        public void NonNumericStreamNumberIsRefused()
        {
            string dir = TestUtil.NewTempDir();
            string output;
            int rc = TestUtil.RunProgram("SPC32.exe", dir, out output, "menu.sst", "menu.spc", "first");
            Assert.NotEqual(0, rc);
            Assert.Contains("ArgumentException", output);
            Assert.Contains("subStreamNo", output);
        }
    }
}
