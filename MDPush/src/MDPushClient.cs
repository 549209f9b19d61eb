using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using MDPush.UPNP;
using Newtonsoft.Json.Linq;

namespace MDPush
{
    /// <summary>
    /// The library's client: signs this device in with the push server, keeps the user's device list, sends
    /// texts, SMS and files to a device (over the LAN when the device is seen there, else through the server
    /// and its store), and raises what arrives.
    /// </summary>
    public class MDPushClient
    {
        private static readonly MDPushClient defaultClient = new MDPushClient();
        private UPnPDevicePool upnpDevicePool;

        public MDPushClient()
        {
            RootDevice = new MDRootDevice();
            RootDevice.ReceivedData += RootDevice_ReceivedData;
            DevicePool = new MDDevicePool();
        }

        /// <summary>The program's client.</summary>
        public static MDPushClient DefaultClient
        {
            get { return defaultClient; }
        }

        internal static MDPushClient InternalClient
        {
            get { return defaultClient; }
        }

        public event EventHandler<MDReceiveDataEventArgs> ReceivedData;
        public event EventHandler<MDDeviceEventArgs> DeviceChanged;
        public event EventHandler<MDDeviceEventArgs> DeviceAdded;
        public event EventHandler<MDDeviceEventArgs> DeviceRemoved;
        public event EventHandler<MDDeviceEventArgs> CurrentDeviceReleased;

        internal MDRootDevice RootDevice { get; private set; }
        internal MDDevicePool DevicePool { get; private set; }

        public string UserId
        {
            get { return RootDevice.UserId; }
        }

        public IMDDevice CurrentDevice
        {
            get { return DevicePool.CurrentDevice; }
        }

        /// <summary>The user's devices, this one among them.</summary>
        public ReadOnlyCollection<IMDDevice> Devices
        {
            get { return DevicePool.Devices; }
        }

        /// <summary>
        /// Signs in (registering this device first if it has no id yet), loads the user's devices and starts
        /// looking for them on the LAN. Returns the session id.
        /// </summary>
        public int Authorize(string userId)
        {
            int sessionId = RootDevice.Authorize(userId);
            DevicePool.Reset(RootDevice.GetDevices());
            DevicePool.CurrentDevice = (IMDDevice)DevicePool.Find(RootDevice.DeviceId)
                ?? new MDDevice(RootDevice.DeviceId, Dns.GetHostName(), MDDeviceType.Desktop);
            if (upnpDevicePool == null)
            {
                upnpDevicePool = new UPnPDevicePool();
            }

            return sessionId;
        }

        /// <summary>Connects the push socket, on which the server sends what arrives for this device.</summary>
        public bool BuildPushListener(int retryTimes)
        {
            return RootDevice.BuildPushListener(retryTimes);
        }

        /// <summary>Makes this device reachable on the LAN (the Push action and the file server).</summary>
        public void PublishUPnPDevice()
        {
            RootDevice.PublishUPnPDevice();
        }

        /// <summary>Signs out; CurrentDeviceReleased tells of it.</summary>
        public bool ReleaseAuthorize()
        {
            var device = CurrentDevice;
            bool result = RootDevice.ReleaseAuthorize();
            if (result)
            {
                DevicePool.Reset(new MDDevice[0]);
                DevicePool.CurrentDevice = null;
                Raise(CurrentDeviceReleased, device);
            }

            return result;
        }

        public bool RenameDevice(string deviceName)
        {
            bool result = RootDevice.RenameDevice(deviceName);
            var device = CurrentDevice as MDDevice;
            if (result && device != null)
            {
                device.DeviceName = deviceName;
                Raise(DeviceChanged, device);
            }

            return result;
        }

        public bool Feedback(string content, string contact)
        {
            return RootDevice.Feedback(content, contact);
        }

        public bool PushText(int deviceId, string title, string text)
        {
            return GetPushAdapter(deviceId).PushText(UserId, title, text);
        }

        public bool SendSMS(int deviceId, string phoneNumber, string text)
        {
            return GetPushAdapter(deviceId).SendSMS(UserId, phoneNumber, text);
        }

        /// <summary>
        /// Sends files to a device. Through the server they go to the store first, and the context tells the
        /// progress and the end, and can cancel. A device seen on the LAN is told where to fetch them on this
        /// device's file server once that runs (PublishUPnPDevice); then there is no transfer to follow (null).
        /// </summary>
        public IMDAsyncTransferContext PushFilesAsync(int deviceId, List<string> fileNames)
        {
            var adapter = GetPushAdapter(deviceId);
            if (RootDevice.FilePool == null)
            {
                adapter = new MDServerPushAdapter(RootDevice, adapter.TargetDevice);
            }

            return adapter.PushFileAsync(UserId, fileNames);
        }

        /// <summary>Downloads files from the store to the local names the provider gives.</summary>
        public IMDAsyncDownloadContext DownloadFilesAsync(List<MDFileContent> fileContents, IDownloadFileNameProvider fileNameProvider)
        {
            var context = new MDDownloadContext();
            context.FileContents = fileContents;
            context.FileNameProvider = fileNameProvider;
            MDTransferQuene.Quene.AddDownloadContext(context);
            return context;
        }

        private MDPushAdapter GetPushAdapter(int deviceId)
        {
            var device = DevicePool.Find(deviceId);
            if (device == null)
            {
                throw new MDException((int)MDErrorCode.APP_INVALIDCALL, "未知设备");
            }

            if (device.UPnPDevice != null)
            {
                return new UPnPPushAdapter(device);
            }

            return new MDServerPushAdapter(RootDevice, device);
        }

        /// <summary>
        /// A frame with device_event tells of a change in the user's devices; any other is received data.
        /// </summary>
        private void RootDevice_ReceivedData(object sender, MDReceiveDataEventArgs e)
        {
            var deviceEvent = (string)e.Data["device_event"];
            if (deviceEvent == null)
            {
                if (ReceivedData != null)
                {
                    ReceivedData(this, e);
                }

                return;
            }

            var device = MDDevice.Parse(e.Data["device"] as JObject);
            if (deviceEvent == "added" && DevicePool.Add(device))
            {
                Raise(DeviceAdded, device);
            }
            else if (deviceEvent == "removed" && (device = DevicePool.Remove(device.DeviceId)) != null)
            {
                Raise(DeviceRemoved, device);
            }
            else if (deviceEvent == "changed")
            {
                var known = DevicePool.Find(device.DeviceId);
                if (known != null)
                {
                    known.DeviceName = device.DeviceName;
                    Raise(DeviceChanged, known);
                }
            }
        }

        private void Raise(EventHandler<MDDeviceEventArgs> handler, IMDDevice device)
        {
            if (handler != null)
            {
                handler(this, new MDDeviceEventArgs(device));
            }
        }
    }
}
