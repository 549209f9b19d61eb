using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CyraDor.Model;
using CyraDor.ViewModel;
using MDPush;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TORBENIX.Tests
{
    /// <summary>
    /// CyraDor's own logic that runs without WPF: the settings file, the transfer history and received files.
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

        [Fact]
        public void ReceivedFilesEndComplete()
        {
            using (var server = new PushServer.PushServer())
            {
                server.Start();
                MDContract.ServerUri = server.ServerUri;
                MDContract.SocketPort = server.SocketPort;
                // As App.OnStartup: the view model, then the sign-in. Without a WPF Application the view model stops
                // at its TransmissionCenter, after the Settings that the records use. The sign-in is Me.Login's
                // without its LAN device, whose fixed ports the MDPush tests use.
                Assert.ThrowsAny<Exception>(() => new AppViewModel());
                AppViewModel.Current.Settings.DownLoadPath = TestUtil.NewTempDir();
                var me = MDPushClient.DefaultClient;
                me.Authorize("user18");
                Assert.True(me.BuildPushListener(0));

                // Received data becomes a record whose transfer starts at once, as TransmissionCenter does it.
                var records = new List<FileRecord>();
                var history = new History();
                me.ReceivedData += (s, e) =>
                {
                    var record = history.CreateReceiveRecord(e) as FileRecord;
                    if (record != null)
                    {
                        lock (records) records.Add(record);
                        record.TransferAsync();
                    }
                };
                // Another sign-in of the user sends through the store; a push finds the receiver once its socket is bound.
                var sender = new MDPushClient();
                sender.Authorize("user18");
                int to = me.CurrentDevice.DeviceId;
                Assert.True(SpinWait.SpinUntil(() => sender.PushText(to, "", "ping"), 20000));

                string dir = TestUtil.NewTempDir();
                var random = new Random(18);
                var sent = new List<byte[]>();
                for (int i = 0; i < 16; i++)
                {
                    sent.Add(new byte[200000]);
                    random.NextBytes(sent[i]);
                    string file = Path.Combine(dir, "f" + i + ".bin");
                    File.WriteAllBytes(file, sent[i]);
                    Assert.NotNull(sender.PushFilesAsync(to, new List<string> { file }));
                }

                Assert.True(SpinWait.SpinUntil(() => { lock (records) return records.Count == 16 && records.All(r => r.TransferState >= TransferState.Fail); }, 30000),
                    "states: " + string.Join(", ", records.Select(r => r.TransferState)));
                // Progress reports are posted to the thread pool and may come after the end; they change nothing then.
                Thread.Sleep(500);
                foreach (var record in records)
                {
                    Assert.Equal(TransferState.Complete, record.TransferState);
                    Assert.Equal(100.0, record.Progress);
                    Assert.Contains(File.ReadAllBytes(record.LocalFileNames.Single()), sent);
                }
                sender.ReleaseAuthorize();
                me.ReleaseAuthorize();
            }
        }

        static MDContent Content(MDMessageType type, string content, string info)
        {
            return MDContent.Parse(new JObject { { "message_type", (int)type }, { "content", content }, { "content_info", info } });
        }
    }
}
