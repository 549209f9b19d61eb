/*
 * Publishes this machine as a UPnP root device that exposes a push service with one Push action.
 * When a peer invokes that action, ReceiveMessage is raised with the message text. The constructor
 * sets up the device description and the service. StartDevice starts the file server and then the
 * device; StopDevice stops both. FilePool is the file server's pool, so files can be registered
 * only while the device is started.
 */
using System;
using OpenSource.UPnP;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MDPush.UPNP
{
    internal class UPnPRootDevice
    {
        public event EventHandler<UPnPReceiveMessageEventArgs> ReceiveMessage;

        public const string PUSHSERVICEID = "PushService.0001";

        private UPnPDevice device;
        private int CacheTime = 900;
        private UPnPService pushService;
        private UPnPFileServer server;
        public UPnPRootDevice(string friendlyName,int deviceId)
        {
            device = UPnPDevice.CreateRootDevice(CacheTime, 1, @"web\");
            device.Icon = Resource.icon;
            device.HasPresentation = true;
            device.PresentationURL = "/";
            device.FriendlyName = friendlyName;
            device.Manufacturer = "GALTANIX";
            device.ManufacturerURL = "http://www.device-vendor.example";
            device.ModelName = "GALTANIX Device";
            device.ModelDescription = "Device For WAN PUSH";
            device.ModelURL = new Uri("http://www.device-vendor.example");
            // The id is written as 16 uppercase hex digits; UPnPDevicePool parses ModelNumber back
            // as hex to find the device.
            device.ModelNumber = deviceId.ToString("X16");
            device.StandardDeviceType = "GALTANIX Device";
            // A fresh GUID is generated for each instance, so the unique name changes with every
            // construction.
            device.UniqueDeviceName = System.Guid.NewGuid().ToString();

            // This object is passed to the service, and the Push action added next matches the
            // public Push method below, which receives the Message argument.
            pushService = new UPnPService(1, PUSHSERVICEID, "PushService", true, this);
            pushService.AddMethod("Push");

            device.AddService(pushService);
        }

        public string RootDeviceUrl
        {
            get
            {
                return device.BaseURL.ToString();
            }
        }

        /// <summary>
        /// Null until StartDevice has started the file server, and again after StopDevice.
        /// </summary>
        public UPnPFilePool FilePool
        {
            get
            {
                if (server != null)
                {
                    return server.FilePool;
                }

                return null;
            }
        }

        /// <summary>
        /// When no handler is subscribed, the incoming message is dropped.
        /// </summary>
        public void Push(string Message)
        {
            if (ReceiveMessage != null)
            {
                var e = new UPnPReceiveMessageEventArgs(Message);
                this.ReceiveMessage(this, e);
            }
        }

        public void StartDevice()
        {
            server = UPnPFileServer.StartServer();
            // The device starts on 21115, two ports above the file server's 21113.
            device.StartDevice(UPnPFileServer.PORT+2);
        }

        /// <summary>
        /// Stops the UPnP device and the file server.
        /// </summary>
        public void StopDevice()
        {
            device.StopDevice();
            if (server != null)
            {
                server.Stop();
                server = null;
            }
        }
    }
}
