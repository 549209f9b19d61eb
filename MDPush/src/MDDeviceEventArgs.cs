/*
 * Carries the affected device to the DeviceAdded, DeviceRemoved, DeviceChanged and
 * CurrentDeviceReleased handlers.
 */
using System;

namespace MDPush
{
    public class MDDeviceEventArgs : EventArgs
    {
        public MDDeviceEventArgs(IMDDevice device)
        {
            Device = device;
        }

        public IMDDevice Device { get; private set; }
    }
}
