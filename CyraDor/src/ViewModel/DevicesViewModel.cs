/*
 * Keeps a bindable list of the account's devices other than the current one, a separate
 * CurrentDevice entry, and two visibility flags that switch between an empty-state view and the
 * list. The constructor copies each IMDDevice into a DeviceVM. The device whose id matches the
 * push client's current device goes to CurrentDevice, and the rest go to Devices. It then
 * subscribes to the push client's device events and the user's logout event. The change, add and
 * remove handlers each take a shared static lock and search Devices by id from the end. Logout
 * detaches every one of these handlers.
 */
using MDPush;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace CyraDor.ViewModel
{
    public class DevicesViewModel : CObject
    {
        public DeviceVM CurrentDevice
        {
            get { return ((DeviceVM)(GetValue("CurrentDevice"))); }
            set { SetValue("CurrentDevice", value); }
        }

        public ObservableCollection<DeviceVM> Devices
        {
            get { return ((ObservableCollection<DeviceVM>)(GetValue("Devices"))); }
            set { SetValue("Devices", value); }
        }

        /// <summary>
        /// Kept opposite to DeviceListVisibility: every assignment in this class sets one to
        /// Visible and the other to Hidden in the same step.
        /// </summary>
        public Visibility NoDevicesVisibility
        {
            get { return ((Visibility)(GetValue("NoDevicesVisibility"))); }
            set { SetValue("NoDevicesVisibility", value); }
        }

        public Visibility DeviceListVisibility
        {
            get { return ((Visibility)(GetValue("DeviceListVisibility"))); }
            set { SetValue("DeviceListVisibility", value); }
        }

        public DevicesViewModel(ReadOnlyCollection<IMDDevice> devices)
        {
            this.Devices = new ObservableCollection<DeviceVM>();
            // Starts in the empty state and flips only when a non-current device is added. For
            // example, if devices holds just the current device, Devices stays empty and the empty
            // view remains shown.
            this.NoDevicesVisibility = Visibility.Visible;
            this.DeviceListVisibility = Visibility.Hidden;

            if (devices != null && devices.Count > 0)
            {
                DeviceVM model;

                foreach (IMDDevice d in devices)
                {
                    model = new DeviceVM();
                    model.DeviceId = d.DeviceId;
                    model.DeviceName = d.DeviceName;
                    model.DeviceType = d.DeviceType;
                    model.MdDevice = d;

                    // The push client's current device is read on each iteration, and the matching
                    // device is kept out of the list so it is never shown among the others.
                    if (d.DeviceId == MDPushClient.DefaultClient.CurrentDevice.DeviceId)
                    {
                        this.CurrentDevice = model;
                    }
                    else
                    {
                        this.Devices.AddOnUI(model);
                        this.NoDevicesVisibility = Visibility.Hidden;
                        this.DeviceListVisibility = Visibility.Visible;
                    }
                }
            }

            // These subscriptions belong to this instance and are removed only when LoginOuted
            // fires, so until then the instance keeps receiving device events.
            AppViewModel.Current.Me.LoginOuted += new EventHandler(Me_LoginOuted);
            MDPushClient.DefaultClient.DeviceChanged += new EventHandler<MDDeviceEventArgs>(DefaultClient_DeviceChanged);
            MDPushClient.DefaultClient.DeviceAdded += new EventHandler<MDDeviceEventArgs>(DefaultClient_DeviceAdded);
            MDPushClient.DefaultClient.DeviceRemoved += new EventHandler<MDDeviceEventArgs>(DefaultClient_DeviceRemoved);
            MDPushClient.DefaultClient.CurrentDeviceReleased += new EventHandler<MDDeviceEventArgs>(DefaultClient_CurrentDeviceReleased);
        }

        private void Me_LoginOuted(object sender, EventArgs e)
        {
            // Unsubscribing with a freshly created delegate works because delegate equality
            // compares the target object and the method, not the delegate instance.
            AppViewModel.Current.Me.LoginOuted -= new EventHandler(Me_LoginOuted);
            MDPushClient.DefaultClient.DeviceChanged -= new EventHandler<MDDeviceEventArgs>(DefaultClient_DeviceChanged);
            MDPushClient.DefaultClient.DeviceAdded -= new EventHandler<MDDeviceEventArgs>(DefaultClient_DeviceAdded);
            MDPushClient.DefaultClient.DeviceRemoved -= new EventHandler<MDDeviceEventArgs>(DefaultClient_DeviceRemoved);
            MDPushClient.DefaultClient.CurrentDeviceReleased -= new EventHandler<MDDeviceEventArgs>(DefaultClient_CurrentDeviceReleased);
        }

        ~DevicesViewModel()
        {
        }

        /// <summary>
        /// Static, so every DevicesViewModel instance shares it, and the device handlers of all
        /// instances run one at a time.
        /// </summary>
        public static object locker = new object();
        private void DefaultClient_DeviceChanged(object sender, MDDeviceEventArgs e)
        {
            lock (locker)
            {
                // Only the first match found from the end has its name updated. Id, type and
                // MdDevice are left as they were.
                for (int i = Devices.Count - 1; i >= 0; i--)
                {
                    DeviceVM model = Devices[i];
                    if (e.Device.DeviceId == model.DeviceId)
                    {
                        model.DeviceName = e.Device.DeviceName;
                        break;
                    }
                }
            }
        }

        private void DefaultClient_DeviceRemoved(object sender, MDDeviceEventArgs e)
        {
            lock (locker)
            {
                // With nothing in the list there is nothing to remove, so the handler only makes
                // sure the empty view is showing.
                if (Devices.Count > 0)
                {
                    for (int i = Devices.Count - 1; i >= 0; i--)
                    {
                        DeviceVM model = Devices[i];
                        if (e.Device.DeviceId == model.DeviceId)
                        {
                            this.Devices.RemoveOnUI(model);
                            // Count is read after RemoveOnUI returns. For example, removing the
                            // only device leaves 0, which switches back to the empty view, while
                            // removing one of three leaves 2 and keeps the list visible.
                            if (this.Devices.Count > 0)
                            {
                                this.NoDevicesVisibility = Visibility.Hidden;
                                this.DeviceListVisibility = Visibility.Visible;
                            }
                            else
                            {
                                this.NoDevicesVisibility = Visibility.Visible;
                                this.DeviceListVisibility = Visibility.Hidden;
                            }
                            break;
                        }
                    }
                }
                else
                {
                    this.NoDevicesVisibility = Visibility.Visible;
                    this.DeviceListVisibility = Visibility.Hidden;
                }
            }
        }

        private void DefaultClient_CurrentDeviceReleased(object sender, MDDeviceEventArgs e)
        {
        }

        private void DefaultClient_DeviceAdded(object sender, MDDeviceEventArgs e)
        {
            lock (locker)
            {
                // Stays true only when no entry already has this id, so a repeated DeviceAdded for
                // a listed device adds nothing.
                bool flag = true;
                for (int i = Devices.Count - 1; i >= 0; i--)
                {
                    DeviceVM model = Devices[i];
                    if (e.Device.DeviceId == model.DeviceId)
                    {
                        flag = false;
                        break;
                    }
                }

                if (flag)
                {
                    // Built the same way as in the constructor, so entries added later carry the
                    // same fields as the initial ones.
                    DeviceVM m = new DeviceVM();
                    m.DeviceId = e.Device.DeviceId;
                    m.DeviceName = e.Device.DeviceName;
                    m.DeviceType = e.Device.DeviceType;
                    m.MdDevice = e.Device;

                    this.Devices.AddOnUI(m);
                    this.NoDevicesVisibility = Visibility.Hidden;
                    this.DeviceListVisibility = Visibility.Visible;
                }
            }
        }
    }
}
