/*
 * Acts as the desktop client's single gateway to the push server and the local network. Each
 * request is built as a JSON object of the form {method, arg}, encrypted with
 * CryptogramHelper.DES3Encrypt, posted to MDContract.ServerUri, and the reply is decrypted and
 * parsed. The expected call order is Authorize first, which sets DeviceId and SessionId, then
 * BuildPushListener and PublishUPnPDevice, and ReleaseAuthorize at the end. Server pushes arrive
 * over a length-prefixed TCP stream on a background thread, and LAN messages arrive from the UPnP
 * device. Both kinds end in ReceiveMessage, which raises ReceivedData.
 */
using System;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Net;
using System.IO;
using MDPush.UPNP;
using MDPush.Utility;
using Microsoft.Win32;
using MDPush.Extension;
using Newtonsoft.Json.Linq;

namespace MDPush
{
    /// <summary>
    /// 在这一层级处理所有接口调用业务
    /// </summary>
    class MDRootDevice : IDisposable
    {
        /// <summary>
        /// Holds the push connection. BuildPushListener replaces it on every call, and
        /// ReleaseAuthorize and the finalizer close it.
        /// </summary>
        TcpClient tcpClient;
        /// <summary>
        /// The background reader thread. Aborting it is how ReleaseAuthorize and the finalizer stop
        /// ReceiveData without triggering an automatic reconnect.
        /// </summary>
        Thread threadReceiveData;

        /// <summary>
        /// Stays null until PublishUPnPDevice runs and becomes null again after release. FilePool
        /// and GetFileUrl both treat null as "not published".
        /// </summary>
        UPnPRootDevice upnpRootDevice;

        /// <summary>
        /// Can be raised on a thread-pool thread for server pushes, or on whatever thread the UPnP
        /// device uses for LAN messages. Handlers must therefore allow concurrent calls.
        /// </summary>
        public event EventHandler<MDReceiveDataEventArgs> ReceivedData;

