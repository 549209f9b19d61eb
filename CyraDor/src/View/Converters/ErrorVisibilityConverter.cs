/*
 * Maps a transfer state to the visibility of an error element: it is shown only for Fail. Every
 * other state collapses it, so it takes no layout space. Conversion is one-way only.
 */
using System;
using System.Windows.Data;
using CyraDor.ViewModel;
using System.Windows;


namespace CyraDor.View.Converters
{
    public  class ErrorVisibilityConverter:IValueConverter 
    {
                
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // This unboxing cast requires a TransferState value; any other type throws.
            TransferState state = (TransferState)value;
            if (state == TransferState.Fail)
            {
                return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
