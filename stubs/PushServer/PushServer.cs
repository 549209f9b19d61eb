// Stand-in for the vendor's push server used by MDPush (the server itself can't be had). Written from the
// client's calls: on 127.0.0.1 it answers the 3DES-encrypted JSON calls (REGISTERDEVICE, AUTHORIZE,
// RELEASEAUTHORIZE, RENAMEDEVICE, FEEDBACK, FILEINFO, DEVICELIST, PUSH), keeps the push sockets (BIND <session>,
// then frames of a 4-byte little-endian length and UTF-8 JSON) and a file store keyed by content MD5, all in memory.
// Started as a program (PushServer.exe [http port [socket port]]) or in-process by the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace PushServer
{
    public class PushServer : IDisposable
    {
        class Device { public int Id; public string Name; public int Type; }
        class Session { public int Id; public string UserId; public Device Device; public List<TcpClient> Sockets = new List<TcpClient>(); }

        // The same key as MDPush.Utility.CryptogramHelper.
        static readonly byte[] Key = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes("MDPush/3DES/protocol-key"));

        readonly Dictionary<int, Device> devices = new Dictionary<int, Device>();
        readonly Dictionary<int, Session> sessions = new Dictionary<int, Session>();
        readonly Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
        readonly HttpListener http = new HttpListener();
        TcpListener push;
        int lastDeviceId, lastSessionId;

        /// <summary>Every call is answered under this lock; holding it keeps the server from answering.</summary>
        public readonly object SyncRoot = new object();

        /// <summary>The feedback received, as (content, contact).</summary>
        public readonly List<Tuple<string, string>> Feedbacks = new List<Tuple<string, string>>();

        public string ServerUri { get; private set; }
        public int SocketPort { get; private set; }

        /// <summary>Listens on 127.0.0.1 on the given ports, or on free ones where a port is 0.</summary>
        public void Start(int httpPort = 0, int socketPort = 0)
        {
            int port = httpPort;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            ServerUri = "http://127.0.0.1:" + port + "/";
            http.Prefixes.Add(ServerUri);
            http.Start();
            push = new TcpListener(IPAddress.Loopback, socketPort);
            push.Start();
            SocketPort = ((IPEndPoint)push.LocalEndpoint).Port;
            new Thread(ServeHttp) { IsBackground = true, Name = "PushServer.Http" }.Start();
            new Thread(ServePush) { IsBackground = true, Name = "PushServer.Push" }.Start();
        }

        public void Dispose()
        {
            http.Close();
            push.Stop();
            lock (SyncRoot)
            {
                foreach (var socket in sessions.Values.SelectMany(s => s.Sockets))
                {
                    socket.Close();
                }
                sessions.Clear();
            }
        }

        void ServeHttp()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = http.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                byte[] body;
                using (var read = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(read);
                    body = read.ToArray();
                }
                string path = context.Request.Url.AbsolutePath;
                byte[] reply;
                lock (SyncRoot)
                {
                    if (path.StartsWith("/object/"))
                    {
                        reply = Store(path.Substring("/object/".Length), context.Request.HttpMethod, context.Request.ContentType, body);
                    }
                    else
                    {
                        var call = JObject.Parse(Crypt(Encoding.UTF8.GetString(body), false));
                        reply = Encoding.UTF8.GetBytes(Crypt(Call((string)call["method"], (JObject)call["arg"]).ToString(), true));
                    }
                }
                response.ContentLength64 = reply.Length;
                response.OutputStream.Write(reply, 0, reply.Length);
            }
            catch (Exception e)
            {
                // Errors go back as plain JSON {error, message}, the form the client's ExceptionHelper reads.
                var fault = e as Fault ?? new Fault(500, e.GetBaseException().Message);
                byte[] reply = Encoding.UTF8.GetBytes(new JObject { { "error", fault.Code }, { "message", fault.Message } }.ToString());
                response.StatusCode = fault.Code == 404 ? 404 : 400;
                response.ContentLength64 = reply.Length;
                response.OutputStream.Write(reply, 0, reply.Length);
            }
            response.Close();
        }

        JObject Call(string method, JObject arg)
        {
            switch (method)
            {
                case "REGISTERDEVICE":
                    var device = new Device { Id = ++lastDeviceId, Name = Required(arg, "device_name"), Type = (int)arg["device_type"] };
                    devices.Add(device.Id, device);
                    return new JObject { { "device_id", device.Id } };
                case "AUTHORIZE":
                    Device known;
                    int deviceId = (int)arg["device_id"];
                    if (!devices.TryGetValue(deviceId, out known))
                    {
                        // A client keeps the id an earlier run of this server gave it. Only this machine's clients
                        // reach the server (127.0.0.1), and they register with the host name as a desktop.
                        known = new Device { Id = deviceId, Name = Dns.GetHostName(), Type = 1 };
                        devices.Add(deviceId, known);
                        lastDeviceId = Math.Max(lastDeviceId, deviceId);
                    }
                    var session = new Session { Id = ++lastSessionId, UserId = Required(arg, "user_id"), Device = known };
                    bool added = !UserDevices(session.UserId).Contains(known);
                    sessions.Add(session.Id, session);
                    if (added)
                    {
                        Announce(session, "added");
                    }
                    return new JObject { { "session_id", session.Id } };
                case "RELEASEAUTHORIZE":
                    session = SessionOf(arg);
                    sessions.Remove(session.Id);
                    session.Sockets.ForEach(s => s.Close());
                    if (!UserDevices(session.UserId).Contains(session.Device))
                    {
                        Announce(session, "removed");
                    }
                    return new JObject { { "result", true } };
                case "RENAMEDEVICE":
                    session = SessionOf(arg);
                    session.Device.Name = Required(arg, "nick_name");
                    Announce(session, "changed");
                    return new JObject { { "result", true } };
                case "FEEDBACK":
                    SessionOf(arg);
                    Feedbacks.Add(Tuple.Create(Required(arg, "content"), (string)arg["contact"]));
                    return new JObject { { "result", true } };
                case "FILEINFO":
                    string md5 = Required(arg, "md5").ToLowerInvariant();
                    return new JObject { { "isExists", files.ContainsKey(md5) }, { "objectUrl", ServerUri + "object/" + md5 } };
                case "DEVICELIST":
                    session = SessionOf(arg);
                    return new JObject { { "devices", new JArray(UserDevices(session.UserId).Select(Describe)) } };
                case "PUSH":
                    session = SessionOf(arg);
                    int target = (int)arg["device_id"];
                    if ((string)arg["user_id"] != session.UserId || !UserDevices(session.UserId).Any(d => d.Id == target))
                    {
                        throw new Fault(1004, "target device is not signed in for this user");
                    }
                    var envelope = new JObject
                    {
                        { "from", Describe(session.Device) },
                        { "title", arg["title"] },
                        { "send_date", (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds },
                        { "has_display_content", arg["has_display_content"] },
                        { "is_wan", true },
                        { "contents", arg["contents"] },
                    };
                    int sent = sessions.Values.Where(s => s.UserId == session.UserId && s.Device.Id == target)
                        .Sum(s => Send(s, envelope));
                    return new JObject { { "result", sent > 0 } };
                default:
                    throw new Fault(1000, "unknown method " + method);
            }
        }

        /// <summary>The object store: POST (multipart, as WebClient.UploadFile sends it) stores a file under its MD5, GET reads it.</summary>
        byte[] Store(string md5, string method, string contentType, byte[] body)
        {
            byte[] data;
            if (method == "GET")
            {
                if (!files.TryGetValue(md5, out data))
                {
                    throw new Fault(404, "no such object");
                }
                return data;
            }
            data = body;
            string boundary = (contentType ?? string.Empty).Split(';').Select(p => p.Trim())
                .Where(p => p.StartsWith("boundary=")).Select(p => p.Substring("boundary=".Length).Trim('"')).FirstOrDefault();
            if (boundary != null)
            {
                int start = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0) + 4;
                int end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n--" + boundary), start);
                if (start < 4 || end < 0)
                {
                    throw new Fault(1005, "malformed multipart body");
                }
                data = body.Skip(start).Take(end - start).ToArray();
            }
            if (BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "").ToLowerInvariant() != md5)
            {
                throw new Fault(1006, "content does not match its MD5");
            }
            files[md5] = data;
            return new byte[0];
        }

        void ServePush()
        {
            while (true)
            {
                TcpClient client;
                try { client = push.AcceptTcpClient(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Bind(client));
            }
        }

        void Bind(TcpClient client)
        {
            try
            {
                var line = new StringBuilder();
                var stream = client.GetStream();
                int b;
                while ((b = stream.ReadByte()) >= 0 && b != '\n')
                {
                    line.Append((char)b);
                }
                string[] words = line.ToString().Trim().Split(' ');
                int id;
                lock (SyncRoot)
                {
                    Session session;
                    if (words.Length == 2 && words[0] == "BIND" && int.TryParse(words[1], out id) && sessions.TryGetValue(id, out session))
                    {
                        session.Sockets.Add(client);
                        return;
                    }
                }
            }
            catch
            {
            }
            client.Close();
        }

        /// <summary>Writes one frame to each push socket of the session; returns how many took it.</summary>
        int Send(Session session, JObject frame)
        {
            byte[] data = Encoding.UTF8.GetBytes(frame.ToString());
            byte[] message = BitConverter.GetBytes(data.Length).Concat(data).ToArray();
            int sent = 0;
            foreach (var socket in session.Sockets.ToArray())
            {
                try
                {
                    socket.GetStream().Write(message, 0, message.Length);
                    sent++;
                }
                catch
                {
                    session.Sockets.Remove(socket);
                }
            }
            return sent;
        }

        /// <summary>Tells the user's other sessions that a device was added, removed or renamed.</summary>
        void Announce(Session origin, string deviceEvent)
        {
            var frame = new JObject { { "device_event", deviceEvent }, { "device", Describe(origin.Device) } };
            foreach (var session in sessions.Values.Where(s => s.UserId == origin.UserId && s != origin).ToArray())
            {
                Send(session, frame);
            }
        }

        List<Device> UserDevices(string userId)
        {
            return sessions.Values.Where(s => s.UserId == userId).Select(s => s.Device).Distinct().ToList();
        }

        Session SessionOf(JObject arg)
        {
            Session session;
            if (arg["session_id"] == null || !sessions.TryGetValue((int)arg["session_id"], out session))
            {
                throw new Fault(1001, "invalid session");
            }
            return session;
        }

        static JObject Describe(Device device)
        {
            return new JObject { { "device_id", device.Id }, { "device_name", device.Name }, { "device_type", device.Type } };
        }

        static string Required(JObject arg, string name)
        {
            string value = (string)arg[name];
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new Fault(1003, name + " is empty");
            }
            return value;
        }

        static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        static string Crypt(string text, bool encrypt)
        {
            using (var des = TripleDES.Create())
            {
                des.Key = Key;
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.PKCS7;
                using (var transform = encrypt ? des.CreateEncryptor() : des.CreateDecryptor())
                {
                    byte[] data = encrypt ? Encoding.UTF8.GetBytes(text) : Convert.FromBase64String(text);
                    byte[] result = transform.TransformFinalBlock(data, 0, data.Length);
                    return encrypt ? Convert.ToBase64String(result) : Encoding.UTF8.GetString(result);
                }
            }
        }

        /// <summary>PushServer.exe [http port [socket port]]: serves until the process is stopped; prints its addresses.</summary>
        public static void Main(string[] args)
        {
            var server = new PushServer();
            server.Start(args.Length > 0 ? int.Parse(args[0]) : 0, args.Length > 1 ? int.Parse(args[1]) : 0);
            Console.WriteLine(server.ServerUri + " " + server.SocketPort);
            Thread.Sleep(Timeout.Infinite);
        }

        class Fault : Exception
        {
            public Fault(int code, string message) : base(message) { Code = code; }
            public int Code { get; private set; }
        }
    }
}
