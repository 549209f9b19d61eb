using Newtonsoft.Json.Linq;

namespace MDPush
{
    /// <summary>
    /// A device of the signed-in user, as {device_id, device_name, device_type}. UPnPDevice is set while the
    /// device is seen on the LAN.
    /// </summary>
    public class MDDevice : IMDDevice
    {
        public MDDevice(int deviceId, string deviceName, MDDeviceType deviceType)
        {
            DeviceId = deviceId;
            DeviceName = deviceName;
            DeviceType = deviceType;
        }

        public int DeviceId { get; private set; }
        public string DeviceName { get; internal set; }
        public MDDeviceType DeviceType { get; private set; }
        public OpenSource.UPnP.UPnPDevice UPnPDevice { get; internal set; }

        public static MDDevice Parse(JObject json)
        {
            if (json == null)
            {
                return null;
            }

            return new MDDevice((int)json["device_id"], (string)json["device_name"], (MDDeviceType)(int)json["device_type"]);
        }
    }
}
