/*
 * Describes a device read-only: its numeric id, its name and its kind.
 */
namespace MDPush
{
    public interface IMDDevice
    {
        int DeviceId { get; }
        string DeviceName { get; }
        MDDeviceType DeviceType { get; }
    }
}
