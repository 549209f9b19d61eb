/*
 * Turns a Record into the date shown in a list. A received record shows ReceiveDate and any other
 * direction shows SendDate, both as four-digit year, month, day and 24-hour time to the minute.
 * Conversion is one-way only.
 */
using System;
using System.Windows.Data;
using CyraDor.ViewModel;

namespace CyraDor.View.Converters
{
    public  class DisplayDateConverter:IValueConverter 
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a Record; anything else becomes null here and the Direction
            // read then throws.
            Record record = value as Record;
            if (record.Direction == Direction.Receive)
            {
                DateTime time = record.ReceiveDate;
                return time.ToString("yyyy-MM-dd HH:mm");

            }

            return record.SendDate.ToString("yyyy-MM-dd HH:mm");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