        /// <summary>
        /// 会话ID
        /// </summary>
        public int SessionId { get; private set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public int DeviceId { get; private set; }

        /// <summary>
        /// Assigned only when the server returns a session_id greater than -1, and reset to an
        /// empty string after a successful ReleaseAuthorize.
        /// </summary>
        public string UserId { get; private set; }

        public UPnPFilePool FilePool
        {
            get
            {
                if (upnpRootDevice != null)
                {
                    return upnpRootDevice.FilePool;
                }

                return null;
            }
        }

        /// <summary>
        /// 用户登录授权
        /// </summary>
        /// <param name="userId"></param>
        /// <returns>小于0：表示登录失败; 大于0：会话ID</returns>
        public int Authorize(string userId)
        {
            if (string.IsNullOrWhiteSpace(userId))
            {
                throw new ArgumentException("参数错误", "user_id");
            }

            // Reuses the device ID cached in the registry for this server address. Registration
            // with the host name happens only when no cached value exists (the result is -1 or
            // less).
            DeviceId = GetCacheDeviceId();

            if (DeviceId <= 0)
            {
                string deviceName = Dns.GetHostName();
                DeviceId = RegisterDevice(deviceName);
            }

            // Reached when both the cache and registration produced no positive ID, so the method
            // cannot authorize without a device.
            if (DeviceId <= 0)
            {
                throw new MDException((int)MDErrorCode.APP_REGIST_DEVICE_FAILED, "无法注册设备");
            }

            JObject json = new JObject();
            json.Add("method", "AUTHORIZE");
            JObject arg = new JObject();
            arg.Add("user_id", userId);
            arg.Add("device_id", DeviceId);
            json.Add("arg", arg);

            try
            {
                WebClient webClient = new WebClient();
                webClient.Encoding = Encoding.UTF8;

                string encryptionData = CryptogramHelper.DES3Encrypt(json.ToString());
                string sessionData = webClient.UploadString(MDContract.ServerUri, encryptionData);
                string data = CryptogramHelper.DES3Decrypt(sessionData);
                JObject sessionJson = JObject.Parse(data);

                // The server's session_id becomes the return value. Per the summary, a negative
                // value means the login failed.
                SessionId = (int)sessionJson["session_id"];
                if (SessionId > -1)
                {
                    UserId = userId;
                }
            }
            catch (WebException ex)
            {
                // If ExceptionHelper.ThrowWebException returns rather than throws, SessionId keeps
                // whatever value it held before this call.
                ExceptionHelper.ThrowWebException(ex);
            }

            return SessionId;
        }

        /// <summary>
        /// 创建接收服务端推送通知的连接监听
        /// </summary>
        /// <param name="retryTimes">出错重试次数</param>
        /// <returns></returns>
        public bool BuildPushListener(int retryTimes)
        {
            try
            {
                // Only a connected previous client is closed before a new one takes its place in
                // the field.
                if (tcpClient != null && tcpClient.Connected)
                {
                    tcpClient.Close();
                }

                tcpClient = new TcpClient();
                tcpClient.Connect(MDContract.ServerAddress, MDContract.SocketPort);
                NetworkStream tcpStream = tcpClient.GetStream();
                // The BIND line tells the server which session this socket belongs to, so
                // Authorize must already have set SessionId.
                byte[] bytes = Encoding.UTF8.GetBytes(String.Format("BIND {0}\r\n", SessionId));
                tcpStream.Write(bytes, 0, bytes.Length);

                // The lambda reads the tcpClient field when the thread starts running, not a copy
                // taken at this point.
                threadReceiveData = new Thread(
                    () =>
                    {
                        this.ReceiveData(tcpClient);
                    });
                // A background thread does not keep the process alive at exit.
                threadReceiveData.IsBackground = true;
                threadReceiveData.Name = "thread_ReceiveData";
                threadReceiveData.Start();

                return true;
            }
            catch (Exception)
            {
                // Every failure waits 30 seconds and then recurses with one fewer retry. For
                // example, retryTimes = 2 allows up to three connection attempts before the method
                // returns false. ReceiveData passes int.MaxValue, so in practice that path keeps
                // retrying.
                if (retryTimes > 0)
                {
                    Thread.Sleep(30000);
                    retryTimes--;
                    return this.BuildPushListener(retryTimes);
                }
            }

            return false;
        }

        /// <summary>
        /// 发布局域网设备：Push 动作与文件服务
        /// </summary>
        public void PublishUPnPDevice()
        {
            // Calling this again does nothing while a device is already published. It uses
            // DeviceId, so it belongs after Authorize.
            if (upnpRootDevice != null)
            {
                return;
            }

            upnpRootDevice = new UPnPRootDevice(Dns.GetHostName(), DeviceId);
            // LAN messages enter the same ReceiveMessage path as server pushes, so subscribers to
            // ReceivedData see both.
            upnpRootDevice.ReceiveMessage += new EventHandler<UPnPReceiveMessageEventArgs>(upnpRootDevice_ReceiveMessage);
            upnpRootDevice.StartDevice();
        }

        /// <summary>
        /// 释放授权
        /// </summary>
        /// <returns></returns>
        public bool ReleaseAuthorize()
        {
            // A negative SessionId means no session is active, which counts as already released.
            if (SessionId < 0)
            {
                return true;
            }

            try
            {
                // The reader thread is aborted before the socket is closed. Its catch block sees
                // the Aborted or AbortRequested state and does not reconnect, whereas a plain
                // socket close would make it rebuild the listener.
                if (threadReceiveData != null && threadReceiveData.ThreadState != ThreadState.Aborted)
                {
                    threadReceiveData.Abort();
                    threadReceiveData = null;
                }

                if (tcpClient != null && tcpClient.Connected)
                {
                    tcpClient.Close();
                }
            }
            catch
            {
            }

            // Local teardown is finished before the server is told. Each step swallows its own
            // errors so a failing step does not block the later ones.
            try
            {
                if (upnpRootDevice != null)
                {
                    upnpRootDevice.ReceiveMessage -= new EventHandler<UPnPReceiveMessageEventArgs>(upnpRootDevice_ReceiveMessage);
                    upnpRootDevice.StopDevice();
                    upnpRootDevice = null;
                }
            }
            catch
            {
            }

            try
            {
                JObject json = new JObject();
                json.Add("method", "RELEASEAUTHORIZE");
                JObject arg = new JObject();
                arg.Add("session_id", SessionId);
                json.Add("arg", arg);

                WebClient webClient = new WebClient();
                webClient.Encoding = Encoding.UTF8;

                string encryptionData = CryptogramHelper.DES3Encrypt(json.ToString());
                string sessionData = webClient.UploadString(MDContract.ServerUri, encryptionData);
                string data = CryptogramHelper.DES3Decrypt(sessionData);
                JObject sessionJson = JObject.Parse(data);
                bool result = (bool)sessionJson["result"];
                // Session state is cleared only when the server confirms. After that, later
                // release calls return true at once and RenameDevice rejects calls as
                // unauthorized.
                if (result)
                {
                    SessionId = -1;
                    UserId = string.Empty;
                }

                return result;
            }
            catch (WebException ex)
            {
                ExceptionHelper.ThrowWebException(ex);
            }

            return false;
        }

        /// <summary>
        /// 重命名设备
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public bool RenameDevice(string deviceName)
        {
            if (SessionId < 0)
            {
                throw new MDException((int)MDErrorCode.APP_INVALIDCALL, "未授权");
            }

            if (string.IsNullOrWhiteSpace(deviceName))
            {
                throw new MDException((int)MDErrorCode.APP_INVALIDCALL, "deviceName为空");
            }

            JObject json = new JObject();
            json.Add("method", "RENAMEDEVICE");
            JObject arg = new JObject();
            arg.Add("session_id", SessionId);
            arg.Add("nick_name", deviceName);
            json.Add("arg", arg);

            try
            {
                WebClient webClient = new WebClient();
                webClient.Encoding = Encoding.UTF8;

                string encryptionData = CryptogramHelper.DES3Encrypt(json.ToString());
                string sessionData = webClient.UploadString(MDContract.ServerUri, encryptionData);
                string data = CryptogramHelper.DES3Decrypt(sessionData);
                JObject sessionJson = JObject.Parse(data);

                return sessionJson.GetBooleanValue("result");
            }
            catch (WebException ex)
            {
                ExceptionHelper.ThrowWebException(ex);
            }

            return false;
        }

        /// <summary>
        /// 局域网文件地址：文件服务上以 MD5 命名的路径
        /// </summary>
        public string GetFileUrl(string md5)
        {
            if (upnpRootDevice == null)
            {
                return string.Empty;
            }

            // Builds a URL from the published device's host, the fixed UPnPFileServer.PORT, and
            // the MD5 as the path. That is the name under which the file server exposes a file.
            return string.Format("http://{0}:{1}/{2}", new Uri(upnpRootDevice.RootDeviceUrl).Host, UPnPFileServer.PORT, md5);
        }

        /// <summary>
        /// 推送消息：服务端以本设备为发送方封装后，经推送连接发给目标设备
        /// </summary>
        public bool Push(string userId, int deviceId, string title, JArray contents, bool hasDisplayContent)
        {
            JObject json = new JObject();
            json.Add("method", "PUSH");
            JObject arg = new JObject();
            arg.Add("session_id", SessionId);
            arg.Add("user_id", userId);
            arg.Add("device_id", deviceId);
            arg.Add("title", title);
            arg.Add("has_display_content", hasDisplayContent);
            arg.Add("contents", contents);
            json.Add("arg", arg);

            // Uses the shared Request pipeline. The session_id identifies the sender, and user_id
            // and device_id select the target.
            return Request(json).GetBooleanValue("result");
        }

        /// <summary>
        /// 当前用户的设备列表
        /// </summary>
        public MDDevice[] GetDevices()
        {
            JObject json = new JObject();
            json.Add("method", "DEVICELIST");
            JObject arg = new JObject();
            arg.Add("session_id", SessionId);
            json.Add("arg", arg);

            // OfType<JObject> keeps only object entries of the "devices" array, and each entry
            // becomes an MDDevice through MDDevice.Parse.
            return Request(json)["devices"].OfType<JObject>().Select(MDDevice.Parse).ToArray();
        }

        /// <summary>
        /// Shared request pipeline: serialize the JSON, 3DES-encrypt it, POST it, decrypt the reply
        /// and parse it. It returns null only if ThrowWebException returns instead of throwing.
        /// </summary>
        JObject Request(JObject json)
        {
            try
            {
                WebClient webClient = new WebClient();
                webClient.Encoding = Encoding.UTF8;

                string encryptionData = CryptogramHelper.DES3Encrypt(json.ToString());
                string sessionData = webClient.UploadString(MDContract.ServerUri, encryptionData);
                return JObject.Parse(CryptogramHelper.DES3Decrypt(sessionData));
            }
            catch (WebException ex)
            {
                ExceptionHelper.ThrowWebException(ex);
                return null;
            }
        }

        /// <summary>
        /// Repeats the local half of ReleaseAuthorize (stop the reader, close the socket, stop
        /// UPnP) but sends nothing to the server.
        /// </summary>
        ~MDRootDevice()
        {
            try
            {
                if (threadReceiveData != null && threadReceiveData.ThreadState != ThreadState.Aborted)
                {
                    threadReceiveData.Abort();
                    threadReceiveData = null;
                }

                if (tcpClient != null && tcpClient.Connected)
                {
                    tcpClient.Close();
                }
            }
            catch
            {
            }

            try
            {
                if (upnpRootDevice != null)
                {
                    upnpRootDevice.ReceiveMessage -= new EventHandler<UPnPReceiveMessageEventArgs>(upnpRootDevice_ReceiveMessage);
                    upnpRootDevice.StopDevice();
                    upnpRootDevice = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Passes the UPnP message text into the common parsing path on the thread that raised the
        /// event.
        /// </summary>
        void upnpRootDevice_ReceiveMessage(object sender, UPnPReceiveMessageEventArgs e)
        {
            this.ReceiveMessage(e.Message);
        }

        void ReceiveData(TcpClient client)
        {
            try
            {
                using (NetworkStream stream = client.GetStream())
                {
                    // Frame format: 4 bytes hold the payload length, followed by that many UTF-8
                    // JSON bytes. BitConverter reads the length in the machine's byte order; on a
                    // little-endian machine, bytes 05 00 00 00 give a length of 5.
                    while (true)
                    {
                        //先读取4个字节
                        byte[] byteDataLength = ReadBuffer(stream, sizeof(int));
                        int length = BitConverter.ToInt32(byteDataLength, 0);
                        byte[] byteData = ReadBuffer(stream, length);

                        // Each frame is handed to the thread pool so the read loop can go straight
                        // back to the socket. Handlers for consecutive frames may therefore run
                        // concurrently and in any order.
                        ThreadPool.QueueUserWorkItem(
                           new WaitCallback(session_DataReceived),
                           byteData);

                        Thread.Sleep(1);
                    }
                }
            }
            catch
            {
                //当前线程是否是后台正在被关闭的状态
                ThreadState ts = Thread.CurrentThread.ThreadState;
                // An abort coming from ReleaseAuthorize or the finalizer leaves the thread in one
                // of these two states, and then no reconnect happens. Any other failure, such as
                // the server closing the connection or an invalid length, starts a new listener on
                // a new thread, and this thread ends.
                if (ts != (ThreadState.Background | ThreadState.Aborted)
                    && ts != (ThreadState.Background | ThreadState.AbortRequested))
                {
                    this.BuildPushListener(int.MaxValue);
                }
            }
        }

        /// <summary>
        /// Returns exactly length bytes from the stream, or throws. A negative length, or the
        /// stream ending early, both end in MDException.
        /// </summary>
        static byte[] ReadBuffer(Stream stream, int length)
        {
            if (length < 0)
            {
                throw new MDException(-1, "Invalid data length.");
            }

            int offset = 0;
            //按块读取，内存随实际收到的数据增长
            byte[] chunk = new byte[Math.Min(length, 8192)];

            using (MemoryStream buffer = new MemoryStream(chunk.Length))
            {
                do
                {
                    // Never asks for more than what is still missing from the frame, so bytes of
                    // the next frame stay in the stream.
                    int need = Math.Min(length - offset, chunk.Length);
                    int count = stream.Read(chunk, 0, need);
                    // A zero-length frame also reaches this throw, since a zero-byte read returns
                    // 0.
                    if (count <= 0)
                    {
                        //服务端关闭了连接
                        throw new MDException(-1, "Server has closed this connection.");
                    }

                    buffer.Write(chunk, 0, count);
                    offset += count;
                }
                while (offset < length);

                return buffer.ToArray();
            }
        }

        /// <summary>
        /// Thread-pool callback for one frame. It decodes UTF-8 and swallows every exception,
        /// including JSON parse errors raised by ReceiveMessage, so an unreadable frame is dropped.
        /// </summary>
        void session_DataReceived(object data)
        {
            try
            {
                if (data is byte[])
                {
                    byte[] byteData = (byte[])data;
                    string strData = Encoding.UTF8.GetString(byteData, 0, byteData.Length);
                    this.ReceiveMessage(strData);
                }
            }
            catch
            {
            }
        }

        void ReceiveMessage(string message)
        {
            // Parsing happens outside the try block, so a malformed message throws to the caller;
            // only exceptions from event handlers are swallowed here.
            JObject jsonRoot = JObject.Parse(message);

            try
            {
                if (ReceivedData != null)
                {
                    ReceivedData(this, new MDReceiveDataEventArgs(jsonRoot));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Registers this machine as a desktop device and caches the returned ID in the registry,
        /// so later Authorize calls reuse it without registering again.
        /// </summary>
        int RegisterDevice(string deviceName)
        {
            JObject json = new JObject();
            json.Add("method", "REGISTERDEVICE");
            JObject arg = new JObject();
            arg.Add("device_name", deviceName);
            arg.Add("device_type", (int)MDDeviceType.Desktop);
            json.Add("arg", arg);

            try
            {
                WebClient webClient = new WebClient();
                webClient.Encoding = Encoding.UTF8;

                string encryptionData = CryptogramHelper.DES3Encrypt(json.ToString());
                string sessionData = webClient.UploadString(MDContract.ServerUri, encryptionData);
                string data = CryptogramHelper.DES3Decrypt(sessionData);
                JObject sessionJson = JObject.Parse(data);

                int deviceId = (int)sessionJson["device_id"];
                SetCacheDeviceId(deviceId);

                return deviceId;
            }
            catch (WebException ex)
            {
                ExceptionHelper.ThrowWebException(ex);
            }

            return -1;
        }

        /// <summary>
        /// 用户反馈信息
        /// </summary>
        /// <param name="content"></param>
        /// <param name="contact"></param>
        /// <returns></returns>
        public bool Feedback(string content, string contact)
        {
            JObject json = new JObject();
            json.Add("method", "FEEDBACK");
            JObject arg = new JObject();
            arg.Add("session_id", SessionId);
            arg.Add("content", content);
            arg.Add("contact", contact);
            json.Add("arg", arg);

            try
            {
                WebClient webClient = new WebClient();
                webClient.Encoding = Encoding.UTF8;

                string encryptionData = CryptogramHelper.DES3Encrypt(json.ToString());
                string sessionData = webClient.UploadString(MDContract.ServerUri, encryptionData);
                string data = CryptogramHelper.DES3Decrypt(sessionData);
                JObject sessionJson = JObject.Parse(data);
                bool result = (bool)sessionJson["result"];

                return result;
            }
            catch (WebException ex)
            {
                ExceptionHelper.ThrowWebException(ex);
            }

            return false;
        }

        /// <summary>
        /// Reads the cached device ID, returning -1 when the value is absent or any step fails.
        /// CreateSubKey creates the key if it is missing, so even a read leaves the key in place.
        /// </summary>
        int GetCacheDeviceId()
        {
            RegistryKey userRoot = System.Windows.Forms.Application.UserAppDataRegistry;
            if (userRoot != null)
            {
                try
                {
                    // Turns the application's registry path into a path relative to
                    // HKEY_CURRENT_USER. LastIndexOf drops the final segment and IndexOf drops the
                    // hive name, so HKEY_CURRENT_USER\Software\A\B\C becomes Software\A\B.
                    string fullName = userRoot.ToString();
                    string softwareName = fullName.Substring(0, fullName.LastIndexOf('\\'));
                    softwareName = softwareName.Substring(fullName.IndexOf('\\') + 1);

                    // The subkey is named after the hex form of the server address, so each server
                    // keeps its own cached device ID.
                    RegistryKey subkey = Registry.CurrentUser.CreateSubKey(
                        Path.Combine(softwareName, ConvertToX2String(MDContract.ServerAddress)),
                        RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (subkey != null)
                    {
                        return (int)subkey.GetValue("CacheDeviceId", -1);
                    }
                }
                catch
                {
                }
            }

            return -1;
        }

        /// <summary>
        /// Writes the device ID under the same per-server key that GetCacheDeviceId reads. Failures
        /// are ignored, and the next Authorize then registers the device again.
        /// </summary>
        void SetCacheDeviceId(int deviceId)
        {
            RegistryKey userRoot = System.Windows.Forms.Application.UserAppDataRegistry;
            if (userRoot != null)
            {
                try
                {
                    string fullName = userRoot.ToString();
                    string softwareName = fullName.Substring(0, fullName.LastIndexOf('\\'));
                    softwareName = softwareName.Substring(fullName.IndexOf('\\') + 1);

                    RegistryKey subkey = Registry.CurrentUser.CreateSubKey(
                        Path.Combine(softwareName, ConvertToX2String(MDContract.ServerAddress)),
                        RegistryKeyPermissionCheck.ReadWriteSubTree);
                    if (subkey != null)
                    {
                        subkey.SetValue("CacheDeviceId", deviceId);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes each character as two uppercase hex digits, keeping only its low 8 bits. For
        /// example, "ab" becomes "6162".
        /// </summary>
        string ConvertToX2String(string input)
        {
            StringBuilder result = new StringBuilder();

            for (int i = 0; i < input.Length; ++i)
            {
                byte value = (byte)input[i];
                result.Append(value.ToString("X2"));
            }

            return result.ToString();
        }


        #region IDisposable 成员

        public void Dispose()
        {
        }

        #endregion
    }
}
