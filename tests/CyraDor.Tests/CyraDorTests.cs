using System;
using System.IO;
using System.Linq;
using CyraDor.Model;
using CyraDor.ViewModel;
using MDPush;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TORBENIX.Tests
{
    /// <summary>
    /// CyraDor's own logic that runs without WPF: the settings file and the transfer history.
    /// The data folder is moved to a temporary one (XDG_CONFIG_HOME under Mono).
    /// </summary>
    public class CyraDorTests
    {
        public CyraDorTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TestUtil.NewTempDir());
        }

        [Fact]
        public void SettingsAreSavedEncryptedAndLoadedBack()
        {
            string downloads = TestUtil.NewTempDir();
            var settings = new SettingsViewModel();
            Assert.True(settings.ShowWinget);
            settings.ShowWinget = false;
            settings.MinToNotifyIcon = false;
            settings.DownLoadPath = downloads;
            settings.SaveSetting();

            string file = Path.Combine(DirectoryHelper.ApplicationData, "Settings");
            Assert.DoesNotContain("ShowWinget", File.ReadAllText(file));

            var loaded = new SettingsViewModel();
            Assert.False(loaded.ShowWinget);
            Assert.False(loaded.MinToNotifyIcon);
            Assert.True(loaded.ShowNotifyWindow);
            Assert.Equal(downloads, loaded.DownLoadPath);

            // A file this program can't decrypt leaves the defaults.
            File.WriteAllText(file, "not a settings file");
            Assert.True(new SettingsViewModel().ShowWinget);
        }

        [Fact]
        public void HistoryIsSavedAndLoadedWithItsRecordTypes()
        {
            var me = new MDDevice(1, "pc", MDDeviceType.Desktop);
            var phone = new MDDevice(2, "phone", MDDeviceType.Android);
            var history = new History();

            var text = new TextRecord { From = me, To = phone, Direction = Direction.Send };
            text.Contents.Add(Content(MDMessageType.Text, "hello", ""));
            text.TransferState = TransferState.Success;

            var file = new FileRecord { From = phone, To = me, Direction = Direction.Receive };
            file.Contents.Add(Content(MDMessageType.File, "0123abcd", "{\"file_name\":\"a.txt\",\"file_size\":3}"));
            file.LocalFileNames.Add("/tmp/a.txt");
            file.TransferState = TransferState.Transfering;

            var mirror = new MirrorRecord { From = phone, To = me, Direction = Direction.Receive };
            mirror.Contents.Add(Content(MDMessageType.Mirror, "see you", "{\"package_name\":\"sms\",\"app_name\":\"SMS\",\"token\":\"t1\",\"phone\":\"123\"}"));

            history.Records.Add(mirror);
            history.Records.Add(file);
            history.Records.Add(text);
            string path = Path.Combine(TestUtil.NewTempDir(), "history");
            history.Save(path);

            var records = History.Load(path).Records;
            Assert.Equal(3, records.Count);
            var loadedMirror = Assert.IsType<MirrorRecord>(records[0]);
            Assert.Equal("sms", loadedMirror.AppInfo.PackageName);
            Assert.Equal("123", loadedMirror.ContactInfo.Phone);
            var loadedFile = Assert.IsType<FileRecord>(records[1]);
            Assert.Equal("a.txt", loadedFile.FileNames);
            Assert.Equal("/tmp/a.txt", loadedFile.LocalFileNames.Single());
            // A transfer still running when saved comes back as failed.
            Assert.Equal(TransferState.Fail, loadedFile.TransferState);
            var loadedText = Assert.IsType<TextRecord>(records[2]);
            Assert.Equal("hello", loadedText.Text);
            Assert.Equal(TransferState.Success, loadedText.TransferState);
            Assert.Equal("phone", loadedText.To.DeviceName);
        }

        static MDContent Content(MDMessageType type, string content, string info)
        {
            return MDContent.Parse(new JObject { { "message_type", (int)type }, { "content", content }, { "content_info", info } });
        }
    }
}
