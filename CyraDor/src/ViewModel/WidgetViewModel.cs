/*
 * Exposes the shared device list, copies the transmission center's current record into
 * TransferingRecord, and saves or restores a window position in a JSON file under
 * DirectoryHelper.ApplicationData. The constructor subscribes to the transmission center's
 * PropertyChanged, and Dispose removes that handler, so each instance must be disposed before the
 * center will release it.
 */
using CyraDor.Model;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Windows;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace CyraDor.ViewModel
{
    public class WidgetViewModel:CObject,IDisposable
    {
        private string widgetPath = string.Empty;
        public WidgetViewModel()
        {
            widgetPath = System.IO.Path.Combine(DirectoryHelper.ApplicationData, "widget_setting");
            Devices = AppViewModel.Current.Devices;
            AppViewModel.Current.TransmissionCenter.PropertyChanged += TransmissionCenter_PropertyChanged;
        }

        #region Public Properties
        public DevicesViewModel Devices
        {
            get{ return (DevicesViewModel)GetValue("Devices");}
            set{SetValue("Devices", value);}
        }

        public Record TransferingRecord
        {
            get { return (Record)GetValue("TransferingRecord"); }
            set { SetValue("TransferingRecord", value); }
        }

        #endregion 

        #region Public Method

        public void SaveWidgetPosition(double left, double top)
        {
            // The position is saved as {"x": left, "y": top}. Write errors are ignored, so a
            // failed save leaves the previous file as it was.
            JObject setting = new JObject();
            setting.Add("x", left);
            setting.Add("y", top);
            try
            {
                string settingContent=setting.ToString();
                File.WriteAllText(widgetPath, settingContent);
            }
            catch
            {
            }
        }

        public System.Windows.Point LoadWidgetPosition()
        {
            System.Windows.Forms.Screen scr = System.Windows.Forms.Screen.PrimaryScreen;
            Rectangle rect = scr.WorkingArea; 
            // The default position is 360 units left of the primary working area's right edge, at
            // the top; a working area ending at 1920 gives left 1560.
            double left = rect.Right - 360; 
            double top = 0;
            try
            {
                string settingContent = File.ReadAllText(widgetPath);
                JObject setting = JObject.Parse(settingContent);
                double x = (double)setting["x"];
                double y = (double)setting["y"];
                // A saved point outside the primary working area, for example (2000, 100) on a
                // 1920-wide area, is ignored and the default kept. A missing file, bad JSON or a
                // missing key also keeps the default.
                if (scr.WorkingArea.Contains((int)x, (int)y))
                {
                    left = x;
                    top = y;
                }
            }
            catch
            {
            }
            return new System.Windows.Point(left, top);
        }  
        #endregion
        #region Event
        private void TransmissionCenter_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("CurrentRecord"))
            {
                TransferingRecord =  AppViewModel.Current.TransmissionCenter.CurrentRecord;
            }
        }
        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
            AppViewModel.Current.TransmissionCenter.PropertyChanged -= TransmissionCenter_PropertyChanged;
        }
        #endregion
    }
}
