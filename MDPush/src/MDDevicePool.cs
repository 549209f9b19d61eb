using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MDPush
{
    /// <summary>
    /// The devices of the signed-in user as the client knows them, this device among them.
    /// </summary>
    internal class MDDevicePool
    {
        private readonly List<MDDevice> devices = new List<MDDevice>();

        public IMDDevice CurrentDevice { get; set; }

        public ReadOnlyCollection<IMDDevice> Devices
        {
            get
            {
                lock (devices)
                {
                    return devices.Cast<IMDDevice>().ToList().AsReadOnly();
                }
            }
        }

        public MDDevice Find(int deviceId)
        {
            lock (devices)
            {
                return devices.FirstOrDefault(d => d.DeviceId == deviceId);
            }
        }

        public void Reset(IEnumerable<MDDevice> list)
        {
            lock (devices)
            {
                devices.Clear();
                devices.AddRange(list);
            }
        }

        /// <summary>Adds the device unless one with its id is known; returns whether it was added.</summary>
        public bool Add(MDDevice device)
        {
            lock (devices)
            {
                if (devices.Any(d => d.DeviceId == device.DeviceId))
                {
                    return false;
                }

                devices.Add(device);
                return true;
            }
        }

        /// <summary>Removes the device with this id and returns it; null when it was not known.</summary>
        public MDDevice Remove(int deviceId)
        {
            lock (devices)
            {
                var device = devices.FirstOrDefault(d => d.DeviceId == deviceId);
                devices.Remove(device);
                return device;
            }
        }
    }
}
