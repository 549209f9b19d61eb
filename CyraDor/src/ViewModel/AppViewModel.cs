/*
 * Holds the application-wide state: the constructor stores itself in a static slot that Current
 * returns, then fills in the name, version, settings, local user and transmission center. Each
 * property reads and writes a named slot through GetValue and SetValue and casts with as, so a
 * slot holding another type reads as null. Devices and WidgetViewModel are not set here and read
 * null until something assigns them. History's Save and Load build their file path from
 * Current.Me.Id, so they depend on this constructor having run.
 */
using System;

namespace CyraDor.ViewModel
{
    /// <summary>
    /// AppViewModel
    /// </summary>
    public class AppViewModel : CObject
    {
        private static AppViewModel current;

        public AppViewModel()
        {
            // Assigned before the child objects are created, so Current already returns this
            // instance while they are built; constructing a second AppViewModel replaces it.
            AppViewModel.current = this;

            this.AppName = "taldevan";
            // Read from the Windows Forms product version of the running application, not from a
            // setting.
            this.Version = System.Windows.Forms.Application.ProductVersion;

            this.Settings = new SettingsViewModel();
            this.Me = new UserViewModel();
            this.TransmissionCenter = new TransmissionCenter();
        }

        /// <summary>
        /// 当前AppViewModel
        /// </summary>
        public static AppViewModel Current {  get { return AppViewModel.current; } }
        
        /// <summary>
        /// app名称
        /// </summary>
        public string AppName
        {
            private set { this.SetValue("AppName", value); } 
            get { return this.GetValue("AppName") as string; } 
        }

        /// <summary>
        /// app的应用程序版本
        /// </summary>
        public string Version
        {
            private set { this.SetValue("Version", value); }
            get { return this.GetValue("Version") as string; }
        }

        /// <summary>
        /// 设置
        /// </summary>
        public SettingsViewModel Settings
        {
            set { this.SetValue("Settings", value); }
            get { return this.GetValue("Settings") as SettingsViewModel; }
        }

        /// <summary>
        /// 本机
        /// </summary>
        public UserViewModel Me
        {
            set { this.SetValue("Me", value); }
            get { return this.GetValue("Me") as UserViewModel; }
        }

        /// <summary>
        /// 发现设备
        /// </summary>
        public DevicesViewModel Devices
        {
            set { this.SetValue("Devices", value); }
            get { return this.GetValue("Devices") as DevicesViewModel; }
        }


        /// <summary>
        /// 传输中心
        /// </summary>
        public TransmissionCenter TransmissionCenter
        {
            set { this.SetValue("TransmissionCenter", value); }
            get { return this.GetValue("TransmissionCenter") as TransmissionCenter; }
        }

        /// <summary>
        /// 桌面小工具ViewModel
        /// </summary>
        public WidgetViewModel WidgetViewModel
        {
            get { return this.GetValue("WidgetViewModel") as WidgetViewModel; }
            set { this.SetValue("WidgetViewModel", value); }
        }    
    }
}
