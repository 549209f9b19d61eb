/*
 * Lets the user view and change the HTTP proxy settings that PlhSystem.ProductHd3 stores. The
 * constructor fills the fields from the saved proxy list or, when that list is empty, from the
 * autodetect defaults. Both are read by position: address, port, user, password and the use flag,
 * where "1" means checked. Toggling auto-detect saves and applies the settings. The window fades
 * when the mouse leaves it and can be dragged with the left button.
 */
namespace TORBENIX.Gui._0BaseGuis
{
    public partial class ProxyWnd :  System.Windows.Window
    {
        /// <summary>
        /// Set while AutoDetect_Changed runs, so that a reentrant call returns at once.
        /// </summary>
        private bool isSaving;

        public ProxyWnd()
        {
            InitializeComponent();

            System.Collections.Specialized.StringCollection list = PlhSystem.ProductHd3.GetIniHttpProxies();
            if (list.Count > 0)
            {
                this.AutoDetectCheckBox.IsChecked = new bool?(false);
                this.AddressTextBox.Text = list[0];
                this.PortTextBox.Text = list[1];
                this.UserTextBox.Text = list[2];
                this.PasswordTextBox.Text = list[3];
                this.UseProxyCheckBox.IsChecked = new bool?(list[4] == "1");
            }
            else
            {
                this.AutoDetectCheckBox.IsChecked = new bool?(true);
                var l = PlhSystem.ProductHd3.GetProxySettingsAutodetectDefault();
                this.AddressTextBox.Text = l[0];
                this.PortTextBox.Text = l[1];
                this.UserTextBox.Text = l[2];
                this.PasswordTextBox.Text = l[3];
                this.UseProxyCheckBox.IsChecked = new bool?(l[4] == "1");
            }

            this.MouseEnter += Window_MouseEnter;
            this.MouseLeave += Window_MouseLeave;
            base.MouseDown += Window_MouseDown;
        }
        /// <summary>
        /// When the box is checked, the fields are cleared, use-proxy is ticked and empty values
        /// are saved with false as the last argument. When it is unchecked, the current field
        /// values are saved with true. SetProxy then applies the saved settings.
        /// </summary>
        private void AutoDetect_Changed(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.isSaving == true)
            {
                return;
            }
            this.isSaving = true;
            if (this.AutoDetectCheckBox.IsChecked == true)
            {
                this.AddressTextBox.Text = "";
                this.PortTextBox.Text = "";
                this.UserTextBox.Text = "";
                this.PasswordTextBox.Text = "";
                this.UseProxyCheckBox.IsChecked = new bool?(true);
                PlhSystem.ProductHd3.SaveIniHttpProxies(this.AddressTextBox.Text, this.PortTextBox.Text, this.UserTextBox.Text, this.PasswordTextBox.Text, false);
            }
            else
            {
                PlhSystem.ProductHd3.SaveIniHttpProxies(this.AddressTextBox.Text, this.PortTextBox.Text, this.UserTextBox.Text, this.PasswordTextBox.Text, true);
            }
            PlhSystem.ProductHd3.SetProxy();

            this.isSaving = false;
        }

        private void Window_MouseEnter(object sender, System.Windows.RoutedEventArgs e)
        {
            base.Opacity = 1.0;
        }
        private void Window_MouseLeave(object sender, System.Windows.RoutedEventArgs e)
        {
            base.Opacity = 0.8;
        }
        private void Window_MouseDown(object sender, System.Windows.RoutedEventArgs e)
        {
            if (System.Windows.Input.Mouse.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                try
                {
                    // DragMove throws if the left button is no longer pressed, and the empty catch
                    // ignores that.
                    base.DragMove();
                }
                catch
                {
                }
            }
        }
    }
}
