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

        private void scp_OnAddedDevice(UPnPSmartControlPoint sender, UPnPDevice device)
        {
        }

        private void scp_OnRemovedDevice(UPnPSmartControlPoint sender, UPnPDevice device)
        {
        }

        /// <summary>
        /// Raises UPnPDeviceCollectionChanged with empty args. Does nothing when there are no
        /// subscribers.
        /// </summary>
        private void OnUPnPDeviceCollectionChanged()
        {
            if (UPnPDeviceCollectionChanged != null)
            {
                this.UPnPDeviceCollectionChanged(this, EventArgs.Empty);
            }
        }
    }
}
