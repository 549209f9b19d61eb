using System.Windows.Controls;

namespace CyraDor.View.UserControls
{
    /// <summary>
    /// Body of a notice for a received text record (the record is the DataContext).
    /// </summary>
    public partial class ReceiveTextControl : UserControl
    {
        public ReceiveTextControl()
        {
            InitializeComponent();
        }
    }
}
