using System.IO;
using System.Threading;
using Soldevik;
using Writer;
using Xunit;

namespace TORBENIX.Tests
{
    public class AuthoringTests
    {
        [Fact]
        public void AuthorDvd_WritesTheDiscFolderOfTheScript_ProgressReachesDone()
        {
            string dir = TestUtil.NewTempDir();
            string vob = Path.Combine(dir, "title.mpg"), disc = Path.Combine(dir, "disc"), script = Path.Combine(dir, "author.txt");
            File.WriteAllBytes(vob, new byte[300000]);
            File.WriteAllLines(script, new[] { "OUTPUT=" + disc, "VOB=" + vob });

            int lastProgress = -1;
            var author = new Thread(() => AuthorDvd.fuAuthor_Script_VB(System.IntPtr.Zero, script));
            author.Start();
            while (author.IsAlive)
            {
                Assert.True(AuthorDvd.fuProgress() >= lastProgress);
                lastProgress = AuthorDvd.fuProgress();
            }
            Assert.Equal(100, AuthorDvd.fuProgress());
            Assert.Equal(2, AuthorDvd.fuStatus()); // done
            Assert.Equal(300000, new FileInfo(Path.Combine(disc, "VIDEO_TS", "VTS_01_1.VOB")).Length);
            Assert.True(File.Exists(Path.Combine(disc, "VIDEO_TS", "VIDEO_TS.IFO")));

            AuthorDvd.fuAuthor_Script_VB(System.IntPtr.Zero, Path.Combine(dir, "missing.txt"));
            Assert.Equal(-1, AuthorDvd.fuStatus()); // error
        }

        [Fact]
        public void Writer_ReportsProgressAndLastError_DisposeReleases()
        {
            var writer = new Writer.Writer();
            Module1._progress = 42;
            Module1._progressState = (int)avProgressState.Writing;
            avProgress progress = writer.GetCurrentProgress();
            Assert.Equal(42, progress.Progress);
            Assert.Equal(avProgressState.Writing, progress.State);
            Assert.Equal(ErrAvWriter.ERR_NONE, writer.GetLastError());
            writer.Dispose();
            Assert.Equal(avProgressState.Idle, writer.GetCurrentProgress().State);
        }
    }
}
