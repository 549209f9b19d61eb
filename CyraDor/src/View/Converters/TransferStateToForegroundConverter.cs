/*
 * Multi-value converter that picks a foreground brush from a record's transfer state. It uses the
 * record itself to tell sent items from received ones while they are ready.
 */
using CyraDor.ViewModel;
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace CyraDor.View.Converters
{
    public class TransferStateToForegroundConverter:IMultiValueConverter
    {

        #region IMultipleValueConverter 成员

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            BrushConverter converter=new BrushConverter();

            // The binding order matters: values[0] must be the TransferState and values[1] the
            // Record, or the casts throw.
            TransferState state = (TransferState)values[0];
            Record record=(Record)values[1];
            switch (state)
            {
                // Ready records that were sent get their own brush, while Ready received records
                // share the default brush. Waiting and Transfering share one brush, Fail has its
                // own, and any other state, such as Success, falls to the default.
                case TransferState.Ready:
                    if (record.Direction == Direction.Send)
                    { 
                        return (System.Windows.Media.Brush)converter.ConvertFrom("#81b256");
                    }
                    return (System.Windows.Media.Brush)converter.ConvertFrom("#2d73a4");
                case TransferState.Waiting:
                case TransferState.Transfering: 
                    return (System.Windows.Media.Brush)converter.ConvertFrom("#11b3b9");
                case TransferState.Fail: 
                    return (System.Windows.Media.Brush)converter.ConvertFrom("#c70c3d");
                default:
                    return (System.Windows.Media.Brush)converter.ConvertFrom("#2d73a4");
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion


    }
}
