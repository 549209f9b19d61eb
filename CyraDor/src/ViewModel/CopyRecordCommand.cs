/*
 * Command tied to one record that logs which copy path was used (menu item or not) and puts the
 * record's text on the clipboard.
 */
using CyraDor.Model;
using System.Windows;
using System.Windows.Controls;

namespace CyraDor.ViewModel
{
    class CopyRecordCommand:CommandBase
    {
        private Record record;

        public CopyRecordCommand(Record record)
        {
            this.record = record;
        }

        protected override void Execute(object parameter)
        {
            bool isMenuItem = false;
            if (parameter != null && parameter is MenuItem)
            {
                isMenuItem = true;
            }
            if (isMenuItem)
            {
                StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.CopyTextByMenu, "");
            }
            else
            {
                StatisticHelper.Instance.AutoStatisticFunc(StatisticAction.CopyText, "");
            }
            
            // The record must be a TextRecord with non-null text; otherwise this line throws.
            Clipboard.SetText((record as TextRecord).Text);
        }
    }
}
