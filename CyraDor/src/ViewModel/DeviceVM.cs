/*
 * Holds one device's id, name, kind and MDPush device in CObject's name-keyed store, so each
 * setter raises PropertyChanged only when its value changes.
 */
using MDPush;

namespace CyraDor.ViewModel
{
    /// <summary>
    /// A device of the user, as the lists show it.
    /// </summary>
    public class DeviceVM : CObject
    {
        public int DeviceId
        {
            // The store is empty before the first set, so the getter falls back to 0 instead of
            // unboxing null.
            get { return (int)(GetValue("DeviceId") ?? 0); }
            set { SetValue("DeviceId", value); }
        }

        public string DeviceName
        {
            get { return (string)GetValue("DeviceName"); }
            set { SetValue("DeviceName", value); }
        }

        public MDDeviceType DeviceType
        {
            // As with DeviceId, an unset value reads as MDDeviceType.Unknown.
            get { return (MDDeviceType)(GetValue("DeviceType") ?? MDDeviceType.Unknown); }
            set { SetValue("DeviceType", value); }
        }

        public IMDDevice MdDevice
        {
            get { return (IMDDevice)GetValue("MdDevice"); }
            set { SetValue("MdDevice", value); }
        }
    }
}
