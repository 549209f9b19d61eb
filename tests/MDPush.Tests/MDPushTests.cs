/*
 * Runs MDPush's client against a push server started for each test. The constructor points the
 * static MDContract at that server. SignIn clears the cached device id and authorizes as "user1".
 * Dispose releases each client still holding a device, then stops the server and deletes the temp
 * folder. Events land in blocking collections, so each wait gives up after Timeout. MDContract is
 * static: a test that points it elsewhere must restore it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MDPush;
using Microsoft.Win32;
using Xunit;

namespace TORBENIX.Tests
{
    /// <summary>
    /// The jobs of MDPush, through MDPushClient against the push server stand-in (stubs/PushServer) on
    /// 127.0.0.1. Client A is the program's DefaultClient; client B is a second device of the same user, told
    /// apart by signing in under the server's other name (localhost), which keeps its own cached device id.
    /// </summary>
    public class MDPushTests : IDisposable
    {
        /// <summary>
        /// Every event wait and spin gives up after 20 s.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        readonly PushServer.PushServer server = new PushServer.PushServer();
        /// <summary>
        /// Dispose releases the clients in this list whose CurrentDevice is still set.
        /// </summary>
        readonly List<MDPushClient> signedIn = new List<MDPushClient>();
        readonly string dir = TestUtil.NewTempDir();

        public MDPushTests()
        {
            server.Start();
            // Clients connect through these static values, so they must be set before any SignIn.
            MDContract.ServerUri = server.ServerUri;
            MDContract.SocketPort = server.SocketPort;
        }

        public void Dispose()
        {
            foreach (var client in signedIn.Where(c => c.CurrentDevice != null))
            {
                client.ReleaseAuthorize();
            }
            server.Dispose();
            Directory.Delete(dir, true);
        }

        MDPushClient SignIn(MDPushClient client, string address)
        {
            // ServerAddress is static, so it is set just before this client authorizes.
            MDContract.ServerAddress = address;
            // Otherwise an id cached from an earlier run would be reused and no new device handed
            // out.
            ForgetDevice(address);
            Assert.True(client.Authorize("user1") > 0);
            // Authorize returned a positive value above. BuildPushListener(0) then opens the push
            // channel.
            Assert.True(client.BuildPushListener(0));
            signedIn.Add(client);
            return client;
        }

        /// <summary>Drops the device id the client caches per server address, which an earlier server gave out.</summary>
        static void ForgetDevice(string address)
        {
            string root = System.Windows.Forms.Application.UserAppDataRegistry.ToString();
            // Keeps the part between the first and the last backslash. "HKEY_CURRENT_USER\A\B\C"
            // gives "A\B".
            string software = root.Substring(root.IndexOf('\\') + 1, root.LastIndexOf('\\') - root.IndexOf('\\') - 1);
            string key = Path.Combine(software, string.Concat(address.Select(c => ((byte)c).ToString("X2"))));
            // With false, a key that does not exist is not an error.
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
        }

        static T Next<T>(BlockingCollection<T> items)
        {
            T item;
            Assert.True(items.TryTake(out item, Timeout), "nothing arrived in time");
            return item;
        }

        static BlockingCollection<MDReceiveDataEventArgs> Received(MDPushClient client)
        {
            var received = new BlockingCollection<MDReceiveDataEventArgs>();
            // Subscribe before anything is sent, or an early message would be missed.
            client.ReceivedData += (s, e) => received.Add(e);
            return received;
        }

        [Fact]
        public void RegisterSignInRenameAndSignOut()
        {
            var a = SignIn(MDPushClient.DefaultClient, "127.0.0.1");
            Assert.Contains(a.Devices, d => d.DeviceId == a.CurrentDevice.DeviceId);
            var added = new BlockingCollection<IMDDevice>();
            var changed = new BlockingCollection<IMDDevice>();
            var removed = new BlockingCollection<IMDDevice>();
            // Subscribed before B signs in, so A sees B arrive as DeviceAdded.
            a.DeviceAdded += (s, e) => added.Add(e.Device);

            var b = SignIn(new MDPushClient(), "localhost");
            b.DeviceChanged += (s, e) => changed.Add(e.Device);
            b.DeviceRemoved += (s, e) => removed.Add(e.Device);
            // Separate server addresses give the two clients separate cached ids, and so separate
            // devices.
            Assert.NotEqual(a.CurrentDevice.DeviceId, b.CurrentDevice.DeviceId);
            Assert.Equal(b.CurrentDevice.DeviceId, Next(added).DeviceId);
            Assert.Equal(2, b.Devices.Count);

            Assert.True(a.RenameDevice("Desk"));
            // A's rename reaches B as DeviceChanged carrying the new name.
            Assert.Equal("Desk", Next(changed).DeviceName);
            int aId = a.CurrentDevice.DeviceId;
            IMDDevice released = null;
            a.CurrentDeviceReleased += (s, e) => released = e.Device;
            // Release raises CurrentDeviceReleased on A and DeviceRemoved on B, both with A's id.
            // A later rename throws.
            Assert.True(a.ReleaseAuthorize());
            Assert.Equal(aId, released.DeviceId);
            Assert.Equal(aId, Next(removed).DeviceId);
            Assert.Throws<MDException>(() => a.RenameDevice("Desk 2"));

            // Signing in again reuses the device id cached for this server address.
            MDContract.ServerAddress = "127.0.0.1";
            // ForgetDevice is not called here, so the cached id and name come back.
            Assert.True(a.Authorize("user1") > 0);
            Assert.Equal(aId, a.CurrentDevice.DeviceId);
            Assert.Equal("Desk", a.CurrentDevice.DeviceName);

            // A client that never signed in has no session the server knows.
            var error = Assert.Throws<MDException>(() => new MDPushClient().Feedback("content", "contact"));
            Assert.Equal(1001, error.Code);

            // A restarted server holds no devices; the id the client cached from its earlier run signs in again.
            using (var restarted = new PushServer.PushServer())
            {
                restarted.Start();
                MDContract.ServerUri = restarted.ServerUri;
                MDContract.SocketPort = restarted.SocketPort;
                // The new server accepts the cached id though it never issued it.
                Assert.True(a.Authorize("user1") > 0);
                Assert.Equal(aId, a.CurrentDevice.DeviceId);
                Assert.True(a.ReleaseAuthorize());
            }
            // Restores the first server so that Dispose talks to it.
            MDContract.ServerUri = server.ServerUri;
            MDContract.SocketPort = server.SocketPort;
        }
        [Fact]
        public void PushTextToAnotherDevice()
        {
            var a = SignIn(MDPushClient.DefaultClient, "127.0.0.1");
            var b = SignIn(new MDPushClient(), "localhost");
            var received = Received(b);

            // Mixing ASCII and CJK text checks that the encoding survives the round trip.
            Assert.True(a.PushText(b.CurrentDevice.DeviceId, "", "hello 你好"));

            var e = Next(received);
            Assert.True(e.HasDisplayContent);
            Assert.Equal(a.CurrentDevice.DeviceId, e.From.DeviceId);
            Assert.Equal(MDMessageType.Text, e.Contents.Single().MessagetType);
            Assert.Equal("hello 你好", e.Contents[0].Content);
        }

        [Fact]
        public void UploadSendsFileAndDownloadRenamesOnClash()
        {
            var a = SignIn(MDPushClient.DefaultClient, "127.0.0.1");
            var b = SignIn(new MDPushClient(), "localhost");
            var received = Received(b);
            string file = Path.Combine(dir, "a.bin");
            // A fixed seed makes every run send the same 300000 bytes.
            var data = new byte[300000];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(file, data);

            var progress = new BlockingCollection<MDTransferProgressChangedEventArgs>();
            var upload = Transfer(a.PushFilesAsync(b.CurrentDevice.DeviceId, new List<string> { file }), progress);
            Assert.Equal(MDTransferResult.Success, Next(upload));
            // The web client posts its progress to the thread pool, so a report may come after the end.
            Assert.Equal(data.Length, Next(progress).TotalBytes);

            var content = Next(received).Contents.Single();
            Assert.Equal(MDMessageType.File, content.MessagetType);
            var fileContent = MDFileContent.Parse(content);
            Assert.Equal("a.bin", fileContent.FileName);
            string folder = Path.Combine(dir, "down");
            Directory.CreateDirectory(folder);
            // An older a.bin gives the auto-rename provider a clash to resolve.
            File.WriteAllText(Path.Combine(folder, "a.bin"), "older file");
            var contents = new List<MDFileContent> { fileContent };
            var downloadProgress = new BlockingCollection<MDTransferProgressChangedEventArgs>();
            var download = Transfer(b.DownloadFilesAsync(contents, new MDAutoRenameFileNameProvider(contents, folder)), downloadProgress);
            Assert.Equal(MDTransferResult.Success, Next(download));
            // The download lands as a_1.bin, and the older file stays untouched.
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "a_1.bin")));
            Assert.Equal("older file", File.ReadAllText(Path.Combine(folder, "a.bin")));
            Next(downloadProgress);

            // The store holds that content now, so a second send uploads nothing and only tells B.
            progress = new BlockingCollection<MDTransferProgressChangedEventArgs>();
            // Sending the same file again succeeds with no progress reports.
            Assert.Equal(MDTransferResult.Success, Next(Transfer(a.PushFilesAsync(b.CurrentDevice.DeviceId, new List<string> { file }), progress)));
            Assert.Empty(progress);
            // B receives the stored file's MD5 as the message content.
            Assert.Equal(fileContent.MD5, Next(received).Contents.Single().Content);
        }

        [Fact]
        public void CancelEndsTransferOnceAndQueueGoesOn()
        {
            var a = SignIn(MDPushClient.DefaultClient, "127.0.0.1");
            var b = SignIn(new MDPushClient(), "localhost");
            var received = Received(b);
            var files = new List<string>();
            for (int i = 0; i < 2; i++)
            {
                files.Add(Path.Combine(dir, "f" + i + ".txt"));
                // The Guid makes both files' contents new to the server's store.
                File.WriteAllText(files[i], "file " + i + " " + Guid.NewGuid());
            }

            // While the server holds its calls, the cancel reaches the transfer before or between its files.
            BlockingCollection<MDTransferResult> canceled;
            // Holding SyncRoot stalls the server's handlers, so the transfer cannot finish before
            // the cancel.
            lock (server.SyncRoot)
            {
                var context = a.PushFilesAsync(b.CurrentDevice.DeviceId, files);
                canceled = Transfer(context, null);
                context.CancelTransfer();
                Assert.True(context.IsCanceled);
            }
            // Completed fires with Canceled once the lock is left.
            Assert.Equal(MDTransferResult.Canceled, Next(canceled));

            var next = Transfer(a.PushFilesAsync(b.CurrentDevice.DeviceId, files.Take(1).ToList()), null);
            Assert.Equal(MDTransferResult.Success, Next(next));
            // No second result arrives, so Completed fired only once.
            Assert.Empty(canceled);
            // B gets one message with one content, which comes from the second transfer.
            Assert.Single(Next(received).Contents);
        }

        [Fact]
        public void FeedbackReachesServer()
        {
            var a = SignIn(MDPushClient.DefaultClient, "127.0.0.1");

            Assert.True(a.Feedback("the widget hides", "me@example.invalid"));

            // The server keeps each feedback as a content and contact pair, and exactly one
            // arrived.
            Assert.Equal(Tuple.Create("the widget hides", "me@example.invalid"), server.Feedbacks.Single());
        }

        [Fact]
        public void LanPushReachesPublishedDevice()
        {
            var a = SignIn(MDPushClient.DefaultClient, "127.0.0.1");
            var added = new BlockingCollection<IMDDevice>();
            a.DeviceAdded += (s, e) => added.Add(e.Device);
            var b = SignIn(new MDPushClient(), "localhost");
            // This is B's device as A sees it. The cast exposes UPnPDevice, which is set once B is
            // found on the LAN.
            var peer = (MDDevice)Next(added);
            var received = Received(b);

            b.PublishUPnPDevice();
            Assert.True(SpinWait.SpinUntil(() => peer.UPnPDevice != null, Timeout), "B not found on the LAN");
            Assert.True(a.PushText(peer.DeviceId, "", "over the LAN"));

            var message = Next(received);
            // The title embeds the sender's device name in a fixed Chinese phrase.
            Assert.Equal("来自" + a.CurrentDevice.DeviceName + "的消息", message.Title);
            Assert.Equal(a.CurrentDevice.DeviceId, message.From.DeviceId);
            Assert.Equal("over the LAN", message.Contents.Single().Content);

            // A process holds one LAN device (its ports are fixed). Once B has stopped, A publishes on the same
            // ports and sends a file to itself, which is fetched from its file server.
            b.ReleaseAuthorize();
            a.PublishUPnPDevice();
            var self = (MDDevice)a.CurrentDevice;
            Assert.True(SpinWait.SpinUntil(() => self.UPnPDevice != null, Timeout), "A not found on the LAN");
            var own = Received(a);
            string file = Path.Combine(dir, "lan.bin");
            var data = new byte[100000];
            new Random(2).NextBytes(data);
            File.WriteAllBytes(file, data);
            // A push to the device's own LAN endpoint returns no context, yet the message still
            // reaches A's ReceivedData.
            Assert.Null(a.PushFilesAsync(self.DeviceId, new List<string> { file }));

            var contents = Next(own).Contents.Select(MDFileContent.Parse).ToList();
            string folder = Path.Combine(dir, "down");
            var download = Transfer(a.DownloadFilesAsync(contents, new MDAutoRenameFileNameProvider(contents, folder)), null);
            Assert.Equal(MDTransferResult.Success, Next(download));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "lan.bin")));
        }

        static BlockingCollection<MDTransferResult> Transfer(IMDAsyncTransferContext context, BlockingCollection<MDTransferProgressChangedEventArgs> progress)
        {
            var results = new BlockingCollection<MDTransferResult>();
            // Collects every Completed result. A null progress skips the progress handler.
            context.Completed += (s, e) => results.Add(e.Result);
            if (progress != null)
            {
                context.ProgressChanged += (s, e) => progress.Add(e);
            }
            return results;
        }
    }
}
