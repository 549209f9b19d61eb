using System.IO;
using TORBENIX.Function;
using TORBENIX.Basics;
using TORBENIX.Projects;
using Xunit;
namespace TORBENIX.Tests
{
    [Collection("Scheduler")]
    public class TmpCancel
    {
        [Fact]
        public void Cancel()
        {
            string dir = TestUtil.NewTempDir();
            string path = Path.Combine(dir, "rec.ts");
            File.WriteAllBytes(path, TsFile.Make(40000, f => new[] { 720, 576 }));
            Context.SelectedRecordings = new VideoTrackList { new VideoTrack { FilePath = path, CutList = new CutList() }, new VideoTrack { FilePath = path, CutList = new CutList() } };
            int id = Scheduler.Start("FunctionCutTs", null, null, 0L);
            Scheduler.Cancel(id);
            Assert.True(Scheduler.Wait(id, 60000));
            Assert.Equal(TorbenixProcessStatus.Canceled, Scheduler.Status(id));
        }
    }
}
