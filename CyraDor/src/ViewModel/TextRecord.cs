/*
 * A record that carries a text message. Setting Contents updates Text from the first content item,
 * and CopyCommand copies that text. TransferAsync marks the record as transferring and then, on a
 * background task, either pushes the text to the target device and saves history, or logs a
 * received text and marks it ready.
 */
using CyraDor.Model;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CyraDor.ViewModel
{   
    public class TextRecord : Record
    {
        #region Properties

        public ICommand CopyCommand
        {
            get { return (ICommand)GetValue("CopyCommand"); }
            set { SetValue("CopyCommand", value); }
        }

        public string Text
        {
            get{return (string)GetValue("Text");}
            set{SetValue("Text", value);}         
        }
        #endregion

        #region Construction
        public TextRecord()
        {
            Type = RecordType.Text;
            // The command keeps a reference to this record, so copying always reads the current
            // Text.
            CopyCommand = new CopyRecordCommand(this);
        }
        #endregion


        #region Method
        public override void TransferAsync()
        {
            
            // This is set before the task starts, so the UI shows the transferring state
            // immediately; the task's later state changes come from a thread-pool thread.
            TransferState = CyraDor.ViewModel.TransferState.Transfering;
            Task.Factory.StartNew(() =>
            {
                if (Direction == Direction.Send)
                {
                    try
                    {
                        var result=MDPush.MDPushClient.DefaultClient.PushText(To.DeviceId, string.Empty, Text);
                        StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.PushText, result ? "成功" : "失败");
                        // A false push result marks the record Fail and still saves history, while
                        // an exception skips the save and also marks Fail.
                        TransferState = result?CyraDor.ViewModel.TransferState.Success:CyraDor.ViewModel.TransferState.Fail;
                        ViewModel.AppViewModel.Current.TransmissionCenter.History.Save();
                    }
                    catch
                    {
                        TransferState = CyraDor.ViewModel.TransferState.Fail;
                    }
                }
                else
                {
                    StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.ReceiveText, "成功");
                    TransferState = CyraDor.ViewModel.TransferState.Ready;
                }
            });   
        }

        #region Overridable Method 可重写方法

        protected override void OnContentsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnContentsChanged(e);
            if (Contents.Count > 0)
            {
                Text = Contents[0].Content;
            }
        }
        #endregion
        #endregion
    }
}
