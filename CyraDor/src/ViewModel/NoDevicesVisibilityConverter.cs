/*
 * Shows the no-devices message only while the bound ObservableCollection<DeviceVM> is null, of
 * another type or empty; it is the exact inverse of DevicesListVisibilityConverter.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace CyraDor.ViewModel
{
    public class NoDevicesVisibilityConverter : IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden rather than Collapsed, so the message keeps its layout space while devices
            // are listed.
            if (value is ObservableCollection<DeviceVM> && (value as ObservableCollection<DeviceVM>).Count > 0)
            {
                return Visibility.Hidden;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: the input is ignored.
            return Visibility.Hidden;
        }
    }
}
