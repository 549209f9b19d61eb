// Stand-in for the vendor's web services (support and media info, SOAP 1.1 document/literal), which can't be had:
// a small HTTP server on 127.0.0.1 that answers the calls the studio's clients (TORBENIX.Services) make, from the
// device catalogue and product versions it is given and from what was sent to it. Licence and customer calls are
// always refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace TORBENIX.Stubs.WebServices
{
    public class WebServicesServer : IDisposable
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        const string RefusedCode = "403";
        public const string RefusedText = "Licence and customer requests are not served here.";

        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        readonly int catalogueVersion;
        readonly List<XElement> catalogue = new List<XElement>();
        readonly List<XElement> handlings = new List<XElement>();
        readonly Dictionary<int, int> productVersions;

        /// <summary>Reports, statistics and user device lists received, as sent (the request elements).</summary>
        public readonly List<XElement> Reports = new List<XElement>();
        public readonly List<XElement> Stats = new List<XElement>();
        public readonly List<XElement> UserDevices = new List<XElement>();
        /// <summary>Names of the calls that were refused.</summary>
        public readonly List<string> Refused = new List<string>();
        /// <summary>Status codes answered by GetStatus: the vendor system and the application.</summary>
        public int SystemOnline = 1, AppOnline = 1;

        public string BaseUrl { get; private set; }

        /// <summary>
        /// catalogue: device data as in Device.cft ("v|version", section lines "str", "rec", "cam", "player",
        /// handling lines ID|Name|ManufacturerID|ManufacturerName under "str", device lines
        /// ID|Name|Resolution|FileExtension|InstructionLink|HandlingId|Options; "g|..." lines are not devices).
        /// productVersions: newest version number by product id, for GetUpdateInfo.
        /// </summary>
        public WebServicesServer(string catalogueText, IDictionary<int, int> productVersions, int port = 0)
        {
            this.productVersions = new Dictionary<int, int>(productVersions ?? new Dictionary<int, int>());
            string category = null;
            bool handlingSection = false;
            foreach (string line in (catalogueText ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] f = line.Split('|');
                if (f[0] == "v") catalogueVersion = int.Parse(f[1]);
                else if (f.Length == 1)
                {
                    handlingSection = f[0] == "str";
                    category = f[0] == "rec" ? "Receiver" : f[0] == "cam" ? "Cam" : f[0] == "player" ? "Player" : null;
                }
                else if (handlingSection && f.Length >= 4)
                    handlings.Add(Element("HandlingInfo", Value("ID", f[0]), Value("Name", f[1]), Value("ManufacturerID", f[2]), Value("ManufacturerName", f[3])));
                else if (category != null && f.Length >= 7 && f[0] != "g")
                    catalogue.Add(Element("DeviceInfo", Value("ID", f[0]), Value("Name", f[1]), Value("Category", category),
                        Value("Resolution", f[2] == "1" ? "HD" : "SD"), Value("FileExtension", f[3]), Value("InstructionLink", f[4]),
                        Value("HandlingId", f[5]), Value("Options", f[6])));
            }
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            int status = 200;
            XElement answer;
            try
            {
                XDocument request;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    request = XDocument.Parse(reader.ReadToEnd());
                XElement call = request.Root.Element(Soap + "Body").Elements().First();
                XNamespace ns = call.Name.Namespace;
                XElement[] result = Call(call.Name.LocalName, call.Elements().FirstOrDefault());
                if (result == null) throw new InvalidOperationException("Unknown call " + call.Name.LocalName);
                answer = new XElement(ns + (call.Name.LocalName + "Response"), result);
                foreach (XElement e in answer.DescendantsAndSelf()) e.Name = ns + e.Name.LocalName;
            }
            catch (Exception ex)
            {
                status = 500;
                answer = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message));
            }
            var envelope = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", answer)));
            byte[] body = new UTF8Encoding(false).GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
            context.Response.StatusCode = status;
            context.Response.KeepAlive = false;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        /// <summary>The answer's elements for a call with its request, null for an unknown call.</summary>
        XElement[] Call(string name, XElement request)
        {
            switch (name)
            {
                case "GetDeviceList":
                    bool newer = int.Parse(Field(request, "KnownVersion") ?? "-1") < catalogueVersion;
                    return Result(name, Element("Items", Element("QueryResponseItem", Value("ResponseCode", catalogueVersion),
                        Element("Items", newer ? catalogue.Select(d => new XElement(d)).ToArray() : new XElement[0]),
                        Element("Handlings", newer ? handlings.Select(h => new XElement(h)).ToArray() : new XElement[0]))));
                case "GetStatus":
                    return Result(name, Element("Items", Element("QueryResponseItem", Value("ResponseCode", SystemOnline)),
                        Element("QueryResponseItem", Value("ResponseCode", AppOnline))));
                case "GetUpdateInfo":
                    int version;
                    productVersions.TryGetValue(int.Parse(Field(request, "product_ID") ?? "0"), out version);
                    return Result(name, Element("Items", Element("QueryResponseItem", Value("ResponseCode", version))));
                case "GetOemInfo":
                    return Result(name, Element("Items", Element("QueryResponseItem", Value("ResponseCode", 0))));
                case "SendReport":
                    return Result(name, Received(Reports, request));
                case "SendStats":
                    return Result(name, Received(Stats, request));
                case "SendUserDevices":
                    return Result(name, Received(UserDevices, request));
                case "GetOemData":
                case "GetAllResellers":
                case "GetSupportVideo":
                    // this server holds no promo data, resellers or videos
                    return Result(name, Element("ResponseInfo", Value("errorCode", 0)));
                case "GetSignedLicence":
                    Refuse(name);
                    return new[] { Error("error") };
                case "GetLicence":
                    Refuse(name);
                    return Result(name, Element("LicenceResponse", Error("ResponseInfo")));
                case "GetOfflineLicenceKey":
                case "GetParameters":
                    Refuse(name);
                    return Result(name, Error("ResponseInfo"));
                case "SelectLicence":
                case "RequestCustomerPassword":
                    Refuse(name);
                    return new[] { Error(name + "Result") };
                case "GetUserResponse":
                case "RequestCustomer":
                    Refuse(name);
                    return Result(name, Element("ResponseInfo", Value("responseCode", RefusedCode), Value("responseMsg", RefusedText)));
            }
            return null;
        }

        void Refuse(string name)
        {
            lock (Refused) Refused.Add(name);
        }

        /// <summary>Keeps what was sent; the answer is its number among those received.</summary>
        static XElement Received(List<XElement> store, XElement request)
        {
            int count;
            lock (store)
            {
                store.Add(new XElement(request));
                count = store.Count;
            }
            return Element("Value", count.ToString());
        }

        static XElement Error(string name)
        {
            return Element(name, Value("errorCode", RefusedCode), Value("errorData", RefusedText));
        }

        static XElement[] Result(string call, params object[] content)
        {
            return new[] { new XElement(call + "Result", content) };
        }

        static XElement Element(string name, params object[] content)
        {
            return new XElement(name, content);
        }

        static XElement Value(string name, object value)
        {
            return new XElement(name, value);
        }

        static string Field(XElement request, string name)
        {
            XElement field = request == null ? null : request.Elements().FirstOrDefault(e => e.Name.LocalName == name);
            return field == null ? null : field.Value;
        }

        public void Dispose()
        {
            listener.Close();
        }

        /// <summary>
        /// WebServices.exe [port [catalogue file]] [product=version ...]: prints its base URL and serves until Enter is
        /// pressed, or, when standard input is no terminal, until it is stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            string[] plain = args.Where(a => !a.Contains("=")).ToArray();
            var versions = args.Where(a => a.Contains("=")).Select(a => a.Split('=')).ToDictionary(p => int.Parse(p[0]), p => int.Parse(p[1]));
            using (var server = new WebServicesServer(plain.Length > 1 ? File.ReadAllText(plain[1]) : null, versions, plain.Length > 0 ? int.Parse(plain[0]) : 0))
            {
                Console.WriteLine(server.BaseUrl);
                if (Console.ReadLine() == null) Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
