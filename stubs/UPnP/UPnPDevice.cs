// Stand-in for OpenSource.UPnP.UPnPDevice (UPnP.dll), written from the callers in MDPush and TORBENIX.Gui:
// a root device that serves its description and its services' actions over HTTP and announces itself by
// SSDP on the loopback interface; devices found by UPnPSmartControlPoint are remote proxies of the same class.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace OpenSource.UPnP
{
    public class UPnPDevice
    {
        private readonly List<UPnPService> services = new List<UPnPService>();
        private HttpListener listener;

        public Image Icon { get; set; }
        public bool HasPresentation { get; set; }
        public string PresentationURL { get; set; }
        public string FriendlyName { get; set; }
        public string Manufacturer { get; set; }
        public string ManufacturerURL { get; set; }
        public string ModelName { get; set; }
        public string ModelDescription { get; set; }
        public Uri ModelURL { get; set; }
        public string ModelNumber { get; set; }
        public string StandardDeviceType { get; set; }
        public string UniqueDeviceName { get; set; }
        public int ExpirationTimeout { get; private set; }
        public double Version { get; private set; }

        /// <summary>Where the description is served from: http://127.0.0.1:port/ once started, or the remote location.</summary>
        public Uri BaseURL { get; private set; }

        public UPnPService[] Services
        {
            get { lock (services) { return services.ToArray(); } }
        }

        /// <summary>
        /// ExpirationTimeout is only stored here: no NOTIFY of this stub carries it as
        /// CACHE-CONTROL max-age or is sent again before it runs out, whereas UPnP has a root
        /// device repeat its ssdp:alive within that time.
        /// </summary>
        public static UPnPDevice CreateRootDevice(int expirationSec, double version, string rootDir)
        {
            return new UPnPDevice { ExpirationTimeout = expirationSec, Version = version, HasPresentation = true };
        }

        public void AddService(UPnPService service)
        {
            service.ParentDevice = this;
            lock (services) { services.Add(service); }
        }

        public UPnPService GetService(string serviceId)
        {
            return Services.FirstOrDefault(s => s.ServiceID == serviceId);
        }

        public void StartDevice(int port)
        {
            BaseURL = new Uri(string.Format("http://127.0.0.1:{0}/", port));
            listener = new HttpListener();
            listener.Prefixes.Add(BaseURL.ToString());
            listener.Start();
            var thread = new Thread(Serve) { IsBackground = true, Name = "UPnPDevice" };
            thread.Start(listener);
            Ssdp.Publish(this);
        }

        public void StopDevice()
        {
            if (listener != null)
            {
                Ssdp.Unpublish(this);
                listener.Close();
                listener = null;
            }
        }

        private void Serve(object state)
        {
            var http = (HttpListener)state;
            while (http.IsListening)
            {
                HttpListenerContext context;
                try { context = http.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                XElement reply;
                if (context.Request.HttpMethod == "POST" && path.StartsWith("/control/"))
                {
                    var service = GetService(Uri.UnescapeDataString(path.Substring("/control/".Length)));
                    if (service == null)
                    {
                        context.Response.StatusCode = 404;
                        context.Response.Close();
                        return;
                    }
                    XElement call;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        call = XElement.Parse(reader.ReadToEnd());
                    }
                    reply = service.Answer(call);
                }
                else
                {
                    reply = Describe();
                }
                byte[] body = Encoding.UTF8.GetBytes(reply.ToString());
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception e)
            {
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.StatusDescription = e.GetBaseException().Message.Replace('\r', ' ').Replace('\n', ' ');
                    context.Response.Close();
                }
                catch
                {
                }
            }
        }

        private XElement Describe()
        {
            // The description is a bare device element, without the root element, UPnP device
            // namespace, specVersion, icon list or the SCPD, control and event URLs of each
            // service that a UPnP device description holds; FromLocation in this stub reads back
            // this shape.
            return new XElement("device",
                new XElement("friendlyName", FriendlyName),
                new XElement("manufacturer", Manufacturer),
                new XElement("manufacturerURL", ManufacturerURL),
                new XElement("modelName", ModelName),
                new XElement("modelDescription", ModelDescription),
                new XElement("modelNumber", ModelNumber),
                new XElement("modelURL", ModelURL),
                new XElement("deviceType", StandardDeviceType),
                new XElement("presentationURL", PresentationURL),
                new XElement("UDN", UniqueDeviceName),
                new XElement("serviceList", Services.Select(s => new XElement("service",
                    new XElement("serviceId", s.ServiceID),
                    new XElement("serviceType", s.ServiceURN)))));
        }

        /// <summary>Reads the description served at location and builds a proxy whose services call back there.</summary>
        internal static UPnPDevice FromLocation(Uri location)
        {
            XElement d;
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                d = XElement.Parse(web.DownloadString(location));
            }
            Func<string, string> get = name => (string)d.Element(name) ?? string.Empty;
            var device = new UPnPDevice
            {
                BaseURL = location,
                FriendlyName = get("friendlyName"),
                Manufacturer = get("manufacturer"),
                ManufacturerURL = get("manufacturerURL"),
                ModelName = get("modelName"),
                ModelDescription = get("modelDescription"),
                ModelNumber = get("modelNumber"),
                StandardDeviceType = get("deviceType"),
                PresentationURL = get("presentationURL"),
                UniqueDeviceName = get("UDN"),
            };
            Uri modelUrl;
            if (Uri.TryCreate(get("modelURL"), UriKind.Absolute, out modelUrl))
            {
                device.ModelURL = modelUrl;
            }
            foreach (var s in d.Element("serviceList").Elements("service"))
            {
                device.AddService(new UPnPService((string)s.Element("serviceId"), (string)s.Element("serviceType"),
                    new Uri(location, "control/" + Uri.EscapeDataString((string)s.Element("serviceId")))));
            }
            return device;
        }
    }
}
