/*
 * Checks that Writer reports the progress and state held in Module1's static fields, reports no
 * error, and returns to Idle once disposed.
 */
using Writer;
using Xunit;

namespace TORBENIX.Tests
{
    public class WriterTests
    {
        [Fact]
        public void Writer_ReportsProgressAndLastError_DisposeReleases()
        {
            var writer = new Writer.Writer();
            // GetCurrentProgress reads these statics, so the values set here must come back
            // unchanged.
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
