/*
 * A dialog for typing a text message and sending it to one device, with a live count of the
 * characters left.
 */
using CyraDor.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace CyraDor.View
{
    /// <summary>
    /// SendTextWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SendTextWindow : Window
    {
        DeviceVM deviceVM;
        public SendTextWindow(DeviceVM deviceVM)
        {
            InitializeComponent();
            this.deviceVM = deviceVM;
            // The title names the device only when it has a name; otherwise the title is left
            // unchanged.
            if (!string.IsNullOrEmpty(deviceVM.DeviceName))
            {
                base.Title = "发送给：" + deviceVM.DeviceName;
            }
            this.txtLengthNotify.Text = "剩余512个字可输入";
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Empty text does nothing and leaves the dialog open. Otherwise the send is started
            // without waiting for it, and the dialog closes with a true result.
            if (!string.IsNullOrEmpty(this.txtContent.Text))
            {
                AppViewModel.Current.TransmissionCenter.SendTextAsync(deviceVM.MdDevice, this.txtContent.Text);
                this.DialogResult = true;
                this.Close();
            }
        }

        private void SetLengthNotify()
        {
            // Example: with a MaxLength of 512 and 12 characters typed, the notice reports 500
            // left.
            int len = this.txtContent.MaxLength - this.txtContent.Text.Length;
            this.txtLengthNotify.Text = string.Format("剩余{0}个字可输入", len);
        }

        private void txtContent_TextChanged(object sender, TextChangedEventArgs e)
        {
            SetLengthNotify();
        }      
    }
}
