/*
 * Builds the status caption for a transfer record from its direction and state. The state is
 * passed to the MultiBinding as a separate value because the binding re-runs whenever any of its
 * inputs changes, which keeps the caption current as the transfer progresses.
 */
using System;
using System.Windows.Data;
using CyraDor.ViewModel;

namespace CyraDor.View.Converters
{
    /// <summary>
    /// 要展示的文字转换器
    /// </summary>
    public class FromDescriptionConverter:IMultiValueConverter 
    {

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be the TransferState and values[1] the Record, in the order the
            // MultiBinding declares them.
            TransferState state = (TransferState)values[0];
            Record record = (Record)values[1];
            // Sent records name the target device and all other directions name the source device.
            // For example, Send with Transfering gives the sending prefix followed by
            // To.DeviceName.
            if (record.Direction == Direction.Send)
            {
                switch (state)
                {
                    case TransferState.Ready:
                        return string.Format("已发送 {0}", record.To.DeviceName);
                    case TransferState.Transfering:
                        return string.Format("正在发送 {0}", record.To.DeviceName);
                    case TransferState.Waiting:
                        return string.Format("准备发送 {0}", record.To.DeviceName);
                    case TransferState.Fail:
                        return string.Format("发送失败 {0}", record.To.DeviceName);
                }
            }
            else
            {
                switch (state)
                {
                    case TransferState.Ready:
                        return string.Format("来自 {0}", record.From.DeviceName);
                    case TransferState.Transfering:
                        return string.Format("正在接收 {0}", record.From.DeviceName);
                    case TransferState.Waiting:
                        return string.Format("准备接收 {0}", record.From.DeviceName);
                    case TransferState.Fail:
                        return string.Format("接收失败 {0}", record.From.DeviceName);
                    
                }
            }
            // Reached for any state outside the four cases, which gives a blank caption.
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
