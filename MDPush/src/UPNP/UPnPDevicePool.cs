/*
 * Watches the network through a UPnP smart control point and links each discovered device to the
 * matching entry in the client's device pool. UPnPDeviceCollectionChanged is raised whenever a
 * link is made or cleared. Devices are matched by their ModelNumber read as a hex device id. A
 * device whose model number does not parse, or whose id is not in the pool, is ignored.
 */
using System;
using OpenSource.UPnP;
using MDPush.UPNP;

namespace MDPush.UPNP
{
    internal sealed class UPnPDevicePool
    {
        public event EventHandler UPnPDeviceCollectionChanged;

        private UPnPSmartControlPoint scp;

        public UPnPDevicePool()
        {
            scp = new UPnPSmartControlPoint();
            scp.OnAddedDevice += new UPnPSmartControlPoint.DeviceHandler(scp_OnAddedDevice);
            scp.OnRemovedDevice += new UPnPSmartControlPoint.DeviceHandler(scp_OnRemovedDevice);
        }

        /// <summary>
        /// A device of the user seen on the LAN (its ModelNumber is the device id in hex) is reached there
        /// from now on.
        /// </summary>
        private void scp_OnAddedDevice(UPnPSmartControlPoint sender, UPnPDevice device)
        {
            var mdDevice = FindDevice(device);
            if (mdDevice != null)
            {
                mdDevice.UPnPDevice = device;
                this.OnUPnPDeviceCollectionChanged();
            }
        }

        private void scp_OnRemovedDevice(UPnPSmartControlPoint sender, UPnPDevice device)
        {
            var mdDevice = FindDevice(device);
            // Clears the link only when the removed device is the one currently linked. A removal
            // of a different UPnPDevice with the same id leaves the current link in place.
            if (mdDevice != null && mdDevice.UPnPDevice == device)
            {
                mdDevice.UPnPDevice = null;
                this.OnUPnPDeviceCollectionChanged();
            }
        }

        private static MDDevice FindDevice(UPnPDevice device)
        {
            int deviceId;
            // UPnPRootDevice writes ModelNumber as 16 hex digits. For example, id 255 becomes
            // 00000000000000FF, which parses back to 255 here.
            if (int.TryParse(device.ModelNumber, System.Globalization.NumberStyles.HexNumber, null, out deviceId))
            {
                return MDPushClient.InternalClient.DevicePool.Find(deviceId);
            }

            return null;
        }

        private void OnUPnPDeviceCollectionChanged()
        {
            if (UPnPDeviceCollectionChanged != null)
            {
                this.UPnPDeviceCollectionChanged(this, EventArgs.Empty);
            }
        }
    }
}
