// Stand-in for OpenSource.UPnP.UPnPSmartControlPoint (UPnP.dll), written from the callers in MDPush and TORBENIX.Gui:
// finds root devices by SSDP (M-SEARCH and NOTIFY on 239.255.255.250:1900 over the loopback interface; the devices
// of this process are handed over directly, so that finding them does not rest on multicast), reads their
// descriptions and reports them through OnAddedDevice / OnRemovedDevice.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace OpenSource.UPnP
{
    public class UPnPSmartControlPoint
    {
        public delegate void DeviceHandler(UPnPSmartControlPoint sender, UPnPDevice device);

        public event DeviceHandler OnAddedDevice;
        public event DeviceHandler OnRemovedDevice;

        private readonly Dictionary<string, UPnPDevice> devices = new Dictionary<string, UPnPDevice>();
        private readonly UdpClient search;
        private volatile bool stopped;

        public UPnPSmartControlPoint()
        {
            Ssdp.Listen(this);
            search = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            Ssdp.UseLoopback(search);
            new Thread(Search) { IsBackground = true, Name = "UPnPSmartControlPoint" }.Start();
        }

        public UPnPDevice[] Devices
        {
            get { lock (devices) { return devices.Values.ToArray(); } }
        }

        public void Stop()
        {
            stopped = true;
            Ssdp.Unlisten(this);
            search.Close();
        }

        private void Search()
        {
            // The first search waits a moment, so that the creator can subscribe to the events first.
            byte[] request = Encoding.ASCII.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\n" +
                "MAN: \"ssdp:discover\"\r\nMX: 1\r\nST: upnp:rootdevice\r\n\r\n");
            var answers = new Thread(() =>
            {
                try
                {
                    while (!stopped)
                    {
                        var from = new IPEndPoint(IPAddress.Any, 0);
                        Heard(Ssdp.Parse(search.Receive(ref from)));
                    }
                }
                catch
                {
                }
            }) { IsBackground = true };
            answers.Start();
            foreach (int wait in new[] { 200, 800, 1000 })
            {
                Thread.Sleep(wait);
                if (stopped)
                {
                    return;
                }
                if (wait == 200)
                {
                    Ssdp.AnswerLocally(this);
                }
                try { search.Send(request, request.Length, Ssdp.Group); }
                catch { return; }
            }
        }

        /// <summary>Takes an SSDP message: an alive NOTIFY or a search answer adds its device, a byebye removes it.</summary>
        internal void Heard(Dictionary<string, string> message)
        {
            string usn, location;
            // Added devices leave the list only on a byebye: no CACHE-CONTROL max-age is read or
            // timed, so a device that goes away without one stays in Devices, whereas a UPnP
            // control point drops an advertisement once its max-age has passed.
            if (stopped || !message.TryGetValue("USN", out usn))
            {
                return;
            }
            string nts;
            UPnPDevice device = null;
            if (message.TryGetValue("NTS", out nts) && nts == "ssdp:byebye")
            {
                lock (devices)
                {
                    if (devices.TryGetValue(usn, out device))
                    {
                        devices.Remove(usn);
                    }
                }
                if (device != null && OnRemovedDevice != null)
                {
                    OnRemovedDevice(this, device);
                }
                return;
            }
            if (!message.TryGetValue("LOCATION", out location))
            {
                return;
            }
            lock (devices)
            {
                if (devices.ContainsKey(usn))
                {
                    return;
                }
                devices[usn] = null;
            }
            try
            {
                device = UPnPDevice.FromLocation(new Uri(location));
            }
            catch
            {
                lock (devices) { devices.Remove(usn); }
                return;
            }
            lock (devices) { devices[usn] = device; }
            if (OnAddedDevice != null)
            {
                OnAddedDevice(this, device);
            }
        }
    }

    /// <summary>The process's SSDP socket: answers searches for the devices started here and hands NOTIFYs to the control points.</summary>
    internal static class Ssdp
    {
        internal static readonly IPEndPoint Group = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
        private static readonly List<UPnPDevice> published = new List<UPnPDevice>();
        private static readonly List<UPnPSmartControlPoint> listeners = new List<UPnPSmartControlPoint>();
        private static UdpClient socket;

        internal static void UseLoopback(UdpClient client)
        {
            try
            {
                client.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
                client.MulticastLoopback = true;
            }
            catch (SocketException)
            {
            }
        }

        internal static void Publish(UPnPDevice device)
        {
            Open();
            lock (published) { published.Add(device); }
            Announce(Notify(device, "ssdp:alive"));
        }

        internal static void Unpublish(UPnPDevice device)
        {
            lock (published) { published.Remove(device); }
            Announce(Notify(device, "ssdp:byebye"));
        }

        /// <summary>Answers a control point of this process for the devices published here, as a search would.</summary>
        internal static void AnswerLocally(UPnPSmartControlPoint controlPoint)
        {
            UPnPDevice[] devices;
            lock (published) { devices = published.ToArray(); }
            foreach (var device in devices)
            {
                controlPoint.Heard(Parse(Encoding.ASCII.GetBytes(Answer(device))));
            }
        }

        internal static void Listen(UPnPSmartControlPoint controlPoint)
        {
            Open();
            lock (listeners) { listeners.Add(controlPoint); }
        }

        internal static void Unlisten(UPnPSmartControlPoint controlPoint)
        {
            lock (listeners) { listeners.Remove(controlPoint); }
        }

        internal static Dictionary<string, string> Parse(byte[] data)
        {
            var lines = Encoding.ASCII.GetString(data).Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            var message = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            message["START"] = lines.Length > 0 ? lines[0] : string.Empty;
            foreach (var line in lines.Skip(1))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                {
                    message[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
            }
            return message;
        }

        private static string Answer(UPnPDevice device)
        {
            // A search answer here has only ST, LOCATION and USN; UPnP also requires
            // CACHE-CONTROL, EXT and SERVER in it.
            return "HTTP/1.1 200 OK\r\nST: upnp:rootdevice\r\nLOCATION: " + device.BaseURL +
                "\r\nUSN: uuid:" + device.UniqueDeviceName + "::upnp:rootdevice\r\n\r\n";
        }

        /// <summary>Sends a NOTIFY to the group (for other processes) and hands it to this process's control points.</summary>
        private static void Announce(string notify)
        {
            Send(notify, Group);
            Tell(Parse(Encoding.ASCII.GetBytes(notify)));
        }

        private static void Tell(Dictionary<string, string> message)
        {
            UPnPSmartControlPoint[] controlPoints;
            lock (listeners) { controlPoints = listeners.ToArray(); }
            foreach (var controlPoint in controlPoints)
            {
                ThreadPool.QueueUserWorkItem(_ => controlPoint.Heard(message));
            }
        }

        private static string Notify(UPnPDevice device, string nts)
        {
            // Likewise the NOTIFY lacks the CACHE-CONTROL and SERVER lines that UPnP requires in
            // an ssdp:alive; a byebye needs neither.
            return "NOTIFY * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\nNT: upnp:rootdevice\r\nNTS: " + nts +
                "\r\nLOCATION: " + device.BaseURL + "\r\nUSN: uuid:" + device.UniqueDeviceName + "::upnp:rootdevice\r\n\r\n";
        }

        private static void Send(string text, IPEndPoint to)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            try
            {
                using (var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
                {
                    UseLoopback(client);
                    client.Send(data, data.Length, to);
                }
            }
            catch (SocketException)
            {
                // No multicast here: only the control points of this process hear of the device.
            }
        }

        private static void Open()
        {
            lock (published)
            {
                if (socket != null)
                {
                    return;
                }
                var client = new UdpClient();
                try
                {
                    client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    client.Client.Bind(new IPEndPoint(IPAddress.Any, Group.Port));
                    client.JoinMulticastGroup(Group.Address, IPAddress.Loopback);
                }
                catch (SocketException)
                {
                    // Port 1900 taken or no multicast on loopback: other processes' devices stay unseen.
                    client.Close();
                    return;
                }
                socket = client;
            }
            new Thread(Receive) { IsBackground = true, Name = "SSDP" }.Start();
        }

        private static void Receive()
        {
            while (true)
            {
                var from = new IPEndPoint(IPAddress.Any, 0);
                Dictionary<string, string> message;
                try { message = Parse(socket.Receive(ref from)); }
                catch (SocketException) { continue; }
                // A search is answered at once for every published device, whatever its ST,
                // without the random wait of up to MX seconds that UPnP asks of a device.
                if (message["START"].StartsWith("M-SEARCH"))
                {
                    UPnPDevice[] devices;
                    lock (published) { devices = published.ToArray(); }
                    foreach (var device in devices)
                    {
                        Send(Answer(device), from);
                    }
                }
                else if (message["START"].StartsWith("NOTIFY"))
                {
                    Tell(message);
                }
            }
        }
    }
}
