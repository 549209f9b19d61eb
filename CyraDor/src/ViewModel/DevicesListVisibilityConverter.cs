/*
 * Shows the device list only while the bound ObservableCollection<DeviceVM> has at least one item;
 * it is the exact inverse of NoDevicesVisibilityConverter.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace CyraDor.ViewModel
{
    public class DevicesListVisibilityConverter : IValueConverter
    {

        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null and any other type count as empty. Hidden keeps the element's layout space,
            // unlike Collapsed.
            if (value is ObservableCollection<DeviceVM> &&(value as ObservableCollection<DeviceVM>).Count > 0)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: the input is ignored.
            return Visibility.Hidden;
        }
    }
}
