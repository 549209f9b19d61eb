namespace MDPush
{
    /// <summary>
    /// Kind of a device, sent as device_type. The numbers match CyraDor's DeviceType (PC is Desktop).
    /// </summary>
    public enum MDDeviceType
    {
        Unknown = 0,
        Desktop = 1,
        iOS = 2,
        Android = 3,
    }
}
