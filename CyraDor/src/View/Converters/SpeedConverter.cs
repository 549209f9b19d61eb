/*
 * Formats a rate in bytes per second as text with a binary unit suffix; ConvertBack throws, so
 * bindings must be one-way.
 */
using System;
using System.Windows.Data;

namespace CyraDor.View.Converters
{
    class SpeedConverter : IValueConverter
    {
        #region IValueConverter 成员

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long fileSize = (long)(double)value;
            string[] units = new string[] { "B/S", "KB/S", "MB/S", "GB/S", "TB/S", "PB/S", "EB/S" };
            if (fileSize == 0)
            {
                return "0" + units[0];
            }
            long size = Math.Abs(fileSize);
            // The unit index is the floor of log base 1024: 1536 gives 1.06, floor 1, so 1536/1024
            // rounds to 1.5 and yields 1.5KB/S. A negative rate keeps its sign.
            int mod = System.Convert.ToInt32(Math.Floor(Math.Log(size, 1024)));
            double result = Math.Round(size / Math.Pow(1024, mod), 1);
            return (Math.Sign(fileSize) * result).ToString() + units[mod]; 
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
